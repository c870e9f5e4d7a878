<%@ Control Language="C#" AutoEventWireup="true" Inherits="JalreVo.TmspUCError" %>
<h1 id="hdrNombreSistema" runat="server"></h1>
<div id="MensajeError" runat="server"></div>
<p><a id="aRegreso" runat="server" href="TmspPageLogin.aspx"></a></p>
