<%@ Page Inherits="Minonex.CP.siteadmin.HomePage" %>
