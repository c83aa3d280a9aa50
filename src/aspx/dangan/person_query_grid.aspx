<%@ Page Language="c#" AutoEventWireup="true" Inherits="health.aspx.person_query_grid" %>
<%@ Register TagPrefix="uc1" TagName="Pager" Src="~/modules/Pager.ascx" %>
<!DOCTYPE html>
<html>
<head>
<meta charset="utf-8" />
<title>个人健康档案</title>
<style>body,td,input,select{font-size:12px} .sys_grid_cell_label{background:#E0ECFC}</style>
</head>
<body>
<form id="Form1" method="post" runat="server">
<div style="text-align:right">
<asp:LinkButton ID="Linkbutton1" runat="server" Text="个人健康档案" />
<asp:LinkButton ID="btnRePwd" runat="server" Text="修改密码" OnClientClick="ShowModal('changepassword.aspx');return false;" />
<asp:LinkButton ID="btnReLogin" runat="server" Text="重新登录" OnClick="btnReLogin_Click" />
</div>
<table width="100%" border="1" cellspacing="0" cellpadding="2" style="border-collapse:collapse">
<tr>
<td class="sys_grid_cell_label"><asp:Label ID="Label14" runat="server" Text="工号" /></td><td><asp:TextBox ID="tb_per_id" runat="server" ReadOnly="true" /></td>
<td class="sys_grid_cell_label"><asp:Label ID="Label15" runat="server" Text="姓名" /></td><td><asp:TextBox ID="tb_per_name" runat="server" ReadOnly="true" /></td>
<td class="sys_grid_cell_label"><asp:Label ID="Label16" runat="server" Text="性别" /></td><td><asp:TextBox ID="tb_sex" runat="server" ReadOnly="true" /></td>
</tr>
<tr>
<td class="sys_grid_cell_label"><asp:Label ID="Label6" runat="server" Text="出生日期" /></td><td><asp:TextBox ID="tb_birth_date" runat="server" ReadOnly="true" /></td>
<td class="sys_grid_cell_label"><asp:Label ID="Label7" runat="server" Text="部门" /></td><td><asp:TextBox ID="tb_dept" runat="server" ReadOnly="true" /></td>
<td class="sys_grid_cell_label"><asp:Label ID="Label8" runat="server" Text="工作岗位" /></td><td><asp:TextBox ID="tb_duty" runat="server" ReadOnly="true" /></td>
</tr>
<tr>
<td class="sys_grid_cell_label"><asp:Label ID="Label9" runat="server" Text="婚姻状况" /></td><td><asp:TextBox ID="tb_mate" runat="server" ReadOnly="true" /></td>
<td class="sys_grid_cell_label"><asp:Label ID="Label10" runat="server" Text="血型" /></td><td><asp:TextBox ID="tb_blood" runat="server" ReadOnly="true" /></td>
<td class="sys_grid_cell_label"><asp:Label ID="Label11" runat="server" Text="健康情况" /></td><td><asp:TextBox ID="tb_health" runat="server" ReadOnly="true" /></td>
</tr>
<tr>
<td class="sys_grid_cell_label"><asp:Label ID="Label12" runat="server" Text="治疗情况" /></td><td><asp:TextBox ID="tb_cure" runat="server" ReadOnly="true" /></td>
<td class="sys_grid_cell_label"><asp:Label ID="Label13" runat="server" Text="备注" /></td><td colspan="3"><asp:TextBox ID="tb_memo" runat="server" ReadOnly="true" Width="95%" /></td>
</tr>
</table>
<div style="margin:6px 0">
<asp:Label ID="Label1" runat="server" Text="体检日期:" /> <input id="txtsdate" type="text" runat="server" size="10" />
<asp:Label ID="Label3" runat="server" Text="至" /> <input id="txtedate" type="text" runat="server" size="10" />
<asp:DropDownList ID="ddl_check_type" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddl_check_type_SelectedIndexChanged" />
<asp:Button ID="btn_query" runat="server" Text="查询" OnClick="Button1_Click" />
</div>
<asp:GridView ID="gdv" runat="server" Width="100%" AutoGenerateColumns="false" AllowSorting="true" OnSorting="gdv_Sorting" OnRowDataBound="gdv_RowDataBound" PagerSettings-Visible="false">
<Columns>
<asp:BoundField HeaderText="序号" DataField="id" />
<asp:BoundField HeaderText="体检类型" DataField="check_type" SortExpression="check_type" />
<asp:BoundField HeaderText="体检日期▼" DataField="check_date" SortExpression="CHECK_DATE" DataFormatString="{0:yyyy-MM-dd}" HtmlEncode="false" />
<asp:BoundField HeaderText="报告日期" DataField="report_date" SortExpression="report_date" DataFormatString="{0:yyyy-MM-dd}" HtmlEncode="false" />
<asp:BoundField HeaderText="送检医生" DataField="doctor" SortExpression="doctor" />
<asp:BoundField HeaderText="体检结论" DataField="result" SortExpression="result" />
</Columns>
</asp:GridView>
<input id="hd" type="hidden" runat="server" />
<uc1:Pager id="Pager1" runat="server" />
</form>
<script type="text/javascript"><%= msg %></script>
</body>
</html>
