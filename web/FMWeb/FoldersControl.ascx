<%@ Control Language="C#" Inherits="Minonex.Services.FileManager.FoldersControl" %>
<asp:Label id="Foldername1" runat="server" /> <asp:TextBox id="FolderName" runat="server" />
<asp:Button id="NewFolder" runat="server" />
