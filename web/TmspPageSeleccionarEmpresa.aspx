<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/TmspMasterPage.master" Inherits="WelreRia.TmspPageSeleccionarEmpresa" %>
<%@ Register TagPrefix="uc" TagName="SeleccionarEmpresa" Src="~/TmspUCSeleccionarEmpresa.ascx" %>
<asp:Content ID="Contenido" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
  <uc:SeleccionarEmpresa ID="usrctrlSeleccionarEmpresa" runat="server" />
</asp:Content>
