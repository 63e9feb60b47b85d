<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/Admin/Admin.master" Inherits="Worklog.Settings.Deptmgr" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
<h3>部门管理</h3>
<asp:Label ID="back" runat="server"><a href="dept.aspx?types=dept">添加部门</a></asp:Label>
<asp:TreeView ID="TreeView1" runat="server" ShowLines="true" ExpandDepth="-1" />
</asp:Content>
