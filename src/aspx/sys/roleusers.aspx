<%@ Page Language="c#" AutoEventWireup="true" Inherits="health.aspx.sys.roleusers" %>
<%@ Register TagPrefix="uc1" TagName="Pager" Src="~/modules/Pager.ascx" %>
<!DOCTYPE html>
<html>
<head>
<meta charset="utf-8" />
<title>角色用户</title>
<script type="text/javascript">
// 把表格中勾选的用户号以逗号连接写入隐藏域
function pick(grid, hidden) {
    var ids = [], tb = document.getElementById(grid), boxes = tb ? tb.getElementsByTagName('input') : [];
    for (var i = 0; i < boxes.length; i++) if (boxes[i].type == 'checkbox' && boxes[i].checked) ids.push(boxes[i].value);
    document.getElementById(hidden).value = ids.join(',');
}
</script>
</head>
<body style="font-size:12px">
<form id="Form1" method="post" runat="server">
<asp:Label ID="Label1" runat="server" Text="角色:" /> <asp:Label ID="lblGroupName" runat="server" Font-Bold="true" />
<input type="hidden" id="hdnRecentKey" runat="server" />
<input type="hidden" id="hdnOtherKey" runat="server" />
<input type="hidden" id="tbhSelectID" runat="server" />
<fieldset><legend>本角色的用户</legend>
<asp:DropDownList ID="dropListChosen" runat="server">
<asp:ListItem Value="p.user_id">用户号</asp:ListItem><asp:ListItem Value="p.user_name">姓名</asp:ListItem><asp:ListItem Value="d.dept_name">部门</asp:ListItem>
</asp:DropDownList>
<asp:TextBox ID="txtChosen" runat="server" />
<asp:Button ID="btnSearch" runat="server" Text="查询" OnClick="btnSearch_Click" />
<asp:Button ID="btnDelete" runat="server" Text="移出角色" OnClick="btnDelete_Click" OnClientClick="pick('gv_groupuser','hdnRecentKey')" />
<asp:GridView ID="gv_groupuser" runat="server" AutoGenerateColumns="false" AllowSorting="true" OnSorting="gv_groupuser_Sorting" Width="100%" PagerSettings-Visible="false">
<Columns>
<asp:TemplateField><ItemTemplate><input type="checkbox" value='<%# DataBinder.Eval(Container.DataItem, "user_id") %>' /></ItemTemplate></asp:TemplateField>
<asp:BoundField DataField="user_id" HeaderText="用户号" SortExpression="user_id" />
<asp:BoundField DataField="user_name" HeaderText="姓名" SortExpression="user_name" />
<asp:BoundField DataField="dept_name" HeaderText="部门" SortExpression="dept_name" />
<asp:BoundField DataField="work_type" HeaderText="工种" SortExpression="work_type" />
</Columns>
</asp:GridView>
<uc1:Pager id="Pager1" runat="server" />
</fieldset>
<fieldset><legend>其他用户</legend>
<asp:DropDownList ID="dropListChoosing" runat="server">
<asp:ListItem Value="p.user_id">用户号</asp:ListItem><asp:ListItem Value="p.user_name">姓名</asp:ListItem><asp:ListItem Value="d.dept_name">部门</asp:ListItem>
</asp:DropDownList>
<asp:TextBox ID="txtChoosing" runat="server" />
<asp:Button ID="btnQuery" runat="server" Text="查询" OnClick="btnQuery_Click" />
<asp:Button ID="btnAdd" runat="server" Text="加入角色" OnClick="btnAdd_Click" OnClientClick="pick('gv_otheruser','tbhSelectID')" />
<asp:GridView ID="gv_otheruser" runat="server" AutoGenerateColumns="false" AllowSorting="true" OnSorting="gv_otheruser_Sorting" Width="100%" PagerSettings-Visible="false">
<Columns>
<asp:TemplateField><ItemTemplate><input type="checkbox" value='<%# DataBinder.Eval(Container.DataItem, "user_id") %>' /></ItemTemplate></asp:TemplateField>
<asp:BoundField DataField="user_id" HeaderText="用户号" SortExpression="user_id" />
<asp:BoundField DataField="user_name" HeaderText="姓名" SortExpression="user_name" />
<asp:BoundField DataField="dept_name" HeaderText="部门" SortExpression="dept_name" />
<asp:BoundField DataField="work_type" HeaderText="工种" SortExpression="work_type" />
</Columns>
</asp:GridView>
<uc1:Pager id="Pager2" runat="server" />
</fieldset>
</form>
</body>
</html>
