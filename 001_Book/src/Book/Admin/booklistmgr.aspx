<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/Admin/Admin.master" Inherits="Book.Admin.booklistmgr" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
<h3>预定管理</h3>
<asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="false" DataSourceID="SqlDataSource1" AllowPaging="true" PageSize="20" EmptyDataText="没有预定">
<Columns>
<asp:BoundField DataField="id" HeaderText="编号" />
<asp:BoundField DataField="roomname" HeaderText="会议室" />
<asp:BoundField DataField="begintime" HeaderText="开始时间" DataFormatString="{0:yyyy-MM-dd HH:mm}" />
<asp:BoundField DataField="endtime" HeaderText="结束时间" DataFormatString="{0:yyyy-MM-dd HH:mm}" />
<asp:BoundField DataField="intro" HeaderText="会议主题" />
<asp:BoundField DataField="contactname" HeaderText="联系人" />
<asp:BoundField DataField="username" HeaderText="预定人" />
<asp:BoundField DataField="status" HeaderText="状态" />
<asp:HyperLinkField DataNavigateUrlFields="id" DataNavigateUrlFormatString="../Book/Details.aspx?id={0}" Text="详细" Target="_blank" />
<asp:HyperLinkField DataNavigateUrlFields="id" DataNavigateUrlFormatString="../Book/Editbook.aspx?id={0}" Text="修改" />
<asp:HyperLinkField DataNavigateUrlFields="id" DataNavigateUrlFormatString="../Book/Delete.aspx?id={0}" Text="取消" />
</Columns>
</asp:GridView>
<asp:SqlDataSource ID="SqlDataSource1" runat="server" ConnectionString="<%$ ConnectionStrings:connectionstring %>"
 SelectCommand="select id, roomname, begintime, endtime, intro, contactname, username, status from book_booklist order by begintime desc" />
</asp:Content>
