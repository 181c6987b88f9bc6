using System.Web.UI;
using System.Web.UI.WebControls;

using CommunityServer.Components;

namespace CommunityServer.Controls
{
    public abstract class PropertyComparisonBase : ComparisonConditionBase
    {
        /// <summary>
        /// Gets the object to inspect for property names and their values.
        /// </summary>
        public abstract object DataSource { get; set; }

        /// <summary>
        /// Gets the converted <see cref="ComparisonProperty1"/> value from the <see cref="DataSource"/>.
        /// </summary>
        protected override object GetLeftValue()
        {
            if (DataSource != null && !string.IsNullOrEmpty(ComparisonProperty1))
                return DataBinder.GetPropertyValue(DataSource, ComparisonProperty1);

            return null;
        }

        /// <summary>
        /// Gets the converted <see cref="ComparisonProperty2"/> value from the <see cref="DataSource"/>.
        /// </summary>
        protected override object GetRightValue()
        {
            if (DataSource != null && !string.IsNullOrEmpty(ComparisonProperty2))
                return DataBinder.GetPropertyValue(DataSource, ComparisonProperty2);

            return null;
        }

        /// <summary>
        /// Gets/sets the name of the property in <see cref="DataSource"/> that will be
        /// used as the LHS in the comparison operation.
        /// </summary>
        public virtual string ComparisonProperty1 { get { return ((string)ViewState["ComparisonProperty1"]) ?? string.Empty; } set { ViewState["ComparisonProperty1"] = value; } }

        /// <summary>
        /// Gets/sets the name of the property in <see cref="DataSource"/> that will be
        /// used as the RHS in the comparison operation.
        /// </summary>
        public virtual string ComparisonProperty2 { get { return ((string)ViewState["ComparisonProperty2"]) ?? string.Empty; } set { ViewState["ComparisonProperty2"] = value; } }
    }
}
