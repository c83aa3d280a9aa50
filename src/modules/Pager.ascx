<%@ Control Language="c#" AutoEventWireup="true" Inherits="health.modules.Pager" %>
<table width="100%" cellpadding="2" cellspacing="0" class="pager">
<tr>
<td align="left">
<asp:Button ID="btn_add" runat="server" Text="新增" OnClick="btn_add_Click" CssClass="button" />
<asp:Button ID="btn_modify" runat="server" Text="修改" OnClick="btn_modify_Click" CssClass="button" />
<asp:Button ID="btn_del" runat="server" Text="删除" OnClick="btn_del_Click" CssClass="button" OnClientClick="return confirm('确定删除所选记录吗?');" />
<asp:Button ID="btn_Save" runat="server" Text="保存" OnClick="btn_Save_Click" CssClass="button" Visible="false" />
<asp:Button ID="btn_Cancel" runat="server" Text="取消" OnClick="btn_Cancel_Click" CssClass="button" Visible="false" />
</td>
<td align="right">
<asp:Label ID="lb_num" runat="server" />
每页<asp:DropDownList ID="listRowNum" runat="server" AutoPostBack="true" OnSelectedIndexChanged="listRowNum_SelectedIndexChanged">
<asp:ListItem>5</asp:ListItem><asp:ListItem Selected="True">10</asp:ListItem><asp:ListItem>15</asp:ListItem><asp:ListItem>20</asp:ListItem><asp:ListItem>50</asp:ListItem>
</asp:DropDownList>条
<asp:LinkButton ID="btnFirstPage" runat="server" OnClick="btnFirstPage_Click">首页</asp:LinkButton>
<asp:LinkButton ID="btnPrevPage" runat="server" OnClick="btnPrevPage_Click">上一页</asp:LinkButton>
<asp:LinkButton ID="btnNextPage" runat="server" OnClick="btnNextPage_Click">下一页</asp:LinkButton>
<asp:LinkButton ID="btnLastPage" runat="server" OnClick="btnLastPage_Click">末页</asp:LinkButton>
第<asp:DropDownList ID="ddl_page" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddl_page_SelectedIndexChanged" />页
</td>
</tr>
</table>
