<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/TmspMasterPage.master" Inherits="WelreRia.TmspPageImpuestosSustDoctoVe" %>
<asp:Content ID="Contenido" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
  <asp:Label ID="lblMensaje" runat="server" CssClass="MensajeError" />
  <asp:Panel ID="pnlGeneral" runat="server">
    <p><asp:Label ID="lblObservaciones" runat="server" Text="Reemplaza un impuesto de los artículos del pedido por otro." /></p>
    <table>
      <tr><td><asp:Label ID="lblImpSustituido" runat="server" Text="Impuesto a reemplazar" /></td>
        <td><asp:Label ID="lblbrowseImpSustituido" runat="server" /><asp:DropDownList ID="drpdnImpSustituido" runat="server" /></td></tr>
      <tr><td><asp:Label ID="lblImpSustituto" runat="server" Text="Impuesto nuevo" /></td>
        <td><asp:Label ID="lblbrowseImpSustituto" runat="server" /><asp:DropDownList ID="drpdnImpSustituto" runat="server" /></td></tr>
    </table>
    <asp:CheckBox ID="chkbxPredeterminado" runat="server" Text="Usar como predeterminado" />
    <br />
    <asp:Button ID="btnAceptar" runat="server" Text="Aceptar" OnClick="btnAceptar_Click" />
    <asp:Button ID="btnCancelar" runat="server" Text="Cancelar" OnClick="btnCancelar_Click" CausesValidation="false" />
  </asp:Panel>
</asp:Content>
