<%@ Page Inherits="Minonex.CP.siteadmin.exportimport.exportusers_list" %>
