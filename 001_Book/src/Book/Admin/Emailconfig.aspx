<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/Admin/Admin.master" Inherits="Book.Admin.Emailconfig" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
<h3>邮件设置</h3>
<table>
<tr><td></td><td><asp:CheckBox ID="cb_issendmail" runat="server" Text="预定后发送邮件通知" /></td></tr>
<tr><td>SMTP用户名</td><td><asp:TextBox ID="txt_username" runat="server" /></td></tr>
<tr><td>SMTP密码</td><td><asp:TextBox ID="txt_pwd" runat="server" /></td></tr>
<tr><td>SMTP服务器</td><td><asp:TextBox ID="txt_smtp" runat="server" /></td></tr>
<tr><td>发件人邮箱</td><td><asp:TextBox ID="txt_mail" runat="server" /></td></tr>
<tr><td>发件人名称</td><td><asp:TextBox ID="txt_friendlyname" runat="server" /></td></tr>
<tr><td></td><td><asp:Button ID="Button1" runat="server" Text="保存" OnClick="Button1_Click" /></td></tr>
<tr><td>测试收件人</td><td><asp:TextBox ID="txt_testemail" runat="server" /> <asp:Button ID="Button2" runat="server" Text="发送测试邮件" OnClick="Button2_Click" /></td></tr>
</table>
</asp:Content>
