<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/Admin/Admin.master" Inherits="Book.Admin.UserRoles" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
<h3>用户角色</h3>
<asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="false" DataSourceID="SqlDataSource1" EmptyDataText="没有用户属于任何角色">
<Columns>
<asp:BoundField DataField="rolename" HeaderText="角色" />
<asp:BoundField DataField="username" HeaderText="用户名" />
<asp:BoundField DataField="displayname" HeaderText="姓名" />
<asp:HyperLinkField DataNavigateUrlFields="uid" DataNavigateUrlFormatString="Setright.aspx?id={0}" Text="设置角色" />
</Columns>
</asp:GridView>
<asp:SqlDataSource ID="SqlDataSource1" runat="server" ConnectionString="<%$ ConnectionStrings:connectionstring %>"
 SelectCommand="select users_usersinroles.rolename, users_users.uid, users_users.username, users_users.displayname from users_usersinroles inner join users_users on users_users.uid=users_usersinroles.uid order by users_usersinroles.rolename, users_users.username" />
</asp:Content>
