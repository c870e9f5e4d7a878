<%@ Control Language="C#" AutoEventWireup="true" Inherits="JalreVo.TmspUCLogin" %>
<asp:Label ID="lblError" runat="server" CssClass="MensajeError" />
<input type="hidden" id="JSHabilitado" runat="server" value="0" />
<asp:Panel ID="pnlLogin" runat="server" DefaultButton="btnAceptar">
  <table>
    <tr>
      <td><asp:Label ID="lblUsuario" runat="server" Text="Usuario" AssociatedControlID="txtbxUsuario" /></td>
      <td><asp:TextBox ID="txtbxUsuario" runat="server" MaxLength="31" /></td>
    </tr>
    <tr id="trConexiones" runat="server">
      <td><asp:Label ID="lblconexion" runat="server" Text="Conexión" AssociatedControlID="drpdnlstConexiones" /></td>
      <td><asp:DropDownList ID="drpdnlstConexiones" runat="server" /></td>
    </tr>
    <tr>
      <td><asp:Label ID="lblContrasena" runat="server" Text="Contraseña" AssociatedControlID="txtbxContrasena" /></td>
      <td><asp:TextBox ID="txtbxContrasena" runat="server" TextMode="Password" MaxLength="31" /></td>
    </tr>
  </table>
  <asp:Button ID="btnAceptar" runat="server" Text="Aceptar" OnClick="btnAceptar_Click" />
</asp:Panel>
