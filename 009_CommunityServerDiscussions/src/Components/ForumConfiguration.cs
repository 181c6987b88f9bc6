/*
 * Holds the forum settings of the CommunityServer/Forums section. Each setting starts at a field
 * default and is replaced in Initialize only when the section node carries the matching XML
 * attribute. Callers get an instance through the static Instance methods, which pass this type to
 * the ApplicationConfiguration loader and cast the result back. Initialize runs the base
 * initialization, converts the AttachmentSettings child element, then parses one attribute per
 * setting. Most properties are plain get/set wrappers over those fields. AttachmentSettings
 * ignores null, and IsAggregatePublicOnly is fixed at false.
 */
namespace CommunityServer.Discussions.Components
{
    using System;
    using System.Xml;
    using CommunityServer.Components;

    /// <summary>
    /// Forum variables that are stored in the CommunityServer.config file and correspond to the
    /// "CommunityServer/Forums" section.
    /// </summary>
    [Serializable]
    public class ForumConfiguration : ApplicationConfiguration
    {
        /// <summary>
        /// These defaults apply whenever the section node is null or lacks the matching attribute,
        /// because Initialize only overwrites a field when its attribute is present.
        /// </summary>
        private int _DaysPostMarkedAsRead = 7;
        private int _MaxAttachmentSize = 64;
        /// <summary>
        /// A semicolon-separated extension list; Initialize replaces it wholesale with the
        /// allowedAttachmentTypes attribute text, without splitting, trimming or validating it.
        /// </summary>
        private string _AllowedAttachmentTypes = "123;aac;ai;aiff;art;asf;asx;avi;bmp;config;csd;css;db;db;dmg;doc;docx;drw;eml;flac;flv;gif;gz;htm;html;ics;jpeg;jpg;log;m4a;m4p;m4v;mdb;mdbx;mid;midi;mmv;mov;mp3;mp4;mpg;msg;ogg;pdf;png;pps;ppt;pptx;ps;psd;qt;ram;rar;rm;rtf;sit;sitx;sql;swf;tif;tiff;txt;vcf;vcs;wav;wma;wmv;wpd;wps;xls;xlsx;xml;zip"; 
        private bool _EnableUserPostingAsAnonymous = false;
        private bool _EnableTagging = true;
        /// <summary>
        /// Null until Initialize converts an AttachmentSettings child element; it stays null if
        /// that conversion yields nothing, since the property setter ignores null.
        /// </summary>
        private ForumAttachmentSettings _fileSettings;
        private bool _EnableForumsRSS = true;
        /// <summary>
        /// The default and maximum feed sizes are read from separate attributes, and nothing here
        /// checks that the default stays at or below the maximum.
        /// </summary>
        private int _RssDefaultThreadsPerFeed = 25;
        private int _RssMaxThreadsPerFeed = 50;
        private int _RssCacheWindowInSeconds = 90;
        private bool _EnableAttachments = true;
        private bool _EnablePostReporting = true;
        private bool _EnableAnonymousReporting = true;
        private int _ReportingForum = 3;
        private bool _EnablePostPreviewPopup = false;
        private bool _EnableInlinedImages = false;
        private short _InlinedImageWidth = 550;
        /// <summary>
        /// Declared as short, so inlinedImageHeight or inlinedImageWidth attribute values outside
        /// -32768 to 32767 make short.Parse throw OverflowException.
        /// </summary>
        private short _InlinedImageHeight = -1;
        private string _SupportedInlinedImageTypes = "jpg;gif;bmp;pcx;png;pic";
        private bool _EnableThreadStatus = true;
        /// <summary>
        /// Paging and threshold values are taken as parsed; nothing in this class rejects zero or
        /// negative numbers, so any integer the attribute holds is returned.
        /// </summary>
        private int _ThreadsPerPage = 20;
        private int _PostsPerPage = 15;
        private int _PopularPostLevelPosts = 15;
        private int _PopularPostLevelViews = 200;
        private int _PopularPostLevelDays = 3;
        private bool _EnableDuplicatePosts = false;
        private int _DuplicatePostIntervalInMinutes = 15;
        private int _PostInterval = 15;
        private bool _DisplayEditNotesInPost = false;
        private bool _RequireEditNotes = false;
        /// <summary>
        /// Has no initializer, so unlike the neighbouring age limits it is 0 until the
        /// postEditBodyAgeInMinutes attribute sets it.
        /// </summary>
        private int _PostEditBodyAgeInMinutes;
        private int _PostEditTitleAgeInMinutes = 5;
        private int _PostDeleteAgeInMinutes = 5;
        private bool _EnableFloodIntervalChecking = false;
        private int _MinimumTimeBetweenPosts = 15;

        /// <summary>
        /// Same extensions as the allowed-attachment default but comma-separated; Initialize reads
        /// no attribute for it, and it is separate from AllowedAttachmentTypes, so editing one
        /// leaves the other unchanged.
        /// </summary>
        private string _forumFileStorageExtentensions = "123,aac,ai,aiff,art,asf,asx,avi,bmp,config,csd,css,db,db,dmg,doc,docx,drw,eml,flac,flv,gif,gz,htm,html,ics,jpeg,jpg,log,m4a,m4p,m4v,mdb,mdbx,mid,midi,mmv,mov,mp3,mp4,mpg,msg,ogg,pdf,png,pps,ppt,pptx,ps,psd,qt,ram,rar,rm,rtf,sit,sitx,sql,swf,tif,tiff,txt,vcf,vcs,wav,wma,wmv,wpd,wps,xls,xlsx,xml,zip";

        /// <summary>
        /// Identifies to the base Instance loader which configuration type to build and return.
        /// </summary>
        private static readonly Type thisType = typeof(ForumConfiguration);
        
        /// <summary>
        /// Leaves every field at its declared default; values from the section arrive later through
        /// Initialize.
        /// </summary>
        public ForumConfiguration()
        {

        }

        /// <summary>
        /// Hides the base Instance so callers get a typed ForumConfiguration, always requesting the
        /// cached copy by passing true.
        /// </summary>
        public new static ForumConfiguration Instance()
        {
            return Instance(true);
        }

        /// <summary>
        /// Delegates to the base loader with this type and passes useCache through unchanged; the
        /// as cast yields null rather than throwing if the loader returns an object of another
        /// type.
        /// </summary>
        public new static ForumConfiguration Instance(bool useCache)
        {
            return CommunityServer.Components.ApplicationConfiguration.Instance(thisType, useCache) as ForumConfiguration;
        }

        public int DaysPostMarkedAsRead
        {
            get { return _DaysPostMarkedAsRead; }
            set { _DaysPostMarkedAsRead = value; }
        }

        public int MaxAttachmentSize
        {
            get { return _MaxAttachmentSize; }
            set { _MaxAttachmentSize = value; }
        }

        public string AllowedAttachmentTypes
        {
            get { return _AllowedAttachmentTypes; }
            set { _AllowedAttachmentTypes = value; }
        }

        public bool EnableUserPostingAsAnonymous
        {
            get { return _EnableUserPostingAsAnonymous; }
            set { _EnableUserPostingAsAnonymous = value; }
        }

        public bool EnableTagging
        {
            get { return _EnableTagging; }
            set { _EnableTagging = value; }
        }

        [ReadFromConfigurationFileOnly]
        public ForumAttachmentSettings AttachmentSettings
        {
            get { return _fileSettings; }
            // Marked ReadFromConfigurationFileOnly; because null is ignored, a missing or
            // unconvertible AttachmentSettings element never clears settings already held.
            set { if (value != null)_fileSettings = value; }
        }

        public bool EnableForumsRSS
        {
            get { return _EnableForumsRSS; }
            set { _EnableForumsRSS = value; }
        }

        public int RssDefaultThreadsPerFeed
        {
            get { return _RssDefaultThreadsPerFeed; }
            set { _RssDefaultThreadsPerFeed = value; }
        }

        public int RssMaxThreadsPerFeed
        {
            get { return _RssMaxThreadsPerFeed; }
            set { _RssMaxThreadsPerFeed = value; }
        }

        public int RssCacheWindowInSeconds
        {
            get { return _RssCacheWindowInSeconds; }
            set { _RssCacheWindowInSeconds = value; }
        }

        public bool EnableAttachments
        {
            get { return _EnableAttachments; }
            set { _EnableAttachments = value; }
        }

        public bool EnablePostReporting
        {
            get { return _EnablePostReporting; }
            set { _EnablePostReporting = value; }
        }

        public bool EnableAnonymousReporting
        {
            get { return _EnableAnonymousReporting; }
            set { _EnableAnonymousReporting = value; }
        }

        public int ReportingForum 
        { 
            get { return _ReportingForum; }
            set { _ReportingForum = value; }
        }

        public bool EnablePostPreviewPopup
        {
            get { return _EnablePostPreviewPopup; }
            set {_EnablePostPreviewPopup = value; }
        }

        public bool EnableInlinedImages
        {
            get { return _EnableInlinedImages; }
            set { _EnableInlinedImages = value; }
        }

        public short InlinedImageWidth
        {
            get { return _InlinedImageWidth; }
            set { _InlinedImageWidth = value; }
        }

        public short InlinedImageHeight
        {
            get { return _InlinedImageHeight; }
            set { _InlinedImageHeight = value; }
        }

        public string SupportedInlinedImageTypes
        {
            get { return _SupportedInlinedImageTypes; }
            set { _SupportedInlinedImageTypes = value; }
        }

        public bool EnableThreadStatus
        {
            get { return _EnableThreadStatus; }
            set { _EnableThreadStatus = value; }
        }

        public int ThreadsPerPage
        {
            get { return _ThreadsPerPage; }
            set { _ThreadsPerPage = value; }
        }

        public int PostsPerPage
        {
            get { return _PostsPerPage; }
            set { _PostsPerPage = value; }
        }

        public int PopularPostLevelPosts
        {
            get { return _PopularPostLevelPosts; }
            set { _PopularPostLevelPosts = value; }
        }

        public int PopularPostLevelViews
        {
            get { return _PopularPostLevelViews; }
            set { _PopularPostLevelViews = value; }
        }

        public int PopularPostLevelDays
        {
            get { return _PopularPostLevelDays; }
            set { _PopularPostLevelDays = value; }
        }

        public bool EnableDuplicatePosts
        {
            get { return _EnableDuplicatePosts; }
            set { _EnableDuplicatePosts = value; }
        }

        public int DuplicatePostIntervalInMinutes
        {
            get { return _DuplicatePostIntervalInMinutes; }
            set { _DuplicatePostIntervalInMinutes = value; }
        }

        public int PostInterval
        {
            get { return _PostInterval; }
            set { _PostInterval = value; }
        }

        public bool DisplayEditNotesInPost
        {
            get { return _DisplayEditNotesInPost; }
            set { _DisplayEditNotesInPost = value; }
        }

        public bool RequireEditNotes
        {
            get { return _RequireEditNotes; }
            set { _RequireEditNotes = value; }
        }

        public int PostEditBodyAgeInMinutes
        {
            get { return _PostEditBodyAgeInMinutes; }
            set { _PostEditBodyAgeInMinutes = value; }
        }

        public int PostEditTitleAgeInMinutes
        {
            get { return _PostEditTitleAgeInMinutes; }
            set { _PostEditTitleAgeInMinutes = value; }
        }

        public int PostDeleteAgeInMinutes
        {
            get { return _PostDeleteAgeInMinutes; }
            set { _PostDeleteAgeInMinutes = value; }
        }

        public bool EnableFloodIntervalChecking
        {
            get { return _EnableFloodIntervalChecking; }
            set { _EnableFloodIntervalChecking = value; }
        }

        public int MinimumTimeBetweenPosts
        {
            get { return _MinimumTimeBetweenPosts; }
            set { _MinimumTimeBetweenPosts = value; }
        }


        protected override string ConfigSection
        {
            // Fixed section path handed to the base class, matching the section named in the class
            // summary.
            get { return "CommunityServer/Forums"; }
        }

        /// <summary>
        /// Fills the fields from the section node in a fixed order. The base settings come first,
        /// then the attachment element, then each known attribute in turn. A malformed number or
        /// boolean throws from its Parse call and ends the pass, so attributes listed after it keep
        /// their previous values.
        /// </summary>
        protected override void Initialize(XmlNode node)
        {
            // Base initialization runs before any forum attribute is read.
            base.Initialize(node);

            // A null node skips all reading; the fields keep their current values, which for a new
            // object are the declared defaults, and AttachmentSettings stays null.
            if (node != null)
            {
                XmlNode fileNode = node.SelectSingleNode("AttachmentSettings");
                // Assigned through the property rather than the field, so a null result, including
                // an object of another type turned into null by the as cast, keeps the previous
                // settings.
                AttachmentSettings = Serializer.ConvertToObject(fileNode, typeof(ForumAttachmentSettings)) as ForumAttachmentSettings;

                // Attributes are looked up by exact, case-sensitive name, so a differently cased
                // attribute is treated as absent and its default is kept.
                XmlAttributeCollection col = node.Attributes;

                XmlAttribute xn;
                // Each setting uses the same pattern: fetch the attribute and parse it into the
                // field only when it exists. For example, daysPostMarkedAsRead="14" sets the field
                // to 14, while leaving the attribute out keeps 7. int.Parse throws FormatException
                // on text such as "7d" and OverflowException beyond the int range.
                xn = col["daysPostMarkedAsRead"]; if (xn != null) _DaysPostMarkedAsRead = int.Parse(xn.Value);

                xn = col["maxAttachmentSize"]; if (xn != null) _MaxAttachmentSize = int.Parse(xn.Value);
                xn = col["allowedAttachmentTypes"]; if (xn != null) _AllowedAttachmentTypes = xn.Value;
                // bool.Parse accepts only true or false in any letter case, with surrounding
                // whitespace allowed; values such as 1 or yes throw FormatException.
                xn = col["displayEditNotesInPost"]; if (xn != null) _DisplayEditNotesInPost = bool.Parse(xn.Value);
                xn = col["duplicatePostIntervalInMinutes"]; if (xn != null) _DuplicatePostIntervalInMinutes = int.Parse(xn.Value);
                xn = col["enableAnonymousReporting"]; if (xn != null) _EnableAnonymousReporting = bool.Parse(xn.Value);
                xn = col["enableUserPostingAsAnonymous"]; if (xn != null) _EnableUserPostingAsAnonymous = bool.Parse(xn.Value);
                xn = col["enableTagging"]; if (xn != null) _EnableTagging = bool.Parse(xn.Value);
                xn = col["enableAttachments"]; if (xn != null) _EnableAttachments = bool.Parse(xn.Value);
                xn = col["enableDuplicatePosts"]; if (xn != null) _EnableDuplicatePosts = bool.Parse(xn.Value);
                xn = col["enableFloodIntervalChecking"]; if (xn != null) _EnableFloodIntervalChecking = bool.Parse(xn.Value);
                xn = col["enableForumsRSS"]; if (xn != null) _EnableForumsRSS = bool.Parse(xn.Value);
                xn = col["enableInlinedImages"]; if (xn != null) _EnableInlinedImages = bool.Parse(xn.Value);
                xn = col["enablePostPreviewPopup"]; if (xn != null) _EnablePostPreviewPopup = bool.Parse(xn.Value);
                xn = col["enablePostReporting"]; if (xn != null) _EnablePostReporting = bool.Parse(xn.Value);
                xn = col["enableThreadStatus"]; if (xn != null) _EnableThreadStatus = bool.Parse(xn.Value);
                xn = col["inlinedImageHeight"]; if (xn != null) _InlinedImageHeight = short.Parse(xn.Value);
                xn = col["inlinedImageWidth"]; if (xn != null) _InlinedImageWidth = short.Parse(xn.Value);
                xn = col["minimumTimeBetweenPosts"]; if (xn != null) _MinimumTimeBetweenPosts = int.Parse(xn.Value);
                xn = col["popularPostLevelDays"]; if (xn != null) _PopularPostLevelDays = int.Parse(xn.Value);
                xn = col["popularPostLevelPosts"]; if (xn != null) _PopularPostLevelPosts = int.Parse(xn.Value);
                xn = col["popularPostLevelViews"]; if (xn != null) _PopularPostLevelViews = int.Parse(xn.Value);
                xn = col["postDeleteAgeInMinutes"]; if (xn != null) _PostDeleteAgeInMinutes = int.Parse(xn.Value);
                xn = col["postEditBodyAgeInMinutes"]; if (xn != null) _PostEditBodyAgeInMinutes = int.Parse(xn.Value);
                xn = col["postEditTitleAgeInMinutes"]; if (xn != null) _PostEditTitleAgeInMinutes = int.Parse(xn.Value);
                xn = col["postInterval"]; if (xn != null) _PostInterval = int.Parse(xn.Value);
                xn = col["postsPerPage"]; if (xn != null) _PostsPerPage = int.Parse(xn.Value);
                xn = col["reportingForum"]; if (xn != null) _ReportingForum = int.Parse(xn.Value);
                xn = col["requireEditNotes"]; if (xn != null) _RequireEditNotes = bool.Parse(xn.Value);
                xn = col["rssCacheWindowInSeconds"]; if (xn != null) _RssCacheWindowInSeconds = int.Parse(xn.Value);
                xn = col["rssDefaultThreadsPerFeed"]; if (xn != null) _RssDefaultThreadsPerFeed = int.Parse(xn.Value);
                xn = col["rssMaxThreadsPerFeed"]; if (xn != null) _RssMaxThreadsPerFeed = int.Parse(xn.Value);
                // String settings are stored exactly as written, including an empty value, which
                // replaces the default list rather than falling back to it.
                xn = col["supportedInlinedImageTypes"]; if (xn != null) _SupportedInlinedImageTypes = xn.Value;
                xn = col["threadsPerPage"]; if (xn != null) _ThreadsPerPage = int.Parse(xn.Value);
            }
        }

        public override bool IsAggregatePublicOnly
        {
            // Always reports false.
            get { return false; }
            // The empty setter discards any assignment, so this value cannot be changed for
            // forums.
            set { }
        }

        public override ApplicationType ApplicationType
        {
            // Marks this configuration as the forum application, the same value QuoteModule checks
            // before formatting posts.
            get { return ApplicationType.Forum; }
        }

        #region ForumFileStorage
        /// <summary>
        /// Virtual so a subclass can supply its own list; by default it returns the comma-separated
        /// field.
        /// </summary>
        public virtual string ForumFileStorageExtensions
        {
            get
            {
                return _forumFileStorageExtentensions;
            }
            set
            {
                _forumFileStorageExtentensions = value;
            }
        }
        #endregion
    }
}
