<%@ Page Language="c#" AutoEventWireup="true" Inherits="health.aspx.imp_person_grid" %>
<!DOCTYPE html>
<html>
<head>
<meta charset="utf-8" />
<title>人员导入</title>
<style>body{font-size:12px}</style>
</head>
<body>
<form id="form1" method="post" enctype="multipart/form-data" runat="server">
<h3>人员导入</h3>
<p><asp:Label ID="Label1" runat="server" Text="Excel文件的工作表Sheet1,第一行为列名,每行一人,依次为: 工号, 姓名, 部门(没有时新建), 性别, 出生日期, 工种, 参加工作日期, 血型, 婚否, 健康状况, 密码" /></p>
<p><input id="fileup" type="file" runat="server" />
<asp:Button ID="btn_imp" runat="server" Text="导入" OnClick="btn_imp_Click" />
<asp:Button ID="Button1" runat="server" Text="返回" OnClientClick="history.back();return false;" /></p>
<p><asp:HyperLink ID="HyperLink1" runat="server" NavigateUrl="frm_dept_person.aspx" Text="查看人员档案" /></p>
<asp:Label ID="Label2" runat="server" ForeColor="Red" />
</form>
</body>
</html>
