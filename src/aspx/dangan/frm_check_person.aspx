<%@ Page Language="c#" AutoEventWireup="true" Inherits="health.aspx.frm_check_person" %>
<!DOCTYPE html>
<html>
<head>
<meta charset="utf-8" />
<title>体检档案</title>
</head>
<frameset cols="40%,*" frameborder="1">
<frame name="person" src="person_gd.aspx" />
<frame name="check" src="check_gd.aspx" />
</frameset>
</html>
