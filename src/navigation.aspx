<%@ Page Language="c#" AutoEventWireup="true" Inherits="health.Navigation" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>navigation</title></head>
<body style="margin:0;font-size:12px;background:#E0ECFC">
<form id="Form1" method="post" runat="server">
<div style="padding:6px 8px"><asp:Label ID="Label1" runat="server" Text="当前位置：" /><asp:Label ID="Label2" runat="server" /></div>
</form>
</body>
</html>
