/*
 * Base page for choosing a company after login. A derived page supplies the view through GetView.
 * On every load the base wires the view's accept and cancel events, guards the accept buttons
 * against double clicks, and has the login controller in Session["ControladorLogin"] check this
 * step. On the first load it fills the list box with the registered companies read from the
 * "Config" database under the System folder. It then either continues at once when there is a
 * single company or restores the remembered company. Accepting stores the chosen company in the
 * session parameters and the TmspStrgyVarGlobales singleton, then advances the controller;
 * cancelling restarts the login process.
 */
using BrilalinComun;
using JalreVo;
using System;
using System.Configuration;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace CyteMex.Pages
{
    public abstract class TmspPageSeleccionarEmpresaBase : TmspPage
    {
        #region Fields
        /// <summary>
        /// Assigned by AttachView on every request, postbacks included, so the event handlers and
        /// the helpers below can use it; it is null before that.
        /// </summary>
        protected ImspVistaSeleccionarEmpresa FVistaSeleccionarEmpresa;
        #endregion

        #region Abstract Method

        /// <summary>
        /// Called once per request from AttachView and must return the view whose controls and
        /// events this page drives.
        /// </summary>
        protected abstract ImspVistaSeleccionarEmpresa GetView();

        #endregion
        protected override void Page_Load_Hook(object sender, System.EventArgs e)
        {
            // Must run first, because every later step reads FVistaSeleccionarEmpresa.
            AttachView();
            TmspDeshabilitaDobleClick.DeshabilitarDobleClickBtn(FVistaSeleccionarEmpresa.BotonAceptarEmpresa, FVistaSeleccionarEmpresa.BotonHtmlAceptarEmpresa);
            // Runs outside the postback check, so the controller verifies this step on every
            // request.
            VerificarEsPaginaSiguiente();
            if (!Page.IsPostBack)
            {
                CargarEmpresas();
                // Must follow CargarEmpresas because it counts the bound items; with exactly one
                // company the page selects it and advances without user input.
                VerificarEsUnaSolaEmpresa();
                // Runs after the binding, so a remembered company can replace the default
                // selection of the first item.
                LeerSettingsPanelEmpresa();
                JalreVo.Functions.TmspFocoControl.EstablecerFocoControl(this.FVistaSeleccionarEmpresa.ListBoxEmpresa, this.Page);
            }
        }
        private void AttachView()
        {
            FVistaSeleccionarEmpresa = GetView();
            // Each request builds a new page instance, so the subscriptions are made again every
            // time; without them the Accept and Cancel clicks would not reach these handlers.
            FVistaSeleccionarEmpresa.EvntAceptarEmpresa += new EventHandler(this.AceptarEmpresaSelected);
            FVistaSeleccionarEmpresa.EvntCancelarEmpresa += new EventHandler(this.CancelarEmpresaSelected);
        }

        private void VerificarEsUnaSolaEmpresa()
        {
            if (FVistaSeleccionarEmpresa.ListBoxEmpresa.Items.Count == 1)
            {
                SeleccionarEmpresa();
            }
        }
        /// <summary>
        /// The as-cast gives null when the session has no TmspControlador, and the call then throws
        /// NullReferenceException.
        /// </summary>
        private void VerificarEsPaginaSiguiente()
        {
            (Session["ControladorLogin"] as TmspControlador).VerificarEsPaginaSiguiente("TmspPageSeleccionarEmpresa.aspx");
        }

        protected override void SetParamsMasterPage()
        {
            // Null when the key is absent from appSettings, which leaves the page title null.
            string NombreApp = ConfigurationManager.AppSettings["NombreApp"];

            FMostrarBotonNav = false;
            FTextoBotonNav = string.Empty;
            FMostrarBotonInicio = false;
            this.TextoPathUbicacion = "Seleccionar empresa";
            this.FTituloPagina = NombreApp;
            this.FMostrarLogoLogin = false;
            this.FMostrarLinkArriba = false;
        }

        /// <summary>
        /// Any exception from the selection is shown in LabelError instead of escaping.
        /// TmspException shows its MessageMsp, and any other exception shows its Message after
        /// "Error desconocido: ". Focus returns to the list so the user can pick again.
        /// </summary>
        protected void AceptarEmpresaSelected(object sender, EventArgs e)
        {
            try
            {
                SeleccionarEmpresa();
            }
            catch (TmspException Exp)
            {
                TmspMensajesWeb.Error(this.FVistaSeleccionarEmpresa.LabelError, Exp.MessageMsp);
                JalreVo.Functions.TmspFocoControl.EstablecerFocoControl(this.FVistaSeleccionarEmpresa.ListBoxEmpresa, this.Page);
            }
            catch (Exception Ex)
            {
                TmspMensajesWeb.Error(this.FVistaSeleccionarEmpresa.LabelError, "Error desconocido: " + Ex.Message);
                JalreVo.Functions.TmspFocoControl.EstablecerFocoControl(this.FVistaSeleccionarEmpresa.ListBoxEmpresa, this.Page);
            }
        }
        private void SeleccionarEmpresa()
        {
            try
            {
                // The session objects are created before SiguientePaso so the next step already
                // sees the chosen company.
                CrearObjetosDeSesion();
                (Session["ControladorLogin"] as TmspControlador).SiguientePaso();
            }
            catch (TmspException exp)
            {
                throw exp;
            }
            catch (Exception exp)
            {
                throw exp;
            }
        }

        /// <summary>
        /// Needs a selected item, since SelectedItem is dereferenced, and a SelectedValue that
        /// parses as int, or a FormatException follows. For example, text "EMP1" with value "7"
        /// gives NombreBD "EMP1", Empresa "EMP1" and EmpresaId 7.
        /// </summary>
        private void CrearObjetosDeSesion()
        {
            TmspParametrosDeSesion ParametrosSesion = (TmspParametrosDeSesion)HttpContext.Current.Session["ParametrosSesion"];
            // The company's short name is used as the database name for this session.
            ParametrosSesion.NombreBD = FVistaSeleccionarEmpresa.ListBoxEmpresa.SelectedItem.Text;
            TmspListaSesionesBD listas = new TmspListaSesionesBD();
            // The sessions are configured from the updated parameters, so NombreBD has to be set
            // beforehand.
            listas.ConfigurarSesiones(ParametrosSesion);
            TmspStrgyVarGlobales.GetInstancia().ListaSesionesBD = listas;
            TmspStrgyVarGlobales.GetInstancia().Empresa = FVistaSeleccionarEmpresa.ListBoxEmpresa.SelectedItem.Text;
            TmspStrgyVarGlobales.GetInstancia().EmpresaId = int.Parse(FVistaSeleccionarEmpresa.ListBoxEmpresa.SelectedValue);
            TmspBoUsuario Usuario = new TmspBoUsuario();
            Usuario.Recuperar(ParametrosSesion.Usuario);
            TmspStrgyVarGlobales.GetInstancia().Usuario = Usuario;
        }

        protected void CancelarEmpresaSelected(object sender, EventArgs e)
        {
            ReiniciarLogin();
        }
        private void ReiniciarLogin()
        {
            (Session["ControladorLogin"] as TmspControlador).ReiniciarProceso();
        }

        /// <summary>
        /// Acts only when the controller holds persisted data. It then selects the first item whose
        /// text equals the stored "Empresa" value. With no match, the index 0 chosen by
        /// CargarEmpresas stays selected.
        /// </summary>
        private void LeerSettingsPanelEmpresa()
        {
            TmspControlador controlador = Session["ControladorLogin"] as TmspControlador;
            if (controlador.DatosPersistentesControlador.Count > 0)
            {
                for (int i = 0; i < FVistaSeleccionarEmpresa.ListBoxEmpresa.Items.Count; i++)
                {
                    if (FVistaSeleccionarEmpresa.ListBoxEmpresa.Items[i].Text == controlador.DatosPersistentesControlador["Empresa"])
                    {
                        FVistaSeleccionarEmpresa.ListBoxEmpresa.SelectedIndex = i;
                        break;
                    }
                }
            }
        }

        private void CargarEmpresas()
        {
            // Credentials are copied into a new parameter object that points at "Config", so the
            // user's own session parameters stay unchanged.
            TmspParametrosDeSesion ParametrosSesion = (TmspParametrosDeSesion)HttpContext.Current.Session["ParametrosSesion"];

            TmspParametrosDeSesion parametros = new TmspParametrosDeSesion()
            {
                Usuario = ParametrosSesion.Usuario,
                Password = ParametrosSesion.Password,
                NombreBD = "Config",
                Servidor = ParametrosSesion.Servidor,
                RoleName = ParametrosSesion.RoleName
            };

            // A Unix path is joined by plain concatenation, so it needs its own trailing slash:
            // "/data/" gives "/data/System/". Otherwise Path.Combine adds the separator, so
            // "C:\Datos" gives "C:\Datos\System\".
            if (TmspStrings.EsRutaUnix(ParametrosSesion.DatabasePath))
            {
                parametros.DatabasePath = ParametrosSesion.DatabasePath + "System/";
            }
            else
            {
                parametros.DatabasePath = Path.Combine(ParametrosSesion.DatabasePath, @"System\");
            }

            TmspEmpresasRegistradas empresasRegistradas = new TmspEmpresasRegistradas();
            // NOMBRE_CORTO is shown for each row, and EMPRESA_ID becomes the item value that is
            // later parsed as int.
            FVistaSeleccionarEmpresa.ListBoxEmpresa.DataSource = empresasRegistradas.GetEmpresas(parametros, parametros.Usuario);
            FVistaSeleccionarEmpresa.ListBoxEmpresa.DataTextField = "NOMBRE_CORTO";
            FVistaSeleccionarEmpresa.ListBoxEmpresa.DataValueField = "EMPRESA_ID";
            FVistaSeleccionarEmpresa.ListBoxEmpresa.DataBind();
            // Preselecting the first item lets Accept work without a click; an empty list is left
            // with no selection.
            if (FVistaSeleccionarEmpresa.ListBoxEmpresa.Items.Count > 0)
            {
                FVistaSeleccionarEmpresa.ListBoxEmpresa.SelectedIndex = 0;
            }
        }

    }

}
