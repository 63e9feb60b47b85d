<%@ Page Language="C#" MasterPageFile="~/Book/Book.Master" AutoEventWireup="true" Inherits="Book.Book.Details" %>
<asp:Content ID="c1" ContentPlaceHolderID="cont_form" runat="server">
<h3>预定详情</h3>
<asp:FormView ID="FormView1" runat="server">
<ItemTemplate>
<table>
<tr><td>ID</td><td><%# Eval("id") %></td></tr>
<tr><td>申请人</td><td><%# Eval("username") %></td></tr>
<tr><td>申请时间</td><td><%# Eval("createdate") %></td></tr>
<tr><td>日期</td><td><%# Eval("bookdate", "{0:yyyy-MM-dd}") %></td></tr>
<tr><td>时间</td><td><%# Eval("begintime", "{0:HH:mm}") %> - <%# Eval("endtime", "{0:HH:mm}") %></td></tr>
<tr><td>联系人</td><td><%# Eval("contactname") %></td></tr>
<tr><td>部门</td><td><%# Eval("contactdept") %></td></tr>
<tr><td>电话</td><td><%# Eval("contacttel") %></td></tr>
<tr><td>邮箱</td><td><%# Eval("contactemail") %></td></tr>
<tr><td>人数</td><td><%# Eval("numbers") %></td></tr>
<tr><td>会议主题</td><td><%# Eval("intro") %></td></tr>
<tr><td>会议室</td><td><%# Eval("roomname") %></td></tr>
<tr><td>笔记本</td><td><%# Eval("pcname") %></td></tr>
<tr><td>投影仪</td><td><%# Eval("projectorname") %></td></tr>
<tr><td>特殊要求</td><td><%# Eval("specialrequire") %></td></tr>
<tr><td>抄送</td><td><%# Eval("cc") %></td></tr>
<tr><td>欢迎语</td><td><%# Eval("welcomemessage") %> <%# Eval("logo") %></td></tr>
</table>
<asp:Panel ID="pnl_other1" runat="server">其它需求1: <%# Eval("others1") %></asp:Panel>
<asp:Panel ID="pnl_other2" runat="server">其它需求2: <%# Eval("others2") %></asp:Panel>
<a href="Editbook.aspx?id=<%# Eval("id") %>">修改</a> <a href="Delete.aspx?id=<%# Eval("id") %>">取消</a>
</ItemTemplate>
<EmptyDataTemplate>没有找到该预定<asp:Panel ID="pnl_other1" runat="server" /><asp:Panel ID="pnl_other2" runat="server" /></EmptyDataTemplate>
</asp:FormView>
</asp:Content>
