<%@ Page Language="C#" Inherits="FMWeb.Error" %>
<html><head><title>File Manager</title></head><body><form runat="server"></form></body></html>
