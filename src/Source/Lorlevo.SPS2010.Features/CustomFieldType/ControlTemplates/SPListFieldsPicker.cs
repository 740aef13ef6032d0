/*
 * Shows a radio button list of the editable text fields of the list whose URL comes in the lstUrl
 * query string. It uses the same field filter as the URL builder's field mode. The radio list is
 * built in the constructor and added to the control tree in CreateChildControls only when the
 * fields could be read. On failure, FillListFields has already added an error label in its place.
 */
using System.ComponentModel;
using System.Web.UI;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using System.Web.UI.WebControls;

namespace Lorlevo.SPS2010.Features
{
    [DefaultProperty("Text"), ToolboxData("<{0}:SPListFieldsPicker runat=server></{0}:SPListFieldsPicker>")]
    public class SPListFieldsPicker : WebControl, INamingContainer
    {
        protected RadioButtonList rbList;

        public SPListFieldsPicker()
        {
            rbList = new RadioButtonList();
            rbList.ID = "rbList";
            rbList.Style.Add(HtmlTextWriterStyle.FontFamily, "Verdana, Arial");
            rbList.Style.Add(HtmlTextWriterStyle.FontSize, "12px");

        }


        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            // On failure the error label is the only child control.
            if (FillListFields()) Controls.Add(rbList);
           
        }


        private bool FillListFields()
        {

            string sURL = Page.Request.QueryString["lstUrl"];

            try
            {
                using (SPSite site = new SPSite(sURL))
                {
                    using (SPWeb website = site.OpenWeb())
                    {
                        // The same URL opens the site, the web it belongs to and the list itself.
                        SPList lst = website.GetList(sURL);
                        SPFieldCollection collFields = lst.Fields;
                        

                        foreach (SPField fld in collFields)
                        {

                            if (!fld.Hidden && !fld.ReadOnlyField)
                            {
                                // The field's display title is shown and its internal name is
                                // stored; the file name and Title columns are excluded.
                                if (fld.InternalName != "FileLeafRef" && fld.InternalName != "Title" && fld is SPFieldText)
                                {
                                    ListItem item = new ListItem(fld.Title, fld.InternalName);
                                    rbList.Items.Add(item);
                                }
                            }

                        }
                    }
                }

                return true;
            }
            catch
            {
                Label lbL = new Label();
                // The URL comes from the query string, so it is HTML-encoded before going into the
                // label text.
                lbL.Text = "Failed to retreive fields list from " + System.Web.HttpUtility.HtmlEncode(sURL) + ". Please, recheck list url.";
                Controls.Add(lbL);
                return false;
            }



        }
   
      
    }
}
