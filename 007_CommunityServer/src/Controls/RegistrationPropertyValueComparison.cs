/*
 * Supplies the left-hand value of a property comparison from the licensing information, so a
 * conditional can test registration details. GetLeftValue looks the value up by the name in
 * ComparisonProperty. The data source always reads as null and cannot be assigned.
 */
#region Using Directives

using System;
using Valbeto.Registration;

#endregion

namespace CommunityServer.Controls
{
    /// <summary>
    /// Defines a conditional based off of a comparison to a property of the licensing infromation.
    /// </summary>
    public class RegistrationPropertyValueComparison : PropertyValueComparisonBase
    {
        #region Overridden Methods

        protected override object GetLeftValue()
        {
            // With no property name set, the left value is null and no lookup happens.
            if (!string.IsNullOrEmpty(ComparisonProperty))
                return GetPropertyValue(ComparisonProperty);

            return null;
        }

        private object GetPropertyValue(string property)
        {
            // Only "iscommercial" is matched without regard to case and read from its dedicated
            // flag. Other names are checked against the key collection with their original casing,
            // and a name that is not present throws instead of yielding null.
            switch (property.ToLower())
            {
                case "iscommercial":
                    return Valbeto.Registration.Licensing.CommunityServer.IsCommercial;
                default:
                    if (Valbeto.Registration.Licensing.CommunityServer.Keys.Contains(property))
                    {
                        return Valbeto.Registration.Licensing.CommunityServer.GetValue<object>(property);
                    }
                    else
                    {
                        throw new InvalidOperationException("The Registration object does not contain a property '" + property + "'");
                    }
            }
        }
        #endregion

        #region Public Properties

        public override object DataSource
        {
            get { return null;  }
            set { throw new InvalidOperationException("The DataSource property cannot be set explicitly"); }
        }

        #endregion
    }
}
