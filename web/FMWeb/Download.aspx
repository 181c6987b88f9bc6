<%@ Page Language="C#" Inherits="Minonex.Services.FileManager.Download" %>
