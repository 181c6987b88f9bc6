<%@ Page Inherits="Minonex.CP.useradmin.HomePage" %>
