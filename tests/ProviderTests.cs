/*
 * Tests LorlevoDocIDProvider against a new Farm. Most tests call its private GetID(item, site ID)
 * directly, which skips the licence check that GenerateDocumentId applies. With no licence file
 * present, that check reports an expired trial: a new document gets null, and a document that
 * already has a _dlc_DocId keeps it. The other tests trace how entries are chosen by scope, by
 * kind of item and by content type, how format tokens are filled, and where each counter is stored
 * and reset.
 */
using System;
using Microsoft.SharePoint;
using Xunit;

namespace Lorlevo.SPS2010.Features.Tests
{
    // the provider behind the licence check (its private GetID), and the licence check in front of it
    public class ProviderTests
    {
        /// <summary>
        /// xUnit creates a new instance of the class for each test, so every test starts with an
        /// empty farm and a new provider.
        /// </summary>
        readonly Farm oFarm = new Farm();
        readonly LorlevoDocIDProvider oProvider = new LorlevoDocIDProvider();

        string GetID(SPListItem oDoc)
        {
            // The cast assumes GetID returns a string; a null result passes through as null.
            return (string)Farm.Call(oProvider, "GetID", oDoc, oFarm.oSite.ID);
        }

        [Fact]
        public void NoLicenceFileIsAnExpiredTrialAndGivesNoNewId()
        {
            bool bTrial = false, bTrialExpired = false;
            // CheckLicense reports only through its ref flags; with no licence file both become
            // true.
            globfunc.CheckLicense(ref bTrial, ref bTrialExpired);
            Assert.True(bTrial && bTrialExpired);

            oFarm.AddConfig("/", "{{COUNTER}}");
            SPListItem oDoc = oFarm.oRootDocs.Items.Add("", SPFileSystemObjectType.File, "a.docx");
            // A matching "/" entry exists, so the null here comes from the expired trial rather
            // than from the lookup.
            Assert.Null(oProvider.GenerateDocumentId(oDoc));
            oDoc["_dlc_DocId"] = "KEEP-7";
            Assert.Equal("KEEP-7", oProvider.GenerateDocumentId(oDoc));
        }

        [Fact]
        public void FillsTokensPadsTheCounterAndStoresTheNext()
        {
            SPListItem oConfig = oFarm.AddConfig("/", "D-{{YEAR}}{{MONTH}}{{DAY}}-{{COUNTER}}-{{SITENAME}}-{{LISTNAME}}-{{FOLDERNAME}}{{CUSTOM}}");
            // Worked example: Counter 7 with MinLength 4 gives "0007", and YearDigits 2 makes
            // {{YEAR}} two digits. {{SITENAME}} is the web's title "Projects", {{LISTNAME}} is the
            // library title, and {{FOLDERNAME}} is "F1". {{CUSTOM}} adds nothing.
            oConfig["Counter"] = 7; oConfig["MinLength"] = 4; oConfig["YearDigits"] = 2;
            oConfig.Update();
            oFarm.oSubDocs.Items.Add("", SPFileSystemObjectType.Folder, "F1");
            SPListItem oDoc = oFarm.oSubDocs.Items.Add("/projects/Shared Documents/F1", SPFileSystemObjectType.File, "a.docx");

            // {{YEAR}} with two digits, then {{MONTH}} and {{DAY}}, gives the same text as the
            // yyMMdd pattern.
            string sDate = DateTime.Now.ToString("yyMMdd");
            Assert.Equal("D-" + sDate + "-0007-Projects-Shared Documents-F1", GetID(oDoc));
            // After use, the entry's Counter holds the next value, stored as a double (7 becomes
            // 8.0), so the second call yields 0008.
            Assert.Equal(8.0, oConfig["Counter"]);
            Assert.Equal("D-" + sDate + "-0008-Projects-Shared Documents-F1", GetID(oDoc));
        }

        [Fact]
        public void TheLongestMatchingScopeWinsUnderASubSitesLibrary()
        {
            oFarm.AddConfig("/", "ROOT");
            oFarm.AddConfig("/projects", "SUB");
            oFarm.AddConfig("/projects/Shared Documents", "LIB");
            oFarm.AddConfig("/other", "OTHER");
            // An item in /projects/Shared Documents matches "/", "/projects" and "/projects/Shared
            // Documents", and the longest of these wins, giving LIB. "/other" covers neither
            // library, and a root library item matches only "/".
            oFarm.AddConfig("", "NONE"); // a scope left empty in the edit dialog matches nothing

            Assert.Equal("LIB", GetID(oFarm.oSubDocs.Items.Add("", SPFileSystemObjectType.File, "a.docx")));
            Assert.Equal("ROOT", GetID(oFarm.oRootDocs.Items.Add("", SPFileSystemObjectType.File, "b.docx")));
        }

        [Fact]
        public void NoMatchingEntryOrNoConfigListGivesNull()
        {
            SPListItem oDoc = oFarm.oRootDocs.Items.Add("", SPFileSystemObjectType.File, "a.docx");
            // With no entries at all the result is null. An entry for /projects alone still does
            // not cover the root library.
            Assert.Null(GetID(oDoc));
            oFarm.AddConfig("/projects", "SUB");
            Assert.Null(GetID(oDoc));
        }

        [Fact]
        public void DocumentSetsPickTheirContentTypeThenAllThenTheGeneralEntry()
        {
            // Entries for "Document Set" apply only to document sets. An exact content type match
            // beats "All", and a plain file falls through to the general entry. Set2's type ends
            // in 00CD rather than 00AB, so it takes ANYSET.
            oFarm.AddConfig("/", "SET-{{COUNTER}}", "Document Set", Farm.sc_DocSetType);
            oFarm.AddConfig("/", "ANYSET", "Document Set", "All");
            oFarm.AddConfig("/", "DOC");

            Assert.Equal("SET-1", GetID(Farm.AddDocSet(oFarm.oRootDocs, "Set1", Farm.sc_DocSetType)));
            Assert.Equal("ANYSET", GetID(Farm.AddDocSet(oFarm.oRootDocs, "Set2", "0x0120D520" + "00CD")));
            Assert.Equal("DOC", GetID(oFarm.oRootDocs.Items.Add("", SPFileSystemObjectType.File, "a.docx")));
        }

        [Fact]
        public void DocumentsInADocumentSetCountOnTheSet()
        {
            // For "Documents in Document Set", a document takes the entry of the set that contains
            // it. The counter lives on the set item's _ws_counter field rather than on the config
            // entry.
            oFarm.AddConfig("/", "{{DOCSETID}}/{{DOCSETTITLE}}/{{COUNTER}}", "Documents in Document Set", Farm.sc_DocSetType);
            oFarm.AddConfig("/", "OTHER-{{COUNTER}}", "Documents in Document Set", "All");
            SPListItem oSet = Farm.AddDocSet(oFarm.oRootDocs, "Set1", Farm.sc_DocSetType);
            // This value fills {{DOCSETID}}, and the set's name "Set1" fills {{DOCSETTITLE}}.
            oSet["_dlc_DocId"] = "S-1";
            SPListItem oOther = Farm.AddDocSet(oFarm.oRootDocs, "Set2", "0x0120D520" + "00CD");

            Assert.Equal("S-1/Set1/1", GetID(oFarm.oRootDocs.Items.Add("/Shared Documents/Set1", SPFileSystemObjectType.File, "a.docx")));
            Assert.Equal("S-1/Set1/2", GetID(oFarm.oRootDocs.Items.Add("/Shared Documents/Set1", SPFileSystemObjectType.File, "b.docx")));
            Assert.Equal(2.0, oSet["_ws_counter"]);
            // Set2 is of another type, so it uses the "All" entry and starts its own counter at 1
            // on its own item.
            Assert.Equal("OTHER-1", GetID(oFarm.oRootDocs.Items.Add("/Shared Documents/Set2", SPFileSystemObjectType.File, "c.docx")));
            Assert.Equal(1.0, oOther["_ws_counter"]);
        }

        [Fact]
        public void TheCounterResetsWhenItsPeriodHasPassed()
        {
            SPListItem oConfig = oFarm.AddConfig("/", "{{COUNTER}}");
            // A counter of 50 with a yearly reset and no Last Reset Date set: the first call
            // resets and yields "1".
            oConfig["Counter"] = 50; oConfig["Counter Reset"] = "Each year";
            oConfig.Update();
            SPListItem oDoc = oFarm.oRootDocs.Items.Add("", SPFileSystemObjectType.File, "a.docx");

            Assert.Equal("1", GetID(oDoc));
            Assert.Equal("2", GetID(oDoc));
            // Moving the last reset a year back makes the yearly period pass again, so the next ID
            // drops back to 1. Under "Never", the same date no longer matters and counting
            // continues at 2.
            oConfig["Last Reset Date"] = DateTime.Now.AddYears(-1);
            Assert.Equal("1", GetID(oDoc));
            oConfig["Counter Reset"] = "Never";
            Assert.Equal("2", GetID(oDoc));
        }
    }
}
