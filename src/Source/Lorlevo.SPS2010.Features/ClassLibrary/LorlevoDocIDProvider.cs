/*
 * Produces SharePoint Document IDs from templates kept in a configuration list on the site
 * collection's root web. GenerateDocumentId returns an item's existing ID if it has one, checks
 * the license, then runs GetID elevated. GetID collects the configuration items whose URL scope is
 * a prefix of the item's URL and ranks them by scope length. It then asks GetAdminItem for a match
 * from the most specific rank down. The chosen Format string has its tokens replaced by a counter,
 * date parts and the names of the site, list, folder and parent document set, and counters are
 * saved on the configuration item or the parent document set.
 */
using System;
using Microsoft.SharePoint;
using Microsoft.Office.DocumentManagement;
using System.Collections.Generic;

namespace Lorlevo.SPS2010.Features

{
    public class LorlevoDocIDProvider : DocumentIdProvider
    {

        public override string GenerateDocumentId(SPListItem listItem)
        {
            bool bTrial = true;
            bool bTrialExpired = true;
            // An error while reading the existing ID field is ignored, and a new ID is generated.
            try
            {
                SPField docIdfld = listItem.Fields.GetFieldByInternalName("_dlc_DocId");
                if (listItem[docIdfld.Id] != null) //if id already exists - return it
                {
                    return docIdfld.GetFieldValueAsText(listItem[docIdfld.Id]);
                }
            }
            catch { }
            Guid currentSiteID = listItem.Web.Site.ID;
            // CheckLicense sets both flags on every path, so their initial true values never
            // survive; only an expired trial returns null and leaves the item without an ID.
            globfunc.CheckLicense(ref bTrial, ref bTrialExpired);
            if (bTrial && bTrialExpired)
            {
                return null;
            }

            string sResult = "";
            // The result of the elevated call is copied out through sResult.
            Microsoft.SharePoint.SPSecurity.RunWithElevatedPrivileges(delegate ()
            {
                sResult = GetID(listItem, currentSiteID);
            });
            return sResult;
        }




        /// <summary>
        /// Returns the counter value to use for this ID and applies any period reset to the
        /// configuration item; the caller saves the value plus one. A missing or non-numeric
        /// Counter gives 0, which later yields an empty counter token.
        /// </summary>
        int GetCounter(SPListItem admItem)
        {
            int i = 0;
            try
            {
                i = Convert.ToInt32(admItem["Counter"].ToString());
            }
            catch
            {
                return 0;
            }

            if (admItem["Counter Reset"] != null)
            {
                if (admItem["Counter Reset"].ToString().ToLower() != "never")
                {
                    // When a reset period is set but no reset date exists yet, the date is stamped
                    // now and numbering starts at 1.
                    if (admItem["Last Reset Date"] == null)
                    {
                        admItem["Last Reset Date"] = DateTime.Now; 
                        return 1;
                    }
                    DateTime last = Convert.ToDateTime(admItem["Last Reset Date"]);
                    // Each period compares only its own date component: for "each month", a last
                    // reset in March and a current date in April restart at 1 and restamp the
                    // date. Any other period text keeps the stored counter.
                    switch (admItem["Counter Reset"].ToString().ToLower())
                    {
                        case "each day":
                            if (DateTime.Now.Day != last.Day) { i = 1; admItem["Last Reset Date"] = DateTime.Now; }
                            break;
                        case "each month":
                            if (DateTime.Now.Month != last.Month) { i = 1; admItem["Last Reset Date"] = DateTime.Now; }
                            break;
                        case "each year":
                            if (DateTime.Now.Year != last.Year) { i = 1; admItem["Last Reset Date"] = DateTime.Now; }
                            break;
                    }
                }


            }
            return i;

        }


        /// <summary>
        /// Builds the ID text for listItem. It returns null when no configuration applies or when
        /// any step throws.
        /// </summary>
        string GetID(SPListItem listItem, Guid currentSiteID)
        {

            string result = "";
            int iCounter = 1;
            int iMinLength = 0;
            int iYearLength = 2;


            SPList admLibrary = null;
            SPListItem admItem = null;
            int iMaxLength = 0;
            
            try
            {

                // For example, web "/sites/a" and item URL "Docs/x.docx" give
                // "/sites/a/Docs/x.docx", which is matched against each configuration's scope.
                string sListItemURL = listItem.Web.ServerRelativeUrl.TrimEnd('/') + "/" + listItem.Url;

                // Serializes calls on this provider instance so that reading and incrementing a
                // counter happen as one step.
                lock (this)
                {
                    using (SPSite site = new SPSite(currentSiteID))
                    {
                        using (SPWeb web = site.RootWeb)
                        {
                            //get administrative library
                            try
                            {
                                // A missing configuration list ends generation with null.
                                admLibrary = web.Lists[globfunc.sConfigName];
                            }
                            catch (Exception) { return null; }
                            if (admLibrary == null) { return null; }

                            //find matching configurations
                            List<AdministrativeItem> AdmItems = new List<AdministrativeItem>(1);
                            foreach (SPListItem admConfig in admLibrary.Items)
                            {
                                // Items with an empty ConfigurationFor count as Document ID
                                // configurations.
                                if (admConfig["ConfigurationFor"] != null && admConfig["ConfigurationFor"].ToString() != globfunc.sc_DocID) continue;
                                string cURL = "";
                                string sURL = admConfig["URL"].ToString();
                                int n = sURL.IndexOf(',');
                                // The URL column holds "address, description"; only the address
                                // part is kept, lower-cased.
                                if (n > 0) cURL = sURL.Substring(0, n).ToLower(); else cURL = sURL.ToLower();
                                int nFind = cURL.IndexOf("/", Math.Min(9, cURL.Length));
                                if (nFind < 0) continue; // no path after the host, e.g. an empty scope
                                cURL = cURL.Substring(nFind);
                                if (sListItemURL.ToLower().StartsWith(cURL))
                                {
                                    //matched entry found
                                    AdministrativeItem item = new AdministrativeItem();
                                    item.item = admConfig;
                                    item.GroupLength = cURL.Length;
                                    AdmItems.Add(item);
                                }
                            }

                            if (AdmItems.Count == 0) { return null; }

                            AdmItems.Sort();

                            int currGroup = 0;
                            // Replaces each length with a rank: equal lengths share a rank and
                            // each longer length adds one. Lengths 8, 8, 14 become ranks 0, 0, 1
                            // and leave iMaxLength at 1, the most specific rank.
                            for (int i = 0; i < AdmItems.Count; i++)
                            {
                                if (currGroup == 0) currGroup = AdmItems[i].GroupLength;
                                else
                                {
                                    if (AdmItems[i].GroupLength > currGroup)
                                    {
                                        currGroup = AdmItems[i].GroupLength;
                                        iMaxLength++;
                                    }
                                }
                                AdmItems[i].GroupLength = iMaxLength;
                            }


                            // Tries the most specific rank first and falls back to broader ranks
                            // until one yields a configuration.
                            while (iMaxLength >= 0)
                            {
                                admItem = GetAdminItem(AdmItems, iMaxLength, listItem);
                                
                                if (admItem != null)
                                {
                                    break;
                                }
                                iMaxLength--;
                            }
                            if (admItem == null) { return null; }

                            result = admItem["Format"].ToString();
                            try
                            {
                                // Convert.ToInt32 turns a null YearDigits into 0. Only a value of
                                // 2 shortens the year, so 0, 4 and the fallback 4 all give four
                                // digits.
                                iYearLength = Convert.ToInt32(admItem["YearDigits"]);
                            }
                            catch
                            {
                                iYearLength = 4;
                            }

                            if (result.Contains(@"{{COUNTER}}"))
                            {
                                if (admItem["MinLength"] != null) iMinLength = Convert.ToInt32(admItem["MinLength"]);
                                // For documents in document sets, each set keeps its own count in
                                // a hidden "_ws_counter" number field on the parent set, created
                                // on first use; 0x0120D520 is the Document Set content type
                                // prefix. A document outside a set gets counter 0, which yields an
                                // empty token.
                                if (admItem["UseFor"].ToString() == globfunc.sc_InDocSet)
                                {
                                    if (listItem.File != null && listItem.File.ParentFolder != null && listItem.File.ParentFolder.Item != null && listItem.File.ParentFolder.Item.ContentTypeId.ToString().StartsWith("0x0120D520"))
                                    {
                                        SPListItem docSetItem = site.OpenWeb(listItem.Web.ID).Lists[listItem.ParentList.ID].GetItemById(listItem.File.ParentFolder.Item.ID); // elevated
                                        docSetItem.Web.AllowUnsafeUpdates = true;
                                        if (!docSetItem.Fields.ContainsField("_ws_counter"))
                                        {
                                            docSetItem.Fields.Add("_ws_counter", SPFieldType.Number, false);
                                            docSetItem.SystemUpdate();

                                            SPField fld = docSetItem.Fields["_ws_counter"];
                                            fld.Hidden = true;
                                            fld.Update();
                                        }


                                        // The first document in a set gets 1 and stores 1. Later
                                        // documents get the stored value plus one: stored 4 gives
                                        // 5 and stores 5.
                                        if (docSetItem["_ws_counter"] == null)
                                        {
                                            docSetItem["_ws_counter"] = 1;
                                            iCounter = 1;
                                        }
                                        else
                                        {
                                            iCounter = Convert.ToInt32(docSetItem["_ws_counter"]) + 1;
                                            docSetItem["_ws_counter"] = iCounter;

                                        }
                                        docSetItem.SystemUpdate();
                                    }
                                    else iCounter = 0;
                                }
                                else
                                {
                                    // Otherwise one counter on the configuration item serves all
                                    // matching items. If GetCounter returns 41, the ID uses 41 and
                                    // 42 is saved for the next call.
                                    web.AllowUnsafeUpdates = true;
                                    iCounter = GetCounter(admItem);
                                    admItem["Counter"] = iCounter + 1;
                                    admItem.SystemUpdate();
                                }
                            }
                        }
                    }
                }

                string scounter = "";
                // A counter of 0 leaves the token empty. Any other value is left-padded with zeros
                // to MinLength: 7 with MinLength 4 gives "0007".
                if (iCounter != 0)
                {
                    scounter = iCounter.ToString();
                    while (scounter.Length < iMinLength)
                    {
                        scounter = "0" + scounter;
                    }
                }

                // Month and day are always two digits, such as "03", and come from the server's
                // local time.
                string month = DateTime.Now.Month.ToString();
                if (month.Length < 2) month = "0" + month;
                string day = DateTime.Now.Day.ToString();
                if (day.Length < 2) day = "0" + day;
                string year = DateTime.Now.Year.ToString();
                if (iYearLength == 2) year = year.Substring(2);


                string sSite = "";
                if (result.Contains("{{SITENAME}}"))
                {
                    sSite = listItem.Web.Title;
                }

                string sList = "";
                if (result.Contains("{{LISTNAME}}"))
                {
                    sList = listItem.ParentList.Title;
                }

                string sFolder = "";
                if (result.Contains("{{FOLDERNAME}}"))
                {
                    if (listItem.File != null && listItem.File.ParentFolder != null) sFolder = listItem.File.ParentFolder.Name;
                }

                string sDocsetDocID = "";
                string sDocsetTitle = "";
                // Any document inside a document set takes that set's Document ID and title for
                // the DOCSETID and DOCSETTITLE tokens. A set without an ID leaves DOCSETID empty.
                if (listItem.File != null && listItem.File.ParentFolder != null && listItem.File.ParentFolder.Item != null && listItem.File.ParentFolder.Item.ContentTypeId.ToString().StartsWith("0x0120D520")) 
                {
                    SPListItem docSetItem = listItem.File.ParentFolder.Item;
                    try
                    {
                        sDocsetDocID = docSetItem["_dlc_DocId"].ToString();
                    }
                    catch
                    {
                    }

                    sDocsetTitle = docSetItem.Title;
                }


                string sCustom = "";

                // Tokens missing from the format are simply not found; {{CUSTOM}} always becomes
                // empty.
                string sIDString = result.Replace(@"{{COUNTER}}", scounter).Replace(@"{{YEAR}}", year).Replace(@"{{MONTH}}", month).Replace(@"{{DAY}}", day);
                sIDString = sIDString.Replace(@"{{SITENAME}}", sSite).Replace(@"{{LISTNAME}}", sList).Replace(@"{{FOLDERNAME}}", sFolder).Replace(@"{{DOCSETID}}", sDocsetDocID).Replace(@"{{DOCSETTITLE}}", sDocsetTitle).Replace(@"{{CUSTOM}}", sCustom);


                return sIDString;
            }
            catch (Exception)
            {
            }

            return null;
        }




        /// <summary>
        /// Picks a configuration among those at rank currentGroup. A document set item first looks
        /// for a "Document Set" configuration whose ContentTypeID equals its content type or that
        /// type's parent. Any item inside a document set then looks for a "Documents in Document
        /// Set" configuration, matched the same way against the set's content type. Last comes the
        /// first configuration with UseFor "All", and null means this rank has no match.
        /// </summary>
        SPListItem GetAdminItem(List<AdministrativeItem> admItems, int currentGroup, SPListItem listItem)
        {

            bool IsDocSet = listItem.ContentTypeId.ToString().StartsWith("0x0120D520");

            if (IsDocSet)
            {
                SPListItem defItem = null;

                foreach (AdministrativeItem adm in admItems)
                {
                    if (adm.GroupLength != currentGroup) continue;

                    SPListItem cfgItem = adm.item;

                    if (cfgItem["UseFor"].ToString() == globfunc.sc_DocSet)
                    {
                        string sContentType = listItem.ContentTypeId.ToString();
                        string sPContentType = "";
                        // A child content type ID is its parent's ID plus "00" and a 32-digit
                        // GUID, so removing the last 34 characters gives the parent ID. Shorter
                        // IDs leave it empty.
                        if (sContentType.Length > 34)
                            sPContentType = sContentType.Substring(0, sContentType.Length - 34);
                        
                        
                        // An exact or parent match wins at once. A ContentTypeID of "All" is only
                        // remembered as a fallback, and the last one seen is kept.
                        if (cfgItem["ContentTypeID"].ToString() == sContentType || cfgItem["ContentTypeID"].ToString()== sPContentType)
                        {
                            defItem = cfgItem;
                            break;
                        }
                        else if (cfgItem["ContentTypeID"].ToString() == "All") defItem = cfgItem;
                    }
                }
                if (defItem != null) return defItem;
            }
            {
                // This block runs for every item, including a document set that found no document
                // set configuration.
                bool IsInSet = listItem.File != null && listItem.File.ParentFolder != null && listItem.File.ParentFolder.Item != null && listItem.File.ParentFolder.Item.ContentTypeId.ToString().StartsWith("0x0120D520");
                if (IsInSet)
                {
                    string sContentType = listItem.File.ParentFolder.Item.ContentTypeId.ToString();
                    string sPContentType = "";
                    if (sContentType.Length > 34) sPContentType = sContentType.Substring(0, sContentType.Length - 34);
                    SPListItem defItem = null;
                   
                    foreach (AdministrativeItem adm in admItems)
                    {
                        if (adm.GroupLength != currentGroup) continue;
                        
                        SPListItem cfgItem = adm.item;

                        if (cfgItem["UseFor"].ToString() == globfunc.sc_InDocSet)
                        {
                            if (sContentType == cfgItem["ContentTypeID"].ToString() || sPContentType == cfgItem["ContentTypeID"].ToString())
                            {
                                defItem = cfgItem;
                                break;
                            }
                            else if (cfgItem["ContentTypeID"].ToString() == "All") defItem = cfgItem;
                        }
                    }
                    if (defItem != null) return defItem;
                }
            }

            foreach (AdministrativeItem adm in admItems)
            {
                if (adm.GroupLength != currentGroup) continue;
                
                SPListItem cfgItem = adm.item;

                if (cfgItem["UseFor"].ToString() == "All")
                {
                    return cfgItem;
                }
            }
            return null;  //failure
        }


        /// <summary>
        /// Returns no URLs for any ID, so this provider resolves no IDs itself.
        /// </summary>
        public override string[] GetDocumentUrlsById(SPSite site, string documentId)
        {
            return new string[] { };
        }

        public override string GetSampleDocumentIdText(SPSite site)
        {
            return @"ID";
        }


        public override bool DoCustomSearchBeforeDefaultSearch
        {
            get
            {
                return false;
            }
        }


        /// <summary>
        /// Pairs a configuration item with a sort key. GroupLength holds the scope path length
        /// until GetID turns it into a rank.
        /// </summary>
        private class AdministrativeItem : IComparable<AdministrativeItem>
        {
            public SPListItem item;
            public int GroupLength;

            public int CompareTo(AdministrativeItem itm)
            {
                return GroupLength.CompareTo(itm.GroupLength);
            }
        }


    }
}
