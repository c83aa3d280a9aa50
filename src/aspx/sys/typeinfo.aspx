<%@ Page Language="c#" AutoEventWireup="true" Inherits="health.aspx.sys.typeinfo" %>
<%@ Register TagPrefix="iewc" Namespace="Microsoft.Web.UI.WebControls" Assembly="health" %>
<!DOCTYPE html>
<html>
<head>
<meta charset="utf-8" />
<title>检查类型</title>
<style>body{font-size:12px}</style>
</head>
<body>
<form id="Form1" method="post" runat="server">
<div>
<asp:Label ID="lbl_base_type" runat="server" Text="检查类型:" />
<asp:TextBox ID="tb_info_type" runat="server" Width="110px" />
</div>
<div style="padding:4px 0">
<asp:Button ID="btn_add" runat="server" Text="增加" OnClick="btnAdd_Click" />
<asp:Button ID="btn_save" runat="server" Text="修改" OnClick="btnModify_Click" />
<asp:Button ID="btnDelete" runat="server" Text="删除" OnClick="btnDelete_Click" />
</div>
<div id="Div1" runat="server">
<iewc:TreeView ID="tvBase" runat="server" Target="fieldinfo" />
</div>
</form>
<script type="text/javascript"><%= msg %></script>
</body>
</html>
