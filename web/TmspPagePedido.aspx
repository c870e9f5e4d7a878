<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/TmspMasterPage.master" Inherits="WelreRia.TmspPagePedido" %>
<%@ Register TagPrefix="uc" TagName="Acciones" Src="~/TmspUCCapturaAcciones.ascx" %>
<asp:Content ID="Contenido" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
  <uc:Acciones ID="usrctrlAcciones" runat="server" />
  <asp:Label ID="lblMensaje" runat="server" CssClass="MensajeError" />
  <asp:Panel ID="pnlGeneral" runat="server">
    <asp:LinkButton ID="lnkbtnEnviarCorreo" runat="server" Text="Enviar correo" OnClick="lnkbtnEnviarCorreo_Click" CausesValidation="false" />
    <% if (MostrarGenerarTicket == 1) { %>
    <a href="#" onclick="GenerarTicket(); return false;">Ticket</a>
    <script type="text/javascript">
      function GenerarTicket() {
        var x = new XMLHttpRequest();
        x.open("POST", "TmspWebMethodsVisita.aspx/GeneraTicketPedido", true);
        x.setRequestHeader("Content-Type", "application/json; charset=utf-8");
        x.onload = function () { var r = JSON.parse(x.responseText).d; if (r.Error) { alert(r.Error); } else { var a = document.createElement("a"); a.href = r.Href; a.download = r.Download; document.body.appendChild(a); a.click(); } };
        x.send('{"AData":{"IdDocto":"<%= IdDocto %>"}}');
      }
    </script>
    <% } %>
    <h2><asp:Label ID="lblNombre" runat="server" /></h2>
    <table>
      <tr id="trContacto" runat="server"><td>Contacto</td><td><asp:Label ID="lblContacto" runat="server" /></td></tr>
      <tr><td>Fecha</td><td><asp:Label ID="lblFecha" runat="server" /></td></tr>
      <tr id="trFolio" runat="server"><td><asp:Label ID="lblFolioDesc" runat="server" Text="Folio" /></td><td><asp:Label ID="lblFolio" runat="server" /></td></tr>
      <tr><td><asp:Label ID="lblOrdenCompraDesc" runat="server" Text="Orden de compra" /></td>
        <td><asp:Label ID="lblOrdenCompra" runat="server" /><asp:TextBox ID="txtbxOrdenCompra" runat="server" MaxLength="35" /></td></tr>
      <tr id="trEntrega" runat="server"><td><asp:Label ID="lblEntrega" runat="server" Text="Entrega" /></td><td><asp:Label ID="lblbrowseEntrega" runat="server" /></td></tr>
      <tr><td><asp:Label ID="lblMonedaDesc" runat="server" Text="Moneda" /></td>
        <td><asp:Label ID="lblMoneda" runat="server" /><asp:DropDownList ID="drpdnMoneda" runat="server" AutoPostBack="true" OnSelectedIndexChanged="drpdnMoneda_SelectedIndexChanged" /></td></tr>
    </table>
    <a id="anchorEnviado" runat="server" name="aEnviadoCorreo"></a>
    <table>
      <tr id="trDescripcion" runat="server"><td><asp:Label ID="lblDescripcionDesc" runat="server" Text="Descripción" /></td>
        <td><asp:Label ID="lblDescripcion" runat="server" /><asp:TextBox ID="txtbxDescripcion" runat="server" TextMode="MultiLine" Rows="2" /></td></tr>
    </table>
  </asp:Panel>
  <asp:Panel ID="pnlTotal" runat="server">
    <h3><asp:Label ID="lblTituloTotal" runat="server" Text="Totales" /></h3>
    <table>
      <tr id="trSubtotal" runat="server"><td><asp:Label ID="lblSubTotal1" runat="server" Text="Subtotal" /></td><td class="Importe"><asp:Label ID="lblSubTotal2" runat="server" /></td></tr>
      <tr id="trDescuento" runat="server"><td><asp:Label ID="lblDescDescuento" runat="server" Text="Descuento" /></td><td class="Importe"><asp:Label ID="lblDescuento" runat="server" /></td></tr>
      <tr id="trDescuentoExtra" runat="server"><td><asp:Label ID="lblDescDescuentoExtra" runat="server" Text="Descuento extra" /></td><td class="Importe"><asp:Label ID="lblDescuentoExtra" runat="server" /></td></tr>
      <tr id="trImporteNeto" runat="server"><td><asp:Label ID="lblDescImporteNeto" runat="server" Text="Importe neto" /></td><td class="Importe"><asp:Label ID="lblImporteNeto" runat="server" /></td></tr>
      <tr id="trImpuestos" runat="server"><td><asp:Label ID="lblDescImpuestos" runat="server" Text="Impuestos" /></td><td class="Importe"><asp:Label ID="lblImpuestos" runat="server" /></td></tr>
      <tr id="trRetenciones" runat="server"><td><asp:Label ID="lblDescRetenciones" runat="server" Text="Retenciones" /></td><td class="Importe"><asp:Label ID="lblRetenciones" runat="server" /></td></tr>
      <tr><td><asp:Label ID="lblTotal1" runat="server" Text="Total" /></td><td class="Importe"><asp:Label ID="lbltotal2" runat="server" /> <asp:Label ID="lblMonedaTotal" runat="server" /></td></tr>
      <tr id="trPartidas" runat="server"><td><asp:Label ID="lblPartidas1" runat="server" Text="Partidas" /></td><td><asp:Label ID="lblPartidas2" runat="server" /></td></tr>
    </table>
  </asp:Panel>
  <asp:Panel ID="pnlPartidas" runat="server">
    <div id="divAnadirPartida" runat="server">
      <asp:LinkButton ID="lnkbtnAnadirPartida" runat="server" Text="Añadir partida" CausesValidation="false" />
      <asp:LinkButton ID="lnkbtnReemplazarImp" runat="server" Text="Reemplazar impuesto" OnClick="lnkbtnReemplazarImp_Click" CausesValidation="false" />
    </div>
    <asp:ListView ID="lstvwPartidas" runat="server" OnLayoutCreated="lstvwPartidas_LayoutCreated" OnPagePropertiesChanged="lstvwPartidas_PagePropertiesChanged">
      <LayoutTemplate>
        <a name="aPartidas"></a>
        <table class="Lista">
          <tr><th>Artículo</th><th><span id="EncUnidades" runat="server">Unids.</span></th><th>Precio</th><th>Dscto.</th><th>Importe</th></tr>
          <tr id="itemPlaceholder" runat="server" />
        </table>
      </LayoutTemplate>
      <ItemTemplate>
        <tr>
          <td><a name='A<%# Container.DataItemIndex %>'></a><asp:LinkButton ID="lnkbtnNombreArticulo" runat="server" Text='<%# Eval("NombreArticulo") %>' CommandArgument='<%# Container.DataItemIndex %>' CausesValidation="false" /></td>
          <td><asp:Label ID="lblCantidad" runat="server" Text='<%# Eval("Unidades", "{0:#,##0.#####}") %>' /><asp:Label ID="lblCantidadStr" runat="server" Text='<%# Eval("UnidadesStr") %>' /></td>
          <td class="Importe"><%# Eval("PrecioUnitario", "{0:#,##0.00}") %></td>
          <td class="Importe"><%# Eval("PctjeDscto", "{0:#0.##}") %>%</td>
          <td class="Importe"><%# Eval("ImporteNeto", "{0:#,##0.00}") %></td>
        </tr>
      </ItemTemplate>
    </asp:ListView>
    <asp:DataPager ID="dtpgrPedidos" runat="server" PagedControlID="lstvwPartidas" PageSize="10" OnPreRender="dtpgrPedidos_PreRender">
      <Fields>
        <asp:NextPreviousPagerField ButtonType="Link" ShowPreviousPageButton="true" ShowNextPageButton="false" PreviousPageText="&lt;" />
        <asp:NumericPagerField ButtonCount="5" />
        <asp:NextPreviousPagerField ButtonType="Link" ShowPreviousPageButton="false" ShowNextPageButton="true" NextPageText="&gt;" />
      </Fields>
    </asp:DataPager>
  </asp:Panel>
  <asp:Panel ID="pnlDatosEnvio" runat="server">
    <asp:Label ID="Label1" runat="server" Text="Enviado por correo" />
    <asp:Label ID="Label2" runat="server" Text="el" /> <asp:Label ID="lblFechaEnvio" runat="server" />
    <asp:Label ID="Label3" runat="server" Text="a" /> <asp:Label ID="lblDireccionCorreo" runat="server" />
  </asp:Panel>
</asp:Content>
