<%@ Page Inherits="Minonex.CP.timedout" %>
