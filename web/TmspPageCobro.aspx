<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/TmspMasterPage.master" Inherits="WelreRia.TmspPageCobro" %>
<%@ Register TagPrefix="uc" TagName="Acciones" Src="~/TmspUCCapturaAcciones.ascx" %>
<asp:Content ID="Contenido" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
  <uc:Acciones ID="usrctrlAcciones" runat="server" />
  <div id="dvConfGuardar" runat="server">
    <asp:Label ID="lblConfGuardar" runat="server" />
    <asp:LinkButton ID="lnkbtnConfGuardar" runat="server" Text="Aceptar" OnClick="lnkbtnConfGuardar_Click" CausesValidation="false" />
    <asp:LinkButton ID="lnkbtnCancGuardar" runat="server" Text="Cancelar" OnClick="lnkbtnCancGuardar_Click" CausesValidation="false" />
  </div>
  <div id="dvGeneral" runat="server">
  <asp:Label ID="lblMensaje" runat="server" CssClass="MensajeError" />
  <asp:Panel ID="pnlGeneral" runat="server">
    <asp:LinkButton ID="lnkbtnEnviarCorreo" runat="server" Text="Enviar correo" OnClick="lnkbtnEnviarCorreo_Click" CausesValidation="false" />
    <% if (MostrarGenerarTicket == 1) { %>
    <a href="#" onclick="GenerarTicket(); return false;">Ticket</a>
    <script type="text/javascript">
      function GenerarTicket() {
        var x = new XMLHttpRequest();
        x.open("POST", "TmspWebMethodsVisita.aspx/GeneraTicketCobro", true);
        x.setRequestHeader("Content-Type", "application/json; charset=utf-8");
        x.onload = function () { var r = JSON.parse(x.responseText).d; if (r.Error) { alert(r.Error); } else { var a = document.createElement("a"); a.href = r.Href; a.download = r.Download; document.body.appendChild(a); a.click(); } };
        x.send('{"AData":{"IdDocto":"<%= IdDocto %>"}}');
      }
    </script>
    <% } %>
    <h2><asp:Label ID="lblNombre" runat="server" /></h2>
    <div id="divContacto" runat="server">Contacto <asp:Label ID="lblContacto" runat="server" /></div>
    <table>
      <tr id="trFecha" runat="server"><td>Fecha</td><td><asp:Label ID="lblFecha" runat="server" /></td></tr>
      <tr id="trFolio" runat="server"><td><asp:Label ID="lblFolioCobro" runat="server" Text="Folio" /></td><td><asp:Label ID="lblBrowseFolioCobro" runat="server" /></td></tr>
      <tr id="trFormaCobro" runat="server"><td><asp:Label ID="lblFormaCobroDesc" runat="server" Text="Forma de cobro" /></td>
        <td><asp:Label ID="lblBrowseFormaCobro" runat="server" /><asp:DropDownList ID="drpdwnFormaCobro" runat="server" AutoPostBack="true" OnSelectedIndexChanged="drpdwnFormaCobro_SelectedIndexChanged" /></td></tr>
      <tr><td><asp:Label ID="lblImporteDesc" runat="server" Text="Importe" /></td>
        <td><asp:TextBox ID="txtbxImporte" runat="server" MaxLength="18" /><asp:Label ID="lblBrowseImporte" runat="server" /> <asp:Label ID="lblBrowseSimboloMoneda" runat="server" /></td></tr>
      <tr id="trImporteMonedaFormaCobro" runat="server"><td></td>
        <td><asp:TextBox ID="txtbxImporteMonedaFormaCobro" runat="server" MaxLength="18" /> <asp:Label ID="lblBrowseSimboloMonedaImporteMU" runat="server" /></td></tr>
      <tr id="trBotonConvertir" runat="server"><td></td><td><asp:Button ID="btnConvertirImporte" runat="server" Text="Convertir" OnClick="btnConvertirImporte_Click" /></td></tr>
      <tr id="trDescuento" runat="server"><td><asp:Label ID="lblDescuento" runat="server" Text="Descuento" /></td><td><asp:Label ID="lblBrowseDescto" runat="server" /></td></tr>
      <tr id="trReferencia" runat="server"><td><asp:Label ID="lblReferencia" runat="server" Text="Referencia" /></td>
        <td><asp:Label ID="lblBrowseReferencia" runat="server" /><asp:TextBox ID="txtbxReferencia" runat="server" MaxLength="30" /></td></tr>
      <tr id="trAplicacion" runat="server"><td><asp:Label ID="lblAplicacionDesc" runat="server" Text="Aplicación" /></td>
        <td><asp:Label ID="lblBrowseAplicacion" runat="server" /><asp:TextBox ID="txtbxAplicacion" runat="server" MaxLength="10" />
          <asp:Button ID="btnAplicacion" runat="server" Text="..." OnClick="btnAplicacion_Click" CausesValidation="false" />
          <div id="CalendarioAplicacion" runat="server" class="BloqueOcultar"><asp:Calendar ID="clndrAplicacion" runat="server" OnSelectionChanged="clndrAplicacion_SelectionChanged" /></div></td></tr>
      <tr id="trDescripcion" runat="server"><td><asp:Label ID="lblDescripcionDesc" runat="server" Text="Descripción" /></td>
        <td><asp:Label ID="lblBrowseDescripcion" runat="server" /><asp:TextBox ID="txtbxDescripcion" runat="server" TextMode="MultiLine" Rows="2" /></td></tr>
    </table>
    <div id="divInformacionBancaria" runat="server">
      <div id="divTituloInformacionBancaria" runat="server"><h3><asp:Label ID="lblInformacionBancaria" runat="server" Text="Información bancaria" /></h3></div>
      <table>
        <tr id="trCuentaBancaria" runat="server"><td><asp:Label ID="lblCuentaBancaria" runat="server" Text="Cuenta de depósito" /></td>
          <td><asp:Label ID="lblBrowseCuentaBancaria" runat="server" /><asp:DropDownList ID="drpdwnCuentaBancaria" runat="server" AutoPostBack="true" OnSelectedIndexChanged="drpdwnCuentaBancaria_SelectedIndexChanged" /></td></tr>
        <tr id="trBancoOrigen" runat="server"><td><asp:Label ID="lblBancoOrigen" runat="server" Text="Banco de origen" /></td>
          <td><asp:Label ID="lblBrowseBancoOrigen" runat="server" /><asp:DropDownList ID="drpdwnBancoOrigen" runat="server" AutoPostBack="true" OnSelectedIndexChanged="drpdwnBancoOrigen_SelectedIndexChanged" /></td></tr>
        <tr id="trCuentaOrigen" runat="server"><td><asp:Label ID="lblCuentaOrigen" runat="server" Text="Cuenta de origen" /></td>
          <td><asp:Label ID="lblBrowseCuentaOrigen" runat="server" /><asp:TextBox ID="txtbxCuentaOrigen" runat="server" MaxLength="30" /></td></tr>
      </table>
    </div>
    <a id="anchorEnviado" runat="server" name="aEnviadoCorreo"></a>
  </asp:Panel>
  <h3><asp:Label ID="lblCargos" runat="server" Text="Cargos" /></h3>
  <asp:Panel ID="pnlPartidas" runat="server">
    <asp:LinkButton ID="lnkbtnAnadirPartida" runat="server" Text="Añadir partida" CausesValidation="false" />
    <asp:LinkButton ID="lnkbtnLiqXAntiguedad" runat="server" Text="Liquidar por antigüedad" OnClick="LiqSaldosXAnt" CausesValidation="false" />
    <asp:LinkButton ID="lnkbtnIniCargos" runat="server" Text="Inicializar" OnClick="InicializarCargos" CausesValidation="false" />
    <asp:ListView ID="lstvwPartidas" runat="server" OnLayoutCreated="lstvwPartidas_LayoutCreated" OnSelectedIndexChanging="lstvwPartidas_SelectedIndexChanging"
      OnPagePropertiesChanging="lstvwPartidas_PagePropertiesChanging" OnPagePropertiesChanged="lstvwPartidas_PagePropertiesChanged">
      <LayoutTemplate>
        <table class="Lista">
          <tr><th>Cargo</th><th>Vence</th><th>Saldo</th><th>Acreditar</th><th><div id="lblEncDescto" runat="server"></div></th><th></th></tr>
          <tr id="itemPlaceholder" runat="server" />
        </table>
      </LayoutTemplate>
      <ItemTemplate>
        <tr>
          <td><a name='A<%# Eval("CargoId") %>'></a><asp:LinkButton ID="lnkbtnPlazos" runat="server" CommandName="Select" Text='<%# Eval("NombreConcepto") + " " + Eval("FolioSinFormato") %>' CausesValidation="false" /></td>
          <td><%# Eval("FechaVencimientoCargoStr") %></td>
          <td class="Importe"><%# Eval("SaldoCargo", "{0:#,##0.00}") %></td>
          <td class="Importe"><asp:TextBox ID="txtbxAcreditar" runat="server" Columns="9" Text='<%# Eval("ImporteAcreditado", "{0:0.00}") %>' /><asp:Label ID="lblBrowseAcreditar" runat="server" Text='<%# Eval("ImporteAcreditado", "{0:#,##0.00}") %>' /></td>
          <td>
            <div id="dvPctjeDsctoPpagCargo" runat="server"><asp:Label ID="lblPctjeDsctoPpag" runat="server" Text='<%# Eval("PctjeDsctoPpagCargo", "{0:#0.##}%") + " " + Eval("StrFechaDsctoCargo") %>' /></div>
            <div id="dvDsctoAplicado" runat="server"><asp:Label ID="lblImporteDsctoPpag" runat="server" Text='<%# Eval("DsctoAplicado", "{0:#,##0.00}") %>' /><asp:Label ID="lblDescto" runat="server" Text=" descto." /></div>
          </td>
          <td>
            <asp:LinkButton ID="lnkbtnLiqCargo" runat="server" Text="Liquidar" CommandArgument='<%# Container.DataItemIndex %>' CausesValidation="false" />
            <div id="dvBtnDescto" runat="server"><asp:LinkButton ID="lnkbtnDescto" runat="server" Text="Descuento" CommandArgument='<%# Container.DataItemIndex %>' CausesValidation="false" /></div>
          </td>
        </tr>
      </ItemTemplate>
    </asp:ListView>
    <asp:DataPager ID="dtpgrCobros" runat="server" PagedControlID="lstvwPartidas" PageSize="10" OnPreRender="dtpgrCobros_PreRender">
      <Fields>
        <asp:NextPreviousPagerField ButtonType="Link" ShowPreviousPageButton="true" ShowNextPageButton="false" PreviousPageText="&lt;" />
        <asp:NumericPagerField ButtonCount="5" />
        <asp:NextPreviousPagerField ButtonType="Link" ShowPreviousPageButton="false" ShowNextPageButton="true" NextPageText="&gt;" />
      </Fields>
    </asp:DataPager>
    <a name="PorAcreditar"></a>
    <table>
      <tr id="trPorAcreditar" runat="server"><td><asp:Label ID="lblPorAcreditar" runat="server" Text="Por acreditar" /></td>
        <td class="Importe"><asp:TextBox ID="txtbxPorAcreditar" runat="server" ReadOnly="true" Columns="9" /><asp:Label ID="lblBrowsePorAcreditar" runat="server" /></td>
        <td><asp:LinkButton ID="lnkbtnRecalcular" runat="server" Text="Recalcular" OnClick="lnkbtnRecalcular_Click" CausesValidation="false" /></td></tr>
    </table>
  </asp:Panel>
  <asp:Panel ID="pnlPlazos" runat="server" Visible="false">
    <a name="plazos"></a>
    <h3><asp:Label ID="lblTituloPlazos" runat="server" Text="Plazos" /></h3>
    <asp:Label ID="lblBrowseConcepto" runat="server" /> <asp:Label ID="lblBrowseFolio" runat="server" />
    <asp:GridView ID="grdvwPlazos" runat="server" AutoGenerateColumns="false" />
    <asp:Label ID="lblNumeroPlazos" runat="server" /> <asp:Label ID="lblTotalPlazos" runat="server" />
  </asp:Panel>
  <asp:Panel ID="pnlDatosEnvio" runat="server">
    <asp:Label ID="Label1" runat="server" Text="Enviado por correo" />
    <asp:Label ID="Label2" runat="server" Text="el" /> <asp:Label ID="lblFechaEnvio" runat="server" />
    <asp:Label ID="Label3" runat="server" Text="a" /> <asp:Label ID="lblDireccionCorreo" runat="server" />
  </asp:Panel>
  </div>
</asp:Content>
