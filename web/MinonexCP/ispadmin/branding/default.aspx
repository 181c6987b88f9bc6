<%@ Page Inherits="Minonex.CP.ispadmin.branding.Branding" %>
