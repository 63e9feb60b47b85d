<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/Admin/Admin.master" Inherits="Book.Admin.Userlists" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
<h3>用户管理</h3>
用户名 <asp:TextBox ID="txtsearchname" runat="server" /> <asp:Button ID="Button1" runat="server" Text="查询" OnClick="Button1_Click" /> <a href="EditUser.aspx">添加用户</a>
<asp:ListView ID="lv_lists" runat="server" OnPagePropertiesChanging="lv_lists_PagePropertiesChanging1">
<LayoutTemplate>
<table border="1" cellspacing="0">
<tr><th>编号</th><th>用户名</th><th>姓名</th><th>部门</th><th>邮箱</th><th>电话</th><th></th></tr>
<tr id="itemPlaceholder" runat="server" />
</table>
<asp:DataPager ID="DataPager1" runat="server" PageSize="20"><Fields><asp:NumericPagerField /></Fields></asp:DataPager>
</LayoutTemplate>
<ItemTemplate>
<tr><td><%# Eval("uid") %></td><td><%# Eval("username") %></td><td><%# Eval("displayname") %></td><td><%# Eval("department") %></td><td><%# Eval("email") %></td><td><%# Eval("tel") %></td>
<td><a href="EditUser.aspx?id=<%# Eval("uid") %>">编辑</a> <a href="Setright.aspx?id=<%# Eval("uid") %>">角色</a></td></tr>
</ItemTemplate>
<EmptyDataTemplate>没有用户</EmptyDataTemplate>
</asp:ListView>
</asp:Content>
