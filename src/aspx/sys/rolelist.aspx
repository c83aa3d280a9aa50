<%@ Page Language="c#" AutoEventWireup="true" Inherits="health.aspx.sys.rolelist" %>
<%@ Register TagPrefix="iewc" Namespace="Microsoft.Web.UI.WebControls" Assembly="health" %>
<!DOCTYPE html>
<html>
<head>
<meta charset="utf-8" />
<title>角色列表</title>
</head>
<body style="font-size:12px">
<form id="Form1" method="post" runat="server">
<iewc:TreeView ID="tvMenu" runat="server" />
</form>
</body>
</html>
