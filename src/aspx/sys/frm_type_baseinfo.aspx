<%@ Page Language="c#" AutoEventWireup="true" Inherits="health.aspx.sys.frm_type_baseinfo" %>
<!DOCTYPE html>
<html>
<head>
<meta charset="utf-8" />
<title>检查项目</title>
</head>
<frameset cols="25%,*" frameborder="1">
<frame name="typeinfo" src="typeinfo.aspx" />
<frame name="fieldinfo" src="fieldinfo.aspx" />
</frameset>
</html>
