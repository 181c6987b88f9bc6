/*
 * Supplies the MailingList that property comparisons run against; when none has been set, the
 * getter looks up the list for the control's current section.
 */
using System;
using System.Web.UI;
using CommunityServer.Controls;
using CommunityServer.Components;
using CommunityServer.MailGateway.MailRoom;


namespace CommunityServer.MailGateway.MailRoom.Controls
{
    public class MailingListPropertyComparison
        : PropertyComparisonBase
    {

        internal MailingList _current = null;
        internal bool _tried = false;

        public override object DataSource
        {
            get
            {
                // _tried makes the lookup run at most once, so a section without a list, or no
                // section at all, keeps returning null without repeated lookups.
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
                if (value is MailingList)
                    _current = value as MailingList;
                else
                    throw new InvalidCastException("The data source has to be a MailingList.");
            }
        }

    }
}
