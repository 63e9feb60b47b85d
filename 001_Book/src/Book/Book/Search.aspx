<%@ Page Language="C#" MasterPageFile="~/Book/Book.Master" AutoEventWireup="true" Inherits="Book.Book.Search" %>
<asp:Content ID="c1" ContentPlaceHolderID="cont_form" runat="server">
<h3>查询预定</h3>
<table>
<tr><td>ID</td><td><asp:TextBox ID="txt_id" runat="server" /></td></tr>
<tr><td>申请人</td><td><asp:TextBox ID="username" runat="server" /></td></tr>
<tr><td>会议室</td><td><asp:CheckBoxList ID="cbl_place" runat="server" RepeatDirection="Horizontal" /></td></tr>
<tr><td>日期</td><td><input type="text" id="txt_startdate" runat="server" /> 至 <input type="text" id="txt_enddate" runat="server" />(yyyy-MM-dd)</td></tr>
</table>
<asp:Button ID="Button3" runat="server" Text="查询" OnClick="Button3_Click" />
<asp:ListView ID="ListView1" runat="server" OnItemDataBound="ListView1_ItemDataBound">
<LayoutTemplate>
<table border="1" cellspacing="0">
<tr><th>ID</th><th>状态</th><th>会议室</th><th>时间</th><th>申请人</th><th>会议主题</th></tr>
<tr id="itemPlaceholder" runat="server" />
</table>
</LayoutTemplate>
<ItemTemplate>
<tr><td><a href="Details.aspx?id=<%# Eval("id") %>"><%# Eval("id") %></a></td><td><asp:Label ID="lbl_process" runat="server" /></td>
<td><%# Eval("roomname") %></td><td><%# Eval("begintime", "{0:yyyy-MM-dd HH:mm}") %>-<%# Eval("endtime", "{0:HH:mm}") %></td>
<td><%# Eval("username") %></td><td><%# Eval("intro") %></td></tr>
</ItemTemplate>
<EmptyDataTemplate>没有找到预定</EmptyDataTemplate>
</asp:ListView>
<asp:DataPager ID="Pager" runat="server" PagedControlID="ListView1" PageSize="20">
<Fields><asp:NumericPagerField /></Fields>
</asp:DataPager>
</asp:Content>
