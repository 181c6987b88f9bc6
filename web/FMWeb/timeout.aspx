<%@ Page Language="C#" Inherits="Minonex.Services.FileManager.Timeout" %>
<html><head><title>File Manager</title></head><body><form runat="server"></form></body></html>
