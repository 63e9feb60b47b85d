<%@ Page Language="C#" AutoEventWireup="true" Inherits="Book.Book.deny" %>
<!DOCTYPE html>
<html>
<head runat="server"><meta charset="utf-8" /><title>没有权限</title></head>
<body>
<form id="form1" runat="server">
<h3>对不起，您没有权限访问此页面</h3>
<a href="Default.aspx">返回首页</a> <a href="../login.aspx">重新登录</a>
</form>
</body>
</html>
