<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/Admin/Admin.master" Inherits="Book.Admin.EditUser" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
<h3>用户信息</h3>
<table>
<tr><td>用户名</td><td><asp:TextBox ID="username" runat="server" /><asp:RequiredFieldValidator ID="RequiredFieldValidator2" runat="server" ControlToValidate="username" ErrorMessage="*" /></td></tr>
<tr><td>密码</td><td><asp:TextBox ID="password" runat="server" TextMode="Password" /> (更新时不填则不修改)</td></tr>
<tr><td>确认密码</td><td><asp:TextBox ID="confirmpassword" runat="server" TextMode="Password" /><asp:CompareValidator ID="CompareValidator1" runat="server" ControlToValidate="confirmpassword" ControlToCompare="password" ErrorMessage="两次密码不一致" /></td></tr>
<tr><td>邮箱</td><td><asp:TextBox ID="email" runat="server" /><asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="email" ErrorMessage="*" />
<asp:RegularExpressionValidator ID="RegularExpressionValidator1" runat="server" ControlToValidate="email" ValidationExpression="\w+([-+.']\w+)*@\w+([-.]\w+)*" ErrorMessage="邮箱格式不正确" /></td></tr>
<tr><td>部门</td><td><asp:TextBox ID="txt_department" runat="server" /></td></tr>
<tr><td>姓名</td><td><asp:TextBox ID="txt_displayname" runat="server" /></td></tr>
<tr><td>性别</td><td><asp:DropDownList ID="ddl_sex" runat="server"><asp:ListItem Value="男">男</asp:ListItem><asp:ListItem Value="女">女</asp:ListItem></asp:DropDownList></td></tr>
<tr><td>电话</td><td><asp:TextBox ID="tel" runat="server" /></td></tr>
<tr><td>传真</td><td><asp:TextBox ID="fax" runat="server" /></td></tr>
<tr><td>办公室</td><td><asp:TextBox ID="office" runat="server" /></td></tr>
<tr><td>职务</td><td><asp:TextBox ID="txt_title" runat="server" /></td></tr>
<tr><td>工号</td><td><asp:TextBox ID="txt_staffcode" runat="server" /></td></tr>
<tr><td>头像</td><td><asp:TextBox ID="image_small" runat="server" /></td></tr>
<tr><td>大头像</td><td><asp:TextBox ID="image_big" runat="server" /></td></tr>
<tr><td>身份</td><td><asp:CheckBox ID="cb_ismgr" runat="server" Text="经理" /> <asp:CheckBox ID="cb_issec" runat="server" Text="秘书" /> <asp:CheckBox ID="cb_isstaff" runat="server" Text="员工" /></td></tr>
<tr><td>简介</td><td><asp:TextBox ID="txt_intro" runat="server" TextMode="MultiLine" Rows="4" Columns="40" /></td></tr>
<tr><td></td><td><asp:Button ID="add" runat="server" Text="添加" OnClick="add_Click" /><asp:Button ID="update" runat="server" Text="更新" OnClick="update_Click" />
<asp:Button ID="del" runat="server" Text="删除" OnClick="del_Click" CausesValidation="false" /> <a href="Userlists.aspx">返回列表</a></td></tr>
</table>
</asp:Content>
