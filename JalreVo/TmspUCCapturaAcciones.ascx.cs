/*
 * Drives a record toolbar for the business object held in Session["Bo"], which must exist before
 * the control loads. On the first request the Modo query-string value chooses the button layout,
 * and confirm prompts are built from the object's description. Each click then acts on that same
 * session object: Modify validates it and calls GuardarEstado, Save stamps the user and calls
 * Guardar then InicializarEstado, Cancel edit calls RecuperarEstado and reloads by Id, and Delete
 * and Cancel document call the matching object methods. After each action an optional host event
 * is raised, and errors are written to LabelMensajes.
 */
using System;
using BrilalinComun;
using CyteMex;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;


namespace JalreVo
{
    public class TmspUCCapturaAcciones : System.Web.UI.UserControl
    {
        protected HtmlGenericControl divToolbarAcciones;
        protected HtmlGenericControl tlbrModificar;
        protected LinkButton lnkbtnModificar;
        protected HtmlGenericControl tlbrEliminar;
        protected LinkButton lnkbtnEliminar;
        protected HtmlGenericControl tlbrCancelarDocumento;
        protected LinkButton lnkbtnCancelarDocumento;
        protected LinkButton lnkbtnGuardar;
        protected HtmlAnchor anchorGuardar;
        protected LinkButton lnkbtnCancelarEdicion;

        #region Propiedades y setters
        /// <summary>
        /// The host must set this before any click, because every success and error message from
        /// the toolbar is written to it.
        /// </summary>
        public Label LabelMensajes { get; set; }

        /// <summary>
        /// The host events are optional, and each one is null-checked before it is raised with
        /// EventArgs.Empty.
        /// </summary>
        public EventHandler EvntModoBrowse { get; set; }        

        public EventHandler EvntModoEdicion { get; set; }

        public EventHandler EvntInicializarGuardar { get; set; }

        public EventHandler EvntInicializarCancelarEdicion { get; set; }

        public EventHandler EvntFinalizarCancelarEdicion { get; set; }

        public EventHandler EvntFinalizarCancelarDocumento { get; set; }

        public EventHandler EvntFinalizarGuardar { get; set; }

        public EventHandler EvntFinalizarEliminar { get; set; }

        /// <summary>
        /// This toggles the divToolbarAcciones container rather than tlbrModificar, so it shows or
        /// hides everything inside that block.
        /// </summary>
        public bool HabilitarModificacion
        {
            set { divToolbarAcciones.Visible = value; }
        }

        public bool HabilitarEliminacion
        {
            set { tlbrEliminar.Visible = value; }
        }

        public bool HabilitarCancelacion
        {
            set { tlbrCancelarDocumento.Visible = value; }
        }

        /// <summary>
        /// Mensaje que se desplegará en un label del form en caso de haber un error al Guardar()
        /// </summary>
        public string MensajePersonalizadoErrorDescGuardar { get; set; }



        #endregion 

        #region Eventos de acciones según la configurafción inicial

        protected void Page_Load(object sender, EventArgs e)
        {
            if (Page.IsPostBack == false)
            {
                // This runs only on the first request; on later postbacks the button visibility
                // and OnClientClick values come back from view state.
                ConfiguraModo();
                // Habilita/deshabilita botón guardar al dar click una vez para evitar dobles clicks.
                TmspDeshabilitaDobleClick.DeshabilitarDobleClickLnkBtn(lnkbtnGuardar, anchorGuardar);
            }
            
        }

        private void ConfiguraModo()
        {
            // If Modo is missing, the markup defaults stay in place. Matching is case-sensitive,
            // so ?Modo=edicion calls InicioEdicion, while ?Modo=Edicion throws and the first load
            // fails.
            if (Request.QueryString["Modo"] != null)
            {
                switch (Request.QueryString["Modo"])
                {
                    case "alta":
                        InicioAlta();
                        break;
                    case "edicion":
                        InicioEdicion();
                        break;
                    case "browse":
                        InicioBrowse();
                        break;
                    default:
                        throw new Exception("El modo para la forma de captura es incorrecto.");
                }
            }
        }

        #endregion Eventos de acciones según la configurafción inicial

        #region Código para modo Browse

        private void InicioBrowse()
        {
            lnkbtnGuardar.Visible = false;
            lnkbtnCancelarEdicion.Visible = false;
            lnkbtnModificar.Visible = true;
            // The prompt embeds the session object's description: if GetDescripcion returns X, it
            // reads ¿Desea eliminar X?. When the user declines, confirm returns false and the
            // postback does not happen.
            lnkbtnEliminar.OnClientClick = "return (confirm('¿Desea eliminar " + ((TmspObjetoDeNegocio)Session["Bo"]).GetDescripcion(false,
                TmspCommon.TmspTipoArticuloType.FemeninoS, TmspCommon.TmspCardinalityType.Comun) + "?'));";
            // The same confirm pattern gates CancelarDocumento, so Cancelar runs only after the
            // user agrees.
            lnkbtnCancelarDocumento.OnClientClick = "return (confirm('¿Desea archivar como cancelado " + ((TmspObjetoDeNegocio)Session["Bo"]).GetDescripcion(false,
                TmspCommon.TmspTipoArticuloType.FemeninoS, TmspCommon.TmspCardinalityType.Comun) + "?'));";

        }

        private void ModoBrowse()
        {
            if (this.EvntModoBrowse != null)
            {
                this.EvntModoBrowse(this, EventArgs.Empty);
            }
        }

        #endregion Código para modo Browse
        
        #region Código para modo Edición

        /// <summary>
        /// This uses the same button layout as InicioAlta: Save and Cancel edit show, and the
        /// Modify, Delete and Cancel document items hide.
        /// </summary>
        private void InicioEdicion()
        {
            TmspObjetoDeNegocio bo = (TmspObjetoDeNegocio)Session["Bo"];

            lnkbtnGuardar.Visible = true;
            lnkbtnCancelarEdicion.Visible = true;
            tlbrEliminar.Visible = false;
            tlbrCancelarDocumento.Visible = false;
            tlbrModificar.Visible = false;

            // Si el registro es nuevo modifica el mensaje de la confirmación

            if (bo.EsNuevo)
            {
                // For an object that is not yet stored, the prompt names it; otherwise it asks
                // about discarding changes.
                lnkbtnCancelarEdicion.OnClientClick = "return (confirm('¿Desea cancelar " + ((TmspObjetoDeNegocio)Session["Bo"]).GetDescripcion(false,
                                                    TmspCommon.TmspTipoArticuloType.FemeninoS, TmspCommon.TmspCardinalityType.Comun) + "?'));";
            }
            else
            {
                lnkbtnCancelarEdicion.OnClientClick = "return (confirm('¿Desea cancelar los cambios?'));";

            }
        }

        private void ModoEdicion()
        {
            TmspObjetoDeNegocio bo = (TmspObjetoDeNegocio)Session["Bo"];

            try
            {
                // Any exception from ValidarEdicion is shown and ends the method, so GuardarEstado
                // and EvntModoEdicion run only after validation passes.
                bo.ValidarEdicion();
            }

            catch (TmspException ex)
            {
                TmspMensajesWeb.Error(this.LabelMensajes, ex.MessageBrilalin); 
                return;
            }
            catch (Exception ex)
            {
                TmspMensajesWeb.Error(this.LabelMensajes, "Error desconocido: " + ex.Message);
                return;
            }

            // GuardarEstado pairs with the RecuperarEstado call in CancelarEdicion, which is used
            // to revert the edit.
            bo.GuardarEstado();

            if (this.EvntModoEdicion != null)
            {
                this.EvntModoEdicion(this, System.EventArgs.Empty);
            }
                        
        }

        #endregion Código para modo Edición

        #region Código para modo Alta

        private void InicioAlta()
        {
            TmspObjetoDeNegocio bo = (TmspObjetoDeNegocio)Session["Bo"];

            lnkbtnGuardar.Visible = true;
            lnkbtnCancelarEdicion.Visible = true;
            tlbrEliminar.Visible = false;
            tlbrCancelarDocumento.Visible = false;
            tlbrModificar.Visible = false;

            // Si el registro es nuevo modifica el mensaje de la confirmación
            if (bo.EsNuevo)
            {
                lnkbtnCancelarEdicion.OnClientClick = "return (confirm('¿Desea cancelar " + ((TmspObjetoDeNegocio)Session["Bo"]).GetDescripcion(false,
                    TmspCommon.TmspTipoArticuloType.FemeninoS, TmspCommon.TmspCardinalityType.Comun) + "?'));";
            }
            else
            {
                lnkbtnCancelarEdicion.OnClientClick = "return (confirm('¿Desea cancelar los cambios?'));";
            }
        }

        #endregion Código para modo Alta

        # region Código para Eliminar

        protected void lnkbtnEliminar_Click(object sender, EventArgs e)
        {
            Eliminar();
        }
        
        private void Eliminar()
        {
            ((TmspObjetoDeNegocio)Session["Bo"]).Eliminar();
            // Eliminar has no try/catch here, so if it fails the exception propagates and this
            // event is not raised.
            if (this.EvntFinalizarEliminar != null)
            {
                this.EvntFinalizarEliminar(this, EventArgs.Empty);
            }
           
         }

        #endregion Código para Eliminar

        #region Código para ModoEdición

        /// <summary>
        /// Este método se ejecuta cuando el usuario da click al botón Modificar que se encuentra en cualquier form
        /// que muestre datos de un registro de una tabla.
        /// Este método llama a ModoEdición.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void lnkbtnModificar_Click(object sender, EventArgs e)
        {
            ModoEdicion();
        }

         #endregion Código para ModoEdición

        #region Código para guardar

        protected void lnkbtnGuardar_Click(object sender, EventArgs e)
        {
            GuardarBo();
        }

        public void GuardarBo()
        { 
            try
            {
                // The host's initializer runs inside the try, so a TmspException it throws is
                // reported like a save error and stops the save before Guardar.
                if (this.EvntInicializarGuardar != null)
                {
                    this.EvntInicializarGuardar(this, EventArgs.Empty);
                }
                TmspObjetoDeNegocio ltmspObjetoDeNegocio = ((TmspObjetoDeNegocio)Session["Bo"]);

                // Validación de Zennerex En Ruta.
                if (TmspStrgyVarGlobales.GetInstancia().Sistema == "Zennerex en ruta")
                {
                    // These checks run only when the global Sistema name equals the exact string
                    // above; any exception they throw stops the save before Guardar.
                    EjecutarValidacionesDeSucursalesParaZennerexEnRutaWeb(ltmspObjetoDeNegocio);                
                }

                // AGENTE is overwritten with the session user's Nombre on every save; if
                // Session["Usuario"] is missing, the resulting exception lands in the generic
                // handler below.
                ltmspObjetoDeNegocio.AGENTE = ((BrilalinComun.TmspBoUsuario)Session["Usuario"]).Nombre;
                ltmspObjetoDeNegocio.Guardar();
                // InicializarEstado runs only after Guardar returns without an exception.
                ltmspObjetoDeNegocio.InicializarEstado();

                TmspMensajesWeb.Mensaje(this.LabelMensajes, "Documento Guardado correctamente.");
            }
            catch (TmspException ex)
            {
                // Error code 1 with this exact reference returns without showing a message and
                // without raising EvntFinalizarGuardar.
                if (ex.CodigoError == 1 && ex.Referencia == "PageCobro.ValidarSaldoPorAcreditar")
                { //No recargar la página para asignar el saldo por acreditar
                    return;
                }
                else
                {
                    TmspMensajesWeb.Error(LabelMensajes, ex.MessageBrilalin); 
                    return;
                }                
            }
            catch (Exception ex)
            {
                // A non-empty custom prefix replaces the default text; for example, the prefix "No
                // se pudo guardar. " with the message "timeout" shows "No se pudo guardar.
                // timeout".
                if (MensajePersonalizadoErrorDescGuardar != null && MensajePersonalizadoErrorDescGuardar != string.Empty)
                {
                    TmspMensajesWeb.Error(LabelMensajes, MensajePersonalizadoErrorDescGuardar + ex.Message);
                }
                else
                {
                    TmspMensajesWeb.Error(LabelMensajes, "Error desconocido: " + ex.Message);
                }
                return;
            }

            // This is reached only when every step in the try succeeded, because each catch
            // returns first.
            if (this.EvntFinalizarGuardar != null)
            {
                this.EvntFinalizarGuardar(this, EventArgs.Empty);
            }
        }

        private void EjecutarValidacionesDeSucursalesParaZennerexEnRutaWeb(TmspObjetoDeNegocio ABo)
        {
            TmspOperacionesSucursales Sucursales = new TmspOperacionesSucursales();
            // Checks apply only under the branch scheme, and only to objects whose masculine
            // singular description is exactly pedido or cobro; any other object passes through
            // with no check.
            if (Sucursales.VerificarSiSeEstaTrabajandoBajoElEsquemaDeSucursales())
            {
                string NombreObjDeNegocio = ABo.GetDescripcion(false, TmspCommon.TmspTipoArticuloType.MasculinoS, TmspCommon.TmspCardinalityType.Comun);
                if (NombreObjDeNegocio == "pedido")
                {
                    ElteVel.TmspValidacionesSucursalesZennerexRutaWeb VldSucZennerexRutaWeb =
                        new ElteVel.TmspValidacionesSucursalesZennerexRutaWeb(TmspEnumeraciones.TmspPagina.PageCaptura);
                    // The cast succeeds only when ABo is a TmspBoPedido; otherwise an
                    // InvalidCastException reaches the generic handler in GuardarBo.
                    LanraDor.TmspBoPedido BoPedido = (LanraDor.TmspBoPedido)ABo;
                    VldSucZennerexRutaWeb.ValidarElQueAlmacenEsteAsignadoAUnaSucursal(BoPedido.AlmacenId);
                    // The pedido checks use the order's AlmacenId with the global user's name; the
                    // cobro check below uses the global user and the global SucursalId instead.
                    VldSucZennerexRutaWeb.ValidarQueElAgenteTengaAccesoALaSucursalDelAlmacen(BoPedido.AlmacenId,
                        TmspStrgyVarGlobales.GetInstancia().Usuario.Nombre);
                }
                else if (NombreObjDeNegocio == "cobro")
                {
                    ElteVel.TmspValidacionesSucursalesZennerexRutaWeb VldSucZennerexRutaWeb =
                            new ElteVel.TmspValidacionesSucursalesZennerexRutaWeb(TmspEnumeraciones.TmspPagina.PageRegistroDeCobro);
                    VldSucZennerexRutaWeb.ValidarQueUnUsuarioTengaAccesoAUnaSucursal(
                        TmspStrgyVarGlobales.GetInstancia().Usuario.Nombre,
                        TmspStrgyVarGlobales.GetInstancia().SucursalId);
                }
            }
        }

        #endregion Código para guardar

        #region Código para CancelarEdicion

        /// <summary>
        /// Revierte el documento al estado previo de modificación (ADVERTENCIA: Evento bajo demanda)
        /// </summary>
        protected void lnkbtnCancelarEdicion_Click(object sender, EventArgs e)
        {
            CancelarEdicion();
        }

        /// <summary>
        /// Revierte el documento al estado previo de modificación.
        /// </summary>
        private void CancelarEdicion()
        {
            try
            {
                // An earlier message is cleared first, and only a TmspException from the host's
                // initializer stops the revert.
                TmspMensajesWeb.Ocultar(this.LabelMensajes);
                if (this.EvntInicializarCancelarEdicion != null)
                {
                    this.EvntInicializarCancelarEdicion(this, EventArgs.Empty);
                }
            }
            catch (TmspException ex)
            {
                TmspMensajesWeb.Error(this.LabelMensajes, ex.MessageBrilalin); 
                return;
            }
            
            ((TmspObjetoDeNegocio)Session["Bo"]).RecuperarEstado();
            // RecuperarEstado runs before CargarBo reloads the object by its Id, and
            // EvntFinalizarCancelarEdicion is raised only after both finish.
            CargarBo(((TmspObjetoDeNegocio)Session["Bo"]).Id);

            if (this.EvntFinalizarCancelarEdicion != null)
            {
                this.EvntFinalizarCancelarEdicion(this, EventArgs.Empty);
            }
        }
        
        public void CargarBo(int AId)
        {
            TmspObjetoDeNegocio Bo = ((TmspObjetoDeNegocio)Session["Bo"]);
            // An Id of 0 skips Recuperar, so only the in-memory object is kept; a non-zero Id
            // reloads it through Recuperar(AId, false) before the same reference is written back
            // to Session.
            if (AId!=0)
            {
                Bo.Recuperar(AId, false);
            }
            Session["Bo"] = Bo;
        }

        #endregion

        #region Código para CancelarDocumento

        /// <summary>
        /// Cancela el documento.
        /// </summary>
        protected void lnkbtnCancelarDocumento_Click(object sender, EventArgs e)
        {
            CancelarDocumento();
        }

        /// <summary>
        /// Cancela el documento.
        /// </summary>
        private void CancelarDocumento()
        {
            TmspObjetoDeNegocio Bo = ((TmspObjetoDeNegocio)Session["Bo"]);
            try
            {

                // Both handlers show the message and return, so EvntFinalizarCancelarDocumento
                // runs only after Cancelar succeeds; other exception types propagate out of the
                // click.
                Bo.Cancelar();
            }
            catch (TmspExceptionBaseDatos ex)
            {
                TmspMensajesWeb.Error(this.LabelMensajes, ex.MessageBrilalin);
                return;
            
            }
            catch (TmspException ex)
            {
                TmspMensajesWeb.Error(this.LabelMensajes, ex.MessageBrilalin); 
                return;
            }

            if (this.EvntFinalizarCancelarDocumento != null)
            {
                this.EvntFinalizarCancelarDocumento(this, EventArgs.Empty);
            }
        }
        #endregion

    }
}
