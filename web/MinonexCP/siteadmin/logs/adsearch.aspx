<%@ Page Inherits="Minonex.CP.siteadmin.logs.adsearch" %>
