<%@ Page Inherits="Minonex.CP.ispadmin.exportimport.exportsites_list" %>
