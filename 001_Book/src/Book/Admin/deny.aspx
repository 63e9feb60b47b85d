<%@ Page Language="C#" AutoEventWireup="true" Inherits="Book.Admin.deny" %>
<!DOCTYPE html>
<html>
<head runat="server"><meta charset="utf-8" /><title>没有权限</title></head>
<body>
<form id="form1" runat="server">
<h3>对不起，只有管理员可以访问此页面</h3>
<a href="<%= ResolveUrl("~/Book/Default.aspx") %>">返回首页</a> <a href="<%= ResolveUrl("~/login.aspx") %>">重新登录</a>
</form>
</body>
</html>
