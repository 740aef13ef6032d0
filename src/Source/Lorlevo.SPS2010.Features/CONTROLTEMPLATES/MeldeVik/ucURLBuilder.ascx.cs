/*
 * Lets a user pick a location in the current site collection and returns it through hidden inputs,
 * in one of two modes set by the Action query string. With Action "URL", cascading drop-downs of
 * sites, lists and folders build a server-relative URL, and each level starts with an "All" entry.
 * With any other value, sites and lists lead to a drop-down of a list's editable text fields.
 * Page_Load fills the cascade once, and the selection-changed handlers refill the levels below the
 * one that changed. Each Fill method reads the current selection of the drop-downs above it, so
 * they must run top-down.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Microsoft.SharePoint;

namespace Lorlevo.SPS2010.Features.ControlTemplates.MeldeVik
{
  
    public class ucURLBuilder : UserControl
    {
        protected TextBox tbSiteCollection;
        protected DropDownList cbSite;
        protected DropDownList cbList;
        protected HtmlTableRow trFolder;
        protected DropDownList cbFolder;
        protected HtmlTableRow trField;
        protected DropDownList cbField;
        protected Label lbField;
        protected Button bOk;
        protected Button bCancel;
        protected HtmlInputHidden tbUrl;
        protected HtmlInputHidden tbCloseAction;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                // The mode is read from the query string only on the first request and kept in
                // ViewState, because every later handler branches on ViewState["ACTION"] and not
                // on the request.
                ViewState["ACTION"] = Request.QueryString["Action"];

                tbSiteCollection.Text = SPContext.Current.Site.Url;

                FillWebs();
                FillLists();

                // On first load the first site entry is selected. In URL mode that entry is "All",
                // so the list and folder drop-downs hold only "All". In field mode it is the root
                // web, so its lists and the first list's fields load right away.
                if (ViewState["ACTION"].ToString() == "URL")
                {
                    trField.Visible = false;
                    FillFolders();
                }
                else
                {
                    trFolder.Visible = false;
                    FillFields();
                }


            }
        }

        private void FillFields()
        {
            cbField.Items.Clear();

            // Any failure, such as an empty list selection whose Guid can't be parsed, is
            // swallowed and leaves the field drop-down empty.
            SPSecurity.RunWithElevatedPrivileges(delegate ()
            {
                try
                {
                    using (SPSite site = new SPSite(SPContext.Current.Site.Url))
                    {
                        using (SPWeb web = site.OpenWeb(new Guid(cbSite.SelectedValue)))
                        {
                            SPList list = web.Lists[new Guid(cbList.SelectedValue)];
                            foreach (SPField fld in list.Fields)
                            {
                                if (!fld.Hidden && !fld.ReadOnlyField)
                                {
                                    // Keeps SPFieldText fields and leaves out the file name and
                                    // Title columns; the stored value is the internal name, which
                                    // bOk_Click returns.
                                    if (fld.InternalName != "FileLeafRef" && fld.InternalName != "Title" && fld is SPFieldText)
                                    {
                                        ListItem item = new ListItem(fld.Title, fld.InternalName);
                                        cbField.Items.Add(item);
                                    }
                                }
                            }

                        }
                    }
                }
                catch { }
            });
        }

        private void FillLists()
        {
            cbList.Items.Clear();
            // In URL mode "All" is always the first list entry. The lookup is skipped when no site
            // or the "All" site is chosen, since GetURL then stops at the site collection.
            if (ViewState["ACTION"].ToString() == "URL")
            {
                cbList.Items.Add("All");
                if (cbSite.SelectedItem == null || cbSite.SelectedItem.Text == "All") return;

            }

            string sSiteURL = SPContext.Current.Site.Url;

            SPSecurity.RunWithElevatedPrivileges(delegate ()
            {
                try
                {
                    using (SPSite site = new SPSite(sSiteURL))
                    {
                        using (SPWeb web = site.OpenWeb(new Guid(cbSite.SelectedValue)))
                        {
                            // Hidden lists are left out. Each value is the list ID, which
                            // FillFolders, FillFields and GetURL parse back into a Guid.
                            foreach (SPList list in web.Lists)
                            {
                                if (list.Hidden) continue;
                                ListItem item = new ListItem(list.Title, list.ID.ToString());
                                cbList.Items.Add(item);
                            }
                        }
                    }
                }
                catch { }
            });
        }


        private void FillWebs()
        {
            string sSiteURL = tbSiteCollection.Text;

            cbSite.Items.Clear();
            if (ViewState["ACTION"].ToString() == "URL")
            {
                cbSite.Items.Add("All");
            }

            SPSecurity.RunWithElevatedPrivileges(delegate ()
            {
                try
                {
                    using (SPSite site = new SPSite(sSiteURL))
                    {
                        using (SPWeb rootweb = site.RootWeb)
                        {
                            ListItem itemroot = new ListItem(rootweb.Title, rootweb.ID.ToString());
                            cbSite.Items.Add(itemroot);
                            // The root web comes first, then its subwebs depth-first, so each
                            // child appears right after its parent.
                            FillSubWebs(rootweb);
                        }
                    }
                }
                catch { }
            });
        }

        /// <summary>
        /// Adds every subweb below wb recursively. An exception for one web skips only that web's
        /// remaining subtree, and each enumerated SPWeb is disposed once its own children are done.
        /// </summary>
        private void FillSubWebs(SPWeb wb)
        {
            foreach (SPWeb web in wb.Webs)
            {
                try
                {
                    ListItem item = new ListItem(web.Title, web.ID.ToString());
                    cbSite.Items.Add(item);
                    FillSubWebs(web);
                }
                catch (Exception) { }
                finally { web.Dispose(); }
            }
        }

        private void FillFolders()
        {
            cbFolder.Items.Clear();
            cbFolder.Items.Add("All");
            // "All" stays the only folder choice when no list or the "All" list is chosen.
            if (cbList.SelectedItem == null || cbList.SelectedItem.Text == "All") return;

            string sSiteURL = SPContext.Current.Site.Url;

            SPSecurity.RunWithElevatedPrivileges(delegate ()
            {
                try
                {
                    using (SPSite site = new SPSite(sSiteURL))
                    {
                        using (SPWeb web = site.OpenWeb(new Guid(cbSite.SelectedValue)))
                        {
                            SPList list = web.Lists[new Guid(cbList.SelectedValue)];
                            foreach (SPListItem itm in list.Folders)
                            {
                                // The value is the folder's UniqueId, which GetURL uses to find
                                // the folder again.
                                ListItem item = new ListItem(itm.Title, itm.UniqueId.ToString());
                                cbFolder.Items.Add(item);
                            }

                        }
                    }
                }
                catch { }
            });
        }

        protected void cbSite_SelectedIndexChanged(object sender, EventArgs e)
        {
            FillLists();

            if (ViewState["ACTION"].ToString() == "URL") FillFolders();
            else FillFields();
        }

        protected void cbList_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (ViewState["ACTION"].ToString() == "URL") FillFolders();
            else FillFields();
        }

        /// <summary>
        /// Returns the server-relative URL of the deepest level chosen, stopping at the first
        /// "All": site collection, web, list root folder or a specific folder. For example, a
        /// chosen web with list "All" returns that web's URL.
        /// </summary>
        private string GetURL()
        {
            string Main = Microsoft.SharePoint.SPContext.Current.Site.ServerRelativeUrl;
            if (cbSite.SelectedItem.Text == "All") return Main;

            using (SPWeb web = Microsoft.SharePoint.SPContext.Current.Site.OpenWeb(new Guid(cbSite.SelectedItem.Value)))
            {
                string Web = web.ServerRelativeUrl;
                if (cbList.SelectedItem.Text == "All") return Web;
                SPList list = web.Lists[new Guid(cbList.SelectedItem.Value)];
                string Lib = list.RootFolder.ServerRelativeUrl;
                if (cbFolder.SelectedItem.Text == "All") return Lib;
                return list.Folders[new Guid(cbFolder.SelectedItem.Value)].Folder.ServerRelativeUrl;

            }



        }

        protected void bOk_Click(object sender, EventArgs e)
        {
            // In field mode the result is "Title;InternalName" of the chosen field. With no field
            // chosen, the label is shown and no close marker is set.
            if (ViewState["ACTION"].ToString() == "URL") tbUrl.Value = GetURL();
            else
            {
                if (cbField.SelectedIndex < 0)
                {
                    lbField.Visible = true;
                    return;
                }

                tbUrl.Value = cbField.SelectedItem.Text + ";" + cbField.SelectedItem.Value;

            }



            tbCloseAction.Value = "CLOSE";

        }


    }
}
