<%@ Page Language="c#" AutoEventWireup="true" Inherits="health.aspx.sys.info_type" %>
<%@ Register TagPrefix="iewc" Namespace="Microsoft.Web.UI.WebControls" Assembly="health" %>
<!DOCTYPE html>
<html>
<head>
<meta charset="utf-8" />
<title>基础类型</title>
</head>
<body style="font-size:12px">
<form id="Form1" method="post" runat="server">
<asp:Label ID="lbl_base_type" runat="server" Text="基础类型:" />
<asp:TextBox ID="tb_info_type" runat="server" Width="120px" /><br />
<asp:Button ID="btn_add" runat="server" Text="添加" OnClick="btnAdd_Click" />
<asp:Button ID="btn_save" runat="server" Text="改名" OnClick="btnModify_Click" />
<asp:Button ID="btnDelete" runat="server" Text="删除" OnClick="btnDelete_Click" />
<hr />
<iewc:TreeView ID="tvBase" runat="server" Target="baseinfo" />
</form>
<script type="text/javascript"><%= msg %></script>
</body>
</html>
