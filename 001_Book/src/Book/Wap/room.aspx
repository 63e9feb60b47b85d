<%@ Page Language="C#" MasterPageFile="~/Wap/Wap.Master" AutoEventWireup="true" Inherits="Book.Wap.Room" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
<h3 id="room"></h3>
<p>当前会议: <span id="cur">空闲</span> <a id="close" style="display:none">结束会议</a></p>
<p><a href="search.aspx?roomid=<%= Server.UrlEncode(roomid) %>">今日会议</a></p>
<script>
var roomid = encodeURIComponent('<%= HttpUtility.JavaScriptStringEncode(roomid) %>');
function load() {
    var x = new XMLHttpRequest();
    x.onload = function () {
        var c = JSON.parse(x.responseText)[0], a = document.getElementById('close');
        document.getElementById('room').textContent = c.currentroomname;
        document.getElementById('cur').textContent = c.begintime == '0' ? '空闲' : c.begintime.substr(0, 5) + '-' + c.endtime.substr(0, 5) + ' ' + c.intro;
        a.href = 'Close.aspx?roomid=' + roomid + '&bookid=' + c.bookid;
        a.style.display = c.bookid == '0' ? 'none' : '';
    };
    x.open('GET', '../GetAjaxCurrentBook.aspx?roomid=' + roomid + '&t=' + new Date().getTime());
    x.send();
}
load(); setInterval(load, 60000);
</script>
</asp:Content>
