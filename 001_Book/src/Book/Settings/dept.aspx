<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/Admin/Admin.master" Inherits="Worklog.Settings.Dept" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
<h3>部门</h3>
<asp:HiddenField ID="hf_types" runat="server" />
<table>
<tr><td>名称</td><td><asp:TextBox ID="catname" runat="server" /><asp:RequiredFieldValidator ID="rfv_catname" runat="server" ControlToValidate="catname" ErrorMessage="*" ValidationGroup="dept" /></td></tr>
<tr><td>上级部门</td><td><asp:DropDownList ID="parentname" runat="server" /></td></tr>
<tr><td>说明</td><td><asp:TextBox ID="note" runat="server" TextMode="MultiLine" Rows="3" Columns="40" /></td></tr>
<tr><td>排序</td><td><asp:TextBox ID="orderid" runat="server" /></td></tr>
<tr><td></td><td><asp:Button ID="add" runat="server" OnClick="btnAdd_Click" ValidationGroup="dept" /> <asp:Button ID="del" runat="server" Text="删除" Visible="false" OnClick="del_Click" />
<asp:Button ID="Button1" runat="server" Text="返回" OnClick="Button1_Click" /></td></tr>
</table>
</asp:Content>
