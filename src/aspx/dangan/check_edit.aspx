<%@ Page Language="c#" AutoEventWireup="true" Inherits="health.aspx.check_edit" %>
<!DOCTYPE html>
<html>
<head>
<meta charset="utf-8" />
<title>体检信息</title>
<style>body{font-size:12px} table.form{width:100%;border-collapse:collapse} table.form td{border:1px solid #9ab;padding:2px}</style>
<script type="text/javascript">
// 把名为 tb 的检查项目输入框的值以 ; 连接写入 hd，空的写作 ''
function gather() {
    var a = [], t = document.getElementsByName('tb');
    for (var i = 0; i < t.length; i++) a.push(t[i].value == '' ? "''" : t[i].value);
    document.getElementById('hd').value = a.join(';');
}
</script>
</head>
<body>
<form id="Form1" method="post" runat="server">
<table class="form">
<tr>
<td style="width:20%"><asp:Label ID="Label1" runat="server" Text="员工编号" /></td>
<td style="width:30%"><input type="text" id="tb_user_id" runat="server" /></td>
<td style="width:20%"><asp:Label ID="Label2" runat="server" Text="姓名" /></td>
<td style="width:30%"><input type="text" id="tb_user_name" runat="server" />
<input type="button" id="btn_user_name" runat="server" value="查找" onserverclick="btn_user_name_ServerClick" /></td>
</tr>
<tr>
<td><asp:Label ID="Label5" runat="server" Text="检查类型" /></td>
<td><asp:DropDownList ID="ddl_check_type" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddl_check_type_SelectedIndexChanged" /></td>
<td><asp:Label ID="Label8" runat="server" Text="检查日期" /><asp:Label ID="Label17" runat="server" Text="*" ForeColor="Red" /></td>
<td><input type="text" id="tb_check_date" runat="server" /> (YYYY-MM-DD)</td>
</tr>
<tr>
<td><asp:Label ID="Label3" runat="server" Text="医生" /></td>
<td><input type="text" id="tb_doctor" runat="server" /></td>
<td><asp:Label ID="Label4" runat="server" Text="报告日期" /></td>
<td><input type="text" id="tb_report_date" runat="server" /></td>
</tr>
<tr><td colspan="4"><asp:Label ID="lblPro_Term" runat="server" Text="检查项目" /></td></tr>
<%= rows %>
<tr>
<td><asp:Label ID="Label13" runat="server" Text="检查结果" /></td>
<td colspan="3"><asp:TextBox ID="tb_result" runat="server" TextMode="MultiLine" Rows="4" Width="100%" /></td>
</tr>
</table>
<input type="hidden" id="hd" runat="server" />
<div style="text-align:center;padding:6px">
<asp:Button ID="btn_save" runat="server" Text="保存" OnClick="btn_save_Click" OnClientClick="gather();" />
<asp:Button ID="btn_continue" runat="server" Text="继续添加" OnClick="btn_continue_Click" />
<asp:Button ID="btn_print" runat="server" Text="打印" OnClientClick="document.execCommand('Print');return false;" />
<asp:Button ID="btn_close" runat="server" Text="关闭" OnClientClick="window.close();return false;" />
</div>
<asp:PlaceHolder runat="server" Visible="false">
<asp:Label ID="Label11" runat="server" /><asp:TextBox ID="tb_APPLY_Remark" runat="server" /><asp:TextBox ID="tb_Pro_Name" runat="server" />
<input type="text" id="tb_APPLY_DATE" runat="server" /><asp:DropDownList ID="dl_tb_APPLY_DEPT" runat="server" />
<asp:RadioButton ID="rb_PRO_TYPE_zq" runat="server" /><asp:RadioButton ID="rb_PRO_TYPE_zw" runat="server" />
<input type="text" id="Text2" runat="server" /><asp:DropDownList ID="Dropdownlist2" runat="server" /><input type="text" id="Text3" runat="server" />
<asp:RadioButton ID="Radiobutton1" runat="server" /><asp:RadioButton ID="Radiobutton2" runat="server" />
<asp:RadioButton ID="Radiobutton3" runat="server" /><asp:RadioButton ID="Radiobutton4" runat="server" /><asp:TextBox ID="Textbox1" runat="server" />
</asp:PlaceHolder>
</form>
</body>
</html>
