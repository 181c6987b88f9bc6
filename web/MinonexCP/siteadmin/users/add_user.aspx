<%@ Page Inherits="Minonex.CP.siteadmin.users.add_user" %>
