<%@ Page Language="C#" Inherits="Lorlevo.SPS2010.Features.Layouts.MeldeVik.wsautorefedit" %>
<%@ Register TagPrefix="SharePoint" Namespace="Microsoft.SharePoint.WebControls" Assembly="Microsoft.SharePoint" %>
<%@ Register TagPrefix="Lorlevo" Namespace="Lorlevo.SPS2010.Features" Assembly="Lorlevo.SPS2010.Features" %>
<html>
<head runat="server">
    <title>Lorlevo Document ID Configuration</title>
    <SharePoint:ScriptLink ID="ScriptLink22" Name="SP.UI.Dialog.js" runat="server" />
    <SharePoint:ScriptLink ID="ScriptLink1" Name="MeldeVik/wsautoref.js" runat="server" />
</head>
<body>
    <form id="form1" runat="server">
        <Lorlevo:AutoNumEdit ID="AutoNumEdit1" runat="server" />
    </form>
</body>
</html>
