<%@ Page Language="c#" AutoEventWireup="true" Inherits="health.aspx.ShowModal" %>
<!DOCTYPE html>
<html>
<head>
<meta charset="utf-8" />
<title><%= title %></title>
<style>html,body{margin:0;height:100%;overflow:hidden}</style>
</head>
<body>
<iframe name="modal" src="<%= url %>" style="width:100%;height:100%;border:0"></iframe>
</body>
</html>
