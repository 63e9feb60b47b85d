<%@ Page Language="C#" AutoEventWireup="true" Inherits="Book.Book.InitAdminRole" %>
<!DOCTYPE html>
<html>
<head runat="server"><meta charset="utf-8" /><title>设置管理员</title></head>
<body>
<form id="form1" runat="server">
<h3>设置管理员</h3>
用户名 <asp:TextBox ID="TextBox1" runat="server" />
<asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="TextBox1" ErrorMessage="*" />
<asp:Button ID="Button1" runat="server" Text="设为管理员" OnClick="Button1_Click" />
</form>
</body>
</html>
