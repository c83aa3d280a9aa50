<%@ Page Language="c#" AutoEventWireup="true" Inherits="health.aspx.person_query_edit" %>
<!DOCTYPE html>
<html>
<head>
<meta charset="utf-8" />
<title>体检信息</title>
<style>body,td,input,textarea{font-size:12px} .sys_grid_cell_label{background:#E0ECFC}</style>
</head>
<body>
<form id="Form1" method="post" runat="server">
<table width="100%" border="1" cellspacing="0" cellpadding="2" style="border-collapse:collapse">
<tr>
<td class="sys_grid_cell_label" style="width:20%"><asp:Label ID="Label6" runat="server" Text="员工工号" /></td>
<td style="width:30%"><asp:Label ID="lb_user_id" runat="server" /></td>
<td class="sys_grid_cell_label" style="width:20%"><asp:Label ID="Label4" runat="server" Text="员工姓名" /></td>
<td style="width:30%"><asp:Label ID="lb_user_name" runat="server" /></td>
</tr>
<tr>
<td class="sys_grid_cell_label"><asp:Label ID="Label3" runat="server" Text="体检类型" /></td><td><asp:Label ID="lb_check_type" runat="server" /></td>
<td class="sys_grid_cell_label"><asp:Label ID="Label1" runat="server" Text="体检日期" /></td><td><asp:Label ID="lb_check_date" runat="server" /></td>
</tr>
<tr>
<td class="sys_grid_cell_label"><asp:Label ID="Label2" runat="server" Text="送检医生" /></td><td><asp:Label ID="lb_doctor" runat="server" /></td>
<td class="sys_grid_cell_label"><asp:Label ID="Label9" runat="server" Text="报告日期" /></td><td><asp:Label ID="lb_report_date" runat="server" /></td>
</tr>
<%= rows %>
<tr>
<td class="sys_grid_cell_label"><asp:Label ID="Label10" runat="server" Text="体检结论" /></td>
<td colspan="3"><asp:TextBox ID="tb_result" runat="server" TextMode="MultiLine" Rows="3" Width="100%" ReadOnly="true" /></td>
</tr>
</table>
<div style="text-align:center;margin-top:6px">
<asp:Button ID="btn_print" runat="server" Text="打印" />
<asp:Button ID="btn_close" runat="server" Text="关闭" OnClientClick="window.close();return false;" />
</div>
</form>
</body>
</html>
