<%@ Page Inherits="Minonex.CP.login.GraceperiodMsg" %>
