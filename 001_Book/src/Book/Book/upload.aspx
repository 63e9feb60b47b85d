<%@ Page Language="C#" AutoEventWireup="true" Inherits="Book.Book.Upload" %>
<!DOCTYPE html>
<html>
<head runat="server"><meta charset="utf-8" /><title>上传Logo</title></head>
<body>
    <form id="form1" runat="server" enctype="multipart/form-data">
    <asp:Label ID="lbl_rt" runat="server" Visible="false" Text="ctl00_cont_form_txt_logo" />
    <asp:FileUpload ID="f" runat="server" />
    <asp:Button ID="Button1" runat="server" Text="上传" OnClick="Button1_Click" />
    <a href="LogoList.aspx">已上传的Logo</a>
    </form>
</body>
</html>
