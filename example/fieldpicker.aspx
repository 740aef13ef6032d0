<%@ Page Language="C#" %>
<%@ Register TagPrefix="Lorlevo" Namespace="Lorlevo.SPS2010.Features" Assembly="Lorlevo.SPS2010.Features" %>
<%-- The field picker control; open with ?lstUrl=<list URL> --%>
<html>
<body>
    <form id="form1" runat="server">
        <Lorlevo:SPListFieldsPicker ID="SPListFieldsPicker1" runat="server" />
    </form>
</body>
</html>
