<%@ Page Language="C#" MasterPageFile="~/z_admin/NewAdmin.Master" CodeFile="Authorize.aspx.cs" Inherits="z_admin_Authorize" Title="Log in" %>
<asp:Content ContentPlaceHolderID="main" runat="server">
  <p>Login: <asp:TextBox ID="txtLogin" runat="server" /></p>
  <p>Password: <asp:TextBox ID="txtPassword" runat="server" TextMode="Password" /></p>
  <p><asp:Button ID="btnLogin" runat="server" Text="Log in" OnClick="btnLogin_Click" /></p>
  <p><asp:Literal ID="litMessage" runat="server" /></p>
</asp:Content>
