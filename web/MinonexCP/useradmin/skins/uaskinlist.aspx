<%@ Page Inherits="Minonex.CP.useradmin.Skins.UASkinList" %>
