<%@ Page Language="c#" AutoEventWireup="true" Inherits="health.aspx.jkcx_edit" %>
<!DOCTYPE html>
<html>
<head>
<meta charset="utf-8" />
<title>体检信息</title>
<style>body,td,input,select,textarea{font-size:12px} .sys_grid_cell_label{background:#E0ECFC}</style>
<script type="text/javascript" src="../../js/common.js"></script>
</head>
<body>
<form id="Form1" method="post" runat="server">
<table width="100%" border="1" cellspacing="0" cellpadding="2" style="border-collapse:collapse">
<tr>
<td class="sys_grid_cell_label" style="width:20%"><asp:Label ID="Label1" runat="server" Text="员工工号" /></td>
<td style="width:30%"><input id="tb_user_id" type="text" runat="server" /></td>
<td class="sys_grid_cell_label" style="width:20%"><asp:Label ID="Label2" runat="server" Text="员工姓名" /></td>
<td style="width:30%"><input id="tb_user_name" type="text" runat="server" /></td>
</tr>
<tr>
<td class="sys_grid_cell_label"><asp:Label ID="lblPro_Type" runat="server" Text="性别" /></td>
<td><asp:TextBox ID="tb_sex" runat="server" /></td>
<td class="sys_grid_cell_label"><asp:Label ID="Label5" runat="server" Text="出生日期" /></td>
<td><input id="tb_birth_date" type="text" runat="server" /></td>
</tr>
<tr>
<td class="sys_grid_cell_label"><asp:Label ID="Label7" runat="server" Text="部门" /></td>
<td><asp:TextBox ID="tb_dept" runat="server" /></td>
<td class="sys_grid_cell_label"><asp:Label ID="Label6" runat="server" Text="工作岗位" /></td>
<td><asp:TextBox ID="tb_work_type" runat="server" /></td>
</tr>
<tr>
<td class="sys_grid_cell_label"><asp:Label ID="lblPro_Id" runat="server" Text="工作日期" /></td>
<td><input id="tb_job_date" type="text" runat="server" /></td>
<td class="sys_grid_cell_label"><asp:Label ID="lblPro_Id_old" runat="server" Text="血型" /></td>
<td><asp:TextBox ID="tb_blood" runat="server" /></td>
</tr>
<tr>
<td class="sys_grid_cell_label"><asp:Label ID="Label8" runat="server" Text="婚姻状况" /></td>
<td><input id="tb_mate" type="text" runat="server" /></td>
<td class="sys_grid_cell_label"><asp:Label ID="lblPro_Name" runat="server" Text="健康情况" /></td>
<td><asp:TextBox ID="tb_health" runat="server" OnTextChanged="tb_health_TextChanged" /></td>
</tr>
<tr>
<td class="sys_grid_cell_label"><asp:Label ID="lblPro_Term" runat="server" Text="体检类型" /></td>
<td><asp:DropDownList ID="ddl_check_type" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddl_check_type_SelectedIndexChanged" /></td>
<td class="sys_grid_cell_label"><asp:Label ID="Label17" runat="server" Text="体检日期" /></td>
<td><input id="tb_check_date" type="text" runat="server" /></td>
</tr>
<tr>
<td class="sys_grid_cell_label"><asp:Label ID="Label3" runat="server" Text="送检医生" /></td>
<td><input id="tb_doctor" type="text" runat="server" /></td>
<td class="sys_grid_cell_label"><asp:Label ID="Label4" runat="server" Text="报告日期" /></td>
<td><input id="tb_report_date" type="text" runat="server" /></td>
</tr>
<%= rows %>
<tr>
<td class="sys_grid_cell_label"><asp:Label ID="Label13" runat="server" Text="体检结论" /></td>
<td colspan="3"><asp:TextBox ID="tb_result" runat="server" TextMode="MultiLine" Rows="3" Width="100%" /></td>
</tr>
</table>
<input id="hd" type="hidden" runat="server" />
<div style="text-align:center;margin-top:6px">
<asp:Button ID="btn_print" runat="server" Text="打印" OnClick="btn_print_Click" />
<asp:Button ID="btn_close" runat="server" Text="关闭" OnClientClick="window.close();return false;" />
</div>
</form>
</body>
</html>
