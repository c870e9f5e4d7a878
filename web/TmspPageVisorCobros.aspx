<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/TmspMasterPage.master" Inherits="WelreRia.TmspPageVisorCobros" %>
<%@ Register TagPrefix="uc" TagName="Visor" Src="~/TmspUCVisor.ascx" %>
<asp:Content ID="Contenido" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
  <asp:Label ID="lblMensajes" runat="server" CssClass="MensajeError" />
  <uc:Visor ID="usrctrlVisor" runat="server" />
</asp:Content>
