<%@ Page Language="C#" %>
<%@ Import Namespace="TelleMex.SingleUserBlog.Services" %>
<!-- Signs the blog owner in (DataLayer.Instance.Authenticate) or out (?logout=1). -->
<script runat="server">
    string message = "";

    void Page_Load(object sender, EventArgs e)
    {
        if (Request.QueryString["logout"] != null)
        {
            FormsAuthentication.SignOut();
            Response.Redirect("Default.aspx");
        }
        if (Request.HttpMethod == "POST")
        {
            string user = Request.Form["username"];
            if (DataLayer.Instance.Authenticate(user, Request.Form["password"]))
            {
                FormsAuthentication.SetAuthCookie(user, false);
                string returnUrl = Request.QueryString["ReturnUrl"];
                Response.Redirect(String.IsNullOrEmpty(returnUrl) || !returnUrl.StartsWith("/") || returnUrl.StartsWith("//") ? "Default.aspx" : returnUrl);
            }
            message = "Wrong name or password.";
        }
    }
</script>
<html>
<head><title>Log in</title></head>
<body>
  <h1>Log in</h1>
  <p class="error"><%= Server.HtmlEncode(message) %></p>
  <form method="post" action="Login.aspx<%= Request.Url.Query %>">
    Name: <input type="text" name="username" /><br />
    Password: <input type="password" name="password" /><br />
    <input type="submit" value="Log in" />
  </form>
</body>
</html>
