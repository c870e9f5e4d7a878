/*
 * Contracts that user controls implement so the CyteMex base pages can reach their controls
 * without knowing the concrete control classes. They cover the login view, company and branch
 * selection, the about box and the error view. Each selection view exposes both an HTML input
 * button and a server Button, along with settable EventHandler properties through which accept and
 * cancel handlers are supplied. The login view likewise carries a settable accept handler next to
 * its user, password and connection controls.
 */
using System;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace CyteMex
{
    /// <summary>
    /// Contratos de las vistas (controles de usuario) que usan las páginas base de CyteMex.
    /// </summary>
    public interface ImspVistaLogin
    {
        Label LabelError { get; }
        HtmlTableRow TableRowConexiones { get; }
        DropDownList DropDownListConexiones { get; }
        TextBox TextBoxUsuario { get; }
        TextBox TextBoxContrasena { get; }
        HtmlInputHidden HtmlInputHiddenJsHabilitado { get; }
        Button ButtonAceptar { get; }
        EventHandler EvntAceptar { get; set; }
    }

    public interface ImspVistaSeleccionarEmpresa
    {
        Label LabelError { get; }
        HtmlInputButton BotonHtmlAceptarEmpresa { get; }
        Button BotonAceptarEmpresa { get; }
        ListBox ListBoxEmpresa { get; }
        EventHandler EvntAceptarEmpresa { get; set; }
        EventHandler EvntCancelarEmpresa { get; set; }
    }

    public interface ImspVistaSeleccionarSucursal
    {
        Label LabelError { get; }
        HtmlInputButton BotonHtmlAceptarSucursal { get; }
        Button BotonAceptarSucursal { get; }
        ListBox ListBoxSucursal { get; }
        EventHandler EvntAceptarSucursal { get; set; }
        EventHandler EvntCancelarSucursal { get; set; }
    }

    public interface ImspVistaAcercaDe
    {
        Label LabelVersion { get; }
        Label LabelLicencias { get; }
        Label LabelSerie { get; }
        Label LabelTipo { get; }
    }

    public interface ImspVistaError
    {
        HtmlAnchor HtmlAnchorRegreso { get; }
        HtmlGenericControl HtmlGenericControlMensajeError { get; }
        HtmlGenericControl HtmlGenericControlNombreSistema { get; }
    }
}
