<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/Admin/Admin.master" Inherits="Book.Admin.TreadReport" %>
<%@ Register Assembly="System.Web.DataVisualization" Namespace="System.Web.UI.DataVisualization.Charting" TagPrefix="asp" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
<h3>预定趋势</h3>
开始 <asp:TextBox ID="txt_start" runat="server" /> 结束 <asp:TextBox ID="txt_end" runat="server" /> (如 2026-01-01)
<asp:Button ID="Button2" runat="server" Text="统计" />
<asp:RadioButtonList ID="rbl_charttype" runat="server" AutoPostBack="true" RepeatDirection="Horizontal">
<asp:ListItem Value="column" Selected="True">柱状图</asp:ListItem><asp:ListItem Value="line">折线图</asp:ListItem></asp:RadioButtonList>
<asp:Chart ID="Chart1" runat="server" Width="700" Height="400"><Series><asp:Series Name="Series1" /></Series></asp:Chart>
</asp:Content>
