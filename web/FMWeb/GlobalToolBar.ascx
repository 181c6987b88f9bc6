<%@ Control Language="C#" Inherits="Minonex.Services.FileManager.GlobalToolBar" %>
<asp:LinkButton id="FolderOperations" runat="server" /> | <asp:LinkButton id="Permissions" runat="server" />
