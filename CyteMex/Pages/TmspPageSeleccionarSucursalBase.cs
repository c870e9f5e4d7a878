/*
 * Lets the user pick a branch for collections as a step in the login flow kept by the session's
 * controller. On first load it fills a list with the branches the user may access. It advances at
 * once when there is exactly one branch or when the user's agent record names one; otherwise it
 * restores a remembered branch. The chosen name and id are written to the global variables
 * instance before the controller moves on. Cancelling goes back one step.
 */
using System;
using System.Configuration;
using System.Web;
using System.Web.UI;
using BrilalinComun;

namespace CyteMex.Pages
{
    public abstract class TmspPageSeleccionarSucursalBase : TmspPage
    {
        protected ImspVistaSeleccionarSucursal FVistaSeleccionarSucursal;

        protected abstract ImspVistaSeleccionarSucursal GetView();

        #region Carga inicial

        /// <summary>
        /// Events are re-attached and the step is checked on every request. The first-load steps
        /// run in this order: load the list, auto-select a single branch, apply the agent's branch,
        /// restore the remembered branch, set focus.
        /// </summary>
        protected override void Page_Load_Hook(object sender, System.EventArgs e)
        {
            AttachView();
            TmspDeshabilitaDobleClick.DeshabilitarDobleClickBtn(FVistaSeleccionarSucursal.BotonAceptarSucursal,
                   FVistaSeleccionarSucursal.BotonHtmlAceptarSucursal);
            VerificarEsPaginaSiguiente();

            if (!Page.IsPostBack)
            {
                CargarSucursales();
                VerificarEsUnaSolaSucursal();
                SeleccionarSucursalConfiguradaEnAgente();
                LeerSettingsPanelSucursal();
                TmspFocoControl.EstablecerFocoControl(FVistaSeleccionarSucursal.ListBoxSucursal, Page);
            }
        }

        private void AttachView()
        {
            FVistaSeleccionarSucursal = GetView();
            FVistaSeleccionarSucursal.EvntAceptarSucursal += AceptarSucursalSelected;
            FVistaSeleccionarSucursal.EvntCancelarSucursal += CancelarSucursalSelected;
        }

        /// <summary>
        /// With a single branch, SeleccionarSucursal uses the list's selection, which
        /// CargarSucursales set to index 0.
        /// </summary>
        private void VerificarEsUnaSolaSucursal()
        {
            if (FVistaSeleccionarSucursal.ListBoxSucursal.Items.Count == 1)
                SeleccionarSucursal();
        }

        /// <summary>
        /// Runs only with more than one branch. It looks up the agent by the global user name,
        /// reads its SucursalId and fetches that branch's name. The branch is selected only when
        /// the id is positive; an id of 0 or less leaves the list's selection in place.
        /// </summary>
        private void SeleccionarSucursalConfiguradaEnAgente()
        {
            if (FVistaSeleccionarSucursal.ListBoxSucursal.Items.Count > 1)
            {
                var LAgente = new TmspBoAgente();
                var LPersistoragente = new TmspPersistorAgente(LAgente);
                LPersistoragente.RecuperarPorUsuarioBrilalin(TmspStrgyVarGlobales.GetInstancia().Usuario.Nombre);

                var LPersistor = new TmspPersistorSucursal("Empresa");
                var LNombreSucursal = LPersistor.RecuperarNombreDeSucursal(LAgente.SucursalId);

                if (LAgente.SucursalId > 0)
                {
                    SeleccionarSucursal(LNombreSucursal, LAgente.SucursalId);
                }
            }
        }

        private void VerificarEsPaginaSiguiente()
        {
            var LControlador = Session["ControladorLogin"] as TmspControlador;
            LControlador.VerificarEsPaginaSiguiente("TmspPageSeleccionarSucursal.aspx");
        }

        #region Propiedades que afectan a la MasterPage

        protected override void SetParamsMasterPage()
        {
            string LAppName = ConfigurationManager.AppSettings["NombreApp"];
            FMostrarBotonNav = false;
            FTextoBotonNav = string.Empty;
            FMostrarBotonInicio = false;
            TextoPathUbicacion = "Seleccionar sucursal para cobros";
            FTituloPagina = LAppName;
            FMostrarLogoLogin = false;
            FMostrarLinkArriba = false;
        }

        #endregion Propiedades que afectan a la MasterPage

        #endregion Carga inicial

        #region Eventos

        /// <summary>
        /// Errors from selecting are shown in the error label with focus back on the list. The step
        /// does not advance.
        /// </summary>
        protected void AceptarSucursalSelected(object sender, EventArgs e)
        {
            try
            {
                SeleccionarSucursal();
            }
            catch (TmspException ex)
            {
                TmspMensajesWeb.Error(FVistaSeleccionarSucursal.LabelError, ex.MessageBrilalin);
                TmspFocoControl.EstablecerFocoControl(FVistaSeleccionarSucursal.ListBoxSucursal, Page);
            }
            catch (Exception ex)
            {
                TmspMensajesWeb.Error(FVistaSeleccionarSucursal.LabelError, "Error desconocido: " + ex.Message);
                TmspFocoControl.EstablecerFocoControl(FVistaSeleccionarSucursal.ListBoxSucursal, Page);
            }
        }

        /// <summary>
        /// An id of 0, the default, reads the branch from the list's selection. Any other id uses
        /// the passed name and id. For example, the agent path with id 5 stores its name and 5
        /// without touching the list. In both cases the controller then advances.
        /// </summary>
        private void SeleccionarSucursal(string ANombreSucursal = "", int ASucursalId = 0)
        {
            try
            {
                if (ASucursalId == 0)
                {
                    CrearObjetosDeSesion();
                }
                else
                {
                    CrearObjetosDeSesion(ANombreSucursal, ASucursalId);
                }
                var LControlador = Session["ControladorLogin"] as TmspControlador;
                LControlador.SiguientePaso();
            }
            catch (TmspException LError)
            {
                throw LError;
            }
            catch (Exception LErrorSys)
            {
                throw LErrorSys;
            }
        }

        /// <summary>
        /// SelectedValue holds SUCURSAL_ID from the data binding and is parsed as an int. When
        /// called from the accept handler with nothing selected, SelectedItem is null and the
        /// exception reaches AceptarSucursalSelected.
        /// </summary>
        private void CrearObjetosDeSesion()
        {
            TmspStrgyVarGlobales.GetInstancia().Sucursal = FVistaSeleccionarSucursal.ListBoxSucursal.SelectedItem.Text;
            TmspStrgyVarGlobales.GetInstancia().SucursalId = int.Parse(FVistaSeleccionarSucursal.ListBoxSucursal.SelectedValue);
        }

        private void CrearObjetosDeSesion(string ANombreSucursal, int ASucursalId)
        {
            TmspStrgyVarGlobales.GetInstancia().Sucursal = ANombreSucursal;
            TmspStrgyVarGlobales.GetInstancia().SucursalId = ASucursalId;
        }

        /// <summary>
        /// Cancelling moves the controller back one step instead of restarting the process.
        /// </summary>
        protected void CancelarSucursalSelected(object sender, EventArgs e)
        {
            var LControlador = Session["ControladorLogin"] as TmspControlador;
            LControlador.PasoAnterior();
        }

        private void ReiniciarLogin()
        {
            var LControlador = Session["ControladorLogin"] as TmspControlador;
            LControlador.ReiniciarProceso();
        }

        #endregion Eventos

        /// <summary>
        /// Applies only when the controller has remembered data. It selects the first branch whose
        /// text equals the remembered "Sucursal"; if none matches, the current selection stays.
        /// </summary>
        private void LeerSettingsPanelSucursal()
        {
            var LControlador = Session["ControladorLogin"] as TmspControlador;
            if (LControlador.DatosPersistentesControlador.Count > 0)
            {
                for (int LIdx = 0; LIdx < FVistaSeleccionarSucursal.ListBoxSucursal.Items.Count; LIdx++)
                {
                    if (FVistaSeleccionarSucursal.ListBoxSucursal.Items[LIdx].Text == LControlador.DatosPersistentesControlador["Sucursal"])
                    {
                        FVistaSeleccionarSucursal.ListBoxSucursal.SelectedIndex = LIdx;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Branches are fetched for the user name from the parameters stored at login and bound
        /// with NOMBRE_SUCURSAL as text and SUCURSAL_ID as value. The first branch is preselected.
        /// A TmspException is passed to the controller's ErrorEnPaso instead of being shown on this
        /// page.
        /// </summary>
        private void CargarSucursales()
        {
            try
            {
                var LPSesionActual = (TmspParametrosDeSesion)HttpContext.Current.Session["ParametrosSesion"];
                var LPSesionSucursales = new TmspParametrosDeSesion
                {
                    Usuario = LPSesionActual.Usuario,
                    Password = LPSesionActual.Password,
                    NombreBD = TmspStrgyVarGlobales.GetInstancia().Empresa,
                    Servidor = LPSesionActual.Servidor,
                    RoleName = "USUARIO_ZENNEREX",
                    DatabasePath = LPSesionActual.DatabasePath
                };

                var LOperacionesSucursales = new TmspOperacionesSucursales();
                FVistaSeleccionarSucursal.ListBoxSucursal.DataSource =
                                LOperacionesSucursales.RecuperarSucursalesDependiendoDelAccesoYPermisosDelAgente(
                                    LPSesionSucursales.Usuario);
                FVistaSeleccionarSucursal.ListBoxSucursal.DataTextField = "NOMBRE_SUCURSAL";
                FVistaSeleccionarSucursal.ListBoxSucursal.DataValueField = "SUCURSAL_ID";
                FVistaSeleccionarSucursal.ListBoxSucursal.DataBind();

                if (FVistaSeleccionarSucursal.ListBoxSucursal.Items.Count > 0)
                {
                    FVistaSeleccionarSucursal.ListBoxSucursal.SelectedIndex = 0;
                }
            }
            catch (TmspException CodigosError)
            {
                var LControlador = Session["ControladorLogin"] as TmspControlador;
                LControlador.ErrorEnPaso(CodigosError);
            }
        }
    }
}
