<%@ Application Language="C#" %>
<%@ Import Namespace="Microsoft.SharePoint" %>
<script runat="server">
    // SharePoint's part, through the stand-in: one site collection, the context of every request.
    // No "Lorlevo Document ID Config" list: only the licensed settings page creates it.
    void Application_Start(object sender, EventArgs e)
    {
        SPSite oSite = SPSite.Add(System.Configuration.ConfigurationManager.AppSettings["SiteUrl"], "Lorlevo");
        oSite.RootWeb.ContentTypes.Add(new SPContentType(new SPContentTypeId("0x0120D520"), "Document Set"));
        oSite.RootWeb.Lists.Add("Documents", "", SPListTemplateType.DocumentLibrary);
        SPWeb oSub = oSite.RootWeb.Webs.Add("projects", "Projects");
        SPList oDocs = oSub.Lists[oSub.Lists.Add("Shared Documents", "", SPListTemplateType.DocumentLibrary)];
        oDocs.Fields.Add("Client", SPFieldType.Text, false);
        oDocs.Items.Add("", SPFileSystemObjectType.Folder, "Contracts");
        SPListItem oSet = oDocs.Items.Add("", SPFileSystemObjectType.Folder, "Set1");
        oSet.ContentTypeId = new SPContentTypeId("0x0120D520" + "00" + Guid.NewGuid().ToString("N").ToUpper());
        SPContext.Current = SPContext.GetContext(oSite.RootWeb);
    }
</script>
