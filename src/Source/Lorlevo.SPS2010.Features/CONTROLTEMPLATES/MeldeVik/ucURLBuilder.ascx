<%@ Control Language="C#" Inherits="Lorlevo.SPS2010.Features.ControlTemplates.MeldeVik.ucURLBuilder" %>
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
        <td class="ms-formlabel">List</td>
        <td class="ms-formbody"><asp:DropDownList ID="cbList" runat="server" AutoPostBack="true" OnSelectedIndexChanged="cbList_SelectedIndexChanged" /></td>
    </tr>
    <tr id="trFolder" runat="server">
        <td class="ms-formlabel">Folder</td>
        <td class="ms-formbody"><asp:DropDownList ID="cbFolder" runat="server" /></td>
    </tr>
    <tr id="trField" runat="server">
        <td class="ms-formlabel">Column</td>
        <td class="ms-formbody">
            <asp:DropDownList ID="cbField" runat="server" />
            <asp:Label ID="lbField" runat="server" Visible="false" CssClass="ms-formvalidation" Text="Please select a single line of text column" />
        </td>
    </tr>
    <tr>
        <td colspan="2" align="right">
            <asp:Button ID="bOk" runat="server" Text="OK" CssClass="ms-ButtonHeightWidth" OnClick="bOk_Click" />
            <asp:Button ID="bCancel" runat="server" Text="Cancel" CssClass="ms-ButtonHeightWidth" OnClientClick="SP.UI.ModalDialog.commonModalDialogClose(0, '0');return false;" />
        </td>
    </tr>
</table>
<input type="hidden" id="tbUrl" runat="server" />
<input type="hidden" id="tbCloseAction" runat="server" />
