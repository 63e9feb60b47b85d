<%@ Page Language="C#" MasterPageFile="~/Wap/Wap.Master" AutoEventWireup="true" Inherits="Book.Wap.Close" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
<p>确定现在结束这个会议吗?</p>
<p><asp:LinkButton ID="lk" runat="server" OnClick="Unnamed1_Click">结束会议</asp:LinkButton>
 <a href="room.aspx?roomid=<%= Server.UrlEncode(Request.QueryString["roomid"]) %>">返回</a></p>
</asp:Content>
