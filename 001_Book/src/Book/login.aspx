<%@ Page Language="C#" AutoEventWireup="true" Inherits="Book.Login" %>
<!DOCTYPE html>
<html>
<head runat="server"><meta charset="utf-8" /><title>登录</title></head>
<body>
    <form id="form1" runat="server">
    <h3>会议室预定系统 登录</h3>
    <table>
        <tr><td>用户名</td><td><asp:TextBox ID="txt_username" runat="server" />
            <asp:RequiredFieldValidator ID="RequiredFieldValidator2" runat="server" ControlToValidate="txt_username" ErrorMessage="*" /></td></tr>
        <tr><td>密码</td><td><asp:TextBox ID="txt_pwd" runat="server" TextMode="Password" />
            <asp:RequiredFieldValidator ID="RequiredFieldValidator3" runat="server" ControlToValidate="txt_pwd" ErrorMessage="*" /></td></tr>
        <tr><td></td><td><asp:Button ID="Button1" runat="server" Text="登录" OnClick="Button1_Click" />
            <a href="check.aspx">注册</a> <a href="getpassword.aspx">忘记密码</a></td></tr>
    </table>
    </form>
</body>
</html>
