<%@ Application Language="C#" Inherits="AlreRia.Global" %>
