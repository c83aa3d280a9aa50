<%@ Page Language="c#" AutoEventWireup="true" Inherits="health.aspx.backup" %>
<%@ Register TagPrefix="uc1" TagName="Pager" Src="~/modules/Pager.ascx" %>
<!DOCTYPE html>
<html>
<head>
<meta charset="utf-8" />
<title>数据备份与恢复</title>
<script type="text/javascript" src="../../js/common.js"></script>
</head>
<body style="font-size:12px">
<form id="Form1" method="post" runat="server">
<asp:Label ID="Label3" runat="server" Text="数据备份与恢复" Font-Bold="true" /><br />
<asp:Label ID="Label1" runat="server" Text="文件名:" />
<input type="text" id="pathTextBox" runat="server" /><asp:Label ID="Label2" runat="server" Text=".bak" />
<asp:Button ID="backupButton" runat="server" Text="备份" OnClick="backupButton_Click" />
<asp:Button ID="restoreButton" runat="server" Text="恢复" OnClick="restoreButton_Click" />
<input type="hidden" id="hd" runat="server" />
<div><asp:Label ID="infoLabel" runat="server" ForeColor="Red" /></div>
<uc1:Pager id="Pager1" runat="server" />
<asp:DataGrid ID="grdSQ" runat="server" AutoGenerateColumns="false" Width="100%">
<Columns>
<asp:TemplateColumn HeaderText="序号" />
<asp:BoundColumn DataField="Name" HeaderText="文件名" />
<asp:BoundColumn DataField="LastWriteTime" HeaderText="备份时间" DataFormatString="{0:yyyy-MM-dd HH:mm:ss}" />
<asp:BoundColumn DataField="Length" HeaderText="大小(字节)" />
</Columns>
</asp:DataGrid>
</form>
<script type="text/javascript"><%= msg %></script>
</body>
</html>
