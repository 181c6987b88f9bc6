/*
 * Poll answer with an ID, display text, order number and a vote total that Increment raises by
 * one. Sorting orders items by OrderNumber, then by AnswerID.
 */
using System;
using System.Web.Services;

namespace CommunityServer.Components
{
	public class PollItem : IComparable 
	{
		string answerID;		
		string answer;
		int total;
		int orderNumber;
		
		public PollItem(string answer)
		{
			this.answer = answer;		
		}	
		
		public PollItem(string answerID, string answer, int orderNumber)
		{
			this.answerID = answerID;		
			this.answer = answer;
			this.orderNumber = orderNumber;
		}	

		public string Answer
		{
			get { return answer; }
			set { answer = value; }
		}	

		public string AnswerID
		{
			get { return answerID; }
			set {answerID = value; }
		}	

		public int OrderNumber
		{
			get { return orderNumber; }
			set {orderNumber = value; }
		}	

		public int Total
		{
			get { return total; }
			set { total = value; } 
		}

		public void Increment()
		{
			total++;
		}

		/// <summary>
		/// obj must be a PollItem, or the cast throws. Example: orders 1 and 2 give a negative
		/// result, while equal orders fall through to a string comparison of the answer IDs.
		/// </summary>
		public int CompareTo(object obj) {
			int c = 0;
			PollItem p = (PollItem)obj;
			if((c = this.OrderNumber.CompareTo(p.OrderNumber)) == 0) 
			{
				return this.AnswerID.CompareTo(p.AnswerID);
			} 
			else 
			{
				return c;
			}
		}

	}
}
