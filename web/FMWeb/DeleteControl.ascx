<%@ Control Language="C#" Inherits="Minonex.Services.FileManager.DeleteControl" %>
<asp:Label id="Heading" runat="server" /><br/>
<asp:CheckBox id="ForceDelete" runat="server" /> <asp:Button id="Delete" runat="server" />
