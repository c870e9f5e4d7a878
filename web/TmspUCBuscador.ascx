<%@ Control Language="C#" AutoEventWireup="true" Inherits="JalreVo.TmspUCBuscador" %>
<asp:Label ID="lblOpcion" runat="server" Text="Buscar" AssociatedControlID="txtbxDescripcion" />
<asp:TextBox ID="txtbxDescripcion" runat="server" MaxLength="100" />
<asp:Button ID="btnBuscar" runat="server" Text="Buscar" OnClick="btnBuscar_Click" />
<asp:RadioButtonList ID="rdbtnBusqueda" runat="server" RepeatDirection="Horizontal">
  <asp:ListItem Value="NOMBRE" Selected="True">Por nombre</asp:ListItem>
  <asp:ListItem Value="CLAVE">Por clave</asp:ListItem>
</asp:RadioButtonList>
<div id="ResultadosBusqueda" runat="server" visible="false">
  <asp:Label ID="lblNoHayResultados" runat="server" CssClass="MensajeError" Text="No hay coincidencias con la búsqueda." />
  <asp:GridView ID="grdvwResultados" runat="server" AllowPaging="true" PageSize="10" AutoGenerateColumns="false"
    OnRowCommand="grdvwResultados_RowCommand" OnPageIndexChanging="grdvwResultados_PageIndexChanging" />
  <asp:Button ID="btnCancelarInferior" runat="server" Text="Cancelar" OnClick="btnCancelarInferior_Click" CausesValidation="false" />
</div>
