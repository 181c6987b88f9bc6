/*
 * Describes a file gallery folder: its permission hooks, its URL, and per-folder switches and
 * file-extension lists kept as extended attributes. Each boolean getter parses its stored string,
 * and a missing value falls back to either true or false depending on the setting. IsFilenameValid
 * builds regexes from the restricted and allowed extension lists on first use and stores them on
 * the instance for later calls. The folder sort order is a single static value shared by every
 * Folder and every caller.
 */
using System;
using System.Text.RegularExpressions;
using System.Xml.Serialization;

using CommunityServer.Components;

namespace CommunityServer.Files.Components
{
    /// <summary>
    /// Folder class.
    /// </summary>
    public class Folder : Section
    {
        /// <summary>
        /// Sorting options for Folders
        /// </summary>
        public enum FoldersSortBy
        {
            Subject,
            SubjectDesc,
            Author,
            AuthorDesc,
            Comments,
            CommentsDesc,
            Views,
            ViewsDesc,
            ThreadDate,
            ThreadDateDesc,
            Rating,
            RatingDesc
        }

        /// <summary>
        /// Static, so one setting is shared by all folders and all requests in the application
        /// domain; it starts as newest thread date first.
        /// </summary>
        private static FoldersSortBy _sortBy = FoldersSortBy.ThreadDateDesc;
        /// <summary>
        /// Gets or sets the shared sort order of Folders.
        /// </summary>
        public static FoldersSortBy GSortBy
        {
            get
            {
                return Folder._sortBy;
            }
            set
            {
                Folder._sortBy = value;
            }
        }

        /// <summary>
        /// Gets the default role permission for file gallery folders.
        /// </summary>
        public override PermissionBase DefaultRolePermission
        {
            get { return new FileGalleryPermission(); }
        }

        /// <summary>
        /// Gets a reference to the AccessCheckDelegate used by this section.
        /// </summary>
        public override AccessCheckDelegate AccessCheck
        {
            get { return FileGalleryPermission.AccessCheck; }
        }

        /// <summary>
        /// Gets a reference to the ValidatePermissionsDelegate used by this section.
        /// </summary>
        public override ValidatePermissionsDelegate ValidatePermissions
        {
            get { return FileGalleryPermission.Validate; }
        }

        /// <summary>
        /// Extended Attribute	: "EnableRssSyndication"
        /// Values				: true/false
        /// </summary>
        public bool EnableRssSyndication
        {
            get
            {
                string tmp = GetExtendedAttribute("EnableRssSyndication");
                // Missing or empty means enabled. Any stored text other than "true" or "false"
                // (case-insensitive) makes bool.Parse throw a FormatException.
                return !string.IsNullOrEmpty(tmp) ? bool.Parse(tmp) : true;
            }
            set { this.SetExtendedAttribute("EnableRssSyndication", value.ToString()); }
        }

        /// <summary>
        /// Extended Attribute	: "EnableTagsRss"
        /// Values				: true/false
        /// </summary>
        public bool EnableTagsRss
        {
            get
            {
                string tmp = GetExtendedAttribute("EnableTagsRss");
                return !string.IsNullOrEmpty(tmp) ? bool.Parse(tmp) : true;
            }
            set { this.SetExtendedAttribute("EnableTagsRss", value.ToString()); }
        }

        /// <summary>
        /// Extended Attribute	: "EnableComments"
        /// Values				: true/false
        /// </summary>
        public bool EnableComments
        {
            get
            {
                string tmp = GetExtendedAttribute("EnableComments");
                return !string.IsNullOrEmpty(tmp) ? bool.Parse(tmp) : true;
            }
            set { this.SetExtendedAttribute("EnableComments", value.ToString()); }
        }

        /// <summary>
        /// Extended Attribute	: "ModerateComments"
        /// Values				: true/false
        /// </summary>
        public bool ModerateComments
        {
            get
            {
                string tmp = GetExtendedAttribute("ModerateComments");
                // Unlike the settings above, a missing or empty value here means disabled, and the
                // && short-circuit keeps bool.Parse from seeing an empty string.
                return !string.IsNullOrEmpty(tmp) && bool.Parse(tmp);
            }
            set { this.SetExtendedAttribute("ModerateComments", value.ToString()); }
        }

        /// <summary>
        /// Extended Attribute	: "EnableCommentNotification"
        /// Values				: true/false
        /// </summary>
        public bool EnableCommentNotification
        {
            get
            {
                string tmp = GetExtendedAttribute("EnableCommentNotification");
                return !string.IsNullOrEmpty(tmp) && bool.Parse(tmp);
            }
            set { this.SetExtendedAttribute("EnableCommentNotification", value.ToString()); }
        }

        /// <summary>
        /// Extended Attribute	: "EnableEntryNotification"
        /// Values				: true/false
        /// </summary>
        public bool EnableEntryNotification
        {
            get
            {
                string tmp = GetExtendedAttribute("EnableEntryNotification");
                return !string.IsNullOrEmpty(tmp) && bool.Parse(tmp);
            }
            set { this.SetExtendedAttribute("EnableEntryNotification", value.ToString()); }
        }

        /// <summary>
        /// Extended Attribute	: "EnableRatings"
        /// Values				: true/false
        /// </summary>
        public bool EnableRatings
        {
            get
            {
                string tmp = GetExtendedAttribute("EnableRatings");
                return !string.IsNullOrEmpty(tmp) ? bool.Parse(tmp) : true;
            }
            set { this.SetExtendedAttribute("EnableRatings", value.ToString()); }
        }

        /// <summary>
        /// Extended Attribute	: "EnableDisclaimer"
        /// Values				: true/false
        /// </summary>
        public bool EnableDisclaimer
        {
            get
            {
                string tmp = GetExtendedAttribute("EnableDisclaimer");
                return !string.IsNullOrEmpty(tmp) && bool.Parse(tmp);
            }
            set { this.SetExtendedAttribute("EnableDisclaimer", value.ToString()); }
        }

        /// <summary>
        /// Extended Attribute	: "RestrictedFileExtensions"
        /// Values				: Comma seperated list of restricted file extensions
        /// </summary>
        public string RestrictedFileExtensions
        {
            // A missing attribute becomes an empty string. Dots, pipes and whitespace are then
            // stripped, so " .exe, .dll" is returned as "exe,dll".
            get { return badextensionchars.Replace(GetExtendedAttribute("RestrictedFileExtensions") ?? "", ""); }
            set { this.SetExtendedAttribute("RestrictedFileExtensions", value); }
        }

        /// <summary>
        /// Extended Attribute	: "AllowedFileExtensions"
        /// Values				: Comma seperated list of allowed file extensions
        /// </summary>
        public string AllowedFileExtensions
        {
            get { return badextensionchars.Replace(GetExtendedAttribute("AllowedFileExtensions") ?? "", ""); }
            set { this.SetExtendedAttribute("AllowedFileExtensions", value); }
        }

        /// <summary>
        /// Extended Attribute	: "EnableExternalLinks"
        /// Values				: true/false
        /// </summary>
        public bool EnableExternalLinks
        {
            get
            {
                string tmp = GetExtendedAttribute("EnableExternalLinks");
                return !string.IsNullOrEmpty(tmp) ? bool.Parse(tmp) : true;
            }
            set { this.SetExtendedAttribute("EnableExternalLinks", value.ToString()); }
        }

        /// <summary>
        /// The character class matches dots, whitespace and pipe characters. Removing pipes keeps a
        /// stored value from adding its own alternatives once commas are turned into pipes below.
        /// </summary>
        private static Regex badextensionchars = new Regex("[\\.|\\s|\\|]*", RegexOptions.Compiled);

        /// <summary>
        /// The {0} slot receives pipe-separated extensions. For example, "exe|dll" gives
        /// ^.+\.(?:exe|dll)$, which requires at least one character before the final dot.
        /// </summary>
        private static readonly string FileExtensionBasePattern = "^.+\\.(?:{0})$";

        /// <summary>
        /// Built lazily by IsFilenameValid from the extension lists as they stand on first use,
        /// then reused for every later call on the same instance.
        /// </summary>
        private Regex _restrictedFileExtensionPattern, _allowedFileExtensionPattern;

        /// <summary>
        /// The restricted list is checked first and wins: a name matching it is rejected even if it
        /// is also allowed. An empty allowed list accepts every name that is not restricted. For
        /// example, with restricted "exe" and allowed "zip,pdf", "a.EXE" is rejected (case is
        /// ignored), "b.txt" fails the allowed check, and "c.pdf" passes.
        /// </summary>
        public bool IsFilenameValid(string fileName)
        {
            if (!Globals.IsNullorEmpty(this.RestrictedFileExtensions))
            {
                if ( this._restrictedFileExtensionPattern == null )
                {
                    this._restrictedFileExtensionPattern = new Regex(
                        string.Format( Folder.FileExtensionBasePattern, this.RestrictedFileExtensions.Replace( ',', '|' ) ),
                        RegexOptions.IgnoreCase | RegexOptions.CultureInvariant );
                }
                
                // A match on any restricted extension rejects the name at once, so the allowed
                // list is never consulted.
                if ( this._restrictedFileExtensionPattern.IsMatch( fileName ) )
                    return false;
            }   

            if (!Globals.IsNullorEmpty(this.AllowedFileExtensions))
            {
                if ( this._allowedFileExtensionPattern == null )
                {
                    this._allowedFileExtensionPattern = new Regex(
                        string.Format( Folder.FileExtensionBasePattern, this.AllowedFileExtensions.Replace( ',', '|' ) ),
                        RegexOptions.IgnoreCase | RegexOptions.CultureInvariant );
                }

                // With an allowed list present, a name must end in one of its extensions. A name
                // with no dot, such as "readme", always fails here.
                if ( !this._allowedFileExtensionPattern.IsMatch( fileName ) )
                    return false;
            }

            return true;
        }

        public override string Url
        {
            get
            {
                // The folder URL is built from its application key, not from its numeric section
                // ID.
                return FileGalleryUrls.Instance().ViewFolder(base.ApplicationKey);
            }
        }
    }
}
