<%@ Page Inherits="Minonex.CP.login.Logout" %>
