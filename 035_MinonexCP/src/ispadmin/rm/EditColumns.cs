/*
 * Quota-table columns that put an edit box and a validator into each cell and register the box in
 * a dictionary shared with the caller, keyed by the control ID, so the caller can find every box
 * by ID. Resource columns key by quota id, with an X prefix for totals or an R prefix for real
 * limits. Service columns key by quota group and type, with a RealLimit prefix for real limits.
 * QuotaColumnsCollection keeps columns in insertion order and enumerates a copy of them.
 */
using System;
using System.Web.UI.WebControls;

using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;

namespace Minonex.CP.ispadmin.rm
{
	public class EditTotalQuotaColumn	: TotalQuotaColumn
	{
		protected System.Collections.IDictionary m_QuotaControls;

		public EditTotalQuotaColumn(string header, System.Collections.IDictionary quotaControls)
		: base(header)
		{
			m_QuotaControls = quotaControls ;
		}
	
		public override void InitializeCell(Minonex.ResourceManager.QuotaData qdata, System.Web.UI.WebControls.TableCell cell)
		{
			FiniteInfiniteBox Content	     = new FiniteInfiniteBox();
			
			cell.Controls.Add(Content);

			// A char plus a string concatenates, so quota id 42 gives the ID and dictionary key
			// X42.
			Content.ID                       = 'X'+ qdata.id.ToString() ;
			Content.Text                     = "0";
			
			// An existing entry under the same ID is replaced.
			m_QuotaControls[Content.ID]      = Content ;
			
			//Add the controls
			string errorMessage = string.Format(_("MSGID_327"),qdata.quotaTypeData.description);
			// The alternatives are -1 or digits only, so no negative number other than -1 is among
			// them.
			RegexValidator Content_Validator = new RegexValidator(Content, @"(-1)|([0-9]*)",  errorMessage);
			cell.Controls.Add(Content_Validator);
		}
	}

	public class EditResourceTotalQuotaColumn : EditTotalQuotaColumn
	{
		public EditResourceTotalQuotaColumn(string header, System.Collections.IDictionary quotaControls)
		: base(header,quotaControls)
		{ }

		/// <summary>
		/// Same as the base cell, except that the box starts at the current limit from
		/// QuotaColumn.GetLimit instead of 0.
		/// </summary>
		public override void InitializeCell(Minonex.ResourceManager.QuotaData qdata, System.Web.UI.WebControls.TableCell cell)
		{
			FiniteInfiniteBox Content	     = new FiniteInfiniteBox();
			
			cell.Controls.Add(Content);
			Content.ID                       = 'X'+ qdata.id.ToString()  ;
            double dLimit                    = QuotaColumn.GetLimit(qdata) ;
            Content.Text                     = dLimit.ToString()             ;
			
            m_QuotaControls[Content.ID]      = Content                       ;
			
			//Add the controls
			string errorMessage             = string.Format(_("MSGID_327"),qdata.quotaTypeData.description);
			RegexValidator Content_Validator = new RegexValidator(Content, @"(-1)|([0-9]*)",  errorMessage);
			cell.Controls.Add(Content_Validator);
		}
	}

    public class EditResourceRealLimitQuotaColumn : EditTotalQuotaColumn
    {
        public EditResourceRealLimitQuotaColumn(string header, System.Collections.IDictionary quotaControls)
            : base(header, quotaControls)
        { }

        /// <summary>
        /// Edits the real limit in a plain 50-pixel TextBox with an R-prefixed ID, so it does not
        /// clash with the X-prefixed total box of the same quota; its pattern has no -1
        /// alternative.
        /// </summary>
        public override void InitializeCell(Minonex.ResourceManager.QuotaData qdata, System.Web.UI.WebControls.TableCell cell)
        {
            TextBox Content = new TextBox();

            cell.Controls.Add(Content);
            Content.Width    = 50;
            Content.ID       = 'R' + qdata.id.ToString();
            double dLimit     = QuotaColumn.GetRealLimit(qdata);
            Content.Text     = dLimit.ToString();
            m_QuotaControls[Content.ID] = Content;

            //Add the controls
            string errorMessage = string.Format(_("MSGID_327"), qdata.quotaTypeData.description);
            RegexValidator Content_Validator = new RegexValidator(Content, @"([0-9]*)", errorMessage);
            cell.Controls.Add(Content_Validator);
        }
    }


    public class EditServiceTotalQuotaColumn : TotalQuotaColumn
	{
		protected System.Collections.IDictionary m_QuotaControls;
		protected bool _isRevoke = false;

		public EditServiceTotalQuotaColumn(string header, System.Collections.IDictionary quotaControls)
			: base(header)
		{
			m_QuotaControls = quotaControls ;
		}
		
		public EditServiceTotalQuotaColumn(string header, System.Collections.IDictionary quotaControls, bool isRevoke)
			: this(header, quotaControls)
		{
			_isRevoke = isRevoke;
		}
	
		/// <summary>
		/// In revoke mode the box carries its own label and, for a finite quota, the current limit,
		/// and the entry is range-checked against that limit; in every other case the -1-or-digits
		/// pattern applies.
		/// </summary>
		public override void InitializeCell(Minonex.ResourceManager.QuotaData qdata, System.Web.UI.WebControls.TableCell cell)
		{
			FiniteInfiniteBox Content = null; 
			
			if (_isRevoke)
			{
				Content = new FiniteInfiniteBox(_("MSGID_276"));
				if (qdata.isFinite)
				{
					Content.InfiniteNumber = ((double)qdata.limit).ToString();
				}
			 }
			else
			{
				Content = new FiniteInfiniteBox();
			}
		
			cell.Controls.Add(Content);

			Content.ID                  = QGQT2String(qdata.quotaGroupId, qdata.quotaTypeId);
            m_QuotaControls[Content.ID] = Content ;
			Content.Text                = "0";

			if (qdata.isFinite && _isRevoke)
			{
				string errorMessage = string.Format(_("MSGID_1109"), qdata.quotaTypeData.description);
				
				// The limit is floored to an int for the range, so a limit of 12.7 allows 0 to 12.
				int i = ((int)(Decimal.Floor(new Decimal((double)qdata.limit))));
				Minonex.Lib.UI.FormTable.RangeValidator Content_Validator = new Minonex.Lib.UI.FormTable.RangeValidator(Content, errorMessage, 0, i);
				cell.Controls.Add(Content_Validator);
			}
			else
			{
				//Add the controls
				string errorMessage = string.Format(_("MSGID_723"), _(qdata.quotaTypeData.description));
				RegexValidator Content_Validator = new RegexValidator(Content, @"(-1)|([0-9]*)",  errorMessage);
				cell.Controls.Add(Content_Validator);
			}
		}

		protected static string QGQT2String(string quotaGroupID, string quotaTypeID)
		{
			// Joined with a semicolon and upper-cased, so group web and type disk give WEB;DISK.
			return String.Format("{0};{1}", quotaGroupID, quotaTypeID).ToUpper();
		}
    }

    public class EditServiceRealLimitQuotaColumn : EditServiceTotalQuotaColumn
    {
        public EditServiceRealLimitQuotaColumn(string header, System.Collections.IDictionary quotaControls)
            : base(header, quotaControls)
        { }

        public EditServiceRealLimitQuotaColumn(string header, System.Collections.IDictionary quotaControls, bool isRevoke)
            : this(header, quotaControls)
        {
            _isRevoke = false;
        }

        public override void InitializeCell(Minonex.ResourceManager.QuotaData qdata, System.Web.UI.WebControls.TableCell cell)
        {
            TextBox Content = new TextBox();

            cell.Controls.Add(Content);

            Content.Width = 50;
            // The RealLimit prefix keeps this key apart from the total box of the same group and
            // type in the shared dictionary.
            Content.ID = "RealLimit" + EditServiceTotalQuotaColumn.QGQT2String(qdata.quotaGroupId, qdata.quotaTypeId);
            m_QuotaControls[Content.ID] = Content;
            Content.Text = "0";

            //Add the controls
            string errorMessage = string.Format(_("MSGID_723"), _(qdata.quotaTypeData.description));
            RegexValidator Content_Validator = new RegexValidator(Content, @"([0-9]*)", errorMessage);
            cell.Controls.Add(Content_Validator);
        }
    }

    public class TransferTotalQuotaColumn : TotalQuotaColumn
    {
        protected System.Collections.IDictionary m_QuotaControls;

        public TransferTotalQuotaColumn(string header, System.Collections.IDictionary quotaControls)
            : base(header)
        {
            m_QuotaControls = quotaControls;
        }

        /// <summary>
        /// A plain 50-pixel TextBox left empty and keyed X plus quota id, like the resource totals.
        /// </summary>
        public override void InitializeCell(Minonex.ResourceManager.QuotaData qdata, System.Web.UI.WebControls.TableCell cell)
        {
            TextBox Content = new TextBox();

            cell.Controls.Add(Content);
            cell.VerticalAlign = VerticalAlign.Middle;
            Content.ID      = 'X' + qdata.id.ToString();
            Content.Width   = 50;
            m_QuotaControls[Content.ID] = Content;

            //Add the controls
            string errorMessage = string.Format(_("MSGID_327"), qdata.quotaTypeData.description);
            RegexValidator Content_Validator = new RegexValidator(Content, @"(-1)|([0-9]*)", errorMessage);
            cell.Controls.Add(Content_Validator);
        }
    }

    public class QuotaColumnsCollection : System.Collections.IEnumerable
	{
		/// <summary>
		/// Add accepts only QuotaColumn, which lets the enumerator cast every item to QuotaColumn.
		/// </summary>
		private System.Collections.ArrayList m_Items = new System.Collections.ArrayList();

		public virtual void Clear()
		{
			m_Items.Clear();
		}

		public virtual void Add(QuotaColumn col)
		{
			m_Items.Add(col);
		}

		public int Count 
		{
			get
			{
				return m_Items.Count;
			}
		}

		public System.Collections.IEnumerator GetEnumerator()
		{
			return new Enumerator(m_Items);
		}

		private class Enumerator : System.Collections.IEnumerator
		{
			private int index = 0;
			private System.Collections.ArrayList m_Items = new System.Collections.ArrayList();

			/// <summary>
			/// Copies the items, so adding to or clearing the collection during a loop does not
			/// change what that loop sees.
			/// </summary>
			public Enumerator(System.Collections.ArrayList items)
			{
				foreach(QuotaColumn col in items)
				{
					m_Items.Add(col);
				}
				Reset();
			}

			public bool MoveNext()
			{
				// The index starts at -1, so the first call moves to item 0 and returns false at
				// once for an empty collection.
				index++;
				if (index < m_Items.Count)
				{
					return true;
				}
				else
				{
					return false;
				}
			}

			public object Current
			{
				get
				{
					// Reading before MoveNext throws, while reading past the end returns null
					// instead of throwing.
					if (index == -1)
					{
						throw new System.InvalidOperationException("Use MoveNext before calling Current");
					}
					else if (index < m_Items.Count)
					{
						return (object)m_Items[index];
					}
					else
					{
						return null;
					}
				}
			}

			public void Reset()
			{
				index    = -1;
			}
		}
	}
}
