<%@ Page Language="C#" AutoEventWireup="true" Inherits="Book.getpassword" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>忘记密码</title></head>
<body>
<form id="form1" runat="server">
<h3>忘记密码</h3>
<p>请联系系统管理员重置您的密码。</p>
<a href="login.aspx">返回登录</a>
</form>
</body>
</html>
