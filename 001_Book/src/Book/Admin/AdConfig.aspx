<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/Admin/Admin.master" Inherits="Book.Admin.AdConfig" ValidateRequest="false" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
<h3>AD设置</h3>
<asp:CheckBox ID="usead" runat="server" Text="使用AD（Active Directory）用户" AutoPostBack="true" OnCheckedChanged="usead_CheckedChanged" />
<asp:Panel ID="pnl" runat="server">
AD连接配置（ad.xml）<br /><asp:TextBox ID="txt_ad" runat="server" TextMode="MultiLine" Rows="10" Columns="80" /><br />
<asp:Button ID="Button3" runat="server" Text="导入AD用户" OnClick="ad_Click" />
</asp:Panel>
<asp:Button ID="Button1" runat="server" Text="保存" OnClick="Button1_Click" />
</asp:Content>
