<%@ Page Language="C#" AutoEventWireup="true" Inherits="Book.Book.Cld" %>
<%@ Register Assembly="DayPilot" Namespace="DayPilot.Web.Ui" TagPrefix="DayPilot" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server"><meta charset="utf-8" /><title>会议室日历</title>
<script type="text/javascript">
function shiftDay(n){var t=document.getElementById('TextBox1'),d=new Date(t.value);if(isNaN(d))d=new Date();d.setUTCDate(d.getUTCDate()+n*parseInt(document.getElementById('ddl_selectdays').value));t.value=d.toISOString().substring(0,10);return true;}
</script>
</head>
<body>
    <form id="form1" runat="server">
    <asp:Panel ID="pnl" runat="server">
        <asp:Label ID="Label1" runat="server" Text="显示" />
        <asp:DropDownList ID="ddl_selectdays" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddl_selectdays_SelectedIndexChanged">
            <asp:ListItem Value="1">1天</asp:ListItem><asp:ListItem Value="3">3天</asp:ListItem><asp:ListItem Value="7">7天</asp:ListItem>
        </asp:DropDownList>
        <asp:Label ID="Label2" runat="server" Text="开始日期" />
        <input id="TextBox1" type="text" runat="server" />
        <asp:Button ID="btn_pre" runat="server" Text="上一页" OnClientClick="return shiftDay(-1)" OnClick="ddl_selectdays_SelectedIndexChanged2" />
        <asp:Button ID="Button1" runat="server" Text="查看" OnClick="ddl_selectdays_SelectedIndexChanged2" />
        <asp:Button ID="btn_next" runat="server" Text="下一页" OnClientClick="return shiftDay(1)" OnClick="ddl_selectdays_SelectedIndexChanged2" />
    </asp:Panel>
    <DayPilot:DayPilotCalendar ID="dpl_day" runat="server" DataStartField="begintime" DataEndField="endtime" DataTextField="title" DataValueField="id" />
    </form>
</body>
</html>
