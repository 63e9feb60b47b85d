<%@ Page Language="C#" MasterPageFile="~/Book/Book.Master" AutoEventWireup="true" Inherits="Book.Book.Viewcalendar" %>
<asp:Content ID="Content1" ContentPlaceHolderID="cont_form" runat="server">
    开始日期 <input id="txt_startdate" type="text" runat="server" />
    会议室 <asp:DropDownList ID="ddl_meetingroom" runat="server" AppendDataBoundItems="true">
        <asp:ListItem Value="0">所有会议室</asp:ListItem>
    </asp:DropDownList>
    <asp:Button ID="Button1" runat="server" Text="查看" OnClick="Button1_Click" />
    <asp:Panel ID="content" runat="server" />
</asp:Content>
