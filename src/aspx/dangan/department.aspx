<%@ Page Language="c#" AutoEventWireup="true" Inherits="health.aspx.dangan.department" %>
<%@ Register TagPrefix="iewc" Namespace="Microsoft.Web.UI.WebControls" Assembly="health" %>
<!DOCTYPE html>
<html>
<head>
<meta charset="utf-8" />
<title>部门</title>
<style>body{font-size:12px;margin:4px}</style>
</head>
<body>
<form id="Form1" method="post" runat="server">
<asp:Button ID="btnAdd" runat="server" Text="添加" OnClick="btnAdd_Click" />
<asp:Button ID="btnModify" runat="server" Text="修改" OnClick="btnModify_Click" />
<asp:Button ID="btnDelete" runat="server" Text="删除" OnClick="btnDelete_Click" />
<div id="Div1" runat="server" style="margin-top:6px">
<iewc:TreeView ID="tvDept" runat="server" Target="person" />
</div>
</form>
<script type="text/javascript"><%= msg %></script>
<script type="text/javascript">if ('<%= url %>' != '') ShowModal('<%= url %>');</script>
</body>
</html>
