<%@ Page language="c#" Codebehind="login.aspx.cs" AutoEventWireup="false" Inherits="cottrent.login" %>
<!DOCTYPE HTML PUBLIC "-//W3C//DTD HTML 4.0 Transitional//EN">
<html>
	<head>
		<title>Sign on</title>
	</head>
	<body>
		<form id="Form1" method="post" runat="server">
			<h2>Cottage rentals: sign on</h2>
			<p>
				<asp:Label id="Label1" runat="server">User name:</asp:Label>
				<asp:TextBox id="txtUserName" runat="server"></asp:TextBox>
				<asp:RequiredFieldValidator id="RequiredFieldValidator1" runat="server" ControlToValidate="txtUserName" ErrorMessage="Enter the user name."></asp:RequiredFieldValidator>
			</p>
			<p>
				<asp:Label id="Label2" runat="server">Password:</asp:Label>
				<asp:TextBox id="txtPassword" runat="server" TextMode="Password"></asp:TextBox>
				<asp:RequiredFieldValidator id="RequiredFieldValidator2" runat="server" ControlToValidate="txtPassword" ErrorMessage="Enter the password."></asp:RequiredFieldValidator>
			</p>
			<p><asp:Button id="butSignOn" runat="server" Text="Sign on"></asp:Button></p>
			<p><asp:Label id="lblMsg" runat="server" ForeColor="Red" Visible="False">The user name or password is wrong.</asp:Label></p>
		</form>
	</body>
</html>
