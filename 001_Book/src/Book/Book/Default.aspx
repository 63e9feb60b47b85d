<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/Book/Book.Master" Inherits="Book.Book.Default" %>
<%@ Register Assembly="EeekSoft.Web.PopupWin" Namespace="EeekSoft.Web" TagPrefix="cc1" %>
<asp:Content ContentPlaceHolderID="cont_form" runat="server">
<h3>欢迎使用会议室预定系统</h3>
<ul>
<li><a href="Addbook.aspx">预定会议室</a></li>
<li><a href="FreeSearch.aspx">查询空闲会议室</a></li>
<li><a href="viewcalendar.aspx">查看会议室日历</a></li>
<li><a href="MyBook.aspx">我的预定</a></li>
<li><a href="MySchedular.aspx">我的日程</a></li>
</ul>
<cc1:PopupWin ID="popupWin" runat="server" Visible="false" />
</asp:Content>
