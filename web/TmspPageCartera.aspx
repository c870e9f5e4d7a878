<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/TmspMasterPage.master" Inherits="WelreRia.TmspPageCartera" %>
<asp:Content ID="Contenido" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
  <asp:Label ID="lblMensaje" runat="server" CssClass="MensajeError" />
  <asp:LinkButton ID="lnkbtnAnadirPartida" runat="server" Visible="false" />
  <asp:Panel ID="pnlGeneral" runat="server">
    <h2><asp:Label ID="lblNombre" runat="server" /></h2>
    <table>
      <tr>
        <td><asp:Label ID="lblSaldoActualDesc" runat="server" Text="Saldo actual" /><a id="aSaldoActualDesc" runat="server" href="#aCargos">Saldo actual</a></td>
        <td><asp:Label ID="lblBrowseSaldoActual" runat="server" /> <asp:Label ID="lblMonedaSaldoActual" runat="server" /></td>
      </tr>
      <tr>
        <td><asp:Label ID="lblSaldoPorAcreditar" runat="server" Text="Por acreditar" /></td>
        <td><asp:Label ID="lblBrowseSaldoPorAcreditar" runat="server" /> <asp:Label ID="lblMonedaSaldoPorAcreditar" runat="server" /></td>
      </tr>
      <tr>
        <td><asp:Label ID="lblAnticipos" runat="server" Text="Anticipos" /></td>
        <td><asp:Label ID="lblBrowseAnticipos" runat="server" /> <asp:Label ID="lblMonedaAnticipos" runat="server" /></td>
      </tr>
      <tr id="trSaldoPorDepositar" runat="server">
        <td><a href="#aCobros">Por depositar</a></td>
        <td><asp:Label ID="lblBrowseSaldoPorDepositar" runat="server" /> <asp:Label ID="lblMonedaSaldoPorDepositar" runat="server" /></td>
      </tr>
      <tr id="trCreditoDisp" runat="server">
        <td><asp:Label ID="lblCreditoDisp" runat="server" Text="Crédito disponible" /></td>
        <td><asp:Label ID="lblBrowseCreditoDisp" runat="server" /> <asp:Label ID="lblMonedaCreditoDisp" runat="server" /></td>
      </tr>
      <tr>
        <td><asp:Label ID="lblSaldoVencidoDesc" runat="server" Text="Vencido" /><a id="aSaldoVencidoDesc" runat="server" href="#aVencido">Vencido</a></td>
        <td><asp:Label ID="lblBrowseSaldoVencido" runat="server" /> <asp:Label ID="lblBrowsePctjeVencido" runat="server" /></td>
      </tr>
      <tr>
        <td><asp:Label ID="lblSaldoPorVencerDesc" runat="server" Text="Por vencer" /><a id="aSaldoPorVencerDesc" runat="server" href="#aPorVencer">Por vencer</a></td>
        <td><asp:Label ID="lblBrowseSaldoxVencer" runat="server" /> <asp:Label ID="lblBrowsePctjexVencer" runat="server" /></td>
      </tr>
    </table>
  </asp:Panel>
  <a name="aVencido"></a>
  <asp:Panel ID="pnlVencido" runat="server">
    <h3><asp:Label ID="lblVencido" runat="server" Text="Vencido" /></h3>
    <asp:Label ID="lblMensajePnlVencido" runat="server" CssClass="MensajeError" />
    <asp:Label ID="lblPeriodoVencido" runat="server" Text="Días por periodo" AssociatedControlID="txtbxPeriodoVencido" />
    <asp:TextBox ID="txtbxPeriodoVencido" runat="server" MaxLength="3" Columns="4" />
    <asp:Button ID="btnPeriodoVencido" runat="server" Text="Cambiar" OnClick="btnPeriodoVencido_Click" />
    <table>
      <tr><td><asp:Label ID="lblSaldoVencidoPnlV" runat="server" Text="Total:" /></td><td><asp:Label ID="lblBrowseSaldoVencidoPnlV" runat="server" /></td><td><asp:Label ID="lblBrowsePctjeVencidoPnlV" runat="server" /></td></tr>
      <tr><td><asp:Label ID="lblRangoVencido1" runat="server" /></td><td><asp:Label ID="lblBrowseRangoVencido1" runat="server" /></td><td><asp:Label ID="lblBrowseRangoVencidoPctje1" runat="server" /></td></tr>
      <tr><td><asp:Label ID="lblRangoVencido2" runat="server" /></td><td><asp:Label ID="lblBrowseRangoVencido2" runat="server" /></td><td><asp:Label ID="lblBrowseRangoVencidoPctje2" runat="server" /></td></tr>
      <tr><td><asp:Label ID="lblRangoVencido3" runat="server" /></td><td><asp:Label ID="lblBrowseRangoVencido3" runat="server" /></td><td><asp:Label ID="lblBrowseRangoVencidoPctje3" runat="server" /></td></tr>
    </table>
  </asp:Panel>
  <a name="aPorVencer"></a>
  <asp:Panel ID="pnlPorVencer" runat="server">
    <h3><asp:Label ID="lblPorVencer" runat="server" Text="Por vencer" /></h3>
    <asp:Label ID="lbpMensajePnlPorVencer" runat="server" CssClass="MensajeError" />
    <asp:Label ID="lblPeriodoPorVencer" runat="server" Text="Días por periodo" AssociatedControlID="txtbxPeriodoPorVencer" />
    <asp:TextBox ID="txtbxPeriodoPorVencer" runat="server" MaxLength="3" Columns="4" />
    <asp:Button ID="btnPeriodoPorVencer" runat="server" Text="Cambiar" OnClick="btnPeriodoPorVencer_Click" />
    <table>
      <tr><td><asp:Label ID="lblPorVencerPnlPorV" runat="server" Text="Total:" /></td><td><asp:Label ID="lblBrowsePorVencerPnlPorV" runat="server" /></td><td><asp:Label ID="lblBrowsePorVencerPctjePnlPorV" runat="server" /></td></tr>
      <tr><td><asp:Label ID="lblRangoPorVencer1" runat="server" /></td><td><asp:Label ID="lblBrowseRangoPorVencer1" runat="server" /></td><td><asp:Label ID="lblRangoPorVencerPctje1" runat="server" /></td></tr>
      <tr><td><asp:Label ID="lblRangoPorVencer2" runat="server" /></td><td><asp:Label ID="lblBrowseRangoPorVencer2" runat="server" /></td><td><asp:Label ID="lblRangoPorVencerPctje2" runat="server" /></td></tr>
      <tr><td><asp:Label ID="lblRangoPorVencer3" runat="server" /></td><td><asp:Label ID="lblBrowseRangoPorVencer3" runat="server" /></td><td><asp:Label ID="lblRangoPorVencerPctje3" runat="server" /></td></tr>
    </table>
  </asp:Panel>
  <a name="aCargos"></a>
  <asp:Panel ID="pnlCargos" runat="server">
    <h3><asp:Label ID="lblCargos" runat="server" Text="Cargos pendientes" /></h3>
    <asp:ListView ID="lstvwCargos" runat="server" OnSelectedIndexChanging="lstvwCargos_SelectedIndexChanging" OnPagePropertiesChanging="lstvwCargos_PagePropertiesChanging">
      <LayoutTemplate>
        <table class="Lista">
          <tr><th>Concepto</th><th>Folio</th><th>Vence</th><th>Atraso</th><th>Saldo</th><th></th></tr>
          <tr id="itemPlaceholder" runat="server" />
        </table>
      </LayoutTemplate>
      <ItemTemplate>
        <tr>
          <td><%# Eval("NOMBRE_CONCEPTO") %></td>
          <td><%# Eval("FOLIO_SIN_FORMATO") %></td>
          <td><%# Eval("FECHA_VENCIMIENTO", "{0:dd/MMM/yy}") %></td>
          <td><%# Eval("ATRASO") %></td>
          <td class="Importe"><%# Eval("SALDO_CARGO", "{0:#,##0.00}") %></td>
          <td><asp:LinkButton ID="lnkbtnPlazos" runat="server" CommandName="Select" Text="Plazos" Visible='<%# VisibilidadPlazos(Eval("FECHA_VENCIMIENTO")) %>' /></td>
        </tr>
      </ItemTemplate>
    </asp:ListView>
    <asp:DataPager ID="dtpgrCargos" runat="server" PagedControlID="lstvwCargos" PageSize="10" OnPreRender="dtpgrCargos_PreRender">
      <Fields>
        <asp:NextPreviousPagerField ButtonType="Link" ShowPreviousPageButton="true" ShowNextPageButton="false" PreviousPageText="&lt;" />
        <asp:NumericPagerField ButtonCount="5" />
        <asp:NextPreviousPagerField ButtonType="Link" ShowPreviousPageButton="false" ShowNextPageButton="true" NextPageText="&gt;" />
      </Fields>
    </asp:DataPager>
    <asp:Label ID="lblTotalCargos" runat="server" /> <asp:Label ID="lblImporteCargos" runat="server" />
  </asp:Panel>
  <a name="aCobros"></a>
  <asp:Panel ID="pnlCobros" runat="server">
    <h3><asp:Label ID="lblCobros" runat="server" Text="Cobros por depositar" /></h3>
    <asp:ListView ID="lstvwCobros" runat="server" OnPagePropertiesChanging="lstvwCobros_PagePropertiesChanging">
      <LayoutTemplate>
        <table class="Lista">
          <tr><th>Fecha</th><th>Aplicación</th><th>Forma de cobro</th><th>Referencia</th><th>Importe</th></tr>
          <tr id="itemPlaceholder" runat="server" />
        </table>
      </LayoutTemplate>
      <ItemTemplate>
        <tr>
          <td><%# Eval("FECHA", "{0:dd/MMM/yy}") %></td>
          <td><%# Eval("FECHA_APLICACION", "{0:dd/MMM/yy}") %></td>
          <td><%# Eval("NOMBRE") %></td>
          <td><%# Eval("REFERENCIA") %></td>
          <td class="Importe"><%# Eval("IMPORTE", "{0:#,##0.00}") %></td>
        </tr>
      </ItemTemplate>
    </asp:ListView>
    <asp:DataPager ID="dtpgrCobros" runat="server" PagedControlID="lstvwCobros" PageSize="10" OnPreRender="dtpgrCobros_PreRender">
      <Fields>
        <asp:NextPreviousPagerField ButtonType="Link" ShowPreviousPageButton="true" ShowNextPageButton="false" PreviousPageText="&lt;" />
        <asp:NumericPagerField ButtonCount="5" />
        <asp:NextPreviousPagerField ButtonType="Link" ShowPreviousPageButton="false" ShowNextPageButton="true" NextPageText="&gt;" />
      </Fields>
    </asp:DataPager>
    <asp:Label ID="lblTotalCobros" runat="server" /> <asp:Label ID="lblImporteCobros" runat="server" />
  </asp:Panel>
  <a name="aPlazos"></a>
  <asp:Panel ID="pnlPlazos" runat="server">
    <h3><asp:Label ID="lblTituloPlazos" runat="server" Text="Plazos" /></h3>
    <asp:Label ID="lblBrowseConcepto" runat="server" /> <asp:Label ID="lblBrowseFolio" runat="server" />
    <asp:GridView ID="grdvwPlazos" runat="server" AutoGenerateColumns="false" />
    <asp:Label ID="lblTotalPlazos" runat="server" /> <asp:Label ID="lblCantTotPlazos" runat="server" />
  </asp:Panel>
</asp:Content>
