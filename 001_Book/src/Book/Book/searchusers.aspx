<%@ Page Language="C#" AutoEventWireup="true" Inherits="Book.Book.Searchusers" %>
<!DOCTYPE html>
<html>
<head runat="server"><meta charset="utf-8" /><title>选择用户</title>
<script type="text/javascript">
function pick(c){var t=document.getElementById('txt_emails'),a=t.value?t.value.split(','):[],i=a.indexOf(c.value);if(c.checked&&i<0)a.push(c.value);if(!c.checked&&i>=0)a.splice(i,1);t.value=a.join(',');}
function done(){var m=location.search.match(/docid=([^&]*)/),o=window.opener,f=o&&o.document.getElementById(m?decodeURIComponent(m[1]):'ctl00_cont_form_CC'),v=document.getElementById('txt_emails').value;if(f&&v)f.value=(f.value?f.value+',':'')+v;window.close();}
</script>
</head>
<body>
    <form id="Form1" runat="server">
    用户名 <asp:TextBox ID="txt_search" runat="server" />
    <asp:Button ID="btn_search" runat="server" Text="查找" OnClick="btn_search_Click" />
    <asp:Panel ID="pnl_notad" runat="server">
        <asp:Repeater ID="rpt_notad" runat="server">
            <ItemTemplate><div><label><input type="checkbox" value="<%# Server.HtmlEncode(Eval("email", "{0}")) %>" onclick="pick(this)" /> <%# Server.HtmlEncode(Eval("username", "{0}")) %> <%# Server.HtmlEncode(Eval("displayname", "{0}")) %> &lt;<%# Server.HtmlEncode(Eval("email", "{0}")) %>&gt;</label></div></ItemTemplate>
        </asp:Repeater>
    </asp:Panel>
    <asp:Panel ID="pnl_ad" runat="server">
        <asp:Repeater ID="rpt_ad" runat="server">
            <ItemTemplate><div><label><input type="checkbox" value="<%# Server.HtmlEncode(Eval("Email", "{0}")) %>" onclick="pick(this)" /> <%# Server.HtmlEncode(Eval("DisplayName", "{0}")) %> &lt;<%# Server.HtmlEncode(Eval("Email", "{0}")) %>&gt;</label></div></ItemTemplate>
        </asp:Repeater>
    </asp:Panel>
    已选邮件 <asp:TextBox ID="txt_emails" runat="server" Width="400" />
    <input type="button" value="确定" onclick="done()" />
    </form>
</body>
</html>
