<%@ Page Inherits="Minonex.CP.siteadmin.exportimport.importusers_list" %>
