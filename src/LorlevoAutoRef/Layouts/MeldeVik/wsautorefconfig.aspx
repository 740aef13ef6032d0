<%@ Page Language="C#" Inherits="Lorlevo.SPS2010.Features.Layouts.MeldeVik.wsautorefconfig" %>
<%@ Register TagPrefix="Lorlevo" Namespace="Lorlevo.SPS2010.Features" Assembly="Lorlevo.SPS2010.Features" %>
<html>
<head runat="server">
    <title>Lorlevo Document ID Settings</title>
    <script type="text/javascript" src="/_layouts/SP.UI.Dialog.js"></script>
    <script type="text/javascript" src="/_layouts/MeldeVik/wsautoref.js"></script>
</head>
<body>
    <form id="form1" runat="server">
        <Lorlevo:LorlevoAutoNumConfig ID="LorlevoAutoNumConfig1" runat="server" />
    </form>
</body>
</html>
