<%@ Page Language="C#" AutoEventWireup="true" Inherits="Book.Book.LogoList" %>
<!DOCTYPE html>
<html>
<head runat="server"><meta charset="utf-8" /><title>Logo列表</title>
<script type="text/javascript">
function choose(p){var f=window.opener&&window.opener.document.getElementById('ctl00_cont_form_txt_logo');if(f){f.value=p;window.close();}}
</script>
</head>
<body>
    <form id="form1" runat="server">
    <asp:Repeater ID="Repeater1" runat="server">
        <ItemTemplate><div style="display:inline-block;margin:4px;text-align:center;cursor:pointer" onclick="choose(this.title)" title="<%# Server.HtmlEncode(Eval("logopath", "{0}")) %>"><img src="<%# ResolveUrl(Eval("logopath", "{0}")) %>" alt="logo" style="max-width:160px;max-height:80px" /><br /><%# Server.HtmlEncode(Eval("logopath", "{0}")) %></div></ItemTemplate>
    </asp:Repeater>
    </form>
</body>
</html>
