<%@ Page Inherits="Minonex.CP._default" %>
