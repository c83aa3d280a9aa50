<%@ Page Language="c#" AutoEventWireup="true" Inherits="health.aspx.sys.fieldinfo_edit" %>
<!DOCTYPE html>
<html>
<head>
<meta charset="utf-8" />
<title>检查项目</title>
<style>body{font-size:12px} table.form{width:100%;border-collapse:collapse} table.form td{border:1px solid #9ab;padding:3px}</style>
</head>
<body>
<form id="Form1" method="post" runat="server">
<table class="form">
<tr><td style="width:30%"><asp:Label ID="Label2" runat="server" Text="检查类型" /></td><td><asp:TextBox ID="tb_type" runat="server" /></td></tr>
<tr><td><asp:Label ID="Label1" runat="server" Text="项目名称" /></td><td><asp:TextBox ID="tb_item_name" runat="server" /></td></tr>
<tr><td><asp:Label ID="Label3" runat="server" Text="排序号" /></td><td><asp:TextBox ID="tb_sort_id" runat="server" /></td></tr>
</table>
<div style="text-align:center;padding:6px">
<asp:Button ID="Button1" runat="server" Text="保存" OnClick="bnt_Save_Click" />
<asp:Button ID="Button2" runat="server" Text="关闭" OnClientClick="window.close();return false;" />
</div>
</form>
</body>
</html>
