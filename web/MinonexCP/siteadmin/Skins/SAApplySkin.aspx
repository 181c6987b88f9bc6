<%@ Page Inherits="Minonex.CP.siteadmin.Skins.SAApplySkin" %>
