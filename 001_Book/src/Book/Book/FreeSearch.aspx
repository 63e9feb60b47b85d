<%@ Page Language="C#" MasterPageFile="~/Book/Book.Master" AutoEventWireup="true" Inherits="Book.Book.FreeSearch" %>
<asp:Content ID="c1" ContentPlaceHolderID="cont_form" runat="server">
<h3>查询空闲会议室</h3>
<table>
<tr><td>日期</td><td><asp:TextBox ID="txt_startdate" runat="server" />
 <asp:DropDownList ID="ddl_starttime" runat="server" /> 至 <asp:DropDownList ID="ddl_endtime" runat="server" /></td></tr>
<tr><td>设备</td><td><asp:CheckBox ID="cb_hasprojector" runat="server" /> <asp:CheckBox ID="cb_haspc" runat="server" />
 <asp:CheckBox ID="cb_hastc" runat="server" /> <asp:CheckBox ID="cb_hasvtc" runat="server" />
 <asp:CheckBox ID="cb_prev1" runat="server" /> <asp:CheckBox ID="cb_prev2" runat="server" /></td></tr>
<tr><td><asp:Label ID="lbl_num" runat="server" /></td><td><asp:TextBox ID="txt_num" runat="server" /></td></tr>
<tr><td>会议室</td><td><asp:CheckBoxList ID="cbl_place" runat="server" RepeatDirection="Horizontal" /></td></tr>
</table>
<asp:Button ID="Button3" runat="server" Text="查询空会议室" OnClick="Button3_Click" />
<asp:GridView ID="gv_list" runat="server" AutoGenerateColumns="false" EmptyDataText="没有符合条件的会议室">
<Columns>
<asp:TemplateField HeaderText="会议室"><ItemTemplate><%# Eval("roomname") %></ItemTemplate></asp:TemplateField>
<asp:TemplateField HeaderText="状态"><ItemTemplate><%# GetUrl(Eval("count"), Eval("roomid")) %></ItemTemplate></asp:TemplateField>
</Columns>
</asp:GridView>
</asp:Content>
