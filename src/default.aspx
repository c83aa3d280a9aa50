<%@ Page Language="c#" AutoEventWireup="true" Inherits="health._default" %>
<!DOCTYPE html>
<html>
<head>
<meta charset="utf-8" />
<title>职工健康档案管理系统</title>
<style>body{font-size:12px;background:#E0ECFC} .box{width:360px;margin:120px auto;background:#fff;border:1px solid #7fa8d8;padding:20px}</style>
</head>
<body>
<form id="Form1" method="post" runat="server">
<div class="box">
<asp:Image ID="Image2" runat="server" ImageUrl="Image/main.gif" />
<h3><asp:Label ID="Label3" runat="server" Text="职工健康档案管理系统" /></h3>
<table>
<tr><td><asp:Label ID="Label1" runat="server" Text="用户名:" /></td><td><input id="tb_user" type="text" runat="server" /></td></tr>
<tr><td><asp:Label ID="Label2" runat="server" Text="密　码:" /></td><td><input id="tb_password" type="password" runat="server" /></td></tr>
<tr><td colspan="2"><asp:Label ID="lbmsg" runat="server" ForeColor="Red" /></td></tr>
<tr><td colspan="2" align="center">
<asp:Button ID="btn_ok" runat="server" Text="登录" OnClick="Submit1_ServerClick" />
<asp:Button ID="btn_cancel" runat="server" Text="重置" OnClick="Reset1_ServerClick" />
</td></tr>
</table>
<asp:Label ID="lb_copy" runat="server" Text="职工健康档案管理系统" />
</div>
</form>
<script type="text/javascript"><%= msg %></script>
</body>
</html>
