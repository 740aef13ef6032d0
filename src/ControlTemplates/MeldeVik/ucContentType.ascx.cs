/*
 * Dialog control that lets the user pick a web in the current site collection and then one of the
 * document set content types available there. On first load it fills the web list with the root
 * web and all its subwebs, depth first, then the content type list; changing the web refills the
 * content types. The OK button writes the choice as "name;id" into a hidden field and sets a close
 * marker, both for client script to read.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;

namespace Lorlevo.SPS2010.Features.ControlTemplates.MeldeVik
{
    public class ucContentType : UserControl
    {
        protected TextBox tbSiteCollection;
        protected DropDownList cbSite;
        protected DropDownList cbContentType;
        protected Button bOk;
        protected Button bCancel;
        protected HtmlInputHidden tbContent;
        protected HtmlInputHidden tbCloseAction;

        /// <summary>
        /// Lists are filled only on first load; on postback the selections survive through the
        /// controls' own state.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                tbSiteCollection.Text = SPContext.Current.Site.Url;
                FillWebs();
                FillContentTypes();
            }
        }

        /// <summary>
        /// Always starts with an "All" entry; when no web or "All" is selected, that is the only
        /// entry.
        /// </summary>
        private void FillContentTypes()
        {
            cbContentType.Items.Clear();
            cbContentType.Items.Add("All");

            if (cbSite.SelectedItem == null || cbSite.SelectedItem.Text == "All")
                return ;

            string sSiteURL = tbSiteCollection.Text;
            SortedDictionary<string, string> lstTypes = new SortedDictionary<string, string>();

            // Any failure, such as a web that can't be opened, is swallowed and leaves only "All"
            // in the list.
            SPSecurity.RunWithElevatedPrivileges(delegate()
            {
                try
                {

                    using (SPSite site = new SPSite(sSiteURL))
                    {
                        System.Guid gWebGUID = new System.Guid(cbSite.SelectedValue);
                        using (SPWeb web = site.OpenWeb(gWebGUID))
                        {
                            foreach (SPContentType ct in web.AvailableContentTypes)
                            {
                                // Keeps only visible content types whose ID starts with the
                                // document set content type ID, so document set types and those
                                // derived from them qualify.
                                if (ct.Hidden || !ct.Id.ToString().StartsWith("0x0120D520")) continue;

                                // Keyed by name, so a repeated name keeps its first ID and the
                                // entries come out sorted by name.
                                if (!lstTypes.ContainsKey(ct.Name))
                                    lstTypes.Add(ct.Name, ct.Id.ToString());
                            }                            
                        }
                    }
                }
                catch
                {
                }
            });

            foreach (var item in lstTypes)
            {
                ListItem li = new ListItem(item.Key, item.Value);
                cbContentType.Items.Add(li);
            }

        }


        /// <summary>
        /// Root web first, then every subweb in depth-first order; any error stops the fill and
        /// leaves what was added so far.
        /// </summary>
        private void FillWebs()
        {
            string sSiteURL = tbSiteCollection.Text;

            cbSite.Items.Clear();


            SPSecurity.RunWithElevatedPrivileges(delegate()
            {
                try
                {
                    using (SPSite site = new SPSite(sSiteURL))
                    {
                        using (SPWeb wb = site.RootWeb)
                        {
                            ListItem li = new ListItem(wb.Title, wb.ID.ToString());
                            cbSite.Items.Add(li);
                            FillSubWebs(wb);
                        }
                    }
                }
                catch
                {

                }
            }
            );
        }


        /// <summary>
        /// Each subweb is disposed in finally, even when adding it or its children fails; a failing
        /// subweb is skipped with its descendants.
        /// </summary>
        private void FillSubWebs(SPWeb wb)
        {
            foreach (SPWeb subWeb in wb.Webs)
            {
                try
                {
                    ListItem li = new ListItem(subWeb.Title, subWeb.ID.ToString());
                    cbSite.Items.Add(li);
                    FillSubWebs(subWeb);
                }
                catch (Exception)
                {
                }
                finally
                {
                    subWeb.Dispose();
                }
            }
        }

        protected void cbSite_SelectedIndexChanged(object sender, EventArgs e)
        {
            FillContentTypes();
        }

        /// <summary>
        /// Writes "All;All" or "content type name;content type ID", then sets the close marker for
        /// the dialog.
        /// </summary>
        protected void bOk_Click(object sender, EventArgs e)
        {
            if (cbContentType.SelectedItem.Text == "All")
                tbContent.Value = "All;All";
            else
                tbContent.Value = cbContentType.SelectedItem.Text + ";" + cbContentType.SelectedItem.Value;
            tbCloseAction.Value = "CLOSE";
        }

    }
}
