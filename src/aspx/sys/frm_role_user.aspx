<%@ Page Language="c#" AutoEventWireup="true" Inherits="health.aspx.sys.frm_role_user" %>
<!DOCTYPE html>
<html>
<head>
<meta charset="utf-8" />
<title>角色用户</title>
</head>
<frameset cols="200,*">
<frame name="role" src="rolelist.aspx?type=user" />
<frame name="user" src="roleusers.aspx" />
</frameset>
</html>
