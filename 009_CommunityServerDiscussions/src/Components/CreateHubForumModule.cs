/*
 * When a Hub section is created under the Group application, these handlers fill in its forum
 * defaults before the save and then create a matching forum after it. Init subscribes a pre-update
 * handler and a post-update handler to the application's section events. Both handlers act only
 * when the application type is Group, the state is Create and the section is a Hub, so edits to
 * existing hubs and other sections pass through untouched. The pre-update handler sets two
 * extended attributes. The post-update handler adds a standard forum that carries the hub's name,
 * group and section ID.
 */
using System;
using System.Xml;
using CommunityServer.Components;
using CommunityServer.Hubs.Components;

namespace CommunityServer.Discussions.Components
{
	/// <summary>
	/// Creates a forum for each newly created hub.
	/// </summary>
    public class CreateHubForumModule : ICSModule
    {
        public void Init(CSApplication csa, XmlNode node)
        {
            csa.PostSectionUpdate += new CSSectionEventHandler(csa_PostSectionUpdate);
            csa.PreSectionUpdate += new CSSectionEventHandler(csa_PreSectionUpdate);
        }

        private void csa_PreSectionUpdate(Section section, CSEventArgs e)
        {
            if (e.ApplicationType == ApplicationType.Group && e.State == ObjectState.Create && section is Hub)
            {
                Hub hub = section as Hub;

                // A default is written only when the attribute is missing or empty, so a value
                // already supplied on the hub is kept. By default members may create threads.
                if (string.IsNullOrEmpty(hub.GetExtendedAttribute("Forum-MembersCanCreateThreads")))
                {
                    hub.SetExtendedAttribute("Forum-MembersCanCreateThreads", true.ToString());
                }

                // When unset, moderation defaults to off, which matches the IsModerated = false
                // given to the forum created after the save.
                if (string.IsNullOrEmpty(hub.GetExtendedAttribute("Forum-EnableModeration")))
                {
                    hub.SetExtendedAttribute("Forum-EnableModeration", false.ToString());
                }
            }
        }

        private void csa_PostSectionUpdate(Section section, CSEventArgs e)
        {
            if (e.ApplicationType == ApplicationType.Group && e.State == ObjectState.Create && section is Hub)
            {
                Hub hub = section as Hub;

                // This runs after the section update, so it reads the hub's SectionID from that
                // point and stores it as HubSectionID, the link from the forum back to its hub.
                Forum forum = new Forum();
                forum.ApplicationType = ApplicationType.Forum;
                forum.ForumType = ForumType.Standard;
                forum.SettingsID = hub.SettingsID;
                forum.GroupID = hub.GroupID;
                // A fresh GUID gives each created forum its own application key, even when two
                // hubs share a name.
                forum.ApplicationKey = Guid.NewGuid().ToString();
                // ParentID 0 is the same parent value that ForumList queries when it lists
                // top-level forums.
                forum.ParentID = 0;
                forum.Name = hub.Name;
                forum.IsActive = true;
                forum.IsSearchable = true;
                forum.IsModerated = false;
                forum.HubSectionID = hub.SectionID;

                Forums.Add(forum);
            }
        }
    }
}
