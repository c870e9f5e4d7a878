<%@ Control Language="C#" AutoEventWireup="true" Inherits="JalreVo.TmspUCAcercaDe" %>
<table id="Table1" runat="server">
  <tr runat="server">
    <td runat="server"><asp:Label ID="lblVersionDesc" runat="server" Text="Versión" /></td>
    <td runat="server"><asp:Label ID="lblVersion" runat="server" /></td>
  </tr>
  <tr runat="server">
    <td runat="server"><asp:Label ID="lblLicenciasDesc" runat="server" Text="Licencias" /></td>
    <td runat="server"><asp:Label ID="lblLicencias" runat="server" /></td>
  </tr>
  <tr runat="server">
    <td runat="server"><asp:Label ID="lblSerieDesc" runat="server" Text="Número de serie" /></td>
    <td runat="server"><asp:Label ID="lblSerie" runat="server" /></td>
  </tr>
  <tr runat="server">
    <td runat="server"><asp:Label ID="lblTipoDesc" runat="server" Text="Tipo de instalación" /></td>
    <td runat="server"><asp:Label ID="lblTipo" runat="server" /></td>
  </tr>
</table>
