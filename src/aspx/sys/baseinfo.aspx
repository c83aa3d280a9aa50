<%@ Page Language="c#" AutoEventWireup="true" Inherits="health.aspx.sys.baseinfo_list" %>
<%@ Register TagPrefix="uc1" TagName="Pager" Src="~/modules/Pager.ascx" %>
<!DOCTYPE html>
<html>
<head>
<meta charset="utf-8" />
<title>基础信息</title>
</head>
<body style="font-size:12px">
<form id="Form1" method="post" runat="server">
类型: <asp:Label ID="lblShowMsg" runat="server" Font-Bold="true" />
<asp:DropDownList ID="ddl_tj" runat="server">
<asp:ListItem Value="info_name">名称</asp:ListItem><asp:ListItem Value="info_desc">描述</asp:ListItem><asp:ListItem Value="info_code">代码</asp:ListItem>
</asp:DropDownList>
<asp:TextBox ID="tb_value" runat="server" />
<asp:Button ID="Button1" runat="server" Text="查询" OnClick="bntQuery_Click" />
<input type="hidden" id="hd" runat="server" />
<uc1:Pager id="Pager1" runat="server" />
<asp:GridView ID="gdv" runat="server" AutoGenerateColumns="false" AllowSorting="true" OnSorting="gdv_Sorting" OnRowDataBound="gdv_RowDataBound" Width="100%" PagerSettings-Visible="false">
<Columns>
<asp:TemplateField HeaderText="序号" />
<asp:BoundField DataField="info_name" HeaderText="名称" SortExpression="info_name" />
<asp:BoundField DataField="info_desc" HeaderText="描述" SortExpression="info_desc" />
<asp:BoundField DataField="info_code" HeaderText="代码" SortExpression="info_code" />
<asp:BoundField DataField="sort_id" HeaderText="排序号" SortExpression="sort_id" />
<asp:BoundField DataField="if_valid" HeaderText="有效" SortExpression="if_valid" />
</Columns>
</asp:GridView>
</form>
<script type="text/javascript">if ('<%= url %>' != '') ShowModal('<%= url %>');<%= msg %></script>
</body>
</html>
