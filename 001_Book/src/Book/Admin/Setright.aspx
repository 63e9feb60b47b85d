<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/Admin/Admin.master" Inherits="Book.Admin.Setright" %>
<%@ Register Assembly="Book" Namespace="Zalvatro.Controls" TagPrefix="zc" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
<h3>设置用户角色：<asp:Label ID="lbl_username" runat="server" /></h3>
<zc:ListPicker ID="ctlRoles" runat="server" RepeatDirection="Horizontal" />
<asp:Button ID="Button1" runat="server" Text="保存" OnClick="Button1_Click" /> <a href="Userlists.aspx">返回列表</a>
</asp:Content>
