// Stand-in for SharePoint Server 2010's Document ID API (Microsoft.Office.DocumentManagement.dll):
// each site's provider, kept in memory. Not SharePoint.
using System;
using System.Collections.Generic;
using Microsoft.SharePoint;

namespace Microsoft.Office.DocumentManagement
{
    public abstract class DocumentIdProvider
    {
        public abstract string GenerateDocumentId(SPListItem listItem);
        public abstract string[] GetDocumentUrlsById(SPSite site, string documentId);
        public abstract string GetSampleDocumentIdText(SPSite site);
        public abstract bool DoCustomSearchBeforeDefaultSearch { get; }
    }

    public static class DocumentId
    {
        static readonly Dictionary<Guid, DocumentIdProvider> s_Providers = new Dictionary<Guid, DocumentIdProvider>();

        // the site's provider, else SharePoint's default one
        public static DocumentIdProvider GetProvider(SPSite site)
        {
            DocumentIdProvider oProvider;
            lock (s_Providers)
                return s_Providers.TryGetValue(site.ID, out oProvider) ? oProvider : new DefaultDocumentIdProvider();
        }

        public static void SetProvider(SPSite site, DocumentIdProvider provider)
        {
            lock (s_Providers) s_Providers[site.ID] = provider;
        }

        public static void SetDefaultProvider(SPSite site)
        {
            lock (s_Providers) s_Providers.Remove(site.ID);
        }
    }

    // SharePoint's own provider: "<list>-<item>"
    class DefaultDocumentIdProvider : DocumentIdProvider
    {
        public override string GenerateDocumentId(SPListItem listItem)
        {
            // An ID here is the list GUID's first eight hex digits, a dash and the item ID;
            // SharePoint's own default format differs.
            return listItem.ParentList.ID.ToString("N").Substring(0, 8).ToUpperInvariant() + "-" + listItem.ID;
        }

        public override string[] GetDocumentUrlsById(SPSite site, string documentId)
        {
            return new string[] { };
        }

        public override string GetSampleDocumentIdText(SPSite site)
        {
            return "ABCDEFGH-1";
        }

        public override bool DoCustomSearchBeforeDefaultSearch
        {
            get { return false; }
        }
    }
}
