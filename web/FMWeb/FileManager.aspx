<%@ Page Language="C#" Inherits="Minonex.Services.FileManager.FMWeb" %>
<%@ Register TagPrefix="fm" TagName="FolderOperations" Src="FolderOperationsControl.ascx" %>
<%@ Register TagPrefix="fm" TagName="Permissions" Src="PermissionsControl.ascx" %>
<%@ Register TagPrefix="fm" TagName="StatusBar" Src="GlobalStatusBarControl.ascx" %>
<%@ Register TagPrefix="fm" TagName="ToolBar" Src="GlobalToolBar.ascx" %>
<html><head><title>File Manager</title></head>
<body>
<form id="FileManagerForm" method="post" enctype="multipart/form-data" runat="server">
<table width="100%"><tr>
<td><asp:Label id="componenttitle" runat="server" /> <asp:Label id="CurrentFileFolder" runat="server" /></td>
<td align="right"><asp:HyperLink id="FMHelp" runat="server" /></td></tr></table>
<fm:ToolBar id="GlobalToolBar1" runat="server" />
<fm:StatusBar id="GlobalStatusBar1" runat="server" />
<table width="100%"><tr>
<td valign="top" width="35%">
<asp:LinkButton id="RootFolder" runat="server" /> | <asp:LinkButton id="WebFolder" runat="server" /> |
<asp:LinkButton id="WebLogFolder" runat="server" /> | <asp:LinkButton id="FTPFolder" runat="server" /> |
<asp:LinkButton id="FTPLogFolder" runat="server" /><br/>
<asp:DropDownList id="DirNavList" AutoPostBack="true" runat="server" />
<div id="dirCaption" runat="server"></div>
<asp:Label id="lblFiles" runat="server" />
</td>
<td valign="top">
<fm:FolderOperations id="FolderOperationsCtl" runat="server" />
<fm:Permissions id="PermissionTable" runat="server" />
</td></tr></table>
</form>
</body></html>
