/*
 * Compares two objects by a list of named properties read through reflection, each with its own
 * direction. Properties are checked in list order, and a later one is consulted only when all
 * earlier ones tie. An empty list makes every pair equal.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using CommunityServer.Components;

namespace CommunityServer.Messages.Common
{
	public class SortComparer<T> : IComparer<T>
	{
		#region Fields - Public

		Collection<SortClass> _sortClasses;

		#endregion Fields - Public

		#region Constructor

		public SortComparer()
		{
			_sortClasses = new Collection<SortClass>();
		}

		/// <summary>
		/// Keeps the caller's collection itself, so later changes to it change the ordering.
		/// </summary>
		public SortComparer(Collection<SortClass> sortClasses)
		{
			_sortClasses = sortClasses;
		}

		public SortComparer(string sortProperty, SortOrder sortOrder)
		{
			_sortClasses = new Collection<SortClass>();
			_sortClasses.Add(new SortClass(sortProperty, sortOrder));
		}

		#endregion Constructor

		#region Properties - Public

		public Collection<SortClass> SortClasses
		{
			get { return _sortClasses; }
		}

		#endregion Properties - Public

		#region Methods - Public

		public int Compare(T x, T y)
		{
			if (SortClasses.Count == 0)
				return 0;

			return CheckSort(0, x, y);
		}

		#endregion Methods - Public

		#region Methods - Private

		/// <summary>
		/// Recurses one level per sort property until a result is nonzero; past the end of the list
		/// the result is 0. Two null values tie. In ascending order a null first value ranks first,
		/// and in descending order a null second value ranks after the first. Each SortProperty
		/// must name a property that exists on both objects and holds an IComparable value.
		/// </summary>
		private int CheckSort(int sortLevel, T object1, T object2)
		{
			int returnInt = 0;

			if (SortClasses.Count - 1 >= sortLevel)
			{
				object object1Value = object1.GetType().GetProperty(SortClasses[sortLevel].SortProperty).GetValue(object1, null);
				object object2Value = object2.GetType().GetProperty(SortClasses[sortLevel].SortProperty).GetValue(object2, null);

				if (object1Value == null && object2Value == null)
					return returnInt;

				if (SortClasses[sortLevel].SortOrder == SortOrder.Ascending)
				{
					if (object1Value == null)
						returnInt = -1;
					else
						returnInt = ((IComparable)object1Value).CompareTo(object2Value);
				}
				else
				{
					if (object2Value == null)
						returnInt = -1;
					else
						returnInt = ((IComparable)object2Value).CompareTo(object1Value);
				}

				if (returnInt == 0)
				{
					returnInt = CheckSort(sortLevel + 1, object1, object2);
				}
			}
			return returnInt;
		}

		#endregion Methods - Private
	}
}
