<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/TmspMasterPage.master" Inherits="WelreRia.TmspPageVisita" %>
<%@ Register TagPrefix="uc" TagName="Acciones" Src="~/TmspUCCapturaAcciones.ascx" %>
<asp:Content ID="Contenido" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
  <uc:Acciones ID="usrctrlAcciones" runat="server" />
  <asp:Label ID="lblMensaje" runat="server" CssClass="MensajeError" />
  <asp:LinkButton ID="lnkbtnAddPartida" runat="server" Visible="false" />
  <asp:ListView ID="lstvwPartidas" runat="server" Visible="false">
    <LayoutTemplate><span id="itemPlaceholder" runat="server" /></LayoutTemplate>
    <ItemTemplate></ItemTemplate>
  </asp:ListView>
  <ul class="Menu">
    <li><asp:LinkButton ID="lnkbtnCartera" runat="server" Text="Cartera" OnClick="lnkbtnCartera_Click" CausesValidation="false" /></li>
    <li><asp:LinkButton ID="lnkbtnNuevoPedido" runat="server" Text="Nuevo pedido" OnClick="lnkbtnNuevoPedido_Click" CausesValidation="false" /></li>
    <li><asp:LinkButton ID="lnkbtnNuevoCobro" runat="server" Text="Nuevo cobro" OnClick="lnkbtnNuevoCobro_Click" CausesValidation="false" /></li>
  </ul>
  <% if (MostrarGenerarTicket == 1) { %>
  <a href="#" id="aTicket" onclick="GenerarTicket(); return false;">Ticket</a>
  <script type="text/javascript">
    function GenerarTicket() {
      var x = new XMLHttpRequest();
      x.open("POST", "TmspWebMethodsVisita.aspx/GeneraTicketVisita", true);
      x.setRequestHeader("Content-Type", "application/json; charset=utf-8");
      x.onload = function () { var r = JSON.parse(x.responseText).d; if (r.Error) { alert(r.Error); } else { var a = document.createElement("a"); a.href = r.Href; a.download = r.Download; document.body.appendChild(a); a.click(); } };
      x.send("{}");
    }
  </script>
  <% } %>
  <asp:Panel ID="pnlGeneral" runat="server">
    <h2><asp:Label ID="lblNombre" runat="server" /></h2>
    <a id="aRazonesSusp" runat="server" href="#razones">Cliente suspendido</a>
    <p><asp:Label ID="lblFecha" runat="server" /></p>
    <table>
      <tr id="trSaldoActual" runat="server">
        <td><asp:Label ID="lblSaldoActualDesc" runat="server" Text="Saldo actual" /></td>
        <td><asp:Label ID="lblBrowseSaldoActual" runat="server" /> <asp:Label ID="lblMonedaSaldoActual" runat="server" /></td>
      </tr>
      <tr id="trCreditoDisp" runat="server">
        <td><asp:Label ID="lblCreditoDisponibleDesc" runat="server" Text="Crédito disponible" /></td>
        <td><asp:Label ID="lblBrowseCreditoDisponible" runat="server" /> <asp:Label ID="lblMonedaCreditoDisp" runat="server" /></td>
      </tr>
      <tr>
        <td><asp:Label ID="lblEmail" runat="server" Text="Correo" /></td>
        <td><asp:Label ID="lblBrowseEmail" runat="server" /></td>
      </tr>
      <tr>
        <td><asp:Label ID="lblObservacionesDesc" runat="server" Text="Observaciones" /></td>
        <td><asp:Label ID="lblBrowseObservaciones" runat="server" /><asp:TextBox ID="txtbxObservaciones" runat="server" TextMode="MultiLine" Rows="3" /></td>
      </tr>
      <tr>
        <td><asp:CheckBox ID="chkbxInefectiva" runat="server" Text="Inefectiva" AutoPostBack="true" OnCheckedChanged="chkbxInefectiva_CheckedChanged" /></td>
        <td><asp:Label ID="lblDescInefectiva" runat="server" Text="Razón" />
          <asp:DropDownList ID="drpdwnInefectiva" runat="server" AutoPostBack="true" OnSelectedIndexChanged="drpdwnInefectiva_SelectedIndexChanged" />
          <asp:Label ID="lblBrowseInefectiva" runat="server" /></td>
      </tr>
    </table>
  </asp:Panel>
  <a name="aDatosClienteNuevo"></a>
  <asp:Panel ID="pnlDatosClienteNuevo" runat="server">
    <h3><asp:Label ID="lblTituloClienteNuevo" runat="server" Text="Datos del cliente nuevo" /></h3>
    <asp:Label ID="lblMensajePnlClienteNuevo" runat="server" CssClass="MensajeError" />
    <table>
      <tr><td><asp:Label ID="lblNombreCteNvo" runat="server" Text="Nombre" /></td><td><asp:TextBox ID="txtbxNombreCteNvo" runat="server" MaxLength="100" /></td></tr>
      <tr><td><asp:Label ID="lblContactoDesc" runat="server" Text="Contacto" /></td><td><asp:TextBox ID="txtbxContacto" runat="server" MaxLength="50" /></td></tr>
      <tr><td><asp:Label ID="lblRfcCurp" runat="server" Text="RFC o CURP" /></td><td><asp:TextBox ID="txtbxRfcCurp" runat="server" MaxLength="18" /></td></tr>
      <tr><td><asp:Label ID="lblTelefonoDesc" runat="server" Text="Teléfono" /></td><td><asp:TextBox ID="txtbxTelefono" runat="server" MaxLength="35" /></td></tr>
      <tr><td><asp:Label ID="lblEmailDesc" runat="server" Text="Correo" /></td><td><asp:TextBox ID="txtbxEmail" runat="server" MaxLength="100" /></td></tr>
      <tr><td><asp:Label ID="lblCalle" runat="server" Text="Calle" /></td><td><asp:TextBox ID="txtbxCalle" runat="server" MaxLength="100" /></td></tr>
      <tr><td><asp:Label ID="lblReferencia" runat="server" Text="Referencia" /></td><td><asp:TextBox ID="txtbxReferencia" runat="server" MaxLength="100" /></td></tr>
      <tr><td><asp:Label ID="lblCiudad" runat="server" Text="Ciudad" /></td><td><asp:TextBox ID="txtbxCiudad" runat="server" MaxLength="50" /></td></tr>
      <tr><td><asp:Label ID="lblCP" runat="server" Text="C.P." /></td><td><asp:TextBox ID="txtbxCP" runat="server" MaxLength="10" /></td></tr>
    </table>
  </asp:Panel>
  <asp:Panel ID="pnlDocumentos" runat="server">
    <h3><asp:Label ID="lblTituloDocumentos" runat="server" Text="Documentos" /></h3>
    <asp:GridView ID="grdvwDocumentos" runat="server" AutoGenerateColumns="false" OnSelectedIndexChanging="grdvwDocumentos_SelectedIndexChanging" OnRowDataBound="grdvwDocumentos_RowDataBound" />
  </asp:Panel>
  <asp:Panel ID="pnlTotales" runat="server">
    <h3><asp:Label ID="lblTituloTotales" runat="server" Text="Totales" /></h3>
    <asp:GridView ID="grdvwTotales" runat="server" />
  </asp:Panel>
  <a name="razones"></a>
  <asp:Panel ID="pnlRazonesSusp" runat="server">
    <asp:Label ID="lblTituloRazonesSusp" runat="server" Text="Razones de suspensión" />
    <asp:Label ID="lblBrowseRazonesSuspension" runat="server" />
  </asp:Panel>
</asp:Content>
