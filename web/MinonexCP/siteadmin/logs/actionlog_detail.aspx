<%@ Page Inherits="Minonex.CP.siteadmin.logs.actionlog_detail" %>
