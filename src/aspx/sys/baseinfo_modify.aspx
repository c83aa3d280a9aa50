<%@ Page Language="c#" AutoEventWireup="true" Inherits="health.aspx.sys.baseinfo_modify" %>
<!DOCTYPE html>
<html>
<head>
<meta charset="utf-8" />
<title>基础信息</title>
</head>
<body style="font-size:12px">
<form id="Form1" method="post" runat="server">
<table>
<tr><td><asp:Label ID="Label2" runat="server" Text="信息类型:" /></td><td><asp:TextBox ID="tb_info_type" runat="server" /> <asp:Label ID="Label5" runat="server" Text="*" ForeColor="Red" /></td></tr>
<tr><td><asp:Label ID="Label4" runat="server" Text="信息值:" /></td><td><asp:TextBox ID="tb_info_name" runat="server" /> <asp:Label ID="Label6" runat="server" Text="*" ForeColor="Red" /></td></tr>
<tr><td><asp:Label ID="Label1" runat="server" Text="描述:" /></td><td><asp:TextBox ID="tb_info_desc" runat="server" TextMode="MultiLine" Rows="3" /></td></tr>
<tr><td><asp:Label ID="lbl_info_code" runat="server" Text="扩展代码:" /></td><td><asp:TextBox ID="tb_info_code" runat="server" /></td></tr>
<tr><td><asp:Label ID="Label3" runat="server" Text="排序号:" /></td><td><asp:TextBox ID="tb_sort_id" runat="server" /></td></tr>
<tr><td></td><td><asp:CheckBox ID="ck_if_valid" runat="server" Text="有效" Checked="true" /></td></tr>
</table>
<asp:Button ID="bnt_Save" runat="server" Text="保存" OnClick="bnt_Save_Click" />
<asp:Button ID="bnt_Col" runat="server" Text="关闭" OnClientClick="window.close();return false;" />
<asp:Button ID="bnt_return" runat="server" Text="返回" OnClientClick="window.close();return false;" />
</form>
</body>
</html>
