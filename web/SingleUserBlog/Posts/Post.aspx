<%@ Page Language="C#" %>
<%@ Import Namespace="TelleMex.SingleUserBlog.Common" %>
<%@ Import Namespace="TelleMex.SingleUserBlog.Services" %>
<%@ Import Namespace="TelleMex.SingleUserBlog.UI" %>
<!-- One post (?postId=ID) with its categories and comments; readers leave comments here. -->
<script runat="server">
    Post post;

    void Page_Load(object sender, EventArgs e)
    {
        string postId = Request.QueryString["postId"] ?? "";
        post = DataLayer.Instance.LoadPost(postId);
        if (post == null)
        {
            Response.StatusCode = 404;
            Response.Write("No such post.");
            Response.End();
            return;
        }
        if (Request.HttpMethod == "POST" && !String.IsNullOrEmpty(Request.Form["comment"]))
        {
            FeedbackItem item = new FeedbackItem();
            item.PostId = post.Id;
            item.DisplayName = Request.Form["title"] ?? "";
            item.Username = Request.Form["username"] ?? "";
            item.UserUrl = Request.Form["userurl"] ?? "";
            item.Description = Request.Form["comment"];
            DataLayer.Instance.SaveFeedback(item);
            Response.Redirect("Post.aspx?postId=" + Server.UrlEncode(post.Id));
        }
    }
</script>
<html>
<head><title><%= Server.HtmlEncode(post.DisplayName) %></title></head>
<body>
  <p><a href="../Default.aspx"><%= Server.HtmlEncode(BlogConfigurationSettings.BlogTitle) %></a></p>
  <h1><%= Server.HtmlEncode(post.DisplayName) %></h1>
  <p class="date"><%= post.DateCreated.ToString("f") %>
  <% foreach (Category category in DataLayer.Instance.ListCategoriesByPost(post.Id)) { %>
    | <%= Server.HtmlEncode(category.DisplayName) %>
  <% } %>
  <% if (SecurityHelper.CurrentUserIsBlogOwner) { %> | <a href="../Admin/EditPost.aspx?postId=<%= Server.UrlEncode(post.Id) %>">Edit</a><% } %>
  </p>
  <div class="content"><%= post.Description %></div>
  <%= TrackingHelper.GetTrackBackTag(post) %>
  <h2>Comments</h2>
  <% foreach (FeedbackItem item in DataLayer.Instance.ListFeedbackByPost(post.Id)) {
       if (!item.IsApproved && !SecurityHelper.CurrentUserIsBlogOwner) continue; %>
    <div class="comment">
      <h4><%= PageHelper.DisplayText(item.DisplayName) %></h4>
      <p><%= PageHelper.DisplayText(item.Description, true) %></p>
      <p class="by"><%= PageHelper.MakeUrl(PageHelper.DisplayText(item.Username), HttpUtility.HtmlAttributeEncode(item.UserUrl)) %>, <%= item.DateCreated.ToString("f") %></p>
    </div>
  <% } %>
  <h3>Leave a comment</h3>
  <form method="post" action="Post.aspx?postId=<%= Server.UrlEncode(post.Id) %>">
    Title: <input type="text" name="title" /><br />
    Name: <input type="text" name="username" /><br />
    Web site: <input type="text" name="userurl" /><br />
    <textarea name="comment" rows="6" cols="60"></textarea><br />
    <input type="submit" value="Post comment" />
  </form>
</body>
</html>
