<%@ Page Inherits="Minonex.CP.ispadmin.exportimport.importsites_list" %>
