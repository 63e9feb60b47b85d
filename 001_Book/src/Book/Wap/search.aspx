<%@ Page Language="C#" MasterPageFile="~/Wap/Wap.Master" AutoEventWireup="true" Inherits="Book.Wap.search" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
<h3>今日会议</h3>
<asp:Repeater ID="rpt_list" runat="server">
<HeaderTemplate><table border="1"><tr><th>时间</th><th>联系人</th><th>部门</th><th>主题</th></tr></HeaderTemplate>
<ItemTemplate><tr><td><%# Eval("begintime") %>-<%# Eval("endtime") %></td><td><%# HttpUtility.HtmlEncode(Eval("contactname")) %></td><td><%# HttpUtility.HtmlEncode(Eval("contactdept")) %></td><td><%# HttpUtility.HtmlEncode(Eval("intro")) %></td></tr></ItemTemplate>
<FooterTemplate></table></FooterTemplate>
</asp:Repeater>
<p><a href="room.aspx?roomid=<%= Server.UrlEncode(Request["roomid"]) %>">返回</a></p>
</asp:Content>
