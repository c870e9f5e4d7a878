<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/TmspMasterPage.master" Inherits="WelreRia.TmspPageSeleccionarSucursal" %>
<%@ Register TagPrefix="uc" TagName="SeleccionarSucursal" Src="~/TmspUCSeleccionarSucursal.ascx" %>
<asp:Content ID="Contenido" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
  <uc:SeleccionarSucursal ID="usrctrlSeleccionarSucursal" runat="server" />
</asp:Content>
