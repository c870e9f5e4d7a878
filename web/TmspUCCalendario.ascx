<%@ Control Language="C#" AutoEventWireup="true" Inherits="JalreVo.TmspUCCalendario" %>
<asp:TextBox ID="txtbxFecha" runat="server" MaxLength="10" Columns="10" />
<asp:Button ID="btnFecha" runat="server" Text="..." OnClick="btnFecha_Click" CausesValidation="false" />
<div id="dvCalendario" runat="server" class="BloqueOcultar">
  <asp:Calendar ID="clndrFecha" runat="server" OnSelectionChanged="clndrFecha_SelectionChanged" />
</div>
