<%@ Page Inherits="Minonex.CP.siteadmin.users.ViewUser" %>
