<%@ Page Language="C#" MasterPageFile="~/Book/Book.Master" AutoEventWireup="true" Inherits="Book.Book.MeetingInfo" %>
<%@ Register Assembly="CollectionPager" Namespace="SiteUtils" TagPrefix="cc1" %>
<asp:Content ID="c1" ContentPlaceHolderID="cont_form" runat="server">
<h3>会议信息</h3>
<asp:DataList ID="ds_booklist" runat="server">
<ItemTemplate>
<a href="Details.aspx?id=<%# Eval("id") %>">ID <%# Eval("id") %></a>
<%# Eval("begintime", "{0:yyyy-MM-dd HH:mm}") %>-<%# Eval("endtime", "{0:HH:mm}") %> <%# Eval("roomname") %> <%# Eval("intro") %>
</ItemTemplate>
</asp:DataList>
<cc1:CollectionPager ID="cp" runat="server" PageSize="10" />
</asp:Content>
