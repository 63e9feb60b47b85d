<%@ Page Language="C#" AutoEventWireup="true" Inherits="Book._Default" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>会议室预定系统</title></head>
<body><form id="form1" runat="server"><a href="Book/Default.aspx">进入会议室预定系统</a></form></body>
</html>
