#region Using Directives

using System.Collections;
using System.Reflection;
using System.Web.UI;

#endregion

namespace CommunityServer.Controls
{
	/// <summary>
	/// Specifies a property of another control to compare against a value.
	/// </summary>
	public class ControlPropertyValueComparison : PropertyValueComparisonBase
	{
		private Control _control;

        #region Public Properties

        /// <summary>
        /// Gets or sets the ID of the control where the comparison value will be accessed from.
        /// </summary>
        /// <value>The comparison control ID.</value>
        public string ComparisonControlId
        {
            get { return (string)(ViewState["ComparisonControlId"] ?? string.Empty); }
            set
            {
                ViewState["ComparisonControlId"] = value;
            }
        }

        public override object DataSource
        {
            get
            {
                // The lookup by ComparisonControlId happens once and is cached, so changing the ID
                // after the first read has no effect unless DataSource is set again.
                if (_control == null)
                {
                    _control = CSControlUtility.Instance().FindControl(this, ComparisonControlId);
                }
                return _control;
            }
            set
            {
                // Only Control instances are accepted; any other value, including null, throws
                // InvalidCastException.
                if (value is Control)
                    _control = value as Control;
                else
                    throw new System.InvalidCastException("DataSource must be a valid Control object");
            }
        }

        /// <summary>
        /// Evaluated at PreRender so the compared control has finished loading and binding its data
        /// before its property is read.
        /// </summary>
        public override ConditionProcessEvent ProcessDuring
        {
            get
            {
                return ConditionProcessEvent.PreRender;
            }
        }

        #endregion

        #region Overridden Methods

        /// <summary>
        /// Gets the left-side value of the comparison.
        /// </summary>
        protected override object GetLeftValue()
        {
            object returnValue = base.GetLeftValue();
            
            // Enumerable results are compared by their item count rather than by reference, so a
            // condition can test for an empty list.
            if(returnValue is IEnumerable)
            {
                if (returnValue is ICollection)
                    return ((ICollection)returnValue).Count;
                else
                {
                    // Sequences that are not ICollection are checked for a public Count property
                    // through reflection; if none exists, the sequence itself is returned
                    // unchanged.
                    PropertyInfo pi = returnValue.GetType().GetProperty("Count", BindingFlags.Public | BindingFlags.Instance | BindingFlags.GetProperty);
                    if (pi != null)
                        return pi.GetValue(returnValue, null);
                }
            }
            return returnValue;
        }

        #endregion
	}
}
