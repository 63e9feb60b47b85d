<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/Admin/Admin.master" Inherits="Book.Admin.Roomfree" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
<h3>会议室图片</h3>
<table>
<tr><td>会议室</td><td><asp:DropDownList ID="dl_room" runat="server" AutoPostBack="true" OnSelectedIndexChanged="dl_room_SelectedIndexChanged" /></td></tr>
<tr><td>图片路径</td><td><asp:TextBox ID="txt_flash" runat="server" Width="300" /> <asp:HyperLink ID="hl_prev" runat="server" Target="_blank" Text="预览" /></td></tr>
<tr><td>上传图片</td><td><asp:FileUpload ID="f" runat="server" /></td></tr>
<tr><td></td><td><asp:Button ID="btn_upload" runat="server" Text="保存" OnClick="btn_upload_Click" /> (不选文件时保存填写的路径)</td></tr>
</table>
</asp:Content>
