<%@ Control Language="C#" AutoEventWireup="true" Inherits="JalreVo.TmspUCVisor" %>
<asp:Label ID="lblCliente" runat="server" CssClass="VisorCliente" />
<asp:LinkButton ID="lnkbtnFiltrosAplicados" runat="server" OnClick="lnkbtnFiltrosAplicados_Click" CausesValidation="false" />
<asp:Panel ID="pnlFiltros" runat="server">
  <asp:Label ID="lblMensajes" runat="server" CssClass="MensajeError" />
  <asp:Panel ID="pnlFiltroPrincipal" runat="server">
    <asp:Label ID="lblFiltroPrincipal" runat="server" AssociatedControlID="drpdwnlstFiltroPrincipal" />
    <asp:DropDownList ID="drpdwnlstFiltroPrincipal" runat="server" />
  </asp:Panel>
  <asp:Panel ID="pnlFiltroPeriodo" runat="server">
    <asp:Label ID="lblFiltroPeriodo" runat="server" Text="Periodo" />
    <br />
    <asp:RadioButton ID="rdbtnFiltroPeriodoDel" runat="server" GroupName="Periodo" Text="Del" AutoPostBack="true" OnCheckedChanged="rdbtnFiltroPeriodoDel_CheckedChanged" />
    <asp:TextBox ID="txtbxFechaInicial" runat="server" MaxLength="10" Columns="10" />
    <asp:Button ID="btnFechaInicial" runat="server" Text="..." OnClick="btnFechaInicial_Click" CausesValidation="false" />
    <div id="CalendarioInicial" runat="server" class="BloqueOcultar">
      <asp:Calendar ID="clndrFechaInicial" runat="server" Visible="false" OnSelectionChanged="clndrFechaInicial_SelectionChanged" />
    </div>
    <asp:Label ID="lblFiltroPeriodoAl" runat="server" Text="al" />
    <asp:TextBox ID="txtbxFechaFinal" runat="server" MaxLength="10" Columns="10" />
    <asp:Button ID="btnFechaFinal" runat="server" Text="..." OnClick="btnFechaFinal_Click" CausesValidation="false" />
    <div id="CalendarioFinal" runat="server" class="BloqueOcultar">
      <asp:Calendar ID="clndrFechaFinal" runat="server" Visible="false" OnSelectionChanged="clndrFechaFinal_SelectionChanged" />
    </div>
    <br />
    <asp:RadioButton ID="rdbtnFiltroDias" runat="server" GroupName="Periodo" Text="Últimos" AutoPostBack="true" OnCheckedChanged="rdbtnDias_CheckedChanged" />
    <asp:TextBox ID="txtbxDias" runat="server" MaxLength="2" Columns="3" />
    <asp:Label ID="lblDias" runat="server" Text="días" />
  </asp:Panel>
  <asp:Panel ID="pnlFiltroTexto" runat="server">
    <asp:Label ID="lblFiltroTexto" runat="server" Text="Contiene" AssociatedControlID="txtbxFiltroTexto" />
    <asp:TextBox ID="txtbxFiltroTexto" runat="server" MaxLength="50" />
  </asp:Panel>
  <asp:Button ID="btnFiltro" runat="server" Text="Aceptar" OnClick="btnFiltro_Click" />
  <asp:Button ID="btnCancelar" runat="server" Text="Cancelar" OnClick="btnCancelar_Click" CausesValidation="false" />
</asp:Panel>
<div id="divGridView" runat="server">
  <asp:GridView ID="grdvwVisor" runat="server" AllowPaging="true" PageSize="20" OnRowCommand="grdvwVisor_RowCommand" OnPageIndexChanging="grdvwVisor_PageIndexChanging" />
</div>
<asp:Label ID="lblTotal" runat="server" CssClass="VisorTotal" />
