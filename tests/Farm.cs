/*
 * Builds a fresh in-memory site collection for each instance and sets it as the current SPContext.
 * The site collection has a top-level web and a "projects" sub-web, each with a document library
 * carrying a _dlc_DocId text column. Tests then add entries to the settings page's config list
 * with AddConfig and make folders typed as document sets with AddDocSet. Call reaches the private
 * instance methods under test by reflection. SPContext.Current and the provider table in
 * DocumentId are static, so the assembly attribute below runs the tests one at a time to keep
 * farms from seeing each other's context.
 */
using System;
using System.Reflection;
using Lorlevo.SPS2010.Features;
using Microsoft.SharePoint;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Lorlevo.SPS2010.Features.Tests
{
    // a stand-in site collection: a top-level site with a library, a sub-site "projects" with a library
    class Farm
    {
        /// <summary>
        /// AddDocSet appends "00" and 32 hex digits to this, giving items whose content type ID is
        /// derived from it; tests pass it both as the set's type and as the config entry's
        /// ContentTypeID.
        /// </summary>
        public const string sc_DocSetType = "0x0120D520" + "00AB";
        public SPSite oSite;
        public SPWeb oSub;
        public SPList oRootDocs, oSubDocs;

        public Farm()
        {
            oSite = SPSite.Add("http://farm" + Guid.NewGuid().ToString("N").Substring(0, 8), "Root");
            oSub = oSite.RootWeb.Webs.Add("projects", "Projects");
            oRootDocs = Library(oSite.RootWeb);
            oSubDocs = Library(oSub);
            // Set last, once both webs and libraries exist, so code that reads the current context
            // finds this farm's root web.
            SPContext.Current = SPContext.GetContext(oSite.RootWeb);
        }

        static SPList Library(SPWeb oWeb)
        {
            // Lists.Add returns the new list's Guid, which the indexer then resolves to the list.
            // The _dlc_DocId column holds an item's existing Document ID, which the provider keeps
            // and which fills {{DOCSETID}} for document sets.
            SPList oList = oWeb.Lists[oWeb.Lists.Add("Shared Documents", "", SPListTemplateType.DocumentLibrary)];
            oList.Fields.Add("_dlc_DocId", SPFieldType.Text, false);
            return oList;
        }

        // the config list, made by the settings page's own CreateList
        public SPList ConfigList()
        {
            // Called anew on every use (AddConfig calls it once per entry), so tests depend on
            // CreateList handing back the existing list after the first call.
            return (SPList)Call(new LorlevoAutoNumConfig(), "CreateList");
        }

        public SPListItem AddConfig(string sScope, string sFormat, string sUseFor = "All", string sContentTypeId = "All")
        {
            SPListItem oItem = ConfigList().Items.Add();
            // SharePoint stores URL values as an "address, description" pair; the scope goes in
            // both halves, and the settings grid shows only the part before ", ".
            oItem["URL"] = sScope + ", " + sScope;
            oItem["ConfigurationFor"] = "Document ID";
            oItem["UseFor"] = sUseFor;
            oItem["ContentTypeID"] = sContentTypeId;
            oItem["Format"] = sFormat;
            // Defaults that most tests keep: the counter starts at 1, there is no zero padding, no
            // reset, and a four-digit year. Tests that need other values overwrite them and call
            // Update again.
            oItem["Counter"] = 1;
            oItem["MinLength"] = 0;
            oItem["Counter Reset"] = "Never";
            oItem["YearDigits"] = 4;
            oItem.Update();
            return oItem;
        }

        // a document set of the content type sType (an item's id: the site type's id, "00", 32 hex digits)
        public static SPListItem AddDocSet(SPList oList, string sName, string sType)
        {
            SPListItem oSet = oList.Items.Add("", SPFileSystemObjectType.Folder, sName);
            // For example, sType "0x0120D52000AB" gives "0x0120D52000AB00" followed by an
            // upper-case GUID without dashes.
            oSet.ContentTypeId = new SPContentTypeId(sType + "00" + Guid.NewGuid().ToString("N").ToUpper());
            return oSet;
        }

        public static object Call(object oTarget, string sMethod, params object[] aArgs)
        {
            try
            {
                // Instance | NonPublic finds only non-public instance methods, so a public or
                // static sMethod gives null from GetMethod and Invoke then throws
                // NullReferenceException. A method name with overloads throws
                // AmbiguousMatchException.
                return oTarget.GetType().GetMethod(sMethod, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(oTarget, aArgs);
            }
            catch (TargetInvocationException oE)
            {
                // Unwraps reflection's wrapper so a test sees the invoked method's own exception
                // type.
                throw oE.InnerException;
            }
        }
    }
}
