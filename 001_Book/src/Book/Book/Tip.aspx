<%@ Page Language="C#" AutoEventWireup="true" Inherits="Book.Book.Tip" %>
<!DOCTYPE html>
<html>
<head runat="server"><meta charset="utf-8" /><title>日程提醒</title></head>
<body>
    <form id="form1" runat="server">
    <h4>15分钟内的日程</h4>
    <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="false" EmptyDataText="没有需要提醒的日程">
        <Columns>
            <asp:TemplateField HeaderText="不再提醒">
                <ItemTemplate><asp:CheckBox ID="CheckBox1" runat="server" /><asp:Label ID="Label1" runat="server" Visible="false" Text='<%# Eval("id") %>' /></ItemTemplate>
            </asp:TemplateField>
            <asp:BoundField DataField="title" HeaderText="事件" />
            <asp:BoundField DataField="begintime" HeaderText="开始时间" DataFormatString="{0:yyyy-MM-dd HH:mm}" />
            <asp:BoundField DataField="endtime" HeaderText="结束时间" DataFormatString="{0:yyyy-MM-dd HH:mm}" />
        </Columns>
    </asp:GridView>
    <asp:Button ID="Button1" runat="server" Text="确定" OnClick="Button2_Click" />
    </form>
</body>
</html>
