<%@ Application Inherits="CommunityServer.Global" Language="C#" %>
