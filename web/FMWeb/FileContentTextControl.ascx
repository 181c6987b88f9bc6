<%@ Control Language="C#" Inherits="Minonex.Services.FileManager.FileContentTextControl" %>
<asp:TextBox id="FileContent" TextMode="MultiLine" Rows="20" Columns="80" runat="server" /><br/>
<asp:Button id="SaveButton" Text="Save" runat="server" />
