<%@ Page Language="C#" Inherits="Book.Admin.deny" %>
<% Response.Redirect("~/Admin/deny.aspx"); %>
