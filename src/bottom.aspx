<%@ Page Language="c#" AutoEventWireup="true" Inherits="health.bottom" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>bottom</title></head>
<body style="margin:0;font-size:12px;background:#3A6EA5;color:#fff">
<form id="Form1" method="post" runat="server">
<div style="padding:4px 12px"><asp:Label ID="Label1" runat="server" Text="职工健康档案管理系统" />&nbsp;&nbsp;<asp:Label ID="lbl" runat="server" ForeColor="Yellow" /></div>
</form>
</body>
</html>
