<%@ Page Inherits="Minonex.CP.ispadmin.HomePage" %>
