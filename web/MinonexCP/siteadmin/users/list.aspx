<%@ Page Inherits="Minonex.CP.siteadmin.users.users_list" %>
