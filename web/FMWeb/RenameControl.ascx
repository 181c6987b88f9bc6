<%@ Control Language="C#" Inherits="Minonex.Services.FileManager.RenameControl" %>
<asp:Label id="Heading" runat="server" /><br/>
<asp:Label id="Label1" runat="server" /> <asp:TextBox id="RenameTo" runat="server" />
<asp:Label id="Label2" runat="server" /> <asp:Button id="Rename" runat="server" />
