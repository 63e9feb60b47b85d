<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/Admin/Admin.master" Inherits="Book.Admin._default" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
<h3>系统管理</h3>
<ul>
<li><a href="EditRoom.aspx">会议室、笔记本、投影仪管理</a></li>
<li><a href="Userlists.aspx">用户管理</a>、<a href="Editroles.aspx">角色管理</a></li>
<li><a href="booklistmgr.aspx">预定管理</a></li>
<li><a href="UseReport.aspx">会议室使用统计</a>、<a href="TreadReport.aspx">预定趋势</a></li>
<li><a href="Emailconfig.aspx">邮件设置</a>、<a href="AdConfig.aspx">AD设置</a>、<a href="Otherconfig.aspx">其他设置</a></li>
<li><a href="../Settings/deptmgr.aspx">部门管理</a></li>
</ul>
</asp:Content>
