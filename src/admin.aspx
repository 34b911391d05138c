<%@ Page language="c#" Codebehind="admin.aspx.cs" AutoEventWireup="false" Inherits="cottrent.admin" %>
<!DOCTYPE HTML PUBLIC "-//W3C//DTD HTML 4.0 Transitional//EN">
<html>
	<head>
		<title>Admin</title>
	</head>
	<body>
		<form id="Form1" method="post" runat="server">
			<h2>Cottage rentals: admin</h2>
			<ul>
				<li><a href="Add.aspx">Add a booking</a></li>
				<li><a href="EditDel.aspx">Edit or delete a booking</a></li>
				<li><a href="dayrental.aspx">Availability calendar</a></li>
			</ul>
		</form>
	</body>
</html>
