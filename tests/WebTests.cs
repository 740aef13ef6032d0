/*
 * Tests the dialogs and the field picker through one WebHost shared by the whole class. The hosted
 * domain and its config list persist from test to test, so tests compare ConfigIds before and
 * after rather than assume an empty list. Each test GETs a page and then posts its own form back
 * with changed fields. A dropdown change is posted as a postback naming the select in
 * __EVENTTARGET. Results are read from the form fields the page writes back, where "CLOSE" in a
 * close-action box marks a finished dialog.
 */
using System.Linq;
using Xunit;

namespace Lorlevo.SPS2010.Features.Tests
{
    public class WebHostFixture
    {
        /// <summary>
        /// xUnit builds this once for the class, so every test shares one web domain.
        /// </summary>
        public readonly WebHost oHost = WebHost.Start();
    }

    // the pages and the field picker as the example host serves them
    public class WebTests : IClassFixture<WebHostFixture>
    {
        const string sc_Edit = "/_layouts/MeldeVik/wsautorefedit.aspx";
        const string sc_Scope = "/_layouts/MeldeVik/wsURLBuilder.aspx";
        const string sc_Content = "/_layouts/MeldeVik/wsContentBuilder.aspx";
        readonly WebHost oHost;

        public WebTests(WebHostFixture oFixture)
        {
            oHost = oFixture.oHost;
        }

        [Fact]
        public void SettingsPageWithoutALicenceShowsTheExpiredTrialAndNoGrid()
        {
            string sHtml = oHost.Get("/_layouts/MeldeVik/wsautorefconfig.aspx");
            // Without a licence the page shows the expired trial and leaves out the enable
            // checkbox and grid.
            Assert.Contains("Trial Version expired", sHtml);
            Assert.DoesNotContain("Enable Lorlevo Document ID Provider", sHtml);
        }

        [Fact]
        public void EditDialogSavesShowsBackAndDeletesAnEntry()
        {
            // The new entry is found as the one ID that was not there before; Single fails if the
            // save added none or several.
            int[] aBefore = oHost.ConfigIds();
            string sHtml = oHost.Get(sc_Edit + "?ACTION=NEW");
            // Field names are the controls' unique IDs, with "$" after the user control's ID.
            // Naming bSave posts the form as a click on Save.
            sHtml = oHost.Post(sc_Edit + "?ACTION=NEW", sHtml, "AutoNumEdit1$fldURL", "/projects/Shared%20Documents", "AutoNumEdit1$tbFormat", "DOC-{{YEAR}}-{{COUNTER}}",
                "AutoNumEdit1$fldCounter", "5", "AutoNumEdit1$fldCounterLength", "3", "AutoNumEdit1$cbYearDigits", "2", "AutoNumEdit1$bSave", "Save");
            Assert.Equal("CLOSE", WebHost.Form(sHtml)["AutoNumEdit1$tbCloseAction"]);
            int iId = oHost.ConfigIds().Except(aBefore).Single();

            string sEdit = sc_Edit + "?ACTION=EDIT&ID=" + iId;
            sHtml = oHost.Get(sEdit);
            var aForm = WebHost.Form(sHtml);
            // The saved scope is shown back as an absolute URL on the host's own address, with %20
            // turned into a space.
            Assert.Equal("http://localhost:8080/projects/Shared Documents", aForm["AutoNumEdit1$fldURL"]);
            // The stored format is split back into parts: a text cell "DOC-", a YEAR part and a
            // highlighted COUNTER.
            Assert.Contains("id=\"AutoNumEdit1_tdNum0\" class=\"ms-formbody\" itemType=\"text\"", sHtml);
            Assert.Contains("value=\"DOC-\"", sHtml);
            Assert.Contains("itemType=\"YEAR\"", sHtml);
            Assert.Contains("<span style='background-color: #ffff66'>COUNTER</span>", sHtml);
            Assert.Equal("5", aForm["AutoNumEdit1$fldCounter"]);
            Assert.Equal("3", aForm["AutoNumEdit1$fldCounterLength"]);
            Assert.Equal("2", aForm["AutoNumEdit1$cbYearDigits"]);

            // Delete is posted from the form of the edit page just loaded, which carries that
            // entry's ID in its query.
            sHtml = oHost.Post(sEdit, sHtml, "AutoNumEdit1$bDelete", "Delete");
            Assert.Equal("CLOSE", WebHost.Form(sHtml)["AutoNumEdit1$tbCloseAction"]);
            Assert.DoesNotContain(iId, oHost.ConfigIds());
        }

        [Fact]
        public void EditDialogRefusesOtherBrowsersAndInvalidValues()
        {
            // Only the IE user agent is served; this Chrome one gets the refusal page.
            Assert.Contains("Unsupported Browser Version", oHost.Get(sc_Edit + "?ACTION=NEW", "Mozilla/5.0 (X11; Linux x86_64) Chrome/120.0"));

            int iCount = oHost.ConfigIds().Length;
            string sHtml = oHost.Get(sc_Edit + "?ACTION=NEW");
            // Both bad posts reuse the form of one GET. The count afterwards shows that neither of
            // them saved an entry.
            Assert.Contains("Value for field 'Counter Minimal Length' is invalid",
                oHost.Post(sc_Edit + "?ACTION=NEW", sHtml, "AutoNumEdit1$fldURL", "/projects", "AutoNumEdit1$fldCounterLength", "abc", "AutoNumEdit1$bSave", "Save"));
            Assert.Contains("Value for field 'URL' is invalid",
                oHost.Post(sc_Edit + "?ACTION=NEW", sHtml, "AutoNumEdit1$fldURL", "/projects/default.aspx", "AutoNumEdit1$bSave", "Save"));
            Assert.Equal(iCount, oHost.ConfigIds().Length);
        }

        [Fact]
        public void ScopeDialogReturnsTheChosenFolder()
        {
            string sPage = sc_Scope + "?Action=URL";
            string sHtml = oHost.Get(sPage);
            // Each pick is a postback that fills the next box: site, then list, then folder with
            // OK. Option looks up each value by the text the page showed after the previous
            // postback.
            sHtml = oHost.Post(sPage, sHtml, "__EVENTTARGET", "ucURLBuilder$cbSite", "ucURLBuilder$cbSite", WebHost.Option(sHtml, "Projects"));
            sHtml = oHost.Post(sPage, sHtml, "__EVENTTARGET", "ucURLBuilder$cbList", "ucURLBuilder$cbList", WebHost.Option(sHtml, "Shared Documents"));
            sHtml = oHost.Post(sPage, sHtml, "ucURLBuilder$cbFolder", WebHost.Option(sHtml, "Contracts"), "ucURLBuilder$bOk", "OK");

            var aForm = WebHost.Form(sHtml);
            Assert.Equal("/projects/Shared Documents/Contracts", aForm["ucURLBuilder$tbUrl"]);
            Assert.Equal("CLOSE", aForm["ucURLBuilder$tbCloseAction"]);
        }

        [Fact]
        public void ScopeDialogForAFieldReturnsTheTextColumnOrAsksForOne()
        {
            string sPage = sc_Scope + "?Action=FIELD";
            string sHtml = oHost.Get(sPage);
            Assert.DoesNotContain("Please select", sHtml);
            // The prompt shows only after OK is pressed with no column chosen.
            Assert.Contains("Please select a single line of text column", oHost.Post(sPage, sHtml, "ucURLBuilder$bOk", "OK"));

            // the site collection is the context's, whatever the read-only box posts
            sHtml = oHost.Post(sPage, sHtml, "__EVENTTARGET", "ucURLBuilder$cbSite", "ucURLBuilder$cbSite", WebHost.Option(sHtml, "Projects"), "ucURLBuilder$tbSiteCollection", "http://otherhost");
            sHtml = oHost.Post(sPage, sHtml, "ucURLBuilder$cbField", WebHost.Option(sHtml, "Client"), "ucURLBuilder$bOk", "OK");
            // The chosen column comes back as two ";"-separated parts, both "Client" here.
            Assert.Equal("Client;Client", WebHost.Form(sHtml)["ucURLBuilder$tbUrl"]);
        }

        [Fact]
        public void ContentTypeDialogReturnsADocumentSetType()
        {
            string sHtml = oHost.Get(sc_Content);
            sHtml = oHost.Post(sc_Content, sHtml, "__EVENTTARGET", "ucContentType$cbSite", "ucContentType$cbSite", WebHost.Option(sHtml, "Projects"));
            sHtml = oHost.Post(sc_Content, sHtml, "ucContentType$cbContentType", WebHost.Option(sHtml, "Document Set"), "ucContentType$bOk", "OK");

            var aForm = WebHost.Form(sHtml);
            // The result is the content type's name and ID, joined by ";".
            Assert.Equal("Document Set;0x0120D520", aForm["ucContentType$tbContent"]);
            Assert.Equal("CLOSE", aForm["ucContentType$tbCloseAction"]);
        }

        [Fact]
        public void FieldPickerListsTheTextColumnsOrFailsForAnUnknownList()
        {
            // A list's text columns are listed as radio buttons with the column's name as value.
            // An unknown list, or no lstUrl at all, gives the error with the path, which is empty
            // in the second case.
            Assert.Contains("type=\"radio\" name=\"SPListFieldsPicker1$rbList\" value=\"Client\"", oHost.Get("/fieldpicker.aspx?lstUrl=/projects/Shared%20Documents"));
            Assert.Contains("Failed to retreive fields list from /projects/Nowhere", oHost.Get("/fieldpicker.aspx?lstUrl=/projects/Nowhere"));
            Assert.Contains("Failed to retreive fields list from . Please", oHost.Get("/fieldpicker.aspx"));
        }
    }
}
