<%@ Page Language="c#" AutoEventWireup="true" Inherits="health.aspx.person_gd" %>
<%@ Register TagPrefix="uc1" TagName="Pager" Src="~/modules/Pager.ascx" %>
<!DOCTYPE html>
<html>
<head>
<meta charset="utf-8" />
<title>员工信息</title>
<style>body{font-size:12px} table.grid{width:100%;border-collapse:collapse} table.grid td,table.grid th{border:1px solid #9ab;padding:2px}</style>
</head>
<body>
<form id="Form1" method="post" runat="server">
<div>
<asp:DropDownList ID="ddl_tj" runat="server">
<asp:ListItem Value="user_id">员工编号</asp:ListItem>
<asp:ListItem Value="user_name">姓名</asp:ListItem>
<asp:ListItem Value="dept">部门</asp:ListItem>
</asp:DropDownList>
<asp:TextBox ID="tb_value" runat="server" />
<asp:Button ID="bntQuery" runat="server" Text="查询" OnClick="bntQuery_Click" />
</div>
<asp:GridView ID="gdv" runat="server" AutoGenerateColumns="false" CssClass="grid" AllowSorting="true"
 OnSorting="gdv_Sorting" OnRowDataBound="gdv_RowDataBound" PagerSettings-Visible="false" EmptyDataText="没有相关数据">
<Columns>
<asp:BoundField DataField="USER_ID" HeaderText="员工编号" SortExpression="USER_ID" />
<asp:BoundField DataField="USER_NAME" HeaderText="姓名" SortExpression="USER_NAME" />
<asp:BoundField DataField="DEPT" HeaderText="部门" SortExpression="DEPT" />
</Columns>
</asp:GridView>
<input type="hidden" id="hd" runat="server" />
<uc1:Pager id="Pager1" runat="server" />
</form>
</body>
</html>
