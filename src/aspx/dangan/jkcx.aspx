<%@ Page Language="c#" AutoEventWireup="true" Inherits="health.aspx.jkcx" %>
<%@ Register TagPrefix="uc1" TagName="Pager" Src="~/modules/Pager.ascx" %>
<!DOCTYPE html>
<html>
<head>
<meta charset="utf-8" />
<title>员工体检信息查询</title>
<style>body,td,input,select{font-size:12px}</style>
<script type="text/javascript">
// 勾选的列：ck 记下各框的 id，hd_ck 拼成 ",列 as 标题"
function setck() {
    var h = '', c = '', boxes = document.getElementById('cols').getElementsByTagName('input');
    for (var i = 0; i < boxes.length; i++)
        if (boxes[i].type == 'checkbox' && boxes[i].checked) {
            h += ',' + boxes[i].id + ' as ' + boxes[i].name;
            c += (c == '' ? '' : ',') + boxes[i].id;
        }
    document.getElementById('hd_ck').value = h;
    document.getElementById('ck').value = c;
}
function checkall() {
    var boxes = document.getElementById('cols').getElementsByTagName('input');
    for (var i = 0; i < boxes.length; i++) if (boxes[i].type == 'checkbox') boxes[i].checked = true;
    setck();
}
</script>
</head>
<body>
<form id="Form1" method="post" runat="server">
<asp:Label ID="Label6" runat="server" Text="员工体检信息查询" Font-Bold="true" />
<table>
<tr>
<td><asp:Label ID="Label3" runat="server" Text="部门:" /></td>
<td><asp:DropDownList ID="ddl_dept" runat="server" /></td>
<td><asp:Label ID="Label11" runat="server" Text="员工信息:" /></td>
<td><asp:DropDownList ID="ddl_field1" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddl_field1_SelectedIndexChanged">
<asp:ListItem Value=""></asp:ListItem>
<asp:ListItem Value="u.user_id">员工工号</asp:ListItem>
<asp:ListItem Value="u.user_name">员工姓名</asp:ListItem>
<asp:ListItem Value="u.sex">性别</asp:ListItem>
<asp:ListItem Value="u.work_type">工作岗位</asp:ListItem>
<asp:ListItem Value="u.birth_date">出生日期</asp:ListItem>
<asp:ListItem Value="u.job_date">工作日期</asp:ListItem>
<asp:ListItem Value="u.blood">血型</asp:ListItem>
<asp:ListItem Value="u.health">健康情况</asp:ListItem>
</asp:DropDownList></td>
<td><asp:Label ID="Label12" runat="server" Text="条件:" /></td>
<td><asp:DropDownList ID="ddl_tj1" runat="server">
<asp:ListItem Value="=">=</asp:ListItem><asp:ListItem Value=">" Text=">" /><asp:ListItem Value="<" Text="<" /><asp:ListItem Value="like">包含</asp:ListItem>
</asp:DropDownList></td>
<td><asp:Label ID="Label13" runat="server" Text="值:" /></td>
<td><asp:TextBox ID="tb_value1" runat="server" OnTextChanged="tb_value1_TextChanged" /></td>
</tr>
</table>
<asp:Panel ID="Panel1" runat="server">
<table>
<tr>
<td><asp:Label ID="Label4" runat="server" Text="体检类型:" /></td>
<td><asp:DropDownList ID="ddl_pro_property" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddl_pro_property_SelectedIndexChanged" /></td>
<td><asp:Label ID="Label7" runat="server" Text="检查项目:" /></td>
<td><asp:DropDownList ID="ddl_pro_property_old" runat="server" OnSelectedIndexChanged="ddl_pro_property_old_SelectedIndexChanged" /></td>
<td><asp:Label ID="Label9" runat="server" Text="条件:" /></td>
<td><asp:DropDownList ID="ddl_tj" runat="server">
<asp:ListItem Value="=">=</asp:ListItem><asp:ListItem Value=">" Text=">" /><asp:ListItem Value="<" Text="<" /><asp:ListItem Value="like">包含</asp:ListItem>
</asp:DropDownList></td>
<td><asp:Label ID="Label10" runat="server" Text="值:" /></td>
<td><asp:TextBox ID="tb_value" runat="server" /></td>
</tr>
<tr>
<td><asp:Label ID="Label2" runat="server" Text="体检日期:" /></td>
<td colspan="3"><input id="tb_check_date" type="text" runat="server" size="10" />
<asp:Label ID="Label5" runat="server" Text="至" />
<input id="tb_check_date_to" type="text" runat="server" size="10" /></td>
</tr>
</table>
</asp:Panel>
<asp:Label ID="Label1" runat="server" Text="显示列:" />
<input id="btn_all" type="button" runat="server" value="全选" onclick="checkall()" />
<table id="cols" onclick="setck()"><%= rows2 %><%= rows %></table>
<input id="hd_ck" type="hidden" runat="server" />
<input id="ck" type="hidden" runat="server" />
<asp:CheckBox ID="cb_user_id" runat="server" Visible="false" /><asp:CheckBox ID="cb_user_name" runat="server" Visible="false" />
<asp:CheckBox ID="cb_sex" runat="server" Visible="false" /><asp:CheckBox ID="cb_work_type" runat="server" Visible="false" />
<asp:CheckBox ID="cb_birth_date" runat="server" Visible="false" /><asp:CheckBox ID="cb_dept" runat="server" Visible="false" />
<asp:CheckBox ID="cb_factory_dte" runat="server" Visible="false" /><asp:CheckBox ID="cb_blood" runat="server" Visible="false" />
<asp:CheckBox ID="cb_health" runat="server" Visible="false" />
<div>
<input id="btnsearch" type="button" runat="server" value="查询" onclick="setck()" onserverclick="btnsearch_ServerClick" />
<asp:Button ID="btnreset" runat="server" Text="重置" OnClick="btnreset_Click" />
<asp:Button ID="btnout" runat="server" Text="导出" Enabled="false" OnClick="btnout_Click" />
</div>
<asp:GridView ID="gdv" runat="server" Width="100%" AllowSorting="true" OnSorting="gdv_Sorting" OnRowDataBound="gdv_RowDataBound" PagerSettings-Visible="false" />
<uc1:Pager id="Pager1" runat="server" />
</form>
<script type="text/javascript"><%= msg %>
// 体检信息窗口只供查看：关闭后不重载本页，查询结果留着
function OnRowClickRefresh(page, key) { ShowModal('../showModal.aspx?url=' + page + '?id=' + key, function () { }); }</script>
</body>
</html>
