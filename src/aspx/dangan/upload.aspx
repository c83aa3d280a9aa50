<%@ Page Language="c#" AutoEventWireup="true" Inherits="health.aspx.upload" %>
<%@ Register TagPrefix="uc1" TagName="Pager" Src="~/modules/Pager.ascx" %>
<!DOCTYPE html>
<html>
<head>
<meta charset="utf-8" />
<title>体检数据导入</title>
<style>body{font-size:12px} table.grid{border-collapse:collapse;width:100%} table.grid td,table.grid th{border:1px solid #7fa8d8;padding:2px 4px}</style>
</head>
<body>
<form id="form1" method="post" enctype="multipart/form-data" runat="server">
<h3><asp:Label ID="Label1" runat="server" Text="体检数据导入" /></h3>
<table cellpadding="3">
<tr><td><asp:Label ID="Label8" runat="server" Text="模板类型:" /></td>
<td><asp:DropDownList ID="ddl_type" runat="server" />
<asp:Button ID="btn_download" runat="server" Text="下载模板" OnClick="btn_download_Click" />
<asp:Label ID="Label6" runat="server" Text="(下载所选类型的模板,填好后另存为Excel文件上传)" /></td></tr>
<tr><td><asp:Label ID="Label3" runat="server" Text="Excel文件:" /></td>
<td><input id="fileup" type="file" runat="server" /> 读取工作表Sheet1,第一行为列名</td></tr>
<tr><td><asp:CheckBox ID="ck" runat="server" Text="数据区域:" /></td>
<td><asp:Label ID="Label4" runat="server" Text="从A1到" />
<asp:Label ID="Label5" runat="server" Text="列" /><asp:TextBox ID="tb_ls" runat="server" Width="40px" />
<asp:Label ID="Label11" runat="server" Text="行" /><asp:TextBox ID="tb_hs" runat="server" Width="40px" />
(都不填时读取整个工作表)
<asp:Button ID="btn_upload" runat="server" Text="上传" OnClick="btn_upload_Click" /></td></tr>
</table>
<asp:Label ID="Label2" runat="server" ForeColor="Red" />
<p><asp:Label ID="Label9" runat="server" Text="已上传的文件" /></p>
<asp:GridView ID="gdv" runat="server" AutoGenerateColumns="false" CssClass="grid" PagerSettings-Visible="false" OnRowDataBound="gdv_RowDataBound">
<Columns>
<asp:TemplateField HeaderText="序号" />
<asp:BoundField DataField="Name" HeaderText="文件" />
<asp:TemplateField HeaderText="文件名"><ItemTemplate><asp:HyperLink ID="lnk" runat="server" NavigateUrl='<%# getpath(DataBinder.Eval(Container.DataItem, "Name")) %>' Text='<%# DataBinder.Eval(Container.DataItem, "Name") %>' /></ItemTemplate></asp:TemplateField>
<asp:BoundField DataField="Length" HeaderText="大小(字节)" />
<asp:BoundField DataField="LastWriteTime" HeaderText="上传时间" DataFormatString="{0:yyyy-MM-dd HH:mm:ss}" HtmlEncode="false" />
</Columns>
</asp:GridView>
<uc1:Pager id="Pager1" runat="server" />
<input id="hd" type="hidden" runat="server" />
</form>
</body>
</html>
