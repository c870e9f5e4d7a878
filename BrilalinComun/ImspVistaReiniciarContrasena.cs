/*
 * Declares the controls and handlers a password-reset page exposes, so shared code can read the
 * new password and its confirmation, show an error in a label and wire the accept and cancel
 * actions without knowing the page class.
 */
using System;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace BrilalinComun
{
    /// <summary>
    /// Contrato de la vista para registrar una contraseña nueva.
    /// </summary>
    public interface ImspVistaReiniciarContrasena
    {
        Button BotonAceptarCambioContrasena { get; }
        Button BotonCancelarCambioContrasena { get; }
        HtmlInputButton BotonHtmlAceptarCambioContrasena { get; }
        TextBox ConfirmacionContrasena { get; }
        TextBox Contrasena { get; }
        EventHandler EvntAceptarCambioContrasena { get; set; }
        EventHandler EvntCancelarCambioContrasena { get; set; }
        Label LabelError { get; }
    }
}
