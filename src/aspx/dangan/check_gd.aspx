<%@ Page Language="c#" AutoEventWireup="true" Inherits="health.aspx.check_gd" %>
<%@ Register TagPrefix="uc1" TagName="Pager" Src="~/modules/Pager.ascx" %>
<!DOCTYPE html>
<html>
<head>
<meta charset="utf-8" />
<title>体检记录</title>
<style>body{font-size:12px} table.grid{width:100%;border-collapse:collapse} table.grid td,table.grid th{border:1px solid #9ab;padding:2px}</style>
</head>
<body>
<form id="Form1" method="post" runat="server">
<div>
<asp:DropDownList ID="ddl_tj" runat="server">
<asp:ListItem Value="check_date">检查日期</asp:ListItem>
<asp:ListItem Value="check_type">检查类型</asp:ListItem>
<asp:ListItem Value="result">检查结果</asp:ListItem>
<asp:ListItem Value="doctor">医生</asp:ListItem>
</asp:DropDownList>
<asp:TextBox ID="tb_value" runat="server" />
<asp:Button ID="Button1" runat="server" Text="查询" OnClick="bntQuery_Click" />
</div>
<asp:GridView ID="gdv" runat="server" AutoGenerateColumns="false" CssClass="grid" AllowSorting="true"
 OnSorting="gdv_Sorting" OnRowDataBound="gdv_RowDataBound" PagerSettings-Visible="false" EmptyDataText="没有体检记录">
<Columns>
<asp:TemplateField HeaderText="序号" />
<asp:BoundField DataField="USER_ID" HeaderText="员工编号" SortExpression="USER_ID" />
<asp:BoundField DataField="USER_NAME" HeaderText="姓名" SortExpression="USER_NAME" />
<asp:BoundField DataField="SEX" HeaderText="性别" SortExpression="SEX" />
<asp:BoundField DataField="CHECK_DATE" HeaderText="检查日期" SortExpression="CHECK_DATE" DataFormatString="{0:yyyy-MM-dd}" HtmlEncode="false" />
<asp:BoundField DataField="CHECK_TYPE" HeaderText="检查类型" SortExpression="CHECK_TYPE" />
<asp:BoundField DataField="RESULT" HeaderText="检查结果" SortExpression="RESULT" />
</Columns>
</asp:GridView>
<input type="hidden" id="hd" runat="server" />
<input type="hidden" id="hd_userid" runat="server" />
<uc1:Pager id="Pager1" runat="server" />
</form>
<script type="text/javascript">if ('<%= url %>' != '') ShowModal('<%= url %>');</script>
</body>
</html>
