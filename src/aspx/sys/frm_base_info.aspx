<%@ Page Language="c#" AutoEventWireup="true" Inherits="health.aspx.sys.frm_base_info" %>
<!DOCTYPE html>
<html>
<head>
<meta charset="utf-8" />
<title>基础信息</title>
</head>
<frameset cols="220,*">
<frame name="infotype" src="info_type.aspx" />
<frame name="baseinfo" src="baseinfo.aspx" />
</frameset>
</html>
