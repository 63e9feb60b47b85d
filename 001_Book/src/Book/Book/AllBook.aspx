<%@ Page Language="C#" MasterPageFile="~/Book/Book.Master" AutoEventWireup="true" Inherits="Book.Book.AllBook" %>
<%@ Register Src="~/UserControls/BookList.ascx" TagName="BookList" TagPrefix="uc1" %>
<asp:Content ID="c1" ContentPlaceHolderID="cont_form" runat="server">
<h3>所有预定</h3>
<uc1:BookList ID="BookList1" runat="server" />
</asp:Content>
