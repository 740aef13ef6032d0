/*
 * Builds a server-side form for adding, editing or deleting one item of the SharePoint list named
 * by globfunc.sConfigName. On the first request OnLoad copies the SOURCE, ID and ACTION
 * query-string values into hidden inputs and sets the control mode. CreateChildControls reads that
 * mode and the ID to build the form rows and, in Edit mode, fills them from the stored item. On
 * postback bSave_Click validates the inputs and writes them to the existing or a new item, and
 * Delete_Rec deletes the item; each sets the hidden close-action input to "CLOSE" when it
 * succeeds. The form is built only when the browser is reported as IE.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint;
using Microsoft.JScript;
using System.Security.Principal;

namespace Lorlevo.SPS2010.Features
{
    /// <summary>
    /// Composite control; INamingContainer scopes the unique IDs of its children under this
    /// control, so the fixed child IDs below do not clash with other controls on the page.
    /// </summary>
    public class AutoNumEdit : System.Web.UI.WebControls.WebControl, INamingContainer
    {
        /// <summary>
        /// Wired to Delete_Rec; CreateChildControls hides it outside Edit mode.
        /// </summary>
        protected System.Web.UI.WebControls.Button bDelete;
        /// <summary>
        /// HTML for the menu cell placed after each of the eight format cells: hovering swaps
        /// between two CSS classes, and clicking calls the client function wsc_showmenu with the
        /// link element.
        /// </summary>
        private const string sMenuButton = @"<div class=""ms-HoverCellInActive"" 
                        onmouseover=""this.className='ms-HoverCellActive'"" 
                        onmouseout=""this.className='ms-HoverCellInActive'""> 
                        <a id=""MSO_MyMenuLink"" style=""CURSOR: hand"" 
                        onclick=""wsc_showmenu(this);"" tabindex=""0"">       
                        <img alt=""Select"" src=""/_layouts/images/menudark.gif"" 
                        align=""absBottom""> </a> 
                        </div>";

        /// <summary>
        /// Filled by CreateChildControls to build and prefill the form; bSave_Click and Delete_Rec
        /// declare locals of the same names and load the list again.
        /// </summary>
        private SPList oList;
        private SPListItem oItem;
        /// <summary>
        /// Changed only by the ControlMode setter; until a value matches there, it keeps the enum's
        /// default value.
        /// </summary>
        private SPControlMode mControlMode;

        private Table controlsTable;
        private Table buttonsTable;


        /// <summary>
        /// Hidden inputs carry values across postbacks: tbID and tbAction hold the item ID and the
        /// upper-cased action, tbFormat holds the format string that bSave_Click stores,
        /// tbContentTypeID holds the chosen content type ID, and tbCloseAction receives "CLOSE"
        /// after a save or delete succeeds.
        /// </summary>
        private HtmlInputHidden tbURL;
        private HtmlInputHidden tbID;
        private HtmlInputHidden tbFormat;
        private HtmlInputHidden tbContentTypeID;
        private HtmlInputHidden tbAction;
        private HtmlInputHidden tbCloseAction;

        /// <summary>
        /// Error label; CreateChildControls hides it in the IE branch, and ShowError shows it again
        /// with a message.
        /// </summary>
        private Label fError;
        private TextBox fCounterLength;
        private TextBox fURL;
        private TextBox fCounter;
        private TextBox tbContentType;
        /// <summary>
        /// Two radio groups by GroupName: rbDocID, rbScan and rbIDN pick what the configuration is
        /// for; rbAllItems, rbDocSet and rbItemInDocSet pick what it is used for.
        /// </summary>
        private RadioButton rbIDN;
        private RadioButton rbScan;
        private RadioButton rbDocID;
        private RadioButton rbAllItems;
        private RadioButton rbDocSet;
        private RadioButton rbItemInDocSet;

        private DropDownList cbCounterReset;
        private DropDownList cbYearDigits;

        private Button bSave;
        private Button bCancel;

        /// <summary>
        /// Creates all child controls and wires the button events; nothing is added to the control
        /// tree here, which CreateChildControls does.
        /// </summary>
        public AutoNumEdit()
        {
            controlsTable = new Table();
            controlsTable.CellPadding = 2; controlsTable.CellSpacing = 2;
            buttonsTable = new Table();

            tbURL = new HtmlInputHidden();
            tbID = new HtmlInputHidden();
            tbFormat = new HtmlInputHidden(); tbFormat.ID = "tbFormat";
            tbAction = new HtmlInputHidden();
            tbContentTypeID = new HtmlInputHidden(); tbContentTypeID.ID = "tbContentTypeID";
            tbCloseAction = new HtmlInputHidden(); tbCloseAction.ID = "tbCloseAction";


            fURL = new TextBox(); fURL.ID = "fldURL"; fURL.Width = Unit.Pixel(400);
            fURL.CssClass = "ws_disabled";
            fError = new Label(); fError.CssClass = "ms-formvalidation";

            rbDocID = new RadioButton(); rbDocID.Text = "Document ID"; rbDocID.ID = "rbDocID";
            rbDocID.CssClass = "rbConfigType"; rbDocID.GroupName = "rbConfigType";

            rbIDN = new RadioButton(); rbIDN.Text = "Text field"; rbIDN.ID = "rbIDN";
            rbIDN.CssClass = "rbConfigType"; rbIDN.GroupName = "rbConfigType";
            rbIDN.Style.Add(System.Web.UI.HtmlTextWriterStyle.Display, "none"); // disable this option for moment

            rbScan = new RadioButton(); rbScan.Text = "Scanner Plug-in"; rbScan.ID = "rbScan";
            rbScan.CssClass = "rbConfigType"; rbScan.GroupName = "rbConfigType";

            rbAllItems = new RadioButton(); rbAllItems.Text = "All"; rbAllItems.ID = "rbAllItems";
            rbAllItems.CssClass = "rbDocSet"; rbAllItems.GroupName = "rbDocSet";

            rbDocSet = new RadioButton(); rbDocSet.Text = "Document Set"; rbDocSet.ID = "rbDocSet";
            rbDocSet.CssClass = "rbDocSet"; rbDocSet.GroupName = "rbDocSet";

            rbItemInDocSet = new RadioButton(); rbItemInDocSet.Text = "Documents in Document Set"; rbItemInDocSet.ID = "rbItemInDocSet";
            rbItemInDocSet.CssClass = "rbDocSet"; rbItemInDocSet.GroupName = "rbDocSet";

            fCounterLength = new TextBox(); fCounterLength.ID = "fldCounterLength"; fCounterLength.Width = Unit.Percentage(80);

            fCounter = new TextBox(); fCounter.ID = "fldCounter"; fCounter.Width = Unit.Percentage(80);

            tbContentType = new TextBox(); tbContentType.ID = "tbContentType"; tbContentType.Width = Unit.Pixel(400);
            tbContentType.CssClass = "ws_disabled";

            cbCounterReset = new DropDownList(); cbCounterReset.ID = "cbCounterReset"; cbCounterReset.Width = Unit.Percentage(80);
            // The item text itself is saved as the "Counter Reset" value and is matched by text
            // when an item is loaded.
            cbCounterReset.Items.Add("Never");
            cbCounterReset.Items.Add("Each day");
            cbCounterReset.Items.Add("Each month");
            cbCounterReset.Items.Add("Each year");

            cbYearDigits = new DropDownList(); cbYearDigits.ID = "cbYearDigits"; cbYearDigits.Width = Unit.Percentage(80);
            // The selected text is stored as an integer through Convert.ToInt32, so a saved value
            // is 2 or 4.
            cbYearDigits.Items.Add("2");
            cbYearDigits.Items.Add("4");

            bSave = new Button(); bSave.Text = "Save"; bSave.ID = "bSave"; bSave.CssClass = "ms-ButtonHeightWidth";
            // The browser runs wsnum_save before the postback, and bSave_Click handles the
            // postback on the server.
            bSave.OnClientClick = "wsnum_save();";
            bSave.Click += new EventHandler(bSave_Click);

            bDelete = new Button(); bDelete.Text = "Delete"; bDelete.ID = "bDelete"; bDelete.CssClass = "ms-ButtonHeightWidth";
            bDelete.Click += new EventHandler(Delete_Rec);

            // Has no server handler; CreateChildControls gives it a client script that closes the
            // dialog without posting back.
            bCancel = new Button(); bCancel.Text = "Cancel"; bCancel.ID = "bCancel"; bCancel.CssClass = "ms-ButtonHeightWidth";
        }

        /// <summary>
        /// Loads the configuration list again and deletes the item whose ID is in tbID, which
        /// OnLoad filled from the query string on the first request.
        /// </summary>
        protected void Delete_Rec(object sender, EventArgs e)
        {
            SPList oList = SPContext.Current.Web.Lists[globfunc.sConfigName];
            SPListItem oItem = oList.GetItemById(System.Convert.ToInt32(tbID.Value));
            // "CLOSE" is set only when Delete returns without throwing.
            oItem.Delete(); tbCloseAction.Value = "CLOSE";
        }

        /// <summary>
        /// Validates the inputs, then copies every form value into the item picked by tbAction and
        /// commits it with a single Update. Validation failures show text in fError and return
        /// before any item is touched; exceptions thrown later are shown in a new label instead.
        /// </summary>
        protected void bSave_Click(object sender, EventArgs e)
        {

            SPList oList;
            string sCounterLength;
            SPListItem oItem;
            try
            {
                oList = SPContext.Current.Web.Lists[globfunc.sConfigName];

                sCounterLength = "";
                // Round-tripping through Convert.ToInt32 normalizes the text, so " 007 " becomes
                // "7"; an empty or non-numeric value throws and triggers the error message.
                try { sCounterLength = System.Convert.ToInt32(fCounterLength.Text.Trim()).ToString(); }
                catch { ShowError("Value for field 'Counter Minimal Length' is invalid"); return; }

                // The check ignores case, so a scope such as "/sites/a/Default.ASPX" is rejected.
                if (fURL.Text.ToLower().EndsWith("aspx"))
                { ShowError("Value for field 'URL' is invalid"); return; }

                // "EDIT" reloads the existing item by ID; any other action adds a new item, which
                // exists in the list only after Update.
                if ((tbAction.Value == "EDIT"))
                    oItem = oList.GetItemById(System.Convert.ToInt32(tbID.Value));
                else
                    oItem = oList.Items.Add();
                // Decoded with the JScript decodeURI function, so "/sites/my%20site" is stored as
                // "/sites/my site"; the decoded text also stays in the box.
                fURL.Text = GlobalObject.decodeURI(fURL.Text);

                // When neither rbIDN nor rbDocID is checked, the scanner value is stored.
                if (rbIDN.Checked) oItem["ConfigurationFor"] = "Text Field";
                else if (rbDocID.Checked) oItem["ConfigurationFor"] = globfunc.sc_DocID;
                else oItem["ConfigurationFor"] = globfunc.sc_Scanner;

                // When no option in this group is checked, UseFor is not assigned, so an edited
                // item keeps its old value.
                if (rbAllItems.Checked) oItem["UseFor"] = "All";
                else if (rbDocSet.Checked) oItem["UseFor"] = globfunc.sc_DocSet;
                else if (rbItemInDocSet.Checked) oItem["UseFor"] = globfunc.sc_InDocSet;

                oItem["ContentTypeName"] = tbContentType.Text;
                oItem["ContentTypeID"] = tbContentTypeID.Value;
                // The "All" default is applied after both values are copied to the item, so it
                // changes only what the form shows; the item keeps the empty values.
                if (tbContentType.Text == "")
                {
                    tbContentType.Text = "All";
                    tbContentTypeID.Value = "All";
                }

                // The same URL is written twice with a comma and space between, for example
                // "/sites/a, /sites/a"; CreateChildControls reads back only the text before the
                // first comma.
                oItem["URL"] = fURL.Text + ", " + fURL.Text; // scope right, left
                oItem["Format"] = tbFormat.Value;
                // Non-numeric text throws here, and the catch below shows the message.
                oItem["Counter"] = System.Convert.ToDouble(fCounter.Text);
                oItem["MinLength"] = sCounterLength;
                oItem["Counter Reset"] = cbCounterReset.SelectedItem.Text;
                oItem["YearDigits"] = System.Convert.ToInt32(cbYearDigits.SelectedItem.Text);

                // Commits every field at once; for a new item this also creates it.
                oItem.Update();

                tbCloseAction.Value = "CLOSE";

            }
            catch (Exception oE)
            {
                // Shows the exception message in a label appended to this control; tbCloseAction
                // is not set on this path.
                Label oL;
                oL = new Label(); oL.Text = oE.Message; oL.CssClass = "ms-formvalidation";
                this.Controls.Add(oL);

            }

        }

        /// <summary>
        /// Reads the query string only on the first request; on postbacks the hidden inputs keep
        /// the values through their posted data.
        /// </summary>
        protected override void OnLoad(System.EventArgs e)
        {
            base.OnLoad(e);

            if (!this.Page.IsPostBack)
            {
                tbURL.Value = this.Page.Request.QueryString["SOURCE"];
                tbID.Value = this.Page.Request.QueryString["ID"];
                tbAction.Value = this.Page.Request.QueryString["ACTION"].ToUpper();
                // The raw ACTION value is passed here, while tbAction above gets the upper-cased
                // one.
                this.ControlMode = this.Page.Request.QueryString["ACTION"];
            }

        }

        /// <summary>
        /// The getter returns the enum name, such as "Edit", not the string given to the setter.
        /// </summary>
        public string ControlMode
        {
            get
            {
                return mControlMode.ToString();
            }
            set
            {
                // Matching is exact and case-sensitive; any other value leaves mControlMode as it
                // was.
                switch (value)
                {
                    case "EDIT": mControlMode = SPControlMode.Edit; break;
                    case "NEW": mControlMode = SPControlMode.New; break;
                    case "Display": mControlMode = SPControlMode.Display; break;
                }
            }
        }

        /// <summary>
        /// Sets the message and shows the label that CreateChildControls placed near the top of the
        /// control.
        /// </summary>
        private void ShowError(string sError)
        {
            fError.Text = sError;
            fError.Visible = true;
        }

        /// <summary>
        /// Builds the form as rows of controlsTable with label and body cells, prefilled from oItem
        /// in Edit mode and with defaults in New mode. The fields have no server-side defaults
        /// outside those two modes.
        /// </summary>
        protected override void CreateChildControls()
        {
            // The hidden inputs, error label and table are added before the browser check, so they
            // are present even when the rows are not built.
            this.Controls.Add(tbURL);
            this.Controls.Add(tbID);
            this.Controls.Add(tbFormat);
            this.Controls.Add(tbAction);
            this.Controls.Add(tbContentTypeID);
            this.Controls.Add(fError);
            this.Controls.Add(controlsTable);
            this.Controls.Add(tbCloseAction);
            
            
            controlsTable.Width = Unit.Percentage(99);
            // For any browser not reported as "IE", only the message is shown and no form rows or
            // buttons are created.
            if (this.Page.Request.Browser.Browser != "IE")
            {
                fError.Visible = true;
                fError.Text = "Unsupported Browser Version. Please use Microsoft Internet Explorer";
                return;
            }
            else
            {
                fError.Visible = false;
                oList = SPContext.Current.Web.Lists[globfunc.sConfigName];

                // Uses the ID in tbID; Edit mode is set only when OnLoad receives ACTION "EDIT".
                if (mControlMode == SPControlMode.Edit)
                {
                    oItem = oList.GetItemById(System.Convert.ToInt32(tbID.Value));
                }

                TableRow oRow = new TableRow(); controlsTable.Rows.Add(oRow);
                TableCell oCell = new TableCell(); oCell.Text = "Scope" + "<span class='ms-formvalidation'>*</span>"; oRow.Cells.Add(oCell);

                TableCell oDescriptionCell = new TableCell(); oRow.Cells.Add(oDescriptionCell);

                // Takes the text before the first comma of the stored "URL, URL" value; for
                // "/sites/a, /sites/a" the box shows "/sites/a".
                if (mControlMode == SPControlMode.Edit)
                {
                    string sScopeUrl = oItem["URL"].ToString();
                    int iCommaPos = sScopeUrl.IndexOf(',');
                    fURL.Text = sScopeUrl.Substring(0, iCommaPos);
                }

                oDescriptionCell.Controls.Add(fURL);
                HtmlGenericControl editScopeLink = new HtmlGenericControl();
                oDescriptionCell.Controls.Add(editScopeLink);
                editScopeLink.InnerHtml = "&nbsp;<span class='ms-formdescription'><A href='javascript: CreateScope()'>Edit Scope</A></span>";

                oCell.CssClass = "ms-formlabel"; oDescriptionCell.CssClass = "ms-formbody";

                // FORMAT

                oRow = new TableRow(); controlsTable.Rows.Add(oRow);
                oCell = new TableCell(); oCell.Text = "Format" + "<span class='ms-formvalidation'>*</span>"; oRow.Cells.Add(oCell);
                oDescriptionCell = new TableCell(); oRow.Cells.Add(oDescriptionCell);

                oCell.CssClass = "ms-formlabel"; oDescriptionCell.CssClass = "ms-formbody";

                Table oTableWiz = new Table(); oTableWiz.CellSpacing = 0;
                oTableWiz.ID = "tblFormat";

                oDescriptionCell.Controls.Add(oTableWiz);

                // Splits the stored Format into literal text and the field names inside "{{" and
                // "}}", in order.
                ArrayList aList = null;
                if (mControlMode == SPControlMode.Edit)
                {
                    string sTemp = oItem["Format"].ToString();
                    aList = new ArrayList();
                    int iT1, iT0 = 0;
                    iT1 = sTemp.IndexOf("{{");

                    // For "AB{{COUNTER}}-{{YEAR}}": first "AB" is added, then "COUNTER" (text from
                    // index 4 up to "}}" at 11), and the text is cut to "-{{YEAR}}"; next "-" and
                    // "YEAR" are added and the text becomes empty, giving AB, COUNTER, -, YEAR.
                    while (iT1 >= 0)
                    {

                        if (iT1 > 0)
                            aList.Add(sTemp.Substring(0, iT1));

                        iT0 = sTemp.IndexOf("}}", iT1);
                        string sField = sTemp.Substring(iT1 + 2, iT0 - iT1 - 2);
                        aList.Add(sField);

                        sTemp = sTemp.Remove(0, iT0 + 2);
                        iT1 = sTemp.IndexOf("{{");
                    }
                    // Trailing literal text after the last "}}" is kept as its own part.
                    if (sTemp != "") aList.Add(sTemp);
                }

                TableRow oRowWiz = new TableRow(); oTableWiz.Rows.Add(oRowWiz);
                // Always draws eight value cells, each followed by a menu cell, so the row has
                // sixteen cells; parts beyond the eighth are not shown.
                for (int i = 0; i < 8; i++)
                {
                    TableCell oTemp = new TableCell();
                    oTemp.ID = "tdNum" + i;
                    // Each cell's itemType attribute records what it holds: a field name, "text"
                    // for literal text, or "empty".
                    if ((mControlMode == SPControlMode.Edit) && (i < aList.Count))
                    {
                        // Parts are matched by value alone, so a literal part spelled like a field
                        // name, such as "YEAR", is also shown as a field.
                        if ((aList[i].ToString() == "COUNTER") ||
                            (aList[i].ToString() == "DAY") ||
                            (aList[i].ToString() == "MONTH") ||
                            (aList[i].ToString() == "YEAR") ||
                            (aList[i].ToString() == "DOCSETID") ||
                            (aList[i].ToString() == "DOCSETTITLE") ||
                            (aList[i].ToString() == "FOLDERNAME") ||
                            (aList[i].ToString() == "LISTNAME") ||
                            (aList[i].ToString() == "CUSTOM") ||
                            (aList[i].ToString() == "SITENAME")
                            )
                        {
                            oTemp.Text = "<span style='background-color: #ffff66'>" + aList[i].ToString() + "</span>";
                            oTemp.Attributes.Add("itemType", aList[i].ToString());
                        }
                        else
                        {
                            // Literal text is attribute-encoded, so quotes or angle brackets in it
                            // cannot break the input's markup.
                            oTemp.Text = "<INPUT type='text' style='width:40px! important' value=\"" + HttpUtility.HtmlAttributeEncode(aList[i].ToString()) + "\"/>";
                            oTemp.Attributes.Add("itemType", "text");
                        }
                    }
                    else
                    {
                        oTemp.Text = "<I>Not Set</I>";
                        oTemp.Attributes.Add("itemType", "empty");
                    }

                    oTemp.CssClass = "ms-formbody";

                    // Only the first value cell gets the outer border on the reading-start side,
                    // flipped for right-to-left sites; each menu cell closes its pair on the other
                    // side.
                    if (i == 0)
                    {
                        if (SPContext.Current.Web.RegionalSettings.IsRightToLeft)
                            oTemp.Style.Add("border-right", "gray 1px solid");
                        else
                            oTemp.Style.Add("border-left", "gray 1px solid");
                    }
                    oTemp.Style.Add("border-top", "gray 1px solid");
                    oTemp.Style.Add("border-bottom", "gray 1px solid");
                    oTemp.Style.Add(HtmlTextWriterStyle.VerticalAlign, "middle");

                    oRowWiz.Cells.Add(oTemp);

                    oTemp = new TableCell();
                    oTemp.Text = sMenuButton;
                    oTemp.Style.Add("border-top", "gray 1px solid");
                    if (SPContext.Current.Web.RegionalSettings.IsRightToLeft)
                        oTemp.Style.Add("border-left", "gray 1px solid");
                    else
                        oTemp.Style.Add("border-right", "gray 1px solid");

                    oTemp.Style.Add("border-bottom", "gray 1px solid");

                    oRowWiz.Cells.Add(oTemp);
                }

                // CONFIGURE FOR

                oRow = new TableRow(); controlsTable.Rows.Add(oRow);
                oCell = new TableCell(); oCell.Text = "Configuration for"; oRow.Cells.Add(oCell);
                oDescriptionCell = new TableCell(); oRow.Cells.Add(oDescriptionCell);
                // In Edit mode a stored value that matches no case leaves all three options
                // unchecked; a missing value selects Document ID.
                if (mControlMode == SPControlMode.Edit)
                {
                    if (oItem["ConfigurationFor"] != null)
                    {
                        string sTemp = oItem["ConfigurationFor"].ToString();
                        switch (sTemp)
                        {
                            case "Text Field": rbIDN.Checked = true; break;
                            case globfunc.sc_DocID: rbDocID.Checked = true; break;
                            case globfunc.sc_Scanner: rbScan.Checked = true; break;
                        }
                    }
                    else
                        rbDocID.Checked = true;
                }
                else if (mControlMode == SPControlMode.New)
                    rbDocID.Checked = true;

                oDescriptionCell.Controls.Add(rbDocID); oDescriptionCell.Controls.Add(rbScan); oDescriptionCell.Controls.Add(rbIDN);
                oCell.CssClass = "ms-formlabel"; oDescriptionCell.CssClass = "ms-formlabel";

                // USE FOR

                oRow = new TableRow(); controlsTable.Rows.Add(oRow);
                oRow.CssClass = "trDocSetRow";
                // Hidden unless Document ID is chosen; the CSS class on the row lets the row be
                // found by its class.
                if (!rbDocID.Checked) oRow.Style.Add(HtmlTextWriterStyle.Display, "none");
                oCell = new TableCell(); oCell.Text = "Use for"; oRow.Cells.Add(oCell);
                oDescriptionCell = new TableCell(); oRow.Cells.Add(oDescriptionCell);

                if (mControlMode == SPControlMode.Edit)
                {
                    if (oItem["UseFor"] != null)
                    {
                        string sTemp = oItem["UseFor"].ToString();
                        switch (sTemp)
                        {
                            case "All": rbAllItems.Checked = true; break;
                            case globfunc.sc_DocSet: rbDocSet.Checked = true; break;
                            case globfunc.sc_InDocSet: rbItemInDocSet.Checked = true; break;
                        }
                    }
                    else
                        rbAllItems.Checked = true;
                }
                else if (mControlMode == SPControlMode.New)
                    rbAllItems.Checked = true;

                oDescriptionCell.Controls.Add(rbAllItems); oDescriptionCell.Controls.Add(rbDocSet); oDescriptionCell.Controls.Add(rbItemInDocSet);
                oCell.CssClass = "ms-formlabel"; oDescriptionCell.CssClass = "ms-formlabel";

                // CONTENT TYPE

                oRow = new TableRow(); controlsTable.Rows.Add(oRow);
                oRow.CssClass = "trFldContentType";
                // Shown only when Document ID is chosen and the use is not "All".
                if ((!rbDocID.Checked) || (rbAllItems.Checked)) oRow.Style.Add(HtmlTextWriterStyle.Display, "none");
                oCell = new TableCell(); oCell.Text = "Document Set Content Type"; oRow.Cells.Add(oCell);
                oDescriptionCell = new TableCell(); oRow.Cells.Add(oDescriptionCell);

                if (mControlMode == SPControlMode.Edit)
                {
                    // Both the name and the ID must be present; otherwise both fall back to "All".
                    if (oItem["ContentTypeName"] != null && oItem["ContentTypeID"] != null)
                    {
                        tbContentType.Text = oItem["ContentTypeName"].ToString();
                        tbContentTypeID.Value = oItem["ContentTypeID"].ToString();
                    }
                    else
                    {
                        tbContentType.Text = "All";
                        tbContentTypeID.Value = "All";
                    }
                }

                if (mControlMode == SPControlMode.New)
                {
                    tbContentType.Text = "All";
                    tbContentTypeID.Value = "All";
                }

                oDescriptionCell.Controls.Add(tbContentType);
                oCell.CssClass = "ms-formlabel"; oDescriptionCell.CssClass = "ms-formbody";

                //select content type
                HtmlGenericControl editContentTypeLink = new HtmlGenericControl();
                oDescriptionCell.Controls.Add(editContentTypeLink);
                editContentTypeLink.InnerHtml = "&nbsp;<span class='ms-formdescription'>&nbsp;<A href='javascript: SelectContentType()'>Choose Content Type</A></span>";

                // COUNTER
                oRow = new TableRow(); controlsTable.Rows.Add(oRow);
                oRow.CssClass = "trFldCounter";
                // Counter and reset rows are hidden only for Document ID used for documents in a
                // document set.
                if ((rbDocID.Checked) && (rbItemInDocSet.Checked)) oRow.Style.Add(HtmlTextWriterStyle.Display, "none");
                oCell = new TableCell(); oCell.Text = "Counter" + "<span class='ms-formvalidation'>*</span>"; oRow.Cells.Add(oCell);
                oDescriptionCell = new TableCell(); oRow.Cells.Add(oDescriptionCell);

                if (mControlMode == SPControlMode.Edit)
                {
                    if (oItem["Counter"] != null) fCounter.Text = oItem["Counter"].ToString();
                }
                else
                {
                    fCounter.Text = "1";
                }
                oDescriptionCell.Controls.Add(fCounter);
                oCell.CssClass = "ms-formlabel"; oDescriptionCell.CssClass = "ms-formbody";

                // COUNTER COUNT

                oRow = new TableRow(); controlsTable.Rows.Add(oRow);
                oCell = new TableCell(); oCell.Text = "Counter Minimal Length" + "<span class='ms-formvalidation'>*</span>"; oRow.Cells.Add(oCell);
                oDescriptionCell = new TableCell(); oRow.Cells.Add(oDescriptionCell);

                // A missing stored length falls back to "0", the same as a new item.
                if (mControlMode == SPControlMode.Edit)
                {
                    if (oItem["MinLength"] == null)
                        fCounterLength.Text = "0";
                    else
                        fCounterLength.Text = oItem["MinLength"].ToString();
                }
                else
                {
                    fCounterLength.Text = "0";
                }
                oDescriptionCell.Controls.Add(fCounterLength);
                oCell.CssClass = "ms-formlabel"; oDescriptionCell.CssClass = "ms-formbody";

                // RESET TIME


                oRow = new TableRow(); controlsTable.Rows.Add(oRow);
                oRow.CssClass = "trFldReset";
                if ((rbDocID.Checked) && (rbItemInDocSet.Checked)) oRow.Style.Add(HtmlTextWriterStyle.Display, "none");
                oCell = new TableCell(); oCell.Text = "Reset Counter to 1" + "<span class='ms-formvalidation'>*</span>"; oRow.Cells.Add(oCell);
                oDescriptionCell = new TableCell(); oRow.Cells.Add(oDescriptionCell);
                // The stored text is set directly as the list's selected text, so it is expected
                // to be one of the four options.
                if (mControlMode == SPControlMode.Edit)
                {
                    if (oItem["Counter Reset"] == null)
                        cbCounterReset.Text = "Never";
                    else
                        cbCounterReset.Text = oItem["Counter Reset"].ToString();
                }
                else
                {
                    cbCounterReset.Text = "Never";
                }
                oDescriptionCell.Controls.Add(cbCounterReset);
                oCell.CssClass = "ms-formlabel"; oDescriptionCell.CssClass = "ms-formbody";


                // YEAR DIGITS

                oRow = new TableRow(); controlsTable.Rows.Add(oRow);
                oCell = new TableCell(); oCell.Text = "Year Digits Count"; oRow.Cells.Add(oCell);
                oDescriptionCell = new TableCell(); oRow.Cells.Add(oDescriptionCell);
                if (mControlMode == SPControlMode.Edit)
                {
                    if (oItem["YearDigits"] == null)
                        cbYearDigits.Text = "4";
                    else
                        cbYearDigits.Text = oItem["YearDigits"].ToString();
                }
                else
                {
                    cbYearDigits.Text = "4";
                }
                oDescriptionCell.Controls.Add(cbYearDigits);
                oCell.CssClass = "ms-formlabel"; oDescriptionCell.CssClass = "ms-formbody";

                oRow = new TableRow(); controlsTable.Rows.Add(oRow);
                // Empty spacer row spanning both columns before the buttons.
                oCell = new TableCell(); oCell.ColumnSpan = 2; oCell.CssClass = "ms-descriptiontext"; oCell.Height = Unit.Pixel(10); oRow.Cells.Add(oCell);

                oRow = new TableRow(); controlsTable.Rows.Add(oRow);
                oCell = new TableCell(); oRow.Cells.Add(oCell);
                oCell = new TableCell(); oCell.Style.Add(HtmlTextWriterStyle.TextAlign, "right"); oCell.CssClass = "ms-descriptiontext";

                oCell.Controls.Add(buttonsTable); oRow.Cells.Add(oCell);

                oRow = new TableRow(); buttonsTable.Rows.Add(oRow);
                oCell = new TableCell(); oRow.Cells.Add(oCell);
                oCell.Controls.Add(bSave);
                oCell = new TableCell(); oRow.Cells.Add(oCell);
                oCell.Controls.Add(bDelete);
                // Delete appears only in Edit mode, the only mode in which an item ID is loaded
                // here.
                if (mControlMode != SPControlMode.Edit)
                {
                    bDelete.Visible = false;
                }
                oCell = new TableCell(); oRow.Cells.Add(oCell);
                // Closes the SharePoint modal dialog with result 0; "return false" stops the
                // postback.
                bCancel.OnClientClick = "SP.UI.ModalDialog.commonModalDialogClose(0, '0');return false;";

                oCell.Controls.Add(bCancel);
            }
        }
    }
}
