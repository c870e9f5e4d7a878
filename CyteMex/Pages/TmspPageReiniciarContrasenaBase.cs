/*
 * Handles a password reset step within the login flow kept by the session's controller. Each
 * request attaches the view's accept and cancel events, guards the accept button against double
 * clicks, and asks the controller to confirm that this page is the expected next step. Accepting
 * validates the two password boxes, sets up database sessions from the parameters stored at login,
 * resets the password for the session user, and stores the new password before advancing.
 * Cancelling restarts the controller's process.
 */
using System;
using System.Configuration;
using System.Web.UI;
using BrilalinComun;

namespace CyteMex.Pages
{
    public abstract class TmspPageReiniciarContrasenaBase : TmspPage
    {
        protected ImspVistaReiniciarContrasena FVistaReiniciarContrasena;

        protected abstract ImspVistaReiniciarContrasena GetView();

        #region Carga inicial

        /// <summary>
        /// VerificarEsPaginaSiguiente also runs on postbacks, so the controller checks the page on
        /// every request, not only the first.
        /// </summary>
        protected override void Page_Load_Hook(object sender, System.EventArgs e)
        {
            AttachView();
            TmspDeshabilitaDobleClick.DeshabilitarDobleClickBtn(FVistaReiniciarContrasena.BotonAceptarCambioContrasena,
                   FVistaReiniciarContrasena.BotonHtmlAceptarCambioContrasena);
            VerificarEsPaginaSiguiente();

            if (!Page.IsPostBack)
            {
                TmspFocoControl.EstablecerFocoControl(FVistaReiniciarContrasena.Contrasena, Page);
            }
        }

        private void AttachView()
        {
            FVistaReiniciarContrasena = GetView();
            FVistaReiniciarContrasena.EvntAceptarCambioContrasena += AceptarCambioContrasena;
            FVistaReiniciarContrasena.EvntCancelarCambioContrasena += CancelarCambioContrasena;
        }

        private void VerificarEsPaginaSiguiente()
        {
            var LControlador = Session["ControladorLogin"] as TmspControlador;
            LControlador.VerificarEsPaginaSiguiente("TmspPageReiniciarContrasena.aspx");
        }

        #endregion Carga inicial

        #region Propiedades que afectan a la MasterPage

        /// <summary>
        /// Shows "Registrar contraseña" as the location and the configured application name as the
        /// title, without the login logo.
        /// </summary>
        protected override void SetParamsMasterPage()
        {
            string LAppName = ConfigurationManager.AppSettings["NombreApp"];
            FMostrarBotonNav = false;
            FTextoBotonNav = string.Empty;
            FMostrarBotonInicio = false;
            TextoPathUbicacion = "Registrar contraseña";
            FTituloPagina = LAppName;
            FMostrarLogoLogin = false;
            FMostrarLinkArriba = false;
        }

        #endregion Propiedades que afectan a la MasterPage

        #region Eventos

        /// <summary>
        /// Errors from the reset are shown in the error label with focus back on the password box.
        /// The step does not advance.
        /// </summary>
        protected void AceptarCambioContrasena(object sender, EventArgs e)
        {
            try
            {
                CambiarContrasena();
            }
            catch (TmspException ex)
            {
                TmspMensajesWeb.Error(FVistaReiniciarContrasena.LabelError, ex.MessageBrilalin);
                TmspFocoControl.EstablecerFocoControl(FVistaReiniciarContrasena.Contrasena, Page);
            }
            catch (Exception ex)
            {
                TmspMensajesWeb.Error(FVistaReiniciarContrasena.LabelError, "Error desconocido: " + ex.Message);
                TmspFocoControl.EstablecerFocoControl(FVistaReiniciarContrasena.Contrasena, Page);
            }
        }

        protected void CancelarCambioContrasena(object sender, EventArgs e)
        {
            ReiniciarLogin();
        }

        /// <summary>
        /// Called by cancel. The controller's ReiniciarProceso decides where the user goes next.
        /// </summary>
        private void ReiniciarLogin()
        {
            var LControlador = Session["ControladorLogin"] as TmspControlador;
            LControlador.ReiniciarProceso();
        }

        #endregion Eventos

        /// <summary>
        /// The database sessions are configured and published through the global instance before
        /// TmspPersistorUsuario runs the reset. Afterwards the stored parameters get the new
        /// password, so the ParametrosSesion kept in session carry it instead of the password typed
        /// at login.
        /// </summary>
        private void CambiarContrasena()
        {
            if (!ValidacionesGenerales())
                return;
            var LControlador = Session["ControladorLogin"] as TmspControlador;

            TmspParametrosDeSesion LParamSesion = (TmspParametrosDeSesion)Session["ParametrosSesion"];
            TmspListaSesionesBD LListaSesionesBD = new TmspListaSesionesBD();
            LListaSesionesBD.ConfigurarSesionesConfigMetadatos(LParamSesion);
            TmspStrgyVarGlobales.GetInstancia().ListaSesionesBD = LListaSesionesBD;

            var LPersistorUsuario = new TmspPersistorUsuario();
            LPersistorUsuario.ReiniciarContrasena(Session["Usuario"].ToString(), FVistaReiniciarContrasena.Contrasena.Text);
            LParamSesion.Password = FVistaReiniciarContrasena.Contrasena.Text;

            Session["ParametrosSesion"] = LParamSesion;
            LControlador.SiguientePaso();
        }

        #region Validaciones

        /// <summary>
        /// Stops at the first failure: empty password, empty confirmation, mismatch, then a
        /// password equal to the session user name. That last comparison is ordinal and
        /// case-sensitive, so for the user "juan" the password "juan" is rejected but "JUAN"
        /// passes.
        /// </summary>
        private bool ValidacionesGenerales()
        {
            BorrarError();

            if (string.IsNullOrEmpty(FVistaReiniciarContrasena.Contrasena.Text))
            {
                TmspMensajesWeb.Error(FVistaReiniciarContrasena.LabelError, "La contraseña no ha sido indicada.");
                TmspFocoControl.EstablecerFocoControl(FVistaReiniciarContrasena.Contrasena, Page);
                return false;
            }

            if (string.IsNullOrEmpty(FVistaReiniciarContrasena.ConfirmacionContrasena.Text))
            {
                TmspMensajesWeb.Error(FVistaReiniciarContrasena.LabelError, "La confirmación de la contraseña no ha sido indicada.");
                TmspFocoControl.EstablecerFocoControl(FVistaReiniciarContrasena.ConfirmacionContrasena, Page);
                return false;
            }

            if (FVistaReiniciarContrasena.Contrasena.Text != FVistaReiniciarContrasena.ConfirmacionContrasena.Text)
            {
                TmspMensajesWeb.Error(FVistaReiniciarContrasena.LabelError, "La contraseña y su confirmación no son iguales.");
                TmspFocoControl.EstablecerFocoControl(FVistaReiniciarContrasena.Contrasena, Page);
                return false;
            }

            if (FVistaReiniciarContrasena.Contrasena.Text == Session["Usuario"].ToString())
            {
                TmspMensajesWeb.Error(FVistaReiniciarContrasena.LabelError, "Contraseña inválida, la contraseña no puede ser igual al nombre de usuario.");
                TmspFocoControl.EstablecerFocoControl(FVistaReiniciarContrasena.Contrasena, Page);
                return false;
            }

            return true;
        }

        private void BorrarError()
        {
            TmspMensajesWeb.Ocultar(FVistaReiniciarContrasena.LabelError);
        }

        #endregion Validaciones
    }
}
