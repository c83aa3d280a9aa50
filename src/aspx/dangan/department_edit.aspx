<%@ Page Language="c#" AutoEventWireup="true" Inherits="health.aspx.dangan.department_edit" %>
<!DOCTYPE html>
<html>
<head>
<meta charset="utf-8" />
<title>部门信息</title>
<style>body{font-size:12px}</style>
</head>
<body>
<form id="Form1" method="post" runat="server">
<h3><asp:Label ID="Label3" runat="server" Text="部门信息" /></h3>
<table>
<tr><td><asp:Label ID="Label1" runat="server" Text="部门名称:" /></td>
<td><asp:TextBox ID="tbDeptName" runat="server" />
<asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="tbDeptName" ErrorMessage="部门名称不能为空" Text="*" /></td></tr>
<tr><td><asp:Label ID="Label2" runat="server" Text="上级部门:" /></td>
<td><asp:TextBox ID="tb_updept" runat="server" />
<asp:Button ID="btn_dept" runat="server" Text="选择" CausesValidation="false"
 OnClientClick="ShowModal('../showModal.aspx?url=sys/department_tree.aspx', function (r) { if (r) { document.getElementById('tb_updept').value = r.Name; document.getElementById('hd_dept_id').value = r.ID; } }, 320, 480); return false;" />
<input type="hidden" id="hd_dept_id" runat="server" /></td></tr>
<tr><td colspan="2" align="center"><asp:Button ID="btnsave" runat="server" Text="保存" OnClick="btnsave_Click" /></td></tr>
</table>
</form>
<script type="text/javascript"><%= msg %></script>
</body>
</html>
