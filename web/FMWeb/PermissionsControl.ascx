<%@ Control Language="C#" Inherits="Minonex.Services.FileManager.PermissionTableControl" %>
<asp:Label id="Permissionstitle" runat="server" /><br/>
<asp:Label id="lable" runat="server" />
<table><tr><td><asp:Label id="OrganizationUsers1" runat="server" /></td><td><asp:Label id="Read1" runat="server" /></td>
<td><asp:Label id="Write1" runat="server" /></td><td><asp:Label id="Execute1" runat="server" /></td>
<td><asp:Label id="FullControl1" runat="server" /></td></tr></table>
<asp:Panel id="ACLPanel" runat="server" />
<asp:Button id="Apply" Text="Apply" runat="server" />
