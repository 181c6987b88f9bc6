<%@ Page Inherits="Minonex.CP.ispadmin.Skins.ApplySkin" %>
