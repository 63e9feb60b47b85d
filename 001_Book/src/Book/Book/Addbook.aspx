<%@ Page Language="C#" MasterPageFile="~/Book/Book.Master" AutoEventWireup="true" Inherits="Book.Book.AddBook" %>
<asp:Content ID="c1" ContentPlaceHolderID="cont_form" runat="server">
<h3>预定会议室</h3>
<input type="hidden" id="hid" runat="server" />
<table>
<tr><td>日期</td><td><asp:TextBox ID="txt_startdate" runat="server" />(yyyy-MM-dd)
 <asp:RequiredFieldValidator ID="rfv_startdate" runat="server" ControlToValidate="txt_startdate" ErrorMessage="请输入日期" Text="*" /></td></tr>
<tr><td>时间</td><td><asp:DropDownList ID="ddl_starttime" runat="server" /> 至 <asp:DropDownList ID="ddl_endtime" runat="server" /></td></tr>
<tr><td>联系人</td><td><asp:TextBox ID="txt_contactname" runat="server" />
 <asp:RequiredFieldValidator ID="RequiredFieldValidator4" runat="server" ControlToValidate="txt_contactname" ErrorMessage="请输入联系人" Text="*" /></td></tr>
<tr><td>部门</td><td><asp:TextBox ID="txt_contactdept" runat="server" />
 <asp:RequiredFieldValidator ID="RequiredFieldValidator6" runat="server" ControlToValidate="txt_contactdept" ErrorMessage="请输入部门" Text="*" /></td></tr>
<tr><td>电话</td><td><asp:TextBox ID="txt_contacttel" runat="server" />
 <asp:RequiredFieldValidator ID="RequiredFieldValidator7" runat="server" ControlToValidate="txt_contacttel" ErrorMessage="请输入电话" Text="*" /></td></tr>
<tr><td>邮箱</td><td><asp:TextBox ID="txt_contactemail" runat="server" />
 <asp:RequiredFieldValidator ID="RequiredFieldValidator8" runat="server" ControlToValidate="txt_contactemail" ErrorMessage="请输入邮箱" Text="*" /></td></tr>
<tr><td>人数</td><td><asp:TextBox ID="txt_numbers" runat="server" />
 <asp:RequiredFieldValidator ID="RequiredFieldValidator9" runat="server" ControlToValidate="txt_numbers" ErrorMessage="请输入人数" Text="*" /></td></tr>
<tr><td>会议主题</td><td><asp:TextBox ID="txt_intro" runat="server" TextMode="MultiLine" /></td></tr>
<tr><td>会议室</td><td><asp:RadioButtonList ID="rbl_room" runat="server" /><table><asp:Label ID="viewbusiness" runat="server" /></table></td></tr>
<tr><td>笔记本</td><td><asp:RadioButtonList ID="rbl_pc" runat="server" RepeatDirection="Horizontal" /><asp:Label ID="viewpc" runat="server" /></td></tr>
<tr><td>投影仪</td><td><asp:RadioButtonList ID="rbl_proj" runat="server" RepeatDirection="Horizontal" /><asp:Label ID="viewproj" runat="server" /></td></tr>
</table>
<asp:Panel ID="pnl_other1" runat="server">其它需求1 <asp:CheckBoxList ID="cb_other1" runat="server" RepeatDirection="Horizontal" /></asp:Panel>
<asp:Panel ID="pnl_other2" runat="server">其它需求2 <asp:CheckBoxList ID="cb_other2" runat="server" RepeatDirection="Horizontal" /></asp:Panel>
<asp:Panel ID="pnl_welcomeword" runat="server">欢迎语 <asp:TextBox ID="txt_welcomemessage" runat="server" /><br />
 颜色 <asp:DropDownList ID="ddl_fontcolor" runat="server"><asp:ListItem Value="black">黑色</asp:ListItem><asp:ListItem Value="red">红色</asp:ListItem><asp:ListItem Value="blue">蓝色</asp:ListItem><asp:ListItem Value="green">绿色</asp:ListItem><asp:ListItem Value="white">白色</asp:ListItem></asp:DropDownList>
 字号 <asp:DropDownList ID="ddl_fontsize" runat="server" /> 字体 <asp:DropDownList ID="ddl_fontfamily" runat="server" /><br />
 标志 <asp:TextBox ID="txt_logo" runat="server" />
 <a href="upload.aspx" onclick="window.open(this.href,'up','width=400,height=200');return false;">上传</a>
 <a href="LogoList.aspx" onclick="window.open(this.href,'logo','width=600,height=400');return false;">选择</a></asp:Panel>
特殊要求 <asp:TextBox ID="txt_specialrequire" runat="server" TextMode="MultiLine" /><br />
<div id="div_email" runat="server">抄送 <asp:TextBox ID="CC" runat="server" Width="400" />
 <a href="popup.aspx?docid=ctl00_cont_form_CC" onclick="window.open(this.href,'cc','width=600,height=500');return false;">选择用户</a></div>
<asp:Button ID="btn_submit" runat="server" Text="提交申请" OnClick="Button1_Click" />
<asp:ValidationSummary ID="ValidationSummary1" runat="server" ShowMessageBox="true" ShowSummary="false" />
</asp:Content>
