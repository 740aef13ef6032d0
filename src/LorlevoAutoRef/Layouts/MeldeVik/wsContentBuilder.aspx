<%@ Page Language="C#" Inherits="Lorlevo.SPS2010.Features.Layouts.MeldeVik.wsContentBuilder" %>
<%@ Register TagPrefix="wssuc" TagName="ContentType" Src="~/_controltemplates/MeldeVik/ucContentType.ascx" %>
<html>
<head runat="server">
    <title>Document Set Content Type</title>
    <script type="text/javascript" src="/_layouts/SP.UI.Dialog.js"></script>
    <script type="text/javascript" src="/_layouts/MeldeVik/wsautoref.js"></script>
</head>
<body>
    <form id="form1" runat="server">
        <wssuc:ContentType ID="ucContentType" runat="server" />
    </form>
</body>
</html>
