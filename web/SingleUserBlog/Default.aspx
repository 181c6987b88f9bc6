<%@ Page Language="C#" %>
<%@ Import Namespace="TelleMex.SingleUserBlog.Common" %>
<%@ Import Namespace="TelleMex.SingleUserBlog.Services" %>
<%@ Import Namespace="TelleMex.SingleUserBlog.UI" %>
<!-- Front page: the latest posts and the categories, newest first. -->
<html>
<head>
  <title><%= Server.HtmlEncode(BlogConfigurationSettings.BlogTitle) %></title>
  <link rel="alternate" type="application/rss+xml" title="RSS" href="Rss.ashx" />
</head>
<body>
  <h1><%= Server.HtmlEncode(BlogConfigurationSettings.BlogTitle) %></h1>
  <h2><%= Server.HtmlEncode(BlogConfigurationSettings.BlogSubTitle) %></h2>
  <p>
    <a href="Rss.ashx">RSS</a> |
    <% if (SecurityHelper.CurrentUserIsBlogOwner) { %>
      <a href="Admin/EditPost.aspx">Write a post</a> | <a href="Admin/BlogML.aspx">BlogML</a> | <a href="Login.aspx?logout=1">Log out</a>
    <% } else { %>
      <a href="Login.aspx">Log in</a>
    <% } %>
  </p>
  <div id="categories">
    <h3>Categories</h3>
    <ul>
    <% foreach (Category category in DataLayer.Instance.ListCategories()) { %>
      <li><a href="Rss.ashx?categoryID=<%= Server.UrlEncode(category.Id) %>"><%= Server.HtmlEncode(category.DisplayName) %></a></li>
    <% } %>
    </ul>
  </div>
  <div id="posts">
  <% foreach (Post post in DataLayer.Instance.ListPostsByLatest(10)) { if (post == null) continue; %>
    <div class="post">
      <h3><a href="<%= UrlFormatter.FormatUri(post) %>"><%= Server.HtmlEncode(post.DisplayName) %></a></h3>
      <p class="date"><%= post.DateCreated.ToString("f") %> | <%= post.CommentCount %> comment(s)</p>
      <div class="content"><%= post.Description %></div>
    </div>
  <% } %>
  </div>
</body>
</html>
