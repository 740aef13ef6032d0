<%@ Page Language="C#" Inherits="Lorlevo.SPS2010.Features.Layouts.MeldeVik.wsURLBuilder" %>
<%@ Register TagPrefix="wssuc" TagName="URLBuilder" Src="~/_controltemplates/MeldeVik/ucURLBuilder.ascx" %>
<html>
<head runat="server">
    <title>Scope</title>
    <script type="text/javascript" src="/_layouts/SP.UI.Dialog.js"></script>
    <script type="text/javascript" src="/_layouts/MeldeVik/wsautoref.js"></script>
</head>
<body>
    <form id="form1" runat="server">
        <wssuc:URLBuilder ID="ucURLBuilder" runat="server" />
    </form>
</body>
</html>
