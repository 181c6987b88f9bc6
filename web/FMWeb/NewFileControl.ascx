<%@ Control Language="C#" Inherits="Minonex.Services.FileManager.NewFileControl" %>
<asp:Label id="FileName1" runat="server" /> <asp:TextBox id="FileNameT" runat="server" /><br/>
<asp:TextBox id="FileContent" TextMode="MultiLine" Rows="15" Columns="70" runat="server" /><br/>
<asp:Button id="Save" runat="server" />
