<%@ WebService Language="C#" Class="CommunityServer.Files.Components.FileGalleryService, CommunityServer.Files" %>
