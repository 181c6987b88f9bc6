<%@ Page Inherits="Minonex.CP.ispadmin.Skins.list" %>
