<%@ Control Language="C#" Inherits="Minonex.Services.FileManager.GlobalStatusBarControl" %>
<asp:Label id="Notification" runat="server" />
<asp:Image id="StatusImage1" runat="server" /><asp:Label id="StatusLabel1" runat="server" />
<asp:Image id="StatusImage2" runat="server" /><asp:Label id="StatusLabel2" runat="server" />
<asp:Image id="StatusImage3" runat="server" /><asp:Label id="StatusLabel3" runat="server" />
