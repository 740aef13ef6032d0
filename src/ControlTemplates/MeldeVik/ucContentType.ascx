<%@ Control Language="C#" Inherits="Lorlevo.SPS2010.Features.ControlTemplates.MeldeVik.ucContentType" %>
<table class="ms-formtable">
    <tr>
        <td class="ms-formlabel">Site Collection</td>
        <td class="ms-formbody"><asp:TextBox ID="tbSiteCollection" runat="server" ReadOnly="true" Width="300px" /></td>
    </tr>
    <tr>
        <td class="ms-formlabel">Site</td>
        <td class="ms-formbody"><asp:DropDownList ID="cbSite" runat="server" AutoPostBack="true" OnSelectedIndexChanged="cbSite_SelectedIndexChanged" /></td>
    </tr>
    <tr>
        <td class="ms-formlabel">Document Set Content Type</td>
        <td class="ms-formbody"><asp:DropDownList ID="cbContentType" runat="server" /></td>
    </tr>
    <tr>
        <td colspan="2" align="right">
            <asp:Button ID="bOk" runat="server" Text="OK" CssClass="ms-ButtonHeightWidth" OnClick="bOk_Click" />
            <asp:Button ID="bCancel" runat="server" Text="Cancel" CssClass="ms-ButtonHeightWidth" OnClientClick="SP.UI.ModalDialog.commonModalDialogClose(0, '0');return false;" />
        </td>
    </tr>
</table>
<input type="hidden" id="tbContent" runat="server" />
<input type="hidden" id="tbCloseAction" runat="server" />
