<%@ Page Language="c#" AutoEventWireup="true" Inherits="health.frame.title" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>title</title></head>
<body style="margin:0;background:#3A6EA5;color:#fff;font-size:12px">
<table width="100%" style="height:56px" cellspacing="0" cellpadding="0">
<tr>
<td style="padding-left:12px"><asp:Label ID="Label1" runat="server" Text="职工健康档案管理系统" Font-Size="20px" Font-Bold="true" /></td>
<td align="right" style="padding-right:12px">欢迎您，<%= s_name %> <%= s_sex %>！</td>
</tr>
</table>
</body>
</html>
