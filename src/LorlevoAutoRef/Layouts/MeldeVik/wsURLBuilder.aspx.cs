/*
 * Code-behind for a SharePoint application page that hosts the user control ucURLBuilder.
 * Page_Load is empty, so this class adds no server logic of its own; what the page shows and does
 * comes from its markup and that control.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Security;
using System.Security.Permissions;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.Workflow;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.WebPartPages;
using System.Web.UI;
using Microsoft.SharePoint.Client;
using Microsoft.SharePoint.Administration;

using System.Xml.Serialization;
using Microsoft.SharePoint.Taxonomy;
using Microsoft.SharePoint.DocumentManagement.DocumentSets;
using Microsoft.SharePoint.Client.DocumentManagement;
using Microsoft.Office.DocumentManagement.DocumentSets;

namespace Lorlevo.SPS2010.Features.Layouts.MeldeVik
{
    public class wsURLBuilder : LayoutsPageBase
    {
        protected System.Web.UI.UserControl ucURLBuilder;

        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
