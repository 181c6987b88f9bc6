<%@ Page Inherits="Minonex.CP.ispadmin.email_templates.edit_template" %>
