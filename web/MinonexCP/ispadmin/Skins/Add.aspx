<%@ Page Inherits="Minonex.CP.ispadmin.Skins.AddSkin" %>
