/*
 * Renders the settings page for the Lorlevo document ID provider, reachable only from the
 * top-level site and only while the license check allows it. CreateChildControls builds a toolbar,
 * a grid over a configuration list that CreateList finds or creates on the root web, and a
 * checkbox that switches the site collection between this provider and the default one. FillDS
 * opens the list with elevated rights and points the shared SPDataSource at it before the grid
 * binds. Turning the checkbox on first runs CheckDefaultID, which adds a default document ID entry
 * for the current site collection when none matches, and then rebinds the grid. grid_RowDataBound
 * rewrites each row for display: an Edit link, a trimmed URL and highlighted format tokens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Permissions;
using System.Runtime.InteropServices;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.Utilities;
using Microsoft.Office.DocumentManagement;

namespace Lorlevo.SPS2010.Features
{
    [ToolboxData("<{0}:AutoNumConfig runat=server></{0}:AutoNumConfig>")]
    public class LorlevoAutoNumConfig : WebControl, INamingContainer
    {
        /// <summary>
        /// Outer layout table; CreateChildControls adds it to Controls only on the top-level site,
        /// and the grid and checkbox go into its rows.
        /// </summary>
        protected Table mainTable;

        /// <summary>
        /// Both flags are filled by globfunc.CheckLicense through ref parameters at the start of
        /// CreateChildControls; an expired trial hides the whole page, a running trial only adds a
        /// notice at the bottom.
        /// </summary>
        protected bool bTrial = false;
        protected bool bTrialExpired = false;

        protected CheckBox cbEnableCustomID;
        protected TextBox tbCustomAssembly;
        protected SPDataSource ds;       
        protected SPGridView grid;
    
        /// <summary>
        /// The child controls are created here, not in CreateChildControls, so the checkbox handler
        /// is already attached when the AutoPostBack round trip raises CheckedChanged.
        /// </summary>
        public LorlevoAutoNumConfig()
        {
            mainTable = new Table();
            mainTable.Width = Unit.Percentage(100);
            
            cbEnableCustomID = new CheckBox();
            cbEnableCustomID.AutoPostBack = true;
            cbEnableCustomID.Text = "Enable Lorlevo Document ID Provider";
            cbEnableCustomID.CheckedChanged += new EventHandler(cbEnableCustomID_CheckedChanged);

            tbCustomAssembly = new TextBox();
            tbCustomAssembly.Width = Unit.Pixel(300);

            ds = new SPDataSource();
            grid = new SPGridView();
        }

        /// <summary>
        /// Checking the box makes sure a default document ID configuration exists, sets this
        /// provider on the site collection and rebinds the grid, since the list may have just
        /// gained an item; clearing it puts the default provider back.
        /// </summary>
        private void cbEnableCustomID_CheckedChanged(object sender, EventArgs e)
        {
            if ((sender as CheckBox).Checked)
            {
                // CheckDefaultID may write to the configuration list, so it runs with elevated
                // rights.
                SPSecurity.RunWithElevatedPrivileges(delegate()
                {
                    CheckDefaultID();
                }
                );

                DocumentId.SetProvider(SPContext.Current.Site, new LorlevoDocIDProvider());

                // A fresh data source is filled so the grid shows the item that CheckDefaultID may
                // have just added.
                ds = new SPDataSource();
                FillDS();   
                grid.DataSource = ds;
                grid.DataBind();
            }
            else
                DocumentId.SetDefaultProvider(SPContext.Current.Site);
        }

        /// <summary>
        /// Searches the configuration list for a document ID entry whose URL path matches the
        /// current site collection, and adds a default entry if none does.
        /// </summary>
        private void CheckDefaultID() 
        {
            bool bFoundID = false;
            SPList adm = CreateList();
            // Compared in lower case, so the match ignores case on both sides.
            string sCurSiteURL = SPContext.Current.Site.ServerRelativeUrl.ToLower();

            foreach (SPListItem lstItem in adm.Items)
            {
                if (lstItem["ConfigurationFor"].ToString() != globfunc.sc_DocID) 
                    continue;
                // A URL field value is stored as "address, description", so only the part before
                // the first comma is the address.
                string sURL = lstItem["URL"].ToString().Split(',')[0];
                int iPos = sURL.IndexOf("/", Math.Min(9, sURL.Length));
                if (iPos < 0) continue; // no path after the host, e.g. an empty scope
                sURL = sURL.Substring(iPos).ToLower();
                if (sURL == sCurSiteURL)
                {
                    bFoundID = true;
                    break;
                }
            }

            if (!bFoundID)
            {
                adm.ParentWeb.AllowUnsafeUpdates = true;
                SPListItem admItem = adm.Items.Add();

                // The default entry uses a format with only the counter, starting at 1, no minimum
                // length, no reset and 4 year digits.
                admItem["URL"] = sCurSiteURL;
                admItem["ConfigurationFor"] = globfunc.sc_DocID;
                admItem["UseFor"] = "All";
                admItem["Format"] = "{{COUNTER}}";
                admItem["Counter"] = 1;
                admItem["MinLength"] = 0;
                admItem["Counter Reset"] = "Never";
                admItem["YearDigits"] = 4;
                admItem.Update();

            }
        }

        /// <summary>
        /// Builds one of three layouts: a purchase notice when the trial has expired, a warning on
        /// any site but the top-level one, or the full configuration page. Because the grid binds
        /// here, the settings list is created on first view if it does not exist.
        /// </summary>
        protected override void CreateChildControls()
        {
            globfunc.CheckLicense(ref bTrial, ref bTrialExpired);
            if (bTrialExpired)
            {
                Label lb = new Label();
                lb.CssClass = "ms-formvalidation";
                lb.Text = "Trial Version expired. To purchase Lorlevo Document ID Extension please visit our site: ";
                this.Controls.Add(lb);
                HyperLink hp = new HyperLink();
                hp.Text = "http://www.lorlevo.com";
                hp.NavigateUrl = "http://www.lorlevo.com";
                hp.CssClass = "ms-formvalidation";
                this.Controls.Add(hp);
            }
            else
            {
                if (SPContext.Current.Web.ID != SPContext.Current.Site.RootWeb.ID)
                {
                    Label lb = new Label();
                    lb.CssClass = "ms-formvalidation";
                    lb.Text = "You can use Lorlevo Document ID Extension Configuration on the top-level site only";
                    this.Controls.Add(lb);
                }
                else
                {
                    this.Controls.Add(mainTable);

                    TableRow tr = new TableRow();
                    mainTable.Rows.Add(tr);
                    TableCell tc = new TableCell();
                    tr.Cells.Add(tc);

                    Table tb = new Table();
                    tb.Width = Unit.Percentage(100);
                    tb.CssClass = "ms-menutoolbar";
                    TableRow trNew = new TableRow();
                    tb.Rows.Add(trNew);

                    TableCell tcNew = new TableCell();
                    tcNew.CssClass = "ms-toolbar";
                    tcNew.Text = "New";
                    tcNew.Style.Add(HtmlTextWriterStyle.Cursor, "pointer");
                    tcNew.Width = Unit.Pixel(50);
                    // The root site's "/" becomes an empty string, so the client-side
                    // ws_addnewitem gets an empty prefix there and the site's own path anywhere
                    // else.
                    string sAddWeb = SPContext.Current.Web.ServerRelativeUrl;
                    if (sAddWeb == "/") sAddWeb = "";
                    tcNew.Attributes.Add("onclick", "ws_addnewitem('" + sAddWeb + "')");
                    trNew.Cells.Add(tcNew);

                    tcNew = new TableCell();
                    trNew.Cells.Add(tcNew);

                    tc.Controls.Add(tb);

                    tr = new TableRow();
                    mainTable.Rows.Add(tr);

                    tc = new TableCell();
                    tr.Cells.Add(tc);

                    grid.AutoGenerateColumns = false;

                    // FillDS configures ds as a side effect, so it must run before the grid is
                    // bound below.
                    SPList adm = FillDS();

                    if (adm == null)
                    {
                        Label lb = new Label();
                        lb.CssClass = "ms-formvalidation";
                        lb.Text = "Settings list not found and can not be created. Possible reason: You have not enough rights";
                        this.Controls.Add(lb);
                    }
                    else
                    {
                        // The first column binds to the ID field by its display title;
                        // grid_RowDataBound later turns that cell's value into an Edit link.
                        string f = adm.Fields.GetFieldByInternalName("ID").Title;
                        BoundField IDField = new BoundField();
                        IDField.DataField = f;
                        IDField.HeaderText = "";
                        grid.Columns.Add(IDField);

                        BoundField urlField = new BoundField();
                        urlField.DataField = "URL";
                        urlField.HeaderText = "URL";
                        grid.Columns.Add(urlField);

                        BoundField formatField = new BoundField();
                        formatField.DataField = "Format";
                        formatField.HeaderText = "Format";
                        grid.Columns.Add(formatField);

                        BoundField cfgField = new BoundField();
                        cfgField.DataField = "ConfigurationFor";
                        cfgField.HeaderText = "Configuration For";
                        grid.Columns.Add(cfgField);

                        BoundField UsedForField = new BoundField();
                        UsedForField.DataField = "UseFor";
                        UsedForField.HeaderText = "Use For";
                        grid.Columns.Add(UsedForField);

                        BoundField CTField = new BoundField();
                        CTField.DataField = "ContentTypeName";
                        CTField.HeaderText = "Document Set Content Type";
                        grid.Columns.Add(CTField);

                        BoundField CounterField = new BoundField();
                        CounterField.DataField = "Counter";
                        CounterField.HeaderText = "Counter Value";
                        grid.Columns.Add(CounterField);

                        BoundField MinLengthField = new BoundField();
                        MinLengthField.DataField = "MinLength";
                        MinLengthField.HeaderText = "Counter Minimal Length";
                        grid.Columns.Add(MinLengthField);

                        BoundField ResetField = new BoundField();
                        ResetField.DataField = "Counter Reset";
                        ResetField.HeaderText = "Reset Counter to 1";
                        grid.Columns.Add(ResetField);

                        BoundField YearDigitsField = new BoundField();
                        YearDigitsField.DataField = "YearDigits";
                        YearDigitsField.HeaderText = "Year Digits Count";
                        grid.Columns.Add(YearDigitsField);

                        // The handler is attached before DataBind so every row it creates passes
                        // through grid_RowDataBound.
                        grid.RowDataBound += new GridViewRowEventHandler(grid_RowDataBound);

                        grid.DataSource = ds;
                        grid.DataBind();

                        tc.Controls.Add(grid);

                        tr = new TableRow();
                        mainTable.Rows.Add(tr);
                        tc = new TableCell();
                        tr.Cells.Add(tc);
                        tc.Text = "&nbsp;";

                        tr = new TableRow();
                        mainTable.Rows.Add(tr);
                        tc = new TableCell();
                        tr.Cells.Add(tc);
                        tc.Controls.Add(cbEnableCustomID);

                        // The box shows as checked when the provider's type name contains
                        // "LorlevoDocIDProvider", so the state comes from the site collection, not
                        // from view state.
                        string sProvider = DocumentId.GetProvider(SPContext.Current.Site).ToString();
                        cbEnableCustomID.Checked = (sProvider.Contains("LorlevoDocIDProvider"));

                        tr = new TableRow();
                        mainTable.Rows.Add(tr);
                        tc = new TableCell();
                        tr.Cells.Add(tc);

                        Table sup = new Table();
                        tc.Controls.Add(sup);
                        TableRow tRow = new TableRow();
                        sup.Rows.Add(tRow);

                        TableCell tCell = new TableCell();
                        tCell.Text = "Custom Assembly Full Name (not available in trial version): ";
                        tRow.Cells.Add(tCell);

                        tCell = new TableCell();
                        tRow.Cells.Add(tCell);

                        tCell.Controls.Add(tbCustomAssembly);
                        // The custom assembly box is shown but kept disabled.
                        tbCustomAssembly.Enabled = false;

                        tr = new TableRow();
                        mainTable.Rows.Add(tr);
                        tc = new TableCell();
                        tr.Cells.Add(tc);
                        tc.Text = "&nbsp;";

                        if (bTrial)
                        {
                            tr = new TableRow();
                            mainTable.Rows.Add(tr);
                            tc = new TableCell();
                            tr.Cells.Add(tc);
                            Label lb = new Label();
                            lb.CssClass = "ms-formvalidation";
                            lb.Text = "Trial Version. To purchase Lorlevo Document ID Extension please visit our site: ";
                            tc.Controls.Add(lb);
                            HyperLink hp = new HyperLink();
                            hp.Text = "http://www.lorlevo.com";
                            hp.NavigateUrl = "http://www.lorlevo.com";
                            hp.CssClass = "ms-formvalidation";
                            tc.Controls.Add(hp);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets or creates the configuration list with elevated rights and points the shared data
        /// source at it, including items in folders through the recursive scope. Returns the list,
        /// or null when none was obtained, in which case ds stays unconfigured.
        /// </summary>
        private SPList FillDS()
        {
            SPList admList = null;

            SPSecurity.RunWithElevatedPrivileges(delegate()
            {
                admList = CreateList();
            }
            );            

            if (admList != null)
            {
                ds.List = admList;
                ds.DataSourceMode = SPDataSourceMode.List;
                ds.IncludeHidden = false;
                ds.Scope = SPViewScope.Recursive;
            }

            return admList;
        }

        /// <summary>
        /// Rewrites each data row: header and footer rows are left as bound.
        /// </summary>
        private void grid_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType != DataControlRowType.DataRow ) return;

            TableCell lnk = e.Row.Cells[0];

            string sCurSite = SPContext.Current.Web.ServerRelativeUrl;
            if (sCurSite == "/") sCurSite = "";

            // Cell 0 still holds the item ID from the bound ID column, so it is read into the
            // ws_edititem call before its text becomes "Edit".
            lnk.Attributes.Add("onclick", "ws_edititem(" + lnk.Text + ",'" + sCurSite + "')");
            lnk.Text = "Edit";
            lnk.Style.Add(HtmlTextWriterStyle.Color, "blue");
            lnk.Style.Add(HtmlTextWriterStyle.Cursor, "pointer");

            // Keeps only the address part of the "address, description" URL value.
            int iPos = e.Row.Cells[1].Text.IndexOf(',');
            if (iPos >= 0) e.Row.Cells[1].Text = e.Row.Cells[1].Text.Substring(0,iPos);

            // Wraps each {{TOKEN}} in a highlighted span: "DOC-{{COUNTER}}" becomes
            // "DOC-&nbsp;<span ...>COUNTER</span>&nbsp;". The search resumes at the point of
            // insertion; the inserted text has no "{{", so the next match is the next token.
            string val = e.Row.Cells[2].Text;
            iPos = 0;
            while (iPos <= val.Length)
            {
                iPos = val.IndexOf("{{", iPos);
                if (iPos < 0)
                    break;
                int iEnd = val.IndexOf("}}", iPos);

                string word = val.Substring(iPos + 2, iEnd - iPos - 2);
                val = val.Remove(iPos, iEnd + 2 - iPos);
                val = val.Insert(iPos, "&nbsp;<span style=\"background-color: #ffff66\">" + word + "</span>&nbsp;");

            }
            e.Row.Cells[2].Text = val;
        }

        /// <summary>
        /// Returns the settings list from the root web by globfunc.sConfigName, creating it on
        /// first use as a generic list with the settings fields added to its default view. It is
        /// called from elevated delegates, so it can create the list for users who lack those
        /// rights.
        /// </summary>
        private SPList CreateList()
        {
            SPSite site = new SPSite(SPContext.Current.Site.ID); // elevated inside RunWithElevatedPrivileges
            this.Unload += delegate { site.Dispose(); }; // the list is used until the page is done
            SPWeb wb = site.RootWeb;
            SPListCollection admLists = wb.Lists;

            SPList admList = wb.Lists.TryGetList(globfunc.sConfigName);
            if (admList != null)
                return admList;


            wb.AllowUnsafeUpdates = true;

            Guid guid = admLists.Add(globfunc.sConfigName, "Lorlevo Document ID Settings",
                SPListTemplateType.GenericList);
            admList = wb.Lists[guid];
            admList.OnQuickLaunch = false;
            admList.Update();

            // The built-in Title field is shown as "Format"; the grid column and the default entry
            // in CheckDefaultID address it by that display name.
            SPField f =  admList.Fields.GetFieldByInternalName("Title");
            f.Title = "Format";
            f.Update();

            admList.Fields.Add("URL", SPFieldType.URL, false);                
            admList.Fields.Add("Counter", SPFieldType.Number, false);
            admList.Fields.Add("MinLength", SPFieldType.Number, false);
            admList.Fields.Add("Counter Reset", SPFieldType.Text, false);
            admList.Fields.Add("Last Reset Date", SPFieldType.DateTime, false);
            admList.Fields.Add("ConfigurationFor", SPFieldType.Text, false);
            admList.Fields.Add("UseFor", SPFieldType.Text, false);
            admList.Fields.Add("ContentTypeName", SPFieldType.Text, false);
            admList.Fields.Add("ContentTypeID", SPFieldType.Note, false);
            admList.Fields.Add("YearDigits", SPFieldType.Number, false);
                
            admList.Update();
            
            // The list is read again by its GUID before its default view is edited, so the view is
            // taken from the list after the new fields were saved.
            admList = wb.Lists[guid];
            SPView defView = admList.DefaultView;

            SPViewFieldCollection viewFields = defView.ViewFields;
            viewFields.Add("URL");
            viewFields.Add("Counter");
            viewFields.Add("MinLength");
            viewFields.Add("Counter Reset");
            viewFields.Add("Last Reset Date");
            viewFields.Add("ConfigurationFor");
            viewFields.Add("UseFor");
            viewFields.Add("ContentTypeName");
            viewFields.Add("ContentTypeID");
            viewFields.Add("YearDigits");                

            defView.Update();

            return admList;
        }
    }
}
