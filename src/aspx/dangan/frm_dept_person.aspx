<%@ Page Language="c#" AutoEventWireup="true" Inherits="health.aspx.dangan.frm_dept_person" %>
<!DOCTYPE html>
<html>
<head>
<meta charset="utf-8" />
<title>部门人员</title>
</head>
<frameset cols="200,*">
<frame name="dept" src="department.aspx" />
<frame name="person" src="person_grid.aspx" />
</frameset>
</html>
