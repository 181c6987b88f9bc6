/*
 * Compares values taken from another control, found by ComparisonControlId, during PreRender.
 * Collection values are turned into their counts, so the comparison works on sizes.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Web.UI;

namespace CommunityServer.Controls
{
	public class ControlPropertyComparison : PropertyComparisonBase
	{
		private System.Web.UI.Control _control = null;

		public string ComparisonControlId
		{
			get { return (string)(ViewState["ComparisonControlId"] ?? ""); }
			set { ViewState["ComparisonControlId"] = value; }
		}

		public override object DataSource
		{
			get
			{
				// The control is looked up once and then cached in _control.
				if(this._control == null) this._control = CSControlUtility.Instance().FindControl(this, this.ComparisonControlId);
				return this._control;
			}
			set
			{
				if(value is System.Web.UI.Control)
					this._control = value as System.Web.UI.Control;
				else
					throw new System.InvalidCastException("DataSource must be a valid Control object");
			}
		}

        public override ConditionProcessEvent ProcessDuring
        {
            get
            {
                return ConditionProcessEvent.PreRender;
            }
        }


		protected override object GetLeftValue()
		{
			// An ICollection yields its Count, and any other IEnumerable yields its public
			// instance Count property if it has one. Anything else, null included, passes through
			// unchanged. Example: a three-item list becomes 3, while a string, which has no Count
			// property, stays as the string.
			object obj = base.GetLeftValue();
			if(obj is IEnumerable)
			{
				if(obj is ICollection)
				{
					return ((ICollection)obj).Count;
				}
				else
				{
					PropertyInfo count = obj.GetType().GetProperty("Count", BindingFlags.Public | BindingFlags.Instance | BindingFlags.GetProperty);
					if(count != null)
						return count.GetValue(obj, null);
				}
			}
			return obj;
		}

		protected override object GetRightValue()
		{
			// Applies the same count conversion as GetLeftValue, here to the right-hand value.
			object obj = base.GetRightValue();
			if(obj is IEnumerable)
			{
				if(obj is ICollection)
				{
					return ((ICollection)obj).Count;
				}
				else
				{
					PropertyInfo count = obj.GetType().GetProperty("Count", BindingFlags.Public | BindingFlags.Instance | BindingFlags.GetProperty);
					if(count != null)
						return count.GetValue(obj, null);
				}
			}
			return obj;}
	}
}
