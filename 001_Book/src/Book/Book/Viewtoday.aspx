<%@ Page Language="C#" MasterPageFile="~/Book/Book.Master" AutoEventWireup="true" Inherits="Book.Book.Viewtoday" %>
<%@ Register Assembly="DayPilot" Namespace="DayPilot.Web.Ui" TagPrefix="DayPilot" %>
<asp:Content ID="Content1" ContentPlaceHolderID="cont_form" runat="server">
    <table><tr><td style="vertical-align:top">
    <DayPilot:DayPilotNavigator ID="DayPilotNavigator1" runat="server" BoundDayPilotID="DayPilotScheduler1" DataStartField="begintime" DataEndField="endtime"
        DataTextField="title" DataValueField="id" OnVisibleRangeChanged="DayPilotNavigator1_VisibleRangeChanged" />
    </td><td style="vertical-align:top;width:100%">
    <DayPilot:DayPilotScheduler ID="DayPilotScheduler1" runat="server" DataStartField="begintime" DataEndField="endtime" DataTextField="title"
        DataValueField="id" DataResourceField="roomid" Days="1" BusinessBeginsHour="7" BusinessEndsHour="20"
        OnCommand="DayPilotScheduler1_Command" />
    </td></tr></table>
</asp:Content>
