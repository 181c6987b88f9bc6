/*
 * A validator that passes only when a referenced CheckBox is checked. ControlPropertiesValid
 * resolves ControlToValidate and stores the box. It throws HttpException for a blank id, a missing
 * control, or a control that is not a CheckBox. EvaluateIsValid then reads only the Checked state.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
    public class RequiredCheckBoxValidator : BaseValidator
    {
        private CheckBox checkBox;

        private CheckBox CheckBox
        {
            get
            {
                return this.checkBox;
            }
        }

        protected override bool ControlPropertiesValid()
        {
            if (ControlToValidate.Trim().Length == 0)
            {
                throw new HttpException(String.Format("The ControlToValidate property of '{0}' cannot be blank.", ID));
            }
            else
            {
                // FindControl searches within this validator's naming container.
                Control c = FindControl(ControlToValidate);

                if (c == null)
                {
                    throw new HttpException(String.Format("Unable to find control id '{0}' referenced by the '{1}' property of '{2}'.", ControlToValidate, "ControlToValidate", ID));
                }
                else if (!(c is CheckBox))
                {
                    throw new HttpException(String.Format("The control '{0}' referenced by the ControlToValidate property of '{1}' does not refer to a CheckBox control.", ControlToValidate, ID));
                }
                else
                {
                    checkBox = (CheckBox)c;
                }
            }

            return (CheckBox != null);
        }

        /// <summary>
        /// Uses the box stored by ControlPropertiesValid. BaseValidator checks the properties
        /// before it evaluates.
        /// </summary>
        protected override bool EvaluateIsValid()
        {
            return this.CheckBox.Checked;
        }
    }
}
