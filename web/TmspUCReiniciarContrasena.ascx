<%@ Control Language="C#" AutoEventWireup="true" Inherits="JalreVo.TmspUCReiniciarContrasena" %>
<asp:Label ID="lblError" runat="server" CssClass="MensajeError" />
<input type="hidden" id="JSHabilitado" runat="server" value="0" />
<asp:Panel ID="pnlLogin" runat="server">
  <p>Registre una contraseña nueva.</p>
  <table>
    <tr>
      <td><asp:Label ID="lblContrasena" runat="server" Text="Contraseña nueva" AssociatedControlID="txtbxContrasena" /></td>
      <td><asp:TextBox ID="txtbxContrasena" runat="server" TextMode="Password" MaxLength="31" /></td>
    </tr>
    <tr>
      <td><asp:Label ID="lblConfirmacionContrasena" runat="server" Text="Confirmación" AssociatedControlID="txtbxConfirmacionContrasena" /></td>
      <td><asp:TextBox ID="txtbxConfirmacionContrasena" runat="server" TextMode="Password" MaxLength="31" /></td>
    </tr>
  </table>
  <asp:Button ID="btnAceptarCambioContrasena" runat="server" Text="Aceptar" OnClick="btnAceptarCambioContrasena_Click" />
  <input type="button" id="htmlBtnAceptarCambioContrasena" runat="server" value="Aceptar" />
  <asp:Button ID="btnCancelarCambioContrasena" runat="server" Text="Cancelar" OnClick="btnCancelarCambioContrasena_Click" />
</asp:Panel>
