<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/TmspMasterPage.master" Inherits="CyteMex.Pages.TmspPageCorreo" %>
<%@ Implements Interface="JalreVo.ImspPageCalendario" %>
<%@ Implements Interface="JalreVo.ImspErrorNotifierPage" %>
<%@ Register TagPrefix="uc" TagName="Calendario" Src="~/TmspUCCalendario.ascx" %>
<%@ Register TagPrefix="uc" TagName="Lista" Src="~/TmspUCLista.ascx" %>
<%@ Register TagPrefix="uc" TagName="SpinBox" Src="~/TmspUCSpinBox.ascx" %>
<%@ Register TagPrefix="uc" TagName="Correo" Src="~/TmspUCCorreo.ascx" %>
<%-- Página de las pruebas, no del sitio: PruebasControles la copia al sitio, hospeda en ella los controles
     que ninguna página usa y la borra al terminar. Es una página de correo (TmspPageCorreo). --%>
<script runat="server">
  class TmspFactoryCorreoPrueba : BrilalinComun.ImspFactoryCorreoObj
  {
    public BrilalinComun.ImspCorreoObj GetInstancia(object AObj)
    {
      BrilalinComun.TmspCorreo lCorreo = new BrilalinComun.TmspCorreo { AsuntoCorreo = "Prueba de controles", CuerpoCorreo = "Controles hospedados." };
      lCorreo.Destinatarios = new System.Collections.ObjectModel.Collection<System.Net.Mail.MailAddress> { new System.Net.Mail.MailAddress("compras@papeleriasur.mx") };
      return lCorreo;
    }
  }

  //Como una página: las propiedades que el control guarda con su UniqueID se dan ya en el árbol de la página
  protected void Page_Init(object sender, EventArgs e)
  {
    usrctrlCalendario.DescripcionFecha = "Fecha";
    usrctrlLista.NombreElemento = "piezas";
    usrctrlLista.TipoElemento = JalreVo.TmspUCLista.TmspUCListaElementType.lmnttypInteger;
    if (Session["PersDatosCorreo"] == null)
      Session["PersDatosCorreo"] = new BrilalinComun.TmspPersDatosPageCorreo(new TmspFactoryCorreoPrueba(), null);
  }

  protected override BrilalinComun.ImspVistaCorreo GetView() { return usrctrlCorreo; }
  public Label GetLabelError() { return lblError; }
  public void DeshabilitarControlesDetrasCal(string AIdExcepcion) { lblCalendario.Text = "Controles deshabilitados"; }
  public void HabilitarControlesDetrasCal() { lblCalendario.Text = "Controles habilitados"; }

  protected void btnValidar_Click(object sender, EventArgs e)
  {
    try
    {
      usrctrlSpinBox.Validar();
      lblError.Text = "Unidades: " + usrctrlSpinBox.Texto;
    }
    catch (BrilalinComun.TmspException ex)
    {
      lblError.Text = ex.Message;
    }
  }
</script>
<asp:Content ID="Contenido" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
  <asp:Label ID="lblError" runat="server" />
  <asp:Label ID="lblCalendario" runat="server" />
  <uc:Calendario ID="usrctrlCalendario" runat="server" />
  <uc:Lista ID="usrctrlLista" runat="server" EtiquetaElemento="Piezas" />
  <uc:SpinBox ID="usrctrlSpinBox" runat="server" ValorInicial="5" ValorMinimo="1" ValorMaximo="10" />
  <asp:Button ID="btnValidar" runat="server" Text="Validar" OnClick="btnValidar_Click" />
  <uc:Correo ID="usrctrlCorreo" runat="server" />
</asp:Content>
