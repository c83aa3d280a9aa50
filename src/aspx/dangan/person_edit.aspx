<%@ Page Language="c#" AutoEventWireup="true" Inherits="health.aspx.person_edit" %>
<!DOCTYPE html>
<html>
<head>
<meta charset="utf-8" />
<title>员工信息</title>
<style>body{font-size:12px} td{padding:2px 4px}</style>
</head>
<body>
<form id="Form1" method="post" runat="server">
<h3>员工信息</h3>
<table>
<tr><td><asp:Label ID="Label1" runat="server" Text="员工编号:" /></td><td><asp:TextBox ID="tb_user_id" runat="server" /><asp:Label ID="Label8" runat="server" Text="*" ForeColor="Red" /></td>
<td><asp:Label ID="Label2" runat="server" Text="员工姓名:" /></td><td><input type="text" id="tb_user_name" runat="server" /><asp:Label ID="Label9" runat="server" Text="*" ForeColor="Red" /></td></tr>
<tr><td><asp:Label ID="lblPro_Type" runat="server" Text="性别:" /></td>
<td><asp:RadioButton ID="rb_man" runat="server" GroupName="sex" Text="男" Checked="true" /><asp:RadioButton ID="rb_woman" runat="server" GroupName="sex" Text="女" /></td>
<td><asp:Label ID="Label17" runat="server" Text="出生日期:" /></td><td><input type="text" id="tb_birth_date" runat="server" /></td></tr>
<tr><td><asp:Label ID="Label6" runat="server" Text="部门:" /></td>
<td><asp:TextBox ID="tb_dept" runat="server" />
<asp:Button ID="btn_dept" runat="server" Text="选择"
 OnClientClick="ShowModal('../showModal.aspx?url=sys/department_tree.aspx', function (r) { if (r) { document.getElementById('tb_dept').value = r.Name; document.getElementById('hd_dept').value = r.ID; } }, 320, 480); return false;" />
<input type="hidden" id="hd_dept" runat="server" /><asp:Label ID="Label5" runat="server" Text="*" ForeColor="Red" /></td>
<td><asp:Label ID="lblPro_Term" runat="server" Text="职务:" /></td><td><asp:TextBox ID="tb_work_type" runat="server" /></td></tr>
<tr><td><asp:Label ID="Label7" runat="server" Text="工作时间:" /></td><td><input type="text" id="tb_job_date" runat="server" /></td>
<td><asp:Label ID="lblPro_Id_old" runat="server" Text="血型:" /></td>
<td><asp:RadioButton ID="rb_wd" runat="server" GroupName="blood" Text="未定" Checked="true" /><asp:RadioButton ID="rb_a" runat="server" GroupName="blood" Text="A" /><asp:RadioButton ID="rb_b" runat="server" GroupName="blood" Text="B" /><asp:RadioButton ID="rb_o" runat="server" GroupName="blood" Text="O" /><asp:RadioButton ID="rb_ab" runat="server" GroupName="blood" Text="AB" /></td></tr>
<tr><td><asp:Label ID="Label3" runat="server" Text="配偶:" /></td><td><input type="text" id="tb_mate" runat="server" /></td>
<td><asp:Label ID="Label4" runat="server" Text="密码:" /></td>
<td><asp:TextBox ID="tb_password" runat="server" TextMode="Password" /><asp:Button ID="btn_pwd" runat="server" Text="显示" OnClick="btn_pwd_Click" /></td></tr>
<tr><td><asp:Label ID="lblPro_Name" runat="server" Text="健康状况:" /></td><td colspan="3"><asp:TextBox ID="tb_health" runat="server" TextMode="MultiLine" Rows="2" Columns="60" /></td></tr>
<tr><td><asp:Label ID="lblOwneR_name" runat="server" Text="治疗情况:" /></td><td colspan="3"><asp:TextBox ID="tb_cure" runat="server" TextMode="MultiLine" Rows="2" Columns="60" /></td></tr>
<tr><td><asp:Label ID="Label13" runat="server" Text="备注:" /></td><td colspan="3"><asp:TextBox ID="tb_memo" runat="server" TextMode="MultiLine" Rows="2" Columns="60" /></td></tr>
</table>
<input type="text" id="Text1" runat="server" visible="false" /><input type="text" id="Text2" runat="server" visible="false" /><input type="text" id="Text3" runat="server" visible="false" />
<asp:DropDownList ID="Dropdownlist1" runat="server" Visible="false" /><asp:DropDownList ID="Dropdownlist2" runat="server" Visible="false" />
<asp:RadioButton ID="Radiobutton1" runat="server" Visible="false" /><asp:RadioButton ID="Radiobutton2" runat="server" Visible="false" /><asp:RadioButton ID="Radiobutton3" runat="server" Visible="false" /><asp:RadioButton ID="Radiobutton4" runat="server" Visible="false" />
<asp:TextBox ID="Textbox1" runat="server" Visible="false" />
<p align="center">
<asp:Button ID="btn_save" runat="server" Text="保存" OnClick="btn_save_Click" />
<asp:Button ID="btn_continue" runat="server" Text="继续" OnClick="btn_continue_Click" />
<asp:Button ID="btn_print" runat="server" Text="打印" />
<asp:Button ID="btn_close" runat="server" Text="关闭" OnClientClick="window.close(); return false;" />
</p>
</form>
</body>
</html>
