<%@ Page Language="c#" AutoEventWireup="true" Inherits="health.aspx.changepassword" %>
<!DOCTYPE html>
<html>
<head>
<meta charset="utf-8" />
<title>修改密码</title>
<style>body,td,input{font-size:12px}</style>
</head>
<body>
<form id="Form1" method="post" runat="server">
<table style="margin:40px auto">
<tr><td colspan="2"><asp:Image ID="Image1" runat="server" ImageUrl="../../Image/icon.gif" /> 修改密码</td></tr>
<tr><td><asp:Label ID="Label1" runat="server" Text="旧密码:" /></td><td><asp:TextBox ID="TextBox1" runat="server" TextMode="Password" /></td></tr>
<tr><td><asp:Label ID="Label2" runat="server" Text="新密码:" /></td><td><asp:TextBox ID="TextBox2" runat="server" TextMode="Password" /></td></tr>
<tr><td><asp:Label ID="Label3" runat="server" Text="确认新密码:" /></td><td><asp:TextBox ID="TextBox3" runat="server" TextMode="Password" /></td></tr>
<tr><td colspan="2" align="center">
<asp:Button ID="Button1" runat="server" Text="确定" OnClick="Button1_Click" />
<asp:Button ID="Button2" runat="server" Text="重置" OnClick="Button2_Click" />
</td></tr>
</table>
</form>
<script type="text/javascript"><%= msg %></script>
</body>
</html>
