<%@ Page Language="C#" %>
<%@ Import Namespace="System.IO" %>
<%@ Import Namespace="System.Xml" %>
<%@ Import Namespace="TelleMex.SingleUserBlog.UI" %>
<!-- The owner exports the whole blog as BlogML (?export=1) or imports a BlogML file (POST, field "file"). -->
<script runat="server">
    string message = "";

    void Page_Load(object sender, EventArgs e)
    {
        if (Request.QueryString["export"] != null)
        {
            Response.ContentType = "text/xml";
            Response.AddHeader("Content-Disposition", "attachment; filename=blogml.xml");
            XmlTextWriter writer = new XmlTextWriter(Response.Output);
            writer.Formatting = Formatting.Indented;
            new SUBBlogMLWriter().Write(writer);
            Response.End();
            return;
        }
        if (Request.HttpMethod == "POST" && Request.Files["file"] != null)
        {
            string xml;
            using (StreamReader reader = new StreamReader(Request.Files["file"].InputStream))
                xml = reader.ReadToEnd();
            new SUBBlogMLReader().LoadBlog(xml);
            message = "Imported.";
        }
    }
</script>
<html>
<head><title>BlogML</title></head>
<body>
  <p><a href="../Default.aspx">Home</a></p>
  <h1>BlogML</h1>
  <p><%= Server.HtmlEncode(message) %></p>
  <p><a href="BlogML.aspx?export=1">Export the blog</a></p>
  <form method="post" action="BlogML.aspx" enctype="multipart/form-data">
    Import: <input type="file" name="file" /> <input type="submit" value="Import" />
  </form>
</body>
</html>
