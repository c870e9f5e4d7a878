<%@ Control Language="C#" AutoEventWireup="true" Inherits="JalreVo.TmspUCSeleccionarEmpresa" %>
<asp:Label ID="lblError" runat="server" CssClass="MensajeError" />
<asp:Panel ID="pnlEmpresa" runat="server">
  <asp:ListBox ID="lstbxEmpresa" runat="server" Rows="6" SelectionMode="Single" />
  <br />
  <asp:Button ID="btnAceptarEmpresa" runat="server" Text="Aceptar" OnClick="btnAceptarEmpresa_Click" />
  <input type="button" id="htmlBtnAceptarEmpresa" runat="server" value="Aceptar" />
  <asp:Button ID="btnCancelarEmpresa" runat="server" Text="Cancelar" OnClick="btnCancelarEmpresa_Click" />
</asp:Panel>
