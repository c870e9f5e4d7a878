<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/TmspMasterPage.master" Inherits="WelreRia.TmspPageCRUDPartida" %>
<%@ Register TagPrefix="uc" TagName="Buscador" Src="~/TmspUCBuscador.ascx" %>
<asp:Content ID="Contenido" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
  <a name="TOP"></a>
  <asp:Label ID="lblMensaje" runat="server" CssClass="MensajeError" />
  <uc:Buscador ID="usrctrlBuscador" runat="server" />
  <asp:Panel ID="pnlCalculo" runat="server">
    <div id="divDescProducto" runat="server"><asp:Label ID="lblDescProducto" runat="server" /></div>
    <table>
      <tr><td><asp:Label ID="lblCantidadDesc" runat="server" Text="Cantidad" /><a id="anchorCantidad" runat="server" href="#existencias">Cantidad</a></td>
        <td><asp:TextBox ID="txtbxCantidad" runat="server" Columns="8" /><asp:Label ID="lblBrowseCantidad" runat="server" /> <asp:Label ID="lblUVta" runat="server" /></td></tr>
      <tr><td><asp:Label ID="lblPrecioDesc" runat="server" Text="Precio" /><a id="anchorPrecio" runat="server" href="#listaprecios">Precio</a></td>
        <td><asp:TextBox ID="txtbxPrecio" runat="server" Columns="10" OnTextChanged="txtbxPrecio_TextChanged" /><asp:Label ID="lblBrowsePrecio" runat="server" /> <asp:Label ID="lblMoneda" runat="server" /></td></tr>
      <tr><td><asp:Label ID="lblDescuentoDesc" runat="server" Text="Descuento" /><a id="anchorDescuento" runat="server" href="#descuentos">Descuento</a></td>
        <td><asp:TextBox ID="txtbxDescuento" runat="server" Columns="6" /><asp:Label ID="lblBrowseDescuento" runat="server" /> <asp:Label ID="lblPorcDescto" runat="server" Text="%" />
          <a id="anchorPoliticasVol" runat="server" href="#politicasvol">Políticas de volumen</a></td></tr>
      <tr><td><asp:Label ID="lblBrowseTotal" runat="server" Text="Total" /></td><td><asp:Label ID="lblTotal" runat="server" />
        <asp:LinkButton ID="lnkbtnRecalcular" runat="server" Text="Recalcular" OnClick="lnkbtnRecalcular_Click" /></td></tr>
      <tr id="trConImpuestos" runat="server"><td><asp:Label ID="lblTotalConImpDesc" runat="server" Text="Total con impuestos" /></td><td><asp:Label ID="lblTotalConImp" runat="server" /></td></tr>
      <tr><td><asp:Label ID="lblNotasDesc" runat="server" Text="Notas" /></td><td><asp:TextBox ID="txtbxNotas" runat="server" TextMode="MultiLine" /><asp:Label ID="lblNotas" runat="server" /></td></tr>
    </table>
    <div id="divBotones" runat="server">
      <asp:Button ID="btnGuardar" runat="server" Text="Aceptar" OnClick="btnGuardar_Click" />
      <input type="button" id="htmlBtnGuardar" runat="server" value="Aceptar" />
      <asp:Button ID="btnCancelar" runat="server" Text="Cancelar" OnClick="btnCancelar_Click" CausesValidation="false" />
      <asp:Button ID="btnEliminar" runat="server" Text="Eliminar" OnClick="btnEliminar_Click" CausesValidation="false" />
    </div>
  </asp:Panel>
  <a name="existencias"></a>
  <asp:Panel ID="pnlExistencias" runat="server">
    <h3><asp:Label ID="lblTituloExistencia" runat="server" Text="Existencias" /></h3>
    <asp:Label ID="lblAlmacenAgente" runat="server" />
    <asp:Label ID="lblDisponibleDesc" runat="server" Text="Disponible:" /> <asp:Label ID="lblExistenciaDisponible" runat="server" /> <asp:Label ID="lblUmedExistDisp" runat="server" />
    <asp:GridView ID="grdvwAlmacenes" runat="server" AutoGenerateColumns="false" />
    <asp:Label ID="lblTotalAlmacenes" runat="server" />
  </asp:Panel>
  <a name="listaprecios"></a>
  <asp:Panel ID="pnlListaPrecios" runat="server">
    <h3><asp:Label ID="lblTituloPrecios" runat="server" Text="Listas de precios" /></h3>
    <asp:Label ID="lblMensajeListaPrecios" runat="server" CssClass="MensajeError" />
    <asp:GridView ID="grdvwPrecios" runat="server" AutoGenerateColumns="false" OnSelectedIndexChanging="grdvwPrecios_SelectedIndexChanging" />
    <asp:Label ID="lblTotalListaPrecios" runat="server" />
  </asp:Panel>
  <a name="descuentos"></a>
  <asp:Panel ID="pnlDescuentos" runat="server">
    <h3><asp:Label ID="lblTituloDescuentos" runat="server" Text="Descuentos" /></h3>
    <asp:Label ID="lblMensajeDescuentos" runat="server" CssClass="MensajeError" />
    <asp:Label ID="lblDescuentoUnidadesDesc" runat="server" Text="Para" /> <asp:Label ID="lblDescuentoUnidades" runat="server" /> <asp:Label ID="lblUVtaDesctos" runat="server" />
    <asp:Label ID="lblTitulo2Descuentos" runat="server" />
    <table>
      <tr><td><asp:Label ID="lblDescuentosClienteDesc" runat="server" Text="Cliente" /></td><td><asp:Label ID="lblBrowseDsctoCte" runat="server" /><asp:TextBox ID="txtbxDescuentosCliente" runat="server" Columns="6" /> <asp:Label ID="lblPorcCli" runat="server" Text="%" /></td></tr>
      <tr><td><asp:Label ID="lblDescuentosPromDesc" runat="server" Text="Promoción" /></td><td><asp:Label ID="lblBrowseDestoProm" runat="server" /><asp:TextBox ID="txtbxDescuentosProm" runat="server" Columns="6" /> <asp:Label ID="lblPorcPromo" runat="server" Text="%" /></td></tr>
      <tr><td><asp:Label ID="lblDescuentosVolDesc" runat="server" Text="Volumen" /></td><td><asp:Label ID="lblBrowseDesctoVol" runat="server" /><asp:TextBox ID="txtbxDescuentosVol" runat="server" Columns="6" /> <asp:Label ID="lblPorcVol" runat="server" Text="%" /></td></tr>
      <tr><td><asp:Label ID="lblDescuentosTotalDesc" runat="server" Text="Total" /></td><td><asp:Label ID="lblBrowseDesctoTotal" runat="server" /> <asp:Label ID="lblPorcTotal" runat="server" Text="%" /></td></tr>
    </table>
    <div id="DivBotonesDesctos" runat="server">
      <asp:Button ID="btnRecalcular_Desctos" runat="server" Text="Recalcular" OnClick="btnRecalcular_Desctos_Click" />
      <asp:Button ID="btnAplicar_Desctos" runat="server" Text="Aplicar" OnClick="btnAplicar_Desctos_Click" />
    </div>
  </asp:Panel>
  <a name="politicasvol"></a>
  <asp:Panel ID="pnlPoliticasVol" runat="server">
    <h3><asp:Label ID="lblTituloPoliticasVol" runat="server" Text="Políticas de volumen" /></h3>
    <asp:Label ID="lblSubPoliticasVol" runat="server" />
    <asp:GridView ID="grdvwPoliticasVol" runat="server" AutoGenerateColumns="false" OnSelectedIndexChanging="grdvwPoliticasVol_SelectedIndexChanging" />
    <asp:Label ID="lblSubPoliticasDet" runat="server" />
    <asp:GridView ID="grdvwPoliticasVolDet" runat="server" AutoGenerateColumns="false" />
  </asp:Panel>
</asp:Content>
