/*
 * Drives the first step of a login flow on a web page. On first load it sets a test cookie and
 * stores the page's controller in session. It then decides whether a connection selector is shown,
 * builds the connection table behind it, and restores a remembered user and connection. When the
 * accept event fires, ValidarLogin checks the browser and the fields, builds session parameters
 * from the chosen connection row and the typed credentials, runs the subclass's validation
 * service, and hands control to the controller's next step. Subclasses supply the view, the
 * controller and the validation service through the three abstract methods.
 */
using System;
using BrilalinComun;

namespace CyteMex.Pages
{
    public abstract class TmspPageLoginBase : TmspPage
    {
        /// <summary>
        /// Set by AttachView on every request. Every other member reaches the view through this
        /// field, so AttachView must run first in Page_Load_Hook.
        /// </summary>
        protected ImspVistaLogin FVistaLogin;
        /// <summary>
        /// Filled in ValidarLogin just before the validation runs, from the subclass's
        /// GetValidacionesParticularesLogin.
        /// </summary>
        private ImspLogin FServicioValidacion;
        protected abstract ImspVistaLogin GetView();
        protected abstract TmspControlador GetControladorLogin();
        protected abstract ImspLogin GetValidacionesParticularesLogin();

        /// <summary>
        /// Read from the validation service only for two application names and otherwise left
        /// false. When false, ValidarLogin drops the password reset page from the controller's page
        /// list.
        /// </summary>
        private bool ReiniciarContrasena { get; set; }

        private string NombreApp
        {
            get { return System.Configuration.ConfigurationManager.AppSettings["NombreApp"]; }
        }

        #region Carga inicial

        /// <summary>
        /// AttachView and RegistrarScripts also run on postbacks, so the accept handler and the
        /// client script are in place when the click is processed. The first-load steps depend on
        /// their order: the controller must be in session before LeerConexiones registers
        /// "Conexiones" with it, visibility must be set before LeerConexiones picks its source, and
        /// the list must be bound before LeerSettingsPanelLogin selects a remembered connection.
        /// </summary>
        protected override void Page_Load_Hook(object sender, System.EventArgs e)
        {
            AttachView();
            RegistrarScripts();
            TmspMensajesWeb.Ocultar(FVistaLogin.LabelError);
            if (!Page.IsPostBack)
            {
                ErrorEnPaso();
                CrearCookiePrueba();
                Session["ControladorLogin"] = GetControladorLogin();
                EstablecerVisibilidadSelConexiones();
                LeerConexiones();
                LeerSettingsPanelLogin();
                EstableceFocoInicial();
            }
        }

        private void AttachView()
        {
            FVistaLogin = GetView();
            FVistaLogin.EvntAceptar += AceptarSelected;
        }

        /// <summary>
        /// Shows the message stored in session only when the request also carries an ErrorEnPaso
        /// query parameter. Either one alone shows nothing.
        /// </summary>
        private void ErrorEnPaso()
        {
            if (Request.QueryString["ErrorEnPaso"] != null && Session["ErrorEnPaso"] != null)
                TmspMensajesWeb.Error(FVistaLogin.LabelError, Session["ErrorEnPaso"].ToString());
        }

        private void EstablecerVisibilidadSelConexiones()
        {
            // bool.Parse accepts only "true" or "false", ignoring case. A missing setting or any
            // other value throws here on first load.
            if (bool.Parse(System.Configuration.ConfigurationManager.AppSettings["MostrarConexiones"]))
                FVistaLogin.TableRowConexiones.Visible = true;
            else
                FVistaLogin.TableRowConexiones.Visible = false;
        }

        #endregion Carga inicial

        #region Propiedades que afectan a la MasterPage

        /// <summary>
        /// Hides the navigation and home buttons and the top link, shows the login logo, and uses
        /// the configured application name as both title and location path.
        /// </summary>
        protected override void SetParamsMasterPage()
        {
            FMostrarBotonNav = false;
            FTextoBotonNav = string.Empty;
            FMostrarBotonInicio = false;
            TextoPathUbicacion = NombreApp;
            FTituloPagina = NombreApp;
            FMostrarLogoLogin = true;
            FMostrarLinkArriba = false;
        }

        #endregion Propiedades que afectan a la MasterPage

        #region Eventos

        private void ValidarLogin()
        {
            // On failure ValidacionesGenerales has already shown the message and set focus, so
            // returning leaves the page as it is.
            if (!ValidacionesGenerales())
                return;

            var LControlador = Session["ControladorLogin"] as TmspControlador;
            // A missing controller means the session was lost. Response.Redirect with one argument
            // ends the request, so the steps below run only when a controller exists.
            if (LControlador == null)
            {
                Session.Abandon();
                Response.Redirect(GetCurrentPageName());
            }

            var LParamSesion = new TmspParametrosDeSesion { RoleName = System.Configuration.ConfigurationManager.AppSettings["RolBD"] };

            var LConexiones = (System.Data.DataTable)Session["Conexiones"];

            // With one row, as in the default table built by LeerConexiones, row 0 is used.
            // Otherwise the drop-down index picks the row: SelectedIndex 2 takes the NOMBRE of the
            // third row, because the list was bound in table order.
            if (LConexiones.Rows.Count == 1)
                LParamSesion.Conexion = LConexiones.Rows[0]["NOMBRE"].ToString();
            else
                LParamSesion.Conexion = LConexiones.Rows[FVistaLogin.DropDownListConexiones.SelectedIndex]["NOMBRE"].ToString();

            // With the selector visible, path, server and connection name come from the selected
            // row, and the name is also kept in session. With it hidden, the database name comes
            // from configuration and the path and server come from the single default row.
            // DataTable column lookup ignores case, so "Directorio" finds the "DIRECTORIO" column
            // of the default table.
            if (FVistaLogin.TableRowConexiones.Visible)
            {
                // A path that EsRutaUnix does not accept is expanded with Path.GetFullPath against
                // the process's current directory. A Unix path is only trimmed.
                if (!TmspStrings.EsRutaUnix(LConexiones.Rows[FVistaLogin.DropDownListConexiones.SelectedIndex]["Directorio"].ToString()))
                    LParamSesion.DatabasePath = System.IO.Path.GetFullPath(LConexiones.Rows[FVistaLogin.DropDownListConexiones.SelectedIndex]["Directorio"].ToString());
                else
                    LParamSesion.DatabasePath = LConexiones.Rows[FVistaLogin.DropDownListConexiones.SelectedIndex]["Directorio"].ToString().Trim();

                LParamSesion.Servidor = LConexiones.Rows[FVistaLogin.DropDownListConexiones.SelectedIndex]["Servidor"].ToString();

                Session["Conexion"] = LConexiones.Rows[FVistaLogin.DropDownListConexiones.SelectedIndex]["NOMBRE"].ToString();
                LControlador.RegistrarVarSesion("Conexion");
            }
            else
            {
                LParamSesion.NombreBD = System.Configuration.ConfigurationManager.AppSettings["BaseDatos"];

                if (!TmspStrings.EsRutaUnix(LConexiones.Rows[0]["Directorio"].ToString()))
                    LParamSesion.DatabasePath = System.IO.Path.GetFullPath(LConexiones.Rows[0]["Directorio"].ToString());
                else
                    LParamSesion.DatabasePath = LConexiones.Rows[0]["Directorio"].ToString().Trim();
                LParamSesion.Servidor = LConexiones.Rows[0]["Servidor"].ToString();
            }

            // Both credentials are trimmed, so leading or trailing spaces typed in the password
            // are not sent.
            LParamSesion.Usuario = FVistaLogin.TextBoxUsuario.Text.Trim();
            LParamSesion.Password = FVistaLogin.TextBoxContrasena.Text.Trim();

            Session["ParametrosSesion"] = LParamSesion;
            LControlador.RegistrarVarSesion("ParametrosSesion");
            // Overwrites the upper-cased value stored by ValidacionesGenerales, so the session
            // keeps the user name as typed, only trimmed.
            Session["Usuario"] = FVistaLogin.TextBoxUsuario.Text.Trim();

            FServicioValidacion = GetValidacionesParticularesLogin();

            // Any exception from the validation shows a message in the error label, moves focus to
            // the user box and returns before SiguientePaso, so the user stays on the login page.
            // Exceptions other than TmspException get an "Error desconocido:" prefix.
            try
            {
                FServicioValidacion.EjecutarValidacion(LParamSesion);
                // For these two names the service is cast to TmspLoginModuloBrilalin to read its
                // reset flag. An InvalidCastException here would be caught by the general handler
                // below.
                if (NombreApp == "CEO móvil" || NombreApp == "Zennerex en ruta")
                {
                    ReiniciarContrasena = ((TmspLoginModuloBrilalin)FServicioValidacion).ReiniciarContrasena;
                }
            }
            catch (TmspException ex)
            {
                TmspMensajesWeb.Error(FVistaLogin.LabelError, ex.MessageBrilalin);
                TmspFocoControl.EstablecerFocoControl(FVistaLogin.TextBoxUsuario, Page);
                return;
            }
            catch (Exception ex)
            {
                TmspMensajesWeb.Error(FVistaLogin.LabelError, "Error desconocido: " + ex.Message);
                TmspFocoControl.EstablecerFocoControl(FVistaLogin.TextBoxUsuario, Page);
                return;
            }

            // Removes the first page entry whose Valor is the reset page name, so the controller's
            // next step skips that page.
            if (ReiniciarContrasena == false)
            {
                var LPaginaARemover = LControlador.FListaPaginas.Find(
                    r => r.Valor == "TmspPageReiniciarContrasena.aspx");
                LControlador.FListaPaginas.Remove(LPaginaARemover);
            }

            LControlador.SiguientePaso();
        }

        #endregion Eventos

        #region Validaciones

        /// <summary>
        /// Checks run in this order and stop at the first failure: browser capabilities (a failure
        /// there also disables the accept button), empty user, empty password, and a visible
        /// selector with nothing selected (index -1). Only the raw text is tested for emptiness, so
        /// a user name made only of spaces passes here.
        /// </summary>
        private bool ValidacionesGenerales()
        {
            BorrarError();

            try
            {
                VerificarCapacidadesNavegador();
            }
            catch (TmspException ex)
            {
                FVistaLogin.ButtonAceptar.Enabled = false;
                TmspMensajesWeb.Error(FVistaLogin.LabelError, ex.MessageBrilalin);
                return false;
            }

            if (string.IsNullOrEmpty(FVistaLogin.TextBoxUsuario.Text))
            {
                TmspMensajesWeb.Error(FVistaLogin.LabelError, "El usuario no ha sido indicado.");
                TmspFocoControl.EstablecerFocoControl(FVistaLogin.TextBoxUsuario, Page);
                return false;
            }

            if (string.IsNullOrEmpty(FVistaLogin.TextBoxContrasena.Text))
            {
                TmspMensajesWeb.Error(FVistaLogin.LabelError, "La contraseña no ha sido indicada.");
                TmspFocoControl.EstablecerFocoControl(FVistaLogin.TextBoxContrasena, Page);
                return false;
            }

            if ((FVistaLogin.TableRowConexiones.Visible) && (FVistaLogin.DropDownListConexiones.SelectedIndex == -1))
            {
                TmspMensajesWeb.Error(FVistaLogin.LabelError, "La conexión no ha sido indicada.");
                TmspFocoControl.EstablecerFocoControl(FVistaLogin.DropDownListConexiones, Page);
                return false;
            }

            Session["Usuario"] = FVistaLogin.TextBoxUsuario.Text.Trim().ToUpper();
            return true;
        }

        private void BorrarError()
        {
            TmspMensajesWeb.Ocultar(FVistaLogin.LabelError);
        }

        /// <summary>
        /// The last two checks rely on earlier steps. RegistrarScripts makes the accept click write
        /// 1 into the hidden field, so a value still "0" means the script did not run.
        /// CrearCookiePrueba set PruebaCookie on first load, so its absence on the postback means
        /// the browser did not send it back.
        /// </summary>
        private void VerificarCapacidadesNavegador()
        {
            if (Request.Browser.EcmaScriptVersion.Major < 1)
            {
                throw new TmspException(
                    "El navegador de internet no soporta javascript. Utilice otro navegador que soporte esta característica e ingrese de nuevo a la aplicación.",
                    0, "TmspUCLogin");
            }
            else if (FVistaLogin.HtmlInputHiddenJsHabilitado.Value == "0")
            {
                throw new TmspException(
                    "El navegador de internet no tiene habilitada la ejecución de javascript. Habilite esta característica en el navegador y luego haga <a href=\"" +
                    GetCurrentPageName() + "\">click aquí.</a> ", 0, "TmspException");
            }
            else if (!Request.Browser.Cookies)
            {
                throw new TmspException(
                    "El navegador de internet no soporta cookies. Utilice otro navegador que soporte esta característica e ingrese de nuevo a la aplicación.",
                    0, "TmspUCLogin");
            }
            else if (Request.Cookies["PruebaCookie"] == null)
            {
                throw new TmspException(
                    "El navegador de internet no tiene habilitado el manejo de cookies. Habilite esta característica en el navegador y luego haga <a href=\"" +
                    GetCurrentPageName() + "\">click aquí.</a> ", 0, "TmspUCLogin");
            }
        }

        #endregion Validaciones

        #region Scripts UI

        /// <summary>
        /// The script sets the hidden field through its rendered ClientID, so the server can tell
        /// on postback whether client script ran.
        /// </summary>
        private void RegistrarScripts()
        {
            FVistaLogin.ButtonAceptar.OnClientClick = "document.getElementById(\"" +
                                                      FVistaLogin.HtmlInputHiddenJsHabilitado.ClientID +
                                                      "\").value = 1;";
        }

        #endregion Scripts UI

        #region Cookies

        private void CrearCookiePrueba()
        {
            Response.Cookies["PruebaCookie"].Value = "1";
        }

        #endregion Cookies

        /// <summary>
        /// Takes the last segment of the request path: "/app/Login.aspx" gives "Login.aspx". The
        /// browser messages and the lost-session redirect use it to return to this page.
        /// </summary>
        public string GetCurrentPageName()
        {
            var LSampleFileInfo = new System.IO.FileInfo(System.Web.HttpContext.Current.Request.Url.AbsolutePath);
            return LSampleFileInfo.Name;
        }

        /// <summary>
        /// With the selector visible, the table is read by TmspConexionesXmlFile from the
        /// application's physical path and bound with Nombre as both text and value. With it
        /// hidden, a one-row table is built from the DirDatos and Servidor settings. Either table
        /// is stored in session for ValidarLogin, which indexes its rows in the drop-down's order.
        /// </summary>
        private void LeerConexiones()
        {
            System.Data.DataTable LConexiones;

            if (FVistaLogin.TableRowConexiones.Visible)
            {
                LConexiones = TmspConexionesXmlFile.GetConexiones(Request.PhysicalApplicationPath);

                FVistaLogin.DropDownListConexiones.DataSource = LConexiones;
                FVistaLogin.DropDownListConexiones.DataTextField = "Nombre";
                FVistaLogin.DropDownListConexiones.DataValueField = "Nombre";
                FVistaLogin.DropDownListConexiones.DataBind();
            }
            else
            {
                LConexiones = new System.Data.DataTable();
                LConexiones.Columns.Add("NOMBRE");
                LConexiones.Columns.Add("DIRECTORIO");
                LConexiones.Columns.Add("SERVIDOR");

                LConexiones.Rows.Add(LConexiones.NewRow());
                LConexiones.Rows[LConexiones.Rows.Count - 1]["NOMBRE"] = "Conexión Default";
                LConexiones.Rows[LConexiones.Rows.Count - 1]["DIRECTORIO"] = System.Configuration.ConfigurationManager.AppSettings["DirDatos"];
                LConexiones.Rows[LConexiones.Rows.Count - 1]["SERVIDOR"] = System.Configuration.ConfigurationManager.AppSettings["Servidor"];
            }

            Session["Conexiones"] = LConexiones;
            ((TmspControlador)Session["ControladorLogin"]).RegistrarVarSesion("Conexiones");
        }

        /// <summary>
        /// When remembered data exists, fills the user box, selects the first connection whose text
        /// equals the remembered one, and moves focus to the password box. If no connection
        /// matches, the selection stays as it was.
        /// </summary>
        private void LeerSettingsPanelLogin()
        {
            var LControlador = Session["ControladorLogin"] as TmspControlador;
            if (LControlador.DatosPersistentesControlador.Count > 0)
            {
                FVistaLogin.TextBoxUsuario.Text = LControlador.DatosPersistentesControlador["Usuario"];

                if (FVistaLogin.TableRowConexiones.Visible)
                {
                    for (int LIdx = 0; LIdx < FVistaLogin.DropDownListConexiones.Items.Count; LIdx++)
                    {
                        if (FVistaLogin.DropDownListConexiones.Items[LIdx].Text == LControlador.DatosPersistentesControlador["Conexion"])
                        {
                            FVistaLogin.DropDownListConexiones.SelectedIndex = LIdx;
                            break;
                        }
                    }
                }
                TmspFocoControl.EstablecerFocoControl(FVistaLogin.TextBoxContrasena, Page);
            }
            else
            {
                TmspFocoControl.EstablecerFocoControl(FVistaLogin.TextBoxUsuario, Page);
            }
        }

        /// <summary>
        /// Runs after LeerSettingsPanelLogin on first load and targets the user box.
        /// </summary>
        private void EstableceFocoInicial()
        {
            TmspFocoControl.EstablecerFocoControl(FVistaLogin.TextBoxUsuario, Page);
        }


        #region Eventos

        /// <summary>
        /// Wired to the view's EvntAceptar in AttachView.
        /// </summary>
        protected void AceptarSelected(object sender, System.EventArgs e)
        {
            ValidarLogin();
        }

        #endregion Eventos

    }
}
