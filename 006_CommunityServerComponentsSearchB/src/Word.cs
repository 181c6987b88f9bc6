using System;

namespace CommunityServer.Components.SearchBarrel
{
	/// <summary>
	/// A word of a post on its way into the search barrel: where it was first found, how often it
	/// occurs and the rank the search job gives it.
	/// </summary>
	public class Word
	{
		private readonly string name;
		private readonly WordLocation location;
		private int occurence;
		private double occurenceWeight;
		private double weight;

		public Word(string name, WordLocation location)
		{
			this.name = name;
			this.location = location;
			IncrementOccurence(location);
		}

		public string Name { get { return name; } }
		public WordLocation Location { get { return location; } }
		public int Occurence { get { return occurence; } }

		/// <summary>
		/// Points for where the word occurs, at most 15: 5 for each time in a subject or title,
		/// 3 in a heading or excerpt, 2 in the author's name, 1 in the body.
		/// </summary>
		public double OccurenceWeight { get { return occurenceWeight; } }

		/// <summary>The rank stored in the barrel (set by the search job).</summary>
		public double Weight
		{
			get { return weight; }
			set { weight = value; }
		}

		public void IncrementOccurence(WordLocation where)
		{
			occurence++;
			occurenceWeight = Math.Min(15, occurenceWeight + LocationWeight(where));
		}

		private static int LocationWeight(WordLocation where)
		{
			switch (where)
			{
				case WordLocation.Subject:
				case WordLocation.TitleTag:
					return 5;
				case WordLocation.HeadingTag:
				case WordLocation.Excerpt:
					return 3;
				case WordLocation.Author:
					return 2;
				default:
					return 1;
			}
		}
	}
}
