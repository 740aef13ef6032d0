/*
 * Drives the settings page's private handlers and the feature receiver directly, with no page life
 * cycle: methods are reached through Farm.Call with whatever sender and event arguments each
 * handler reads. FillDS and CreateList build the "Lorlevo Document ID Config" list on the root
 * web. grid_RowDataBound rewrites each grid row's cells. The enable checkbox switches the site's
 * DocumentId provider and adds a default entry. Feature deactivation and uninstall put back the
 * default provider. Each test gets a new Farm, since xUnit creates the class anew per test.
 */
using System.Web.UI.WebControls;
using Lorlevo.SPS2010.Features.Features.LorlevoIDNConfig;
using Microsoft.Office.DocumentManagement;
using Microsoft.SharePoint;
using Xunit;

namespace Lorlevo.SPS2010.Features.Tests
{
    // the settings page's server logic behind the licence check, and the feature receiver
    public class SettingsTests
    {
        readonly Farm oFarm = new Farm();
        readonly LorlevoAutoNumConfig oConfig = new LorlevoAutoNumConfig();

        [Fact]
        public void FillDSCreatesTheConfigListWithItsFieldsOnce()
        {
            SPList oList = (SPList)Farm.Call(oConfig, "FillDS");
            // The second call must find the existing list rather than add another one, and so must
            // return the same object and leave one list with that title.
            Assert.Same(oList, Farm.Call(oConfig, "FillDS"));
            Assert.Single(oFarm.oSite.RootWeb.Lists.FindAll(l => l.Title == "Lorlevo Document ID Config"));
            // The built-in Title column is shown as "Format", which is how AddConfig's "Format"
            // entries reach it.
            Assert.Equal("Format", oList.Fields.GetFieldByInternalName("Title").Title);
            foreach (string sField in new[] { "URL", "Counter", "MinLength", "Counter Reset", "Last Reset Date", "ConfigurationFor", "UseFor", "ContentTypeName", "ContentTypeID", "YearDigits" })
                Assert.True(oList.Fields.ContainsField(sField), sField);
        }

        [Fact]
        public void RowDataBoundMakesAnEditLinkCutsTheUrlAndHighlightsTokens()
        {
            GridViewRow oRow = new GridViewRow(0, 0, DataControlRowType.DataRow, DataControlRowState.Normal);
            // The cells stand for the item ID, the stored "address, description" URL pair, and the
            // format.
            foreach (string sText in new[] { "5", "http://farm/projects, /projects", "A-{{COUNTER}}" })
                oRow.Cells.Add(new TableCell { Text = sText });

            // The sender is passed as null; the handler works only from the row in the event
            // arguments.
            Farm.Call(oConfig, "grid_RowDataBound", null, new GridViewRowEventArgs(oRow));

            Assert.Equal("Edit", oRow.Cells[0].Text);
            // The ID cell becomes an "Edit" link whose onclick opens the edit dialog for that ID,
            // here 5.
            Assert.Equal("ws_edititem(5,'')", oRow.Cells[0].Attributes["onclick"]);
            // Only the address half of the URL pair is kept.
            Assert.Equal("http://farm/projects", oRow.Cells[1].Text);
            // Each {{TOKEN}} becomes a highlighted span with &nbsp; on both sides, so
            // "A-{{COUNTER}}" turns into "A-", a space, the highlighted COUNTER, and a space.
            Assert.Equal("A-&nbsp;<span style=\"background-color: #ffff66\">COUNTER</span>&nbsp;", oRow.Cells[2].Text);
        }

        [Fact]
        public void EnablingSetsThisProviderAndAddsTheDefaultEntryOnce()
        {
            oFarm.AddConfig("", "NONE"); // a scope left empty in the edit dialog
            CheckBox cbEnable = new CheckBox { Checked = true };
            // Called twice with the box checked. The entry with an empty scope does not count as
            // the default one, so the first call adds a default entry and the second adds none,
            // leaving two items.
            Farm.Call(oConfig, "cbEnableCustomID_CheckedChanged", cbEnable, System.EventArgs.Empty);
            Farm.Call(oConfig, "cbEnableCustomID_CheckedChanged", cbEnable, System.EventArgs.Empty);

            Assert.IsType<LorlevoDocIDProvider>(DocumentId.GetProvider(oFarm.oSite));
            SPListItemCollection oItems = oFarm.ConfigList().Items;
            Assert.Equal(2, oItems.Count);
            Assert.Equal("{{COUNTER}}", oItems[1]["Format"]);
            // The default entry comes after the existing one. It uses the format {{COUNTER}} and
            // the site collection's URL with "/" appended as its scope.
            Assert.Equal(oFarm.oSite.Url + "/", oItems[1]["URL"]);

            cbEnable.Checked = false;
            Farm.Call(oConfig, "cbEnableCustomID_CheckedChanged", cbEnable, System.EventArgs.Empty);
            // The default provider's type is not public here, so the check goes by the type name
            // that ToString returns.
            Assert.DoesNotContain("LorlevoDocIDProvider", DocumentId.GetProvider(oFarm.oSite).ToString());
        }

        [Fact]
        public void DeactivatingOrUninstallingRestoresTheDefaultProvider()
        {
            LorlevoIDNConfigEventReceiver oReceiver = new LorlevoIDNConfigEventReceiver();
            // The feature's parent is the sub-web, yet it is the whole site collection's provider
            // that must be reset.
            SPFeatureReceiverProperties oProperties = new SPFeatureReceiverProperties { Feature = new SPFeature { Parent = oFarm.oSub } };

            DocumentId.SetProvider(oFarm.oSite, new LorlevoDocIDProvider());
            oReceiver.FeatureDeactivating(oProperties);
            Assert.DoesNotContain("LorlevoDocIDProvider", DocumentId.GetProvider(oFarm.oSite).ToString());

            DocumentId.SetProvider(oFarm.oSite, new LorlevoDocIDProvider());
            oReceiver.FeatureUninstalling(oProperties);
            Assert.DoesNotContain("LorlevoDocIDProvider", DocumentId.GetProvider(oFarm.oSite).ToString());
            // Must not throw when Feature is null.
            oReceiver.FeatureUninstalling(new SPFeatureReceiverProperties()); // at uninstall SharePoint gives no feature instance
        }
    }
}
