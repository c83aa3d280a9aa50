<%@ Page Language="c#" AutoEventWireup="true" Inherits="health.frame.content" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>content</title></head>
<body style="margin:0">
<form id="form1" runat="server">
<div style="text-align:center;padding-top:60px">
<asp:Image ID="Image1" runat="server" ImageUrl="../Image/main.gif" />
</div>
</form>
</body>
</html>
