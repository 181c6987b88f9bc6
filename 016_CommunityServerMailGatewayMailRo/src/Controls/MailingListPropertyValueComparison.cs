/*
 * Supplies the MailingList that value comparisons run against, as the property comparison control
 * does; the current section's list is looked up on first read unless one was set.
 */
using System;
using System.Web.UI;
using CommunityServer.Controls;
using CommunityServer.Components;
using CommunityServer.MailGateway.MailRoom;


namespace CommunityServer.MailGateway.MailRoom.Controls
{
    public class MailingListPropertyValueComparison
        : PropertyValueComparisonBase
    {
        internal MailingList _current = null;
        internal bool _tried = false;

        public override object DataSource
        {
            get
            {
                if (_current == null && !_tried)
                {
                    _tried = true;
                    Section s = CSControlUtility.Instance().GetCurrentSection(this);

                    if (s != null)
                        _current = MailingLists.GetMailingList(s.SectionID);
                }

                return _current;
            }
            set
            {
                // Only a MailingList is accepted; null or any other object throws
                // InvalidCastException and leaves the current value unchanged.
                if (value is MailingList)
                    _current = value as MailingList;
                else
                    throw new InvalidCastException("The data source has to be a MailingList.");
            }
        }
    }
}
