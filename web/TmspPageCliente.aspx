<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/TmspMasterPage.master" Inherits="WelreRia.TmspPageCliente" %>
<%@ Register TagPrefix="uc" TagName="Acciones" Src="~/TmspUCCapturaAcciones.ascx" %>
<asp:Content ID="Contenido" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
  <uc:Acciones ID="usrctrlAcciones" runat="server" HabilitarModificacion="false" />
  <asp:Label ID="lblMensaje" runat="server" CssClass="MensajeError" />
  <a class="ToggleMenu" href="#">Acciones</a>
  <ul class="Menu">
    <li><asp:LinkButton ID="lnkbtnNuevaVisita" runat="server" Text="Nueva visita" OnClick="lnkbtnNuevaVisita_Click" /></li>
    <li><asp:LinkButton ID="lnkbtnCartera" runat="server" Text="Cartera" OnClick="lnkbtnCartera_Click" /></li>
    <li><asp:LinkButton ID="lnkbtnVisitas" runat="server" Text="Visitas" OnClick="lnkbtnVisitas_Click" /></li>
    <li><asp:LinkButton ID="lnkbtnPedidos" runat="server" Text="Pedidos" OnClick="lnkbtnPedidos_Click" /></li>
    <li><asp:LinkButton ID="lnkbtnCobros" runat="server" Text="Cobros" OnClick="lnkbtnCobros_Click" /></li>
  </ul>
  <asp:Panel ID="pnlGeneral" runat="server">
    <h2><asp:Label ID="lblNombre" runat="server" /></h2>
    <a id="aClienteSuspendido" runat="server" href="#razones">Cliente suspendido</a>
    <table>
      <tr><td><asp:Label ID="lblContacto" runat="server" Text="Contacto" /></td><td><asp:Label ID="lblBrowseContacto" runat="server" /></td></tr>
      <tr><td><asp:Label ID="lblTelefono" runat="server" Text="Teléfono" /></td><td><asp:Label ID="lblBrowseTelefono" runat="server" /></td></tr>
      <tr><td><asp:Label ID="lblEmail" runat="server" Text="Correo" /></td><td><asp:Label ID="lblBrowseEmail" runat="server" /></td></tr>
      <tr><td><asp:Label ID="lblDireccion" runat="server" Text="Dirección" /></td><td><asp:Label ID="lblBrowseDireccion" runat="server" /></td></tr>
      <tr id="trSaldo" runat="server">
        <td><asp:Label ID="lblSaldoActual" runat="server" Text="Saldo actual" /></td>
        <td><asp:Label ID="lblBrowseSaldoActual" runat="server" /> <asp:Label ID="lblMonedaSaldoActual" runat="server" /></td>
      </tr>
      <tr id="trCredito" runat="server">
        <td><asp:Label ID="lblCredDisponible" runat="server" Text="Crédito disponible" /></td>
        <td><asp:Label ID="lblBrowseCreditoDisp" runat="server" /> <asp:Label ID="lblMonedaCreditoDisp" runat="server" /></td>
      </tr>
    </table>
  </asp:Panel>
  <a name="razones"></a>
  <asp:Panel ID="pnlRazonesSusp" runat="server">
    <asp:Label ID="lblTituloRazonesSusp" runat="server" Text="Razones de suspensión" />
    <asp:Label ID="lblBrowseRazonesSuspension" runat="server" />
  </asp:Panel>
</asp:Content>
