<%@ Page Language="c#" AutoEventWireup="true" Inherits="health.aspx.sys.notice" %>
<!DOCTYPE html>
<html>
<head>
<meta charset="utf-8" />
<title>软件注册</title>
</head>
<body style="font-size:12px">
<form id="form1" method="post" runat="server">
<table>
<tr><td><asp:Label ID="Label1" runat="server" Text="单位名称:" /></td><td><asp:TextBox ID="tb_custom" runat="server" Width="300px" /></td></tr>
<tr><td><asp:Label ID="Label3" runat="server" Text="机器码:" /></td><td><asp:TextBox ID="tb_jq" runat="server" Width="300px" ReadOnly="true" /> <asp:Button ID="btn_jq" runat="server" Text="获取机器码" OnClick="btn_jq_Click" /></td></tr>
<tr><td><asp:Label ID="Label2" runat="server" Text="注册号:" /></td><td><asp:TextBox ID="tb_sn" runat="server" Width="300px" /></td></tr>
<tr><td></td><td><asp:Button ID="btn_register" runat="server" Text="注册" OnClick="btn_register_Click" /></td></tr>
</table>
</form>
</body>
</html>
