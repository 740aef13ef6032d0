// Stand-ins for SharePoint 2010 namespaces that the Lorlevo pages only import: one placeholder type each.
namespace Microsoft.SharePoint.Administration { class Placeholder { } }
namespace Microsoft.SharePoint.Utilities { class Placeholder { } }
namespace Microsoft.SharePoint.Workflow { class Placeholder { } }
namespace Microsoft.SharePoint.WebPartPages { class Placeholder { } }
namespace Microsoft.SharePoint.Client { class Placeholder { } }
namespace Microsoft.SharePoint.Client.DocumentManagement { class Placeholder { } }
namespace Microsoft.SharePoint.Taxonomy { class Placeholder { } }
namespace Microsoft.SharePoint.DocumentManagement.DocumentSets { class Placeholder { } }
namespace Microsoft.Office.DocumentManagement.DocumentSets { class Placeholder { } }
