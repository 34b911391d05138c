<%@ Page language="c#" Codebehind="dayrental.aspx.cs" AutoEventWireup="false" Inherits="cottrent.dayrental" %>
<!DOCTYPE HTML PUBLIC "-//W3C//DTD HTML 4.0 Transitional//EN">
<html>
	<head>
		<title>Cottage availability</title>
	</head>
	<body>
		<form id="Form1" method="post" runat="server">
			<h2>Cottage availability</h2>
			<asp:Calendar id="Calendar1" runat="server" Width="100%"></asp:Calendar>
		</form>
	</body>
</html>
