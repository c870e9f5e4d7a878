<%@ Control Language="C#" AutoEventWireup="true" Inherits="JalreVo.TmspUCCorreo" %>
<asp:Label ID="lblMensaje" runat="server" CssClass="MensajeError" />
<asp:Panel ID="pnlErrorPreferencias" runat="server">
  <asp:Button ID="btnAceptarErrorPreferencias" runat="server" Text="Aceptar" OnClick="btnAceptarErrorPreferencias_Click" CausesValidation="false" />
</asp:Panel>
<asp:Panel ID="pnlControlesCorreo" runat="server">
  <table>
    <tr><td><asp:Label ID="lblPara" runat="server" Text="Para" /></td><td><asp:TextBox ID="txtbxPara" runat="server" Columns="40" /></td></tr>
    <tr><td colspan="2"><asp:LinkButton ID="lnkbtnToggleRemitente" runat="server" Text="Remitente +" OnClick="lnkbtnToggleRemitente_Click" CausesValidation="false" /></td></tr>
    <tr><td><asp:Label ID="lblNombreRemitente" runat="server" Text="Nombre" /></td><td><asp:TextBox ID="txtbxNombreRemitente" runat="server" Columns="40" /></td></tr>
    <tr><td><asp:Label ID="lblDireccionRemitente" runat="server" Text="Dirección" /></td><td><asp:TextBox ID="txtbxDireccionRemitente" runat="server" Columns="40" /></td></tr>
    <tr><td><asp:Label ID="lblAsunto" runat="server" Text="Asunto" /></td><td><asp:TextBox ID="txtbxAsunto" runat="server" Columns="40" /></td></tr>
    <tr><td><asp:Label ID="lblCuerpo" runat="server" Text="Mensaje" /></td><td><asp:TextBox ID="txtbxCuerpo" runat="server" TextMode="MultiLine" Rows="6" Columns="40" /></td></tr>
    <tr><td><asp:Label ID="lblAdjuntoDesc" runat="server" Text="Anexo" /></td><td><asp:Label ID="lblAdjunto" runat="server" /></td></tr>
  </table>
  <div id="divBotones" runat="server">
    <asp:Button ID="btnEnviar" runat="server" Text="Enviar" OnClick="btnEnviar_Click" />
    <input type="button" id="htmlBtnEnviar" runat="server" value="Enviar" />
    <asp:Button ID="btnCancelar" runat="server" Text="Cancelar" OnClick="btnCancelar_Click" CausesValidation="false" />
    <input type="button" id="htmlBtnCancelar" runat="server" value="Cancelar" />
  </div>
</asp:Panel>
