<%@ Page Language="C#" MasterPageFile="~/Book/Book.Master" AutoEventWireup="true" Inherits="Book.Book.MySchedular" %>
<%@ Register Assembly="DayPilot" Namespace="DayPilot.Web.Ui" TagPrefix="DayPilot" %>
<asp:Content ID="Content1" ContentPlaceHolderID="cont_form" runat="server">
    <table><tr><td style="vertical-align:top">
    <DayPilot:DayPilotNavigator ID="DayPilotNavigator1" runat="server" BoundDayPilotID="DayPilotCalendar1" DataStartField="begintime" DataEndField="endtime"
        DataTextField="title" DataValueField="id" OnVisibleRangeChanged="DayPilotNavigator1_VisibleRangeChanged" />
    </td><td style="vertical-align:top;width:100%">
    <DayPilot:DayPilotCalendar ID="DayPilotCalendar1" runat="server" DataStartField="begintime" DataEndField="endtime" DataTextField="title"
        DataValueField="id" Days="7" ContextMenuID="DayPilotMenu1" ContextMenuSelectionID="DayPilotMenuSelection" BubbleID="DayPilotBubble1"
        OnTimeRangeMenuClick="DayPilotCalendar1_TimeRangeMenuClick" OnEventMenuClick="DayPilotCalendar1_EventMenuClick"
        OnEventDelete="DayPilotCalendar1_EventDelete" OnEventEdit="DayPilotCalendar1_EventEdit" OnTimeRangeDoubleClick="DayPilotCalendar1_TimeRangeDoubleClick"
        OnEventMove="DayPilotCalendar1_EventMove" OnEventResize="DayPilotCalendar1_EventResize" OnTimeRangeSelected="DayPilotCalendar1_TimeRangeSelected"
        OnEventSelect="DayPilotCalendar1_EventSelect" OnRefresh="DayPilotCalendar1_Refresh" OnCommand="DayPilotCalendar1_Command" />
    </td></tr></table>
    <DayPilot:DayPilotMenu ID="DayPilotMenu1" runat="server">
        <DayPilot:MenuItem Text="删除" Command="Delete" />
    </DayPilot:DayPilotMenu>
    <DayPilot:DayPilotMenu ID="DayPilotMenuSelection" runat="server">
        <DayPilot:MenuItem Text="新建事件" Command="Insert" />
    </DayPilot:DayPilotMenu>
    <DayPilot:DayPilotBubble ID="DayPilotBubble1" runat="server" />
</asp:Content>
