<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/TmspMasterPage.master" Inherits="WelreRia.TmspPageMenuPrincipal" %>
<asp:Content ID="Contenido" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
  <p>Empresa: <asp:Label ID="lblEmpresaEnUso" runat="server" /></p>
  <ul class="Menu">
    <li><asp:LinkButton ID="lnkbtnClientes" runat="server" Text="Clientes" OnClick="lnkbtnClientes_Click" /></li>
    <li><asp:LinkButton ID="lnkbtnVisitas" runat="server" Text="Visitas" OnClick="lnkbtnVisitas_Click" /></li>
    <li><asp:LinkButton ID="lnkbtnPedidos" runat="server" Text="Pedidos" OnClick="lnkbtnPedidos_Click" /></li>
    <li><asp:LinkButton ID="lnkbtnCobros" runat="server" Text="Cobros" OnClick="lnkbtnCobros_Click" /></li>
  </ul>
</asp:Content>
