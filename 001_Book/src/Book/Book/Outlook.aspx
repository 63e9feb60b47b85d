<%@ Page Language="C#" AutoEventWireup="true" Inherits="Book.Book.Outlook" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server"><meta charset="utf-8" /><title>会议室</title></head>
<body>
<form id="form1" runat="server">
<h1 id="room"></h1><p id="asset"></p>
<h2>当前会议</h2><p id="cur">空闲</p>
<h2>今日会议</h2><table id="list" border="1"></table>
</form>
<script>
var roomid = encodeURIComponent('<%= HttpUtility.JavaScriptStringEncode(roomid) %>');
function get(url, f) {
    var x = new XMLHttpRequest();
    x.onload = function () { f(x.responseText ? JSON.parse(x.responseText) : []); };
    x.open('GET', url + '?roomid=' + roomid + '&t=' + new Date().getTime());
    x.send();
}
function text(id, s) { document.getElementById(id).textContent = s; }
function load() {
    get('../GetAjaxCurrentBook.aspx', function (a) {
        var c = a[0];
        text('room', c.currentroomname);
        text('asset', c.asset);
        text('cur', c.bookid == '0' ? '空闲' : c.begintime.substr(0, 5) + '-' + c.endtime.substr(0, 5) + ' ' + c.intro + ' ' + c.contactname);
    });
    get('../GetAjaxBookList.aspx', function (a) {
        var t = document.getElementById('list');
        t.innerHTML = '';
        for (var i = 0; i < a.length; i++) {
            var r = t.insertRow(-1);
            r.insertCell(-1).textContent = a[i].begintime + '-' + a[i].endtime;
            r.insertCell(-1).textContent = a[i].intro;
        }
        if (!a.length) t.insertRow(-1).insertCell(-1).textContent = '今日无会议';
    });
}
load(); setInterval(load, 60000);
</script>
</body>
</html>
