<%@ Page Language="C#" ValidateRequest="false" %>
<%@ Import Namespace="System.Collections.Generic" %>
<%@ Import Namespace="TelleMex.SingleUserBlog.Services" %>
<%@ Import Namespace="TelleMex.SingleUserBlog.UI" %>
<!-- The owner writes a new post, or edits (?postId=ID) or deletes one, and files it in categories. -->
<script runat="server">
    Post post = new Post();
    List<string> postCategories = new List<string>();

    void Page_Load(object sender, EventArgs e)
    {
        string postId = Request.QueryString["postId"];
        if (!String.IsNullOrEmpty(postId))
        {
            post = DataLayer.Instance.LoadPost(postId, true);
            if (post == null)
            {
                Response.StatusCode = 404;
                Response.Write("No such post.");
                Response.End();
                return;
            }
            foreach (Category c in DataLayer.Instance.ListCategoriesByPost(post.Id))
                postCategories.Add(c.Id);
        }
        if (Request.HttpMethod != "POST")
            return;

        if (Request.Form["delete"] != null && !String.IsNullOrEmpty(post.Id))
        {
            DataLayer.Instance.DeletePost(post.Id);
            Response.Redirect("../Default.aspx");
        }

        List<string> categoryIds = new List<string>();
        if (Request.Form["category"] != null)
            categoryIds.AddRange(Request.Form.GetValues("category"));
        string newCategory = Request.Form["newcategory"];
        if (!String.IsNullOrEmpty(newCategory))
        {
            Category category = new Category();
            category.DisplayName = newCategory;
            categoryIds.Add(DataLayer.Instance.SaveCategory(category).Id);
        }

        post.DisplayName = Request.Form["title"] ?? "";
        post.Description = Request.Form["content"] ?? "";
        post.IsApproved = Request.Form["publish"] != null;
        post.DateModified = DateTime.MinValue;
        post = DataLayer.Instance.SavePost(post);
        DataLayer.Instance.SavePostCategories(post.Id, categoryIds.ToArray());
        if (post.IsApproved)
            TrackingHelper.DoTrackbacks(post);
        Response.Redirect("../Posts/Post.aspx?postId=" + Server.UrlEncode(post.Id));
    }
</script>
<html>
<head><title>Write a post</title></head>
<body>
  <p><a href="../Default.aspx">Home</a></p>
  <form method="post" action="EditPost.aspx<%= Request.Url.Query %>">
    Title: <input type="text" name="title" size="60" value="<%= Server.HtmlEncode(post.DisplayName) %>" /><br />
    <textarea name="content" rows="15" cols="80"><%= Server.HtmlEncode(post.Description) %></textarea><br />
    Categories:
    <% foreach (Category c in DataLayer.Instance.ListCategories()) { %>
      <label><input type="checkbox" name="category" value="<%= Server.HtmlEncode(c.Id) %>" <%= postCategories.Contains(c.Id) ? "checked=\"checked\"" : "" %> /><%= Server.HtmlEncode(c.DisplayName) %></label>
    <% } %>
    New category: <input type="text" name="newcategory" /><br />
    <label><input type="checkbox" name="publish" value="1" <%= post.IsApproved ? "checked=\"checked\"" : "" %> />Published</label><br />
    <input type="submit" value="Save" />
    <% if (!String.IsNullOrEmpty(post.Id)) { %><input type="submit" name="delete" value="Delete" /><% } %>
  </form>
</body>
</html>
