/*
 * Identifies a site to run search jobs against, either by settings ID or by application name and
 * site URL. LoadSiteSettings fills in whichever half is missing. A non-empty SiteUrl takes
 * precedence: a context is created from it and its SettingsID is copied back. Otherwise the site
 * settings are loaded by ID, their name and URL are copied, and then the context is created.
 */
using System;
using CommunityServer.Components;

namespace CommunityServer.Enterprise.Search
{
    public class JobSite
    {
        public bool HasSettingsID
        {
            get
            {
                // The default of -1 means unset, so a settings ID of 0 counts as set.
                return SettingsID > -1;
            }
        }

        public bool HasSiteUrl
        {
            get
            {
                return SiteUrl.Length > 0;
            }
        }

        public string SiteUrl = string.Empty;
        public string AppName = "";
        public int SettingsID =- 1;

        public JobSite(int settingsID)
        {
            SettingsID = settingsID;
        }

        public JobSite(string appName, string siteUrl)
        {
            AppName = appName;
            SiteUrl = siteUrl;
        }

        public void LoadSiteSettings()
        {
            if (HasSiteUrl)
            {
                CSContext ctxt = CSContext.Create(new Uri("http://" + SiteUrl), SiteUrl);
                SettingsID = ctxt.SettingsID;
                SiteSettingsManager.GetSiteSettings(SiteUrl, true);
            }
            else
            {
                SiteSettings site = SiteSettingsManager.GetSiteSettings(SettingsID);
                AppName = site.ApplicationName;
                SiteUrl = site.SiteUrl;
                CSContext.Create(new Uri("http://" + SiteUrl), SiteUrl);
                
            }
        }
    }
}
