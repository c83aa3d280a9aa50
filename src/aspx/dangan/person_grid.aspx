<%@ Page Language="c#" AutoEventWireup="true" Inherits="health.aspx.person_grid" %>
<%@ Register TagPrefix="uc1" TagName="Pager" Src="~/modules/Pager.ascx" %>
<!DOCTYPE html>
<html>
<head>
<meta charset="utf-8" />
<title>员工信息</title>
<style>body{font-size:12px;margin:4px} table.grid{border-collapse:collapse;width:100%} table.grid td,table.grid th{border:1px solid #9cb6d8;padding:2px 4px}</style>
</head>
<body>
<form id="Form1" method="post" runat="server">
<div>部门：<asp:Label ID="lb" runat="server" />
&nbsp;查询条件<asp:DropDownList ID="ddl_tj" runat="server">
<asp:ListItem Value="user_id">员工工号</asp:ListItem>
<asp:ListItem Value="user_name">员工姓名</asp:ListItem>
<asp:ListItem Value="sex">性别</asp:ListItem>
<asp:ListItem Value="birth_date">出生日期</asp:ListItem>
<asp:ListItem Value="work_type">职务</asp:ListItem>
<asp:ListItem Value="dept">部门</asp:ListItem>
<asp:ListItem Value="factory_date">进厂日期</asp:ListItem>
<asp:ListItem Value="blood">血型</asp:ListItem>
<asp:ListItem Value="health">健康状况</asp:ListItem>
</asp:DropDownList>
<asp:TextBox ID="tb_value" runat="server" />
<asp:Button ID="bntQuery" runat="server" Text="查询" OnClick="bntQuery_Click" />
<asp:Button ID="btn_out" runat="server" Text="导出" OnClick="btn_out_Click" />
<asp:Button ID="btn_imp" runat="server" Text="刷新" OnClick="btn_imp_Click" />
</div>
<uc1:Pager id="Pager1" runat="server" />
<asp:GridView ID="gdv" runat="server" AutoGenerateColumns="false" CssClass="grid" AllowSorting="true"
 OnSorting="gdv_Sorting" OnRowDataBound="gdv_RowDataBound" PagerSettings-Visible="false">
<Columns>
<asp:TemplateField><ItemTemplate><input type="checkbox" value='<%# DataBinder.Eval(Container.DataItem, "员工工号") %>' /></ItemTemplate></asp:TemplateField>
<asp:BoundField DataField="员工工号" HeaderText="员工工号" SortExpression="员工工号" />
<asp:BoundField DataField="员工姓名" HeaderText="员工姓名" SortExpression="员工姓名" />
<asp:BoundField DataField="性别" HeaderText="性别" SortExpression="性别" />
<asp:BoundField DataField="出生日期" HeaderText="出生日期" SortExpression="出生日期" DataFormatString="{0:yyyy-MM-dd}" HtmlEncode="false" />
<asp:BoundField DataField="职务" HeaderText="职务" SortExpression="职务" />
<asp:BoundField DataField="部门" HeaderText="部门" SortExpression="部门" />
<asp:BoundField DataField="工作时间" HeaderText="工作时间" SortExpression="工作时间" DataFormatString="{0:yyyy-MM-dd}" HtmlEncode="false" />
<asp:BoundField DataField="血型" HeaderText="血型" SortExpression="血型" />
<asp:BoundField DataField="健康状况" HeaderText="健康状况" SortExpression="健康状况" />
</Columns>
</asp:GridView>
<input type="hidden" id="hd" runat="server" />
<input type="hidden" id="tbhSelectID" runat="server" />
<input type="hidden" id="hd_deptid" runat="server" />
<input type="hidden" id="hd_deptname" runat="server" />
</form>
<script type="text/javascript">if ('<%= url %>' != '') ShowModal('<%= url %>');</script>
</body>
</html>
