<%@ Page language="c#" Codebehind="EditDel.aspx.cs" AutoEventWireup="false" Inherits="cottrent.EditDel" %>
<!DOCTYPE HTML PUBLIC "-//W3C//DTD HTML 4.0 Transitional//EN">
<html>
	<head>
		<title>Edit or delete a booking</title>
	</head>
	<!-- Where the host renders Calendar1's style, the code places it absolutely, from the top of the page, below what stands above it here. -->
	<body style="margin-top:0">
		<form id="Form1" method="post" runat="server">
			<asp:Label id="lblMsg" runat="server" Visible="False"></asp:Label>
			<div id="daydetail" runat="server" visible="false">
				<b id="selectedday" runat="server"></b>
				<div id="daydetail_render" runat="server"></div>
			</div>
			<table>
				<tr>
					<td><asp:Calendar id="EditCalendar" runat="server" Visible="False" Font-Size="12px"></asp:Calendar></td>
					<td valign="top">
						<asp:DropDownList id="ddlPlace" runat="server" Visible="False"></asp:DropDownList><br>
						<asp:TextBox id="txtRenter" runat="server" Visible="False"></asp:TextBox>
						<asp:RequiredFieldValidator id="RequiredFieldValidator1" runat="server" ControlToValidate="txtRenter" Display="Dynamic" ErrorMessage="Enter the renter."></asp:RequiredFieldValidator><br>
						<asp:Button id="cmdEdit" runat="server" Text="Edit" Visible="False"></asp:Button>
						<asp:Button id="cmdDel" runat="server" Text="Delete" Visible="False"></asp:Button>
					</td>
				</tr>
			</table>
			<asp:Calendar id="Calendar1" runat="server"></asp:Calendar>
		</form>
	</body>
</html>
