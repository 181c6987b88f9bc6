<%@ Page Inherits="Minonex.CP.siteadmin.logs.actionlog_list" %>
