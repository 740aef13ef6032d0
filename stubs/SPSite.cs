// Stand-in for SharePoint 2010's site collection, site, request context, security and feature types
// (Microsoft.SharePoint.dll): a plain in-memory model that lets the Lorlevo code run. Not SharePoint.
using System;
using System.Collections.Generic;
using System.IO;

namespace Microsoft.SharePoint
{
    /// <summary>
    /// Keeps each site collection made by Add in a static list that is locked on every use. The URL
    /// and Guid constructors copy the fields of the collection they find, so many SPSite objects
    /// share one RootWeb and its sites, lists and items. A URL resolves to the collection on the
    /// same host with the longest path that holds it.
    /// </summary>
    public class SPSite : IDisposable
    {
        static readonly List<SPSite> s_Sites = new List<SPSite>();
        string m_sOpenPath;

        public Guid ID { get; private set; }
        public string Url { get; private set; }
        public string ServerRelativeUrl { get; private set; }
        public SPWeb RootWeb { get; private set; }

        SPSite()
        {
        }

        // stand-in only: creates a site collection at sUrl ("http://host[/path]") with its top-level site
        public static SPSite Add(string sUrl, string sTitle)
        {
            SPSite oSite = new SPSite();
            oSite.ID = Guid.NewGuid();
            oSite.Url = sUrl.TrimEnd('/');
            oSite.ServerRelativeUrl = "/" + new Uri(sUrl).AbsolutePath.Trim('/');
            oSite.m_sOpenPath = oSite.ServerRelativeUrl;
            oSite.RootWeb = new SPWeb(oSite, null, oSite.ServerRelativeUrl, sTitle);
            lock (s_Sites) s_Sites.Add(oSite);
            return oSite;
        }

        // the site collection that holds the absolute or server-relative URL
        public SPSite(string requestUrl)
        {
            m_sOpenPath = PathOf(requestUrl);
            string sHost = requestUrl.StartsWith("/") ? null : new Uri(requestUrl).GetLeftPart(UriPartial.Authority);
            SPSite oFound = null;
            lock (s_Sites)
            {
                foreach (SPSite oSite in s_Sites)
                {
                    if (sHost != null && !sHost.Equals(new Uri(oSite.Url).GetLeftPart(UriPartial.Authority), StringComparison.OrdinalIgnoreCase)) continue;
                    if (IsUnder(m_sOpenPath, oSite.ServerRelativeUrl) && (oFound == null || oSite.ServerRelativeUrl.Length > oFound.ServerRelativeUrl.Length)) oFound = oSite;
                }
            }
            CopyFrom(oFound, requestUrl);
        }

        public SPSite(Guid id)
        {
            lock (s_Sites) CopyFrom(s_Sites.Find(s => s.ID == id), id.ToString());
            m_sOpenPath = ServerRelativeUrl;
        }

        void CopyFrom(SPSite oSite, string sRequested)
        {
            if (oSite == null) throw new FileNotFoundException("The site " + sRequested + " could not be found.");
            ID = oSite.ID; Url = oSite.Url; ServerRelativeUrl = oSite.ServerRelativeUrl; RootWeb = oSite.RootWeb;
        }

        // the deepest site whose URL the URL given to the constructor starts with
        public SPWeb OpenWeb()
        {
            SPWeb oWeb = RootWeb;
            for (SPWeb oSub = oWeb; oSub != null; )
            {
                oWeb = oSub;
                oSub = oWeb.Webs.Find(w => IsUnder(m_sOpenPath, w.ServerRelativeUrl));
            }
            return oWeb;
        }

        public SPWeb OpenWeb(Guid gWebId)
        {
            SPWeb oWeb = RootWeb.Find(gWebId);
            if (oWeb == null) throw new FileNotFoundException("The site " + gWebId + " could not be found.");
            return oWeb;
        }

        /// <summary>
        /// Does nothing here, unlike SharePoint, which frees the resources the object holds.
        /// </summary>
        public void Dispose()
        {
        }

        // the server-relative path of an absolute or server-relative URL
        internal static string PathOf(string sUrl)
        {
            return sUrl.StartsWith("/") ? sUrl : Uri.UnescapeDataString(new Uri(sUrl).AbsolutePath);
        }

        internal static bool IsUnder(string sPath, string sParent)
        {
            sParent = sParent.TrimEnd('/');
            return sParent == "" || sPath.Equals(sParent, StringComparison.OrdinalIgnoreCase) || sPath.StartsWith(sParent + "/", StringComparison.OrdinalIgnoreCase);
        }
    }

    public class SPWeb : IDisposable
    {
        readonly SPWeb m_oParent;

        public Guid ID { get; private set; }
        public string Title { get; set; }
        public string ServerRelativeUrl { get; private set; }
        public SPSite Site { get; private set; }
        public SPListCollection Lists { get; private set; }
        public SPWebCollection Webs { get; private set; }
        public SPContentTypeCollection ContentTypes { get; private set; }
        public SPRegionalSettings RegionalSettings { get; private set; }
        public bool AllowUnsafeUpdates { get; set; }

        internal SPWeb(SPSite oSite, SPWeb oParent, string sUrl, string sTitle)
        {
            ID = Guid.NewGuid();
            Site = oSite; m_oParent = oParent; ServerRelativeUrl = sUrl; Title = sTitle;
            Lists = new SPListCollection(this);
            Webs = new SPWebCollection(this);
            ContentTypes = new SPContentTypeCollection();
            RegionalSettings = new SPRegionalSettings();
        }

        // the content types of this site and of the sites above it
        public SPContentTypeCollection AvailableContentTypes
        {
            get
            {
                SPContentTypeCollection oTypes = new SPContentTypeCollection();
                for (SPWeb oWeb = this; oWeb != null; oWeb = oWeb.m_oParent) oTypes.AddRange(oWeb.ContentTypes);
                return oTypes;
            }
        }

        // the list whose root folder holds the absolute or server-relative URL
        public SPList GetList(string strUrl)
        {
            string sPath = SPSite.PathOf(strUrl);
            SPList oList = Lists.Find(l => SPSite.IsUnder(sPath, l.RootFolder.ServerRelativeUrl));
            if (oList == null) throw new FileNotFoundException("The list " + strUrl + " could not be found.");
            return oList;
        }

        internal SPWeb Find(Guid gWebId)
        {
            if (ID == gWebId) return this;
            foreach (SPWeb oSub in Webs)
            {
                SPWeb oWeb = oSub.Find(gWebId);
                if (oWeb != null) return oWeb;
            }
            return null;
        }

        internal string Combine(string sLeaf)
        {
            return ServerRelativeUrl.TrimEnd('/') + "/" + sLeaf;
        }

        /// <summary>
        /// Does nothing here either, unlike SharePoint, which frees the web's resources.
        /// </summary>
        public void Dispose()
        {
        }

        public class SPWebCollection : List<SPWeb>
        {
            readonly SPWeb m_oWeb;

            internal SPWebCollection(SPWeb oWeb)
            {
                m_oWeb = oWeb;
            }

            // stand-in only: creates a sub-site at the URL relative to its parent
            public SPWeb Add(string strWebUrl, string strTitle)
            {
                SPWeb oWeb = new SPWeb(m_oWeb.Site, m_oWeb, m_oWeb.Combine(strWebUrl), strTitle);
                Add(oWeb);
                return oWeb;
            }
        }
    }

    public class SPRegionalSettings
    {
        public bool IsRightToLeft { get; set; }
    }

    public class SPContext
    {
        public SPSite Site { get; private set; }
        public SPWeb Web { get; private set; }

        // stand-in only: SharePoint sets this from the request; here the host sets it
        public static SPContext Current { get; set; }

        public static SPContext GetContext(SPWeb web)
        {
            return new SPContext { Site = web.Site, Web = web };
        }
    }

    public static class SPSecurity
    {
        public delegate void CodeToRunElevated();

        /// <summary>
        /// Just calls the code under the current identity, where SharePoint runs it as the
        /// application pool account.
        /// </summary>
        public static void RunWithElevatedPrivileges(CodeToRunElevated secureCode)
        {
            secureCode();
        }
    }

    public abstract class SPFeatureReceiver
    {
        public virtual void FeatureDeactivating(SPFeatureReceiverProperties properties)
        {
        }

        public virtual void FeatureUninstalling(SPFeatureReceiverProperties properties)
        {
        }
    }

    public class SPFeatureReceiverProperties
    {
        public SPFeature Feature { get; set; }
    }

    public class SPFeature
    {
        public object Parent { get; set; }
    }
}
