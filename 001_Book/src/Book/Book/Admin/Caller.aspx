<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/Admin/Admin.master" Inherits="Book.Book.Admin.Caller" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
<h3>会议室显示终端</h3>
<p>显示屏不带 roomid 访问时，按其 IP 找到所在会议室。</p>
<asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="false" DataKeyNames="id" DataSourceID="SqlDataSource1" EmptyDataText="没有会议室">
<Columns>
<asp:BoundField DataField="id" HeaderText="编号" ReadOnly="true" />
<asp:BoundField DataField="catname" HeaderText="会议室" ReadOnly="true" />
<asp:BoundField DataField="ip" HeaderText="显示终端IP" />
<asp:HyperLinkField DataNavigateUrlFields="id" DataNavigateUrlFormatString="~/GetAjaxCurrentBook.aspx?roomid={0}" Text="当前会议" Target="_blank" />
<asp:CommandField ShowEditButton="true" EditText="编辑" UpdateText="更新" CancelText="取消" />
</Columns>
</asp:GridView>
<asp:SqlDataSource ID="SqlDataSource1" runat="server" ConnectionString="<%$ ConnectionStrings:connectionstring %>"
 SelectCommand="select id, catname, ip from book_categories where cattype='room' order by orderid, id" UpdateCommand="update book_categories set ip=@ip where id=@id" />
</asp:Content>
