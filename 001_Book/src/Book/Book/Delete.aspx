<%@ Page Language="C#" MasterPageFile="~/Book/Book.Master" AutoEventWireup="true" Inherits="Book.Book.Delete" %>
<asp:Content ID="c1" ContentPlaceHolderID="cont_form" runat="server">
<h3>取消预定</h3>
<p>确定要取消ID为<%= Server.HtmlEncode(Request.QueryString["id"]) %>的会议室预定吗？ <a href="Details.aspx?id=<%= Server.UrlEncode(Request.QueryString["id"]) %>">查看详情</a></p>
<asp:Button ID="Button1" runat="server" Text="确定取消" OnClick="Button1_Click" /> <a href="MyBook.aspx">返回</a>
</asp:Content>
