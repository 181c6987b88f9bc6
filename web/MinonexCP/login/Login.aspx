<%@ Page Inherits="Minonex.CP.login.LoginPage" %>
