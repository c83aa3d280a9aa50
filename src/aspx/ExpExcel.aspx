<%@ Page Language="c#" AutoEventWireup="true" Inherits="health.ExpExcel" %>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>导出</title>
</head>
<body>
<form id="Form1" method="post" runat="server">
<asp:Label ID="lblTit" runat="server" Font-Bold="true" Font-Size="14pt" />
<asp:DataGrid ID="dg" runat="server" Visible="false" BorderWidth="1" />
</form>
</body>
</html>
