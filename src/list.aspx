<%@ Page Language="c#" AutoEventWireup="true" Inherits="health.list" %>
<!DOCTYPE html>
<html>
<head>
<meta charset="utf-8" />
<title>list</title>
<style>body{margin:0;font-size:12px;background:#E0ECFC} td{font-size:12px} .Menu_Title{font-weight:bold;color:#fff} a{color:#000;text-decoration:none} td[id^=submenu_]{height:auto}</style>
<script type="text/javascript" src="js/common.js"></script>
</head>
<body>
<form id="Form1" method="post" runat="server">
<%= strHtml %>
</form>
<script type="text/javascript"><%= msg %></script>
</body>
</html>
