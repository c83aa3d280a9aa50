<%@ Page Language="c#" AutoEventWireup="true" Inherits="health.aspx.sys.fieldinfo" %>
<%@ Register TagPrefix="uc1" TagName="Pager" Src="~/modules/Pager.ascx" %>
<!DOCTYPE html>
<html>
<head>
<meta charset="utf-8" />
<title>检查项目</title>
<style>body{font-size:12px} table.grid{width:100%;border-collapse:collapse} table.grid td,table.grid th{border:1px solid #9ab;padding:2px}</style>
</head>
<body>
<form id="Form1" method="post" runat="server">
<div>
检查类型: <asp:Label ID="lblShowMsg" runat="server" Font-Bold="true" />
<asp:DropDownList ID="ddl_tj" runat="server">
<asp:ListItem Value="item_name">项目名称</asp:ListItem>
<asp:ListItem Value="item">项目编号</asp:ListItem>
</asp:DropDownList>
<asp:TextBox ID="tb_value" runat="server" />
<asp:Button ID="Button1" runat="server" Text="查询" OnClick="bntQuery_Click" />
<asp:Button ID="btn_save" runat="server" Text="保存" OnClick="btn_save_Click" />
</div>
<asp:GridView ID="gdv" runat="server" AutoGenerateColumns="false" CssClass="grid" AllowSorting="true"
 OnSorting="gdv_Sorting" OnRowDataBound="gdv_RowDataBound" PagerSettings-Visible="false" EmptyDataText="没有检查项目">
<Columns>
<asp:TemplateField HeaderText="序号" />
<asp:BoundField DataField="item" HeaderText="项目编号" SortExpression="item" />
<asp:TemplateField HeaderText="项目名称" SortExpression="item_name">
<ItemTemplate><asp:HiddenField ID="hdid" runat="server" Value='<%# DataBinder.Eval(Container.DataItem, "id") %>' /><asp:TextBox ID="tb_item_name" runat="server" Text='<%# DataBinder.Eval(Container.DataItem, "item_name") %>' /></ItemTemplate>
</asp:TemplateField>
<asp:TemplateField HeaderText="排序号" SortExpression="sort_id">
<ItemTemplate><asp:TextBox ID="tb_sort_id" runat="server" Width="60px" Text='<%# DataBinder.Eval(Container.DataItem, "sort_id") %>' /></ItemTemplate>
</asp:TemplateField>
</Columns>
</asp:GridView>
<input type="hidden" id="hd" runat="server" />
<input type="hidden" id="hd1" runat="server" />
<asp:PlaceHolder runat="server" Visible="false">
<asp:Label ID="Label1" runat="server" /><asp:DropDownList ID="DDLDEPT" runat="server" />
<asp:Label ID="Label2" runat="server" /><asp:DropDownList ID="DDLSEX" runat="server" />
</asp:PlaceHolder>
<uc1:Pager id="Pager1" runat="server" />
</form>
<script type="text/javascript"><%= msg %>
if ('<%= url %>' != '') ShowModal('<%= url %>');</script>
</body>
</html>
