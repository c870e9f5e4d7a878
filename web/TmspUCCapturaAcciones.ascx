<%@ Control Language="C#" AutoEventWireup="true" Inherits="JalreVo.TmspUCCapturaAcciones" %>
<div id="divToolbarAcciones" runat="server" class="BarraAcciones">
  <span id="tlbrModificar" runat="server"><asp:LinkButton ID="lnkbtnModificar" runat="server" Text="Modificar" OnClick="lnkbtnModificar_Click" CausesValidation="false" /></span>
  <span id="tlbrEliminar" runat="server"><asp:LinkButton ID="lnkbtnEliminar" runat="server" Text="Eliminar" OnClick="lnkbtnEliminar_Click" CausesValidation="false" /></span>
  <span id="tlbrCancelarDocumento" runat="server"><asp:LinkButton ID="lnkbtnCancelarDocumento" runat="server" Text="Cancelar documento" OnClick="lnkbtnCancelarDocumento_Click" CausesValidation="false" /></span>
  <asp:LinkButton ID="lnkbtnGuardar" runat="server" Text="Guardar" OnClick="lnkbtnGuardar_Click" />
  <a id="anchorGuardar" runat="server" href="#">Guardar</a>
  <asp:LinkButton ID="lnkbtnCancelarEdicion" runat="server" Text="Cancelar" OnClick="lnkbtnCancelarEdicion_Click" CausesValidation="false" />
</div>
