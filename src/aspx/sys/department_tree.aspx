<%@ Page Language="c#" AutoEventWireup="true" Inherits="health.aspx.sys.department_tree" %>
<%@ Register TagPrefix="iewc" Namespace="Microsoft.Web.UI.WebControls" Assembly="health" %>
<!DOCTYPE html>
<html>
<head>
<meta charset="utf-8" />
<title>选择部门</title>
<style>body{font-size:12px}</style>
<script type="text/javascript" src="../../js/common.js"></script>
</head>
<body>
<form id="Form1" method="post" runat="server">
<iewc:TreeView ID="tvDepart" runat="server" />
<p>
<asp:Button ID="Button1" runat="server" Text="确定" OnClick="Button1_Click" />
<asp:Button ID="btn_cancel" runat="server" Text="取消选择" OnClick="btn_cancel_Click" />
<asp:Button ID="Button2" runat="server" Text="关闭" OnClientClick="window.close(); return false;" />
</p>
</form>
<script type="text/javascript"><%= msg %></script>
</body>
</html>
