<%@ Page language="c#" Codebehind="Add.aspx.cs" AutoEventWireup="false" Inherits="cottrent.Add" %>
<!DOCTYPE HTML PUBLIC "-//W3C//DTD HTML 4.0 Transitional//EN">
<html>
	<head>
		<title>Add a booking</title>
	</head>
	<body>
		<form id="Form1" method="post" runat="server">
			<h2>Add a booking</h2>
			<p>
				<asp:Label id="Label2" runat="server">Cottage:</asp:Label>
				<asp:DropDownList id="lstPlace" runat="server"></asp:DropDownList>
			</p>
			<p>
				<asp:Label id="Label3" runat="server">Renter:</asp:Label>
				<asp:TextBox id="TextBox1" runat="server"></asp:TextBox>
				<asp:RequiredFieldValidator id="RequiredFieldValidator1" runat="server" ControlToValidate="TextBox1" ErrorMessage="Enter the renter."></asp:RequiredFieldValidator>
			</p>
			<asp:Calendar id="Calendar1" runat="server"></asp:Calendar>
			<p><asp:Button id="cmdSubmit" runat="server" Text="Submit"></asp:Button></p>
			<p><asp:Label id="lblMsg" runat="server"></asp:Label></p>
			<p><a href="admin.aspx">Admin menu</a></p>
		</form>
	</body>
</html>
