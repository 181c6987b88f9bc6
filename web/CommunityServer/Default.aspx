<%@ Page Language="C#" %>
<%-- The site root. Every request first passes the platform's HTTP module, which creates the CSContext
     and loads the site settings; the application pages come with the parts that build them. --%>
<html>
<head><title>Community</title></head>
<body>
<p>Site: <%= CommunityServer.Components.CSContext.Current.SiteSettings.SiteName %></p>
</body>
</html>
