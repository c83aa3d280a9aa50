<%@ Page Language="c#" AutoEventWireup="true" Inherits="health.frame.main" %>
<!DOCTYPE html PUBLIC "-//W3C//DTD HTML 4.01 Frameset//EN" "http://www.w3.org/TR/html4/frameset.dtd">
<html>
<head>
<meta charset="utf-8" />
<title>职工健康档案管理系统</title>
</head>
<frameset rows="56,*,24" frameborder="0" border="0" framespacing="0">
  <frame name="title" src="title.aspx" scrolling="no" noresize="noresize" />
  <frameset cols="180,*" frameborder="1" border="2">
    <frame name="list" src="../list.aspx" scrolling="auto" />
    <frameset rows="26,*" frameborder="0" border="0">
      <frame name="navigation" src="../navigation.aspx" scrolling="no" noresize="noresize" />
      <frame name="main" src="content.aspx" />
    </frameset>
  </frameset>
  <frame name="bottom" src="../bottom.aspx" scrolling="no" noresize="noresize" />
</frameset>
</html>
