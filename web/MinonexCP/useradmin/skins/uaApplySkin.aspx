<%@ Page Inherits="Minonex.CP.useradmin.Skins.UAAPPLYSKIN" %>
