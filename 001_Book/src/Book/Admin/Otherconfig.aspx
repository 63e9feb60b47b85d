<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/Admin/Admin.master" Inherits="Book.Admin.Otherconfig" %>
<%@ Register Src="~/UserControls/PItemsControl.ascx" TagName="PItemsControl" TagPrefix="uc1" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
<h3>其他设置（预定时可选的服务）</h3>
<uc1:PItemsControl ID="PItemsControl1" runat="server" XmlPath="~/app_data/other1.xml" ConfigName="会议服务一" />
<uc1:PItemsControl ID="PItemsControl2" runat="server" XmlPath="~/app_data/other2.xml" ConfigName="会议服务二" />
</asp:Content>
