<%@ Control Language="C#" AutoEventWireup="true" Inherits="Book.UserControls.BookList" %>
<asp:ListView ID="lv_lists" runat="server" OnItemDataBound="lv_lists_ItemDataBound">
<LayoutTemplate>
<table border="1" cellspacing="0">
<tr><th>ID</th><th>状态</th><th>会议室</th><th>日期</th><th>时间</th><th>申请人</th><th>会议主题</th><th>操作</th></tr>
<tr id="itemPlaceholder" runat="server" />
</table>
</LayoutTemplate>
<ItemTemplate>
<tr><td><%# Eval("id") %></td><td><asp:Label ID="lbl_process" runat="server" /></td><td><%# Eval("roomname") %></td>
<td><%# Eval("bookdate", "{0:yyyy-MM-dd}") %></td><td><%# Eval("begintime", "{0:HH:mm}") %>-<%# Eval("endtime", "{0:HH:mm}") %></td>
<td><%# Eval("username") %></td><td><%# Eval("intro") %></td>
<td><a href="Details.aspx?id=<%# Eval("id") %>">详情</a> <a href="Editbook.aspx?id=<%# Eval("id") %>">修改</a> <a href="Delete.aspx?id=<%# Eval("id") %>">取消</a></td></tr>
</ItemTemplate>
<EmptyDataTemplate>没有预定记录</EmptyDataTemplate>
</asp:ListView>
<asp:DataPager ID="DataPager1" runat="server" PagedControlID="lv_lists" PageSize="10">
<Fields><asp:NumericPagerField /></Fields>
</asp:DataPager>
