<%@ Page Language="c#" AutoEventWireup="true" Inherits="health.aspx.jktj" %>
<%@ Register TagPrefix="dc" Namespace="Dundas.Charting.WebControl" Assembly="health" %>
<!DOCTYPE html>
<html>
<head>
<meta charset="utf-8" />
<title>体检统计</title>
<style>body,td,input,select{font-size:12px}</style>
</head>
<body>
<form id="Form1" method="post" runat="server">
<table>
<tr>
<td>统计项:</td>
<td><asp:DropDownList ID="ddl_type" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddl_type_SelectedIndexChanged">
<asp:ListItem Value=""></asp:ListItem><asp:ListItem>血型统计</asp:ListItem><asp:ListItem>性别统计</asp:ListItem><asp:ListItem>体检统计</asp:ListItem>
</asp:DropDownList></td>
</tr>
</table>
<asp:Panel ID="Panel2" runat="server">
<table>
<tr>
<td><asp:Label ID="Label3" runat="server" Text="部门:" /></td>
<td><asp:DropDownList ID="ddl_dept" runat="server" /></td>
<td><asp:Label ID="Label11" runat="server" Text="员工信息:" /></td>
<td><asp:DropDownList ID="ddl_field1" runat="server">
<asp:ListItem Value=""></asp:ListItem>
<asp:ListItem Value="u.user_id">员工工号</asp:ListItem>
<asp:ListItem Value="u.user_name">员工姓名</asp:ListItem>
<asp:ListItem Value="u.sex">性别</asp:ListItem>
<asp:ListItem Value="u.work_type">工作岗位</asp:ListItem>
<asp:ListItem Value="U.BIRTH_DATE">出生日期</asp:ListItem>
<asp:ListItem Value="u.job_date">工作日期</asp:ListItem>
<asp:ListItem Value="u.blood">血型</asp:ListItem>
<asp:ListItem Value="u.health">健康情况</asp:ListItem>
</asp:DropDownList></td>
<td><asp:Label ID="Label12" runat="server" Text="条件:" /></td>
<td><asp:DropDownList ID="ddl_tj1" runat="server">
<asp:ListItem Value="=">=</asp:ListItem><asp:ListItem Value=">" Text=">" /><asp:ListItem Value="<" Text="<" /><asp:ListItem Value="like">包含</asp:ListItem>
</asp:DropDownList></td>
<td><asp:Label ID="Label13" runat="server" Text="值:" /></td>
<td><asp:TextBox ID="tb_value1" runat="server" /></td>
</tr>
</table>
</asp:Panel>
<asp:Panel ID="Panel1" runat="server">
<table>
<tr>
<td><asp:Label ID="Label4" runat="server" Text="体检类型:" /></td>
<td><asp:DropDownList ID="ddl_pro_property" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddl_pro_property_SelectedIndexChanged" />
<asp:DropDownList ID="ddl_pro_property_old" runat="server" /></td>
<td><asp:Label ID="Label9" runat="server" Text="条件:" /></td>
<td><asp:DropDownList ID="ddl_tj" runat="server">
<asp:ListItem Value="=">=</asp:ListItem><asp:ListItem Value=">" Text=">" /><asp:ListItem Value="<" Text="<" /><asp:ListItem Value="like">包含</asp:ListItem>
</asp:DropDownList></td>
<td><asp:Label ID="Label10" runat="server" Text="值:" /></td>
<td><asp:TextBox ID="tb_value" runat="server" /></td>
</tr>
<tr>
<td><asp:Label ID="Label2" runat="server" Text="体检年份:" /></td>
<td colspan="5"><input id="tb_check_date" type="text" runat="server" size="6" /> 至
<input id="tb_check_date_to" type="text" runat="server" size="6" /></td>
</tr>
</table>
</asp:Panel>
<div>
<input id="btnsearch" type="button" runat="server" value="统计" onserverclick="btnsearch_ServerClick" />
<asp:Button ID="btnreset" runat="server" Text="重置" />
</div>
<dc:Chart ID="ctBOOLD" runat="server" Visible="false"><Titles><dc:Title /></Titles><Series><dc:Series /></Series><Legends><dc:Legend /></Legends></dc:Chart>
<dc:Chart ID="ctSEX" runat="server" Visible="false"><Titles><dc:Title /></Titles><Series><dc:Series /></Series><Legends><dc:Legend /></Legends></dc:Chart>
<dc:Chart ID="ctTJ" runat="server" Visible="false"><Titles><dc:Title /></Titles><Series><dc:Series /></Series><Legends><dc:Legend /></Legends></dc:Chart>
<asp:DataGrid ID="DataGrid2" runat="server" />
<asp:DataGrid ID="DataGrid1" runat="server" Visible="false" />
<div><asp:Label ID="lblmy" runat="server" ForeColor="Gray" /></div>
</form>
<script type="text/javascript"><%= msg %></script>
</body>
</html>
