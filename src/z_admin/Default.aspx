<%@ Page Language="C#" MasterPageFile="~/z_admin/NewAdmin.Master" Title="Site administration" %>
<asp:Content ContentPlaceHolderID="main" runat="server">
  <h1>Site administration</h1>
</asp:Content>
