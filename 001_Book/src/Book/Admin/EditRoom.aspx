<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/Admin/Admin.master" Inherits="Book.Admin.Editroom" ClientIDMode="AutoID" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
<h3>添加会议室/笔记本/投影仪</h3>
<table>
<tr><td>名称</td><td><asp:TextBox ID="txt_catname" runat="server" /><asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="txt_catname" ErrorMessage="*" ValidationGroup="add" /></td></tr>
<tr><td>排序</td><td><asp:TextBox ID="txt_orderid" runat="server" /></td></tr>
<tr><td>类型</td><td><asp:DropDownList ID="ddl_cattype" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddl_cattype_SelectedIndexChanged">
<asp:ListItem Value="room">会议室</asp:ListItem><asp:ListItem Value="pc">笔记本</asp:ListItem><asp:ListItem Value="projector">投影仪</asp:ListItem></asp:DropDownList></td></tr>
<tr id="tr_pro" runat="server"><td>设备</td><td><asp:CheckBox ID="cb_hasprojector" runat="server" /> <asp:CheckBox ID="cb_haspc" runat="server" />
<asp:CheckBox ID="cb_hastc" runat="server" /> <asp:CheckBox ID="cb_hasvtc" runat="server" /> <asp:CheckBox ID="cb_prev1" runat="server" />
<asp:CheckBox ID="cb_prev2" runat="server" /> <asp:Label ID="lbl_num" runat="server" /><asp:TextBox ID="txt_num" runat="server" Width="50" /></td></tr>
<tr><td>允许的角色</td><td><asp:CheckBoxList ID="cbl_role" runat="server" RepeatDirection="Horizontal" /></td></tr>
<tr><td>日历帐号</td><td><asp:TextBox ID="txt_username" runat="server" /></td></tr>
<tr><td>密码</td><td><asp:TextBox ID="txt_passworrd" runat="server" /></td></tr>
<tr><td>域</td><td><asp:TextBox ID="txt_domain" runat="server" /></td></tr>
<tr><td>日历地址</td><td><asp:TextBox ID="txt_url" runat="server" Width="400" /></td></tr>
<tr><td></td><td><asp:Button ID="btnAdd" runat="server" Text="添加" OnClick="Add_Click" ValidationGroup="add" /></td></tr>
</table>
<h3>会议室</h3>
<asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="false" DataKeyNames="id" DataSourceID="SqlDataSource1" OnRowDataBound="GridView1_RowDataBound" OnRowUpdating="GridView1_RowUpdating">
<Columns>
<asp:BoundField DataField="id" HeaderText="编号" ReadOnly="true" />
<asp:BoundField DataField="catname" HeaderText="名称" />
<asp:BoundField DataField="orderid" HeaderText="排序" />
<asp:TemplateField HeaderText="允许的角色"><ItemTemplate><%# Eval("allowroles") %></ItemTemplate><EditItemTemplate><asp:CheckBoxList ID="checkboxlists" runat="server" /></EditItemTemplate></asp:TemplateField>
<asp:TemplateField HeaderText="设备">
<ItemTemplate><%# (Eval("hasprojector") + "" == "1" ? projectorhead + " " : "") + (Eval("haspc") + "" == "1" ? pchead + " " : "") + (Eval("hastc") + "" == "1" ? tchead + " " : "")
 + (Eval("hasvtc") + "" == "1" ? vtchead + " " : "") + (Eval("prev1") + "" == "1" ? prev1 + " " : "") + (Eval("prev2") + "" == "1" ? prev2 + " " : "") + numhead + Eval("num") %></ItemTemplate>
<EditItemTemplate><asp:CheckBox ID="gv_cb_hasprojector" runat="server" Text="<%# projectorhead %>" /><asp:CheckBox ID="gv_cb_haspc" runat="server" Text="<%# pchead %>" />
<asp:CheckBox ID="gv_cb_hastc" runat="server" Text="<%# tchead %>" /><asp:CheckBox ID="gv_cb_hasvtc" runat="server" Text="<%# vtchead %>" />
<asp:CheckBox ID="gv_cb_prev1" runat="server" Text="<%# prev1 %>" /><asp:CheckBox ID="gv_cb_prev2" runat="server" Text="<%# prev2 %>" />
<%# numhead %><asp:TextBox ID="gv_txt_num" runat="server" Text='<%# Eval("num") %>' Width="50" /></EditItemTemplate></asp:TemplateField>
<asp:BoundField DataField="url" HeaderText="日历地址" />
<asp:CommandField ShowEditButton="true" ShowDeleteButton="true" EditText="编辑" DeleteText="删除" UpdateText="更新" CancelText="取消" />
</Columns>
</asp:GridView>
<asp:SqlDataSource ID="SqlDataSource1" runat="server" ConnectionString="<%$ ConnectionStrings:connectionstring %>"
 SelectCommand="select * from book_categories where cattype='room' order by orderid,id" DeleteCommand="delete from book_categories where id=@id"
 UpdateCommand="update book_categories set catname=@catname,orderid=@orderid,allowroles=@allowroles,hasprojector=@hasprojector,haspc=@haspc,hastc=@hastc,hasvtc=@hasvtc,num=@num,prev1=@prev1,prev2=@prev2,url=@url where id=@id">
<UpdateParameters><asp:Parameter Name="orderid" /><asp:Parameter Name="allowroles" /><asp:Parameter Name="hasprojector" />
<asp:Parameter Name="haspc" /><asp:Parameter Name="hastc" /><asp:Parameter Name="hasvtc" /><asp:Parameter Name="num" />
<asp:Parameter Name="prev1" /><asp:Parameter Name="prev2" /></UpdateParameters>
</asp:SqlDataSource>
<h3>笔记本</h3>
<asp:GridView ID="GridView2" runat="server" AutoGenerateColumns="false" DataKeyNames="id" DataSourceID="SqlDataSource2" OnRowDataBound="GridView2_RowDataBound" OnRowUpdating="GridView2_RowUpdating">
<Columns>
<asp:BoundField DataField="id" HeaderText="编号" ReadOnly="true" />
<asp:BoundField DataField="catname" HeaderText="名称" />
<asp:BoundField DataField="orderid" HeaderText="排序" />
<asp:TemplateField HeaderText="允许的角色"><ItemTemplate><%# Eval("allowroles") %></ItemTemplate><EditItemTemplate><asp:CheckBoxList ID="checkboxlists" runat="server" /></EditItemTemplate></asp:TemplateField>
<asp:BoundField DataField="url" HeaderText="日历地址" />
<asp:CommandField ShowEditButton="true" ShowDeleteButton="true" EditText="编辑" DeleteText="删除" UpdateText="更新" CancelText="取消" />
</Columns>
</asp:GridView>
<asp:SqlDataSource ID="SqlDataSource2" runat="server" ConnectionString="<%$ ConnectionStrings:connectionstring %>"
 SelectCommand="select * from book_categories where cattype='pc' order by orderid,id" DeleteCommand="delete from book_categories where id=@id"
 UpdateCommand="update book_categories set catname=@catname,orderid=@orderid,allowroles=@allowroles,url=@url where id=@id">
<UpdateParameters><asp:Parameter Name="orderid" /><asp:Parameter Name="allowroles" /></UpdateParameters>
</asp:SqlDataSource>
<h3>投影仪</h3>
<asp:GridView ID="GridView3" runat="server" AutoGenerateColumns="false" DataKeyNames="id" DataSourceID="SqlDataSource3" OnRowDataBound="GridView3_RowDataBound" OnRowUpdating="GridView3_RowUpdating">
<Columns>
<asp:BoundField DataField="id" HeaderText="编号" ReadOnly="true" />
<asp:BoundField DataField="catname" HeaderText="名称" />
<asp:BoundField DataField="orderid" HeaderText="排序" />
<asp:TemplateField HeaderText="允许的角色"><ItemTemplate><%# Eval("allowroles") %></ItemTemplate><EditItemTemplate><asp:CheckBoxList ID="checkboxlists" runat="server" /></EditItemTemplate></asp:TemplateField>
<asp:BoundField DataField="url" HeaderText="日历地址" />
<asp:CommandField ShowEditButton="true" ShowDeleteButton="true" EditText="编辑" DeleteText="删除" UpdateText="更新" CancelText="取消" />
</Columns>
</asp:GridView>
<asp:SqlDataSource ID="SqlDataSource3" runat="server" ConnectionString="<%$ ConnectionStrings:connectionstring %>"
 SelectCommand="select * from book_categories where cattype='projector' order by orderid,id" DeleteCommand="delete from book_categories where id=@id"
 UpdateCommand="update book_categories set catname=@catname,orderid=@orderid,allowroles=@allowroles,url=@url where id=@id">
<UpdateParameters><asp:Parameter Name="orderid" /><asp:Parameter Name="allowroles" /></UpdateParameters>
</asp:SqlDataSource>
</asp:Content>
