<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/Admin/Admin.master" Inherits="Book.Admin.Editroles" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
<h3>角色管理</h3>
<asp:GridView ID="RoleList" runat="server" AutoGenerateColumns="false" DataKeyNames="id" OnRowEditing="RoleList_EditCommand" OnRowDataBound="RoleList_RowDataBound"
 OnRowUpdating="RoleList_RowUpdating" OnRowDeleting="RoleList_RowDeleting" OnRowCancelingEdit="RoleList_RowCancelingEdit">
<Columns>
<asp:BoundField DataField="id" HeaderText="编号" ReadOnly="true" />
<asp:BoundField DataField="rolename" HeaderText="角色名" />
<asp:BoundField DataField="issystem" HeaderText="系统角色" ReadOnly="true" />
<asp:CommandField ShowEditButton="true" EditText="编辑" UpdateText="更新" CancelText="取消" />
<asp:CommandField ShowDeleteButton="true" DeleteText="删除" />
</Columns>
</asp:GridView>
<asp:Panel ID="pnlAddRole" runat="server">
新角色 <asp:TextBox ID="txtNewRole" runat="server" /><asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="txtNewRole" ErrorMessage="*" ValidationGroup="add" />
<asp:Button ID="btnAdd" runat="server" Text="添加角色" OnClick="btnAdd_Click" ValidationGroup="add" />
</asp:Panel>
</asp:Content>
