<%@ Page Language="C#" MasterPageFile="~/Book/Book.Master" AutoEventWireup="true" Inherits="Book.Book.MySchedularmonth" %>
<%@ Register Assembly="DayPilot" Namespace="DayPilot.Web.Ui" TagPrefix="DayPilot" %>
<asp:Content ID="Content1" ContentPlaceHolderID="cont_form" runat="server">
    <table><tr><td style="vertical-align:top">
    <DayPilot:DayPilotNavigator ID="DayPilotNavigator1" runat="server" BoundDayPilotID="DayPilotMonth1" DataStartField="begintime" DataEndField="endtime"
        DataTextField="title" DataValueField="id" OnVisibleRangeChanged="DayPilotNavigator1_VisibleRangeChanged" />
    </td><td style="vertical-align:top;width:100%">
    <DayPilot:DayPilotMonth ID="DayPilotMonth1" runat="server" DataStartField="begintime" DataEndField="endtime" DataTextField="title"
        DataValueField="id" BubbleID="DayPilotBubble1" OnCommand="DayPilotMonth1_Command" OnBeforeHeaderRender="DayPilotMonth1_BeforeHeaderRender"
        OnBeforeCellRender="DayPilotMonth1_BeforeCellRender" />
    </td></tr></table>
    <DayPilot:DayPilotBubble ID="DayPilotBubble1" runat="server" OnRenderContent="DayPilotBubble1_RenderContent" />
</asp:Content>
