<%@ Page Inherits="Minonex.CP.siteadmin.email_templates.list_templates" %>
