<%@ Control Language="C#" AutoEventWireup="true" Inherits="JalreVo.TmspUCSeleccionarSucursal" %>
<asp:Label ID="lblError" runat="server" CssClass="MensajeError" />
<asp:Panel ID="pnlSucursal" runat="server">
  <asp:ListBox ID="lstbxSucursal" runat="server" Rows="6" SelectionMode="Single" />
  <br />
  <asp:Button ID="btnAceptarSucursal" runat="server" Text="Aceptar" OnClick="btnAceptarSucursal_Click" />
  <input type="button" id="htmlBtnAceptarSucursal" runat="server" value="Aceptar" />
  <asp:Button ID="btnCancelarSucursal" runat="server" Text="Cancelar" OnClick="btnCancelarSucursal_Click" />
</asp:Panel>
