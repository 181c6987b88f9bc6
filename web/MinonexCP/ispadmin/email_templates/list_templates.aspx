<%@ Page Inherits="Minonex.CP.ispadmin.email_templates.list_templates" %>
