/*
 * Drives an ASP.NET page that edits and browses one order held in Session["Bo"], by overriding the
 * steps of an inherited CRUD document page. The edit and browse start-ups switch the same controls
 * between text boxes and read-only labels, and other overrides fill the header, the line list and
 * the totals from the session order. Session["CapturandoNuevaVisita"], with the visit in
 * Session["BoVisita"], marks an order captured from a visit. In that case going back returns to
 * the visit page, saving replaces the order in the visit, and cancelling removes it. In browse
 * mode the order can also be sent by email, which records the send data on the order.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using CyteMex;
using CyteMex.Pages;
using JalreVo;
using LanraDor;
using BrilalinComun;
using ElteVel;
using System.Web.Script.Serialization;

namespace WelreRia
{
    public partial class TmspPagePedido : TmspPageCRUDDocumento
    {
        #region Propiedades Publicas
        /// <summary>
        /// Returns 1 only when the query string Modo is exactly "browse" (case-sensitive), and 0
        /// when it is absent or any other value.
        /// </summary>
        public int MostrarGenerarTicket
        {
            get
            {
                if (Request.QueryString["Modo"] != null && Request.QueryString["Modo"] == "browse")
                {
                    return 1;
                }
                return 0;
            }           
        }

        /// <summary>
        /// Passes the raw Id query value through as text without checking that it is numeric, and
        /// gives "0" when there is no Id.
        /// </summary>
        public string IdDocto
        {
            get
            {
                if (Request.QueryString["Id"] == null)
                {
                    return "0";
                }
                else
                {
                    return Request.QueryString["Id"].ToString();
                }
            }
        }
        #endregion

        #region Metodos Protegidos
        protected override LinkButton GetBtnAddPartida()
        {
            return lnkbtnAnadirPartida;
        }

        /// <summary>
        /// Hands the inherited CRUD page its list, pager, actions control and message label, the
        /// order business type, and the line-item edit page it opens.
        /// </summary>
        protected override void SetParamsCRUD()
        {
            FListViewPartidas = lstvwPartidas;
            FUCCapturaAcciones = usrctrlAcciones;
            LabelMensajes = lblMensaje;
            FTypeBo = typeof(TmspBoPedido);
            FPageCRUDDetalleNombre = "TmspPageCRUDPartida.aspx";
            FLnkBtnEditarNombre = "lnkbtnNombreArticulo";
            FDataPager = dtpgrPedidos;
            FNumPaginasXGpo = 5;
        }

        /// <summary>
        /// Writes the text boxes into the session order only during visit capture; otherwise it
        /// leaves the order untouched. For a new client the description comes from the visit's
        /// new-client data, because the description box is hidden for such clients.
        /// </summary>
        protected override void CargarDatosEnBo()
        {
            if (Session["CapturandoNuevaVisita"] != null && (bool)Session["CapturandoNuevaVisita"])//si viene de la pantalla de captura de visitas
            {
                var lBoPedido = (TmspBoPedido)Session["Bo"];
                var lBoVisita = (TmspBoVisita)Session["BoVisita"];
                if (lBoPedido.Cliente.EsClienteNuevo)
                {
                    lBoPedido.Descripcion = lBoVisita.DatosClienteNuevo.DatosClienteNuevoStr;
                }
                else
                {
                    lBoPedido.Descripcion = txtbxDescripcion.Text;
                }
                lBoPedido.OrdenCompra = txtbxOrdenCompra.Text;
            }
        }

        /// <summary>
        /// Keeps the folio in ViewState so that FinalizarGuardar can find the visit's old entry by
        /// the folio it had when editing began.
        /// </summary>
        protected override void InicioEdicion()
        {
            var lBoPedido = (TmspBoPedido)Session["Bo"];
            ViewState["FolioPedido"] = lBoPedido.Folio;
            divAnadirPartida.Visible = true;
            lblDescripcion.Visible = false;
            lblMoneda.Visible = false;
            lblOrdenCompra.Visible = false;
            txtbxDescripcion.Visible = true;
            trDescripcion.Visible = true;
            drpdnMoneda.Visible = true;
            txtbxOrdenCompra.Visible = true;
            lblEntrega.Visible = false;
            lblbrowseEntrega.Visible = false;
            trEntrega.Visible = false;
            usrctrlAcciones.HabilitarModificacion = true;
            lnkbtnEnviarCorreo.Enabled = false;
            pnlDatosEnvio.Visible = false;
            anchorEnviado.Visible = false;

            
            // Trim makes a folio of only spaces count as empty, which hides the folio row.
            if (lBoPedido.Folio.Trim() != string.Empty)
            {
                trFolio.Visible = true;
            }
            else
            {
                trFolio.Visible = false;
            }
            TmspListaDeSeleccionImpuestosTipoImpuesto lLSImpuestoTipo = new TmspListaDeSeleccionImpuestosTipoImpuesto();
            lLSImpuestoTipo.ObtenerDatos();
            // Replacing taxes is offered only when there are at least two tax types; the privilege
            // check then decides whether the link is enabled.
            if (lLSImpuestoTipo.DatosSelector.Rows.Count > 1)
            {
                lnkbtnReemplazarImp.Visible = true;
                VerificarPermisoReemplazarImpuesto();                
            }
            else
            {
                lnkbtnReemplazarImp.Visible = false;
            }
            // A new client's description holds the new-client data string, so the description
            // inputs are hidden.
            if (lBoPedido.Cliente.EsClienteNuevo)
            {
                lblDescripcionDesc.Visible = false;
                txtbxDescripcion.Visible = false;
                lblDescripcion.Visible = false;
                trDescripcion.Visible = false;
            }
            usrctrlAcciones.HabilitarEliminacion = false;
        }

        /// <summary>
        /// Leaves the link visible and enables it only when the current user has privilege code
        /// "B66".
        /// </summary>
        private void VerificarPermisoReemplazarImpuesto()
        {
            bool lPuede = TmspVerificadorDePrivilegio.VerificarPrivilegio(TmspStrgyVarGlobales.GetInstancia().Usuario, "B66");
            if (lPuede)
            {
                lnkbtnReemplazarImp.Enabled = true;
            }
            else
            {
                lnkbtnReemplazarImp.Enabled = false;
            }
        }

        /// <summary>
        /// Recovers the mail preferences before the layout switch, because they decide below
        /// whether the send button is enabled.
        /// </summary>
        protected override void InicioBrowse()
        {
            var lBoPedido = (TmspBoPedido)Session["Bo"];
            TmspBoPreferenciasCorreoMER lPrefsCorreoMER = new TmspBoPreferenciasCorreoMER();
            lPrefsCorreoMER.Recuperar();
            ViewState["FolioPedido"] = lBoPedido.Folio;
            divAnadirPartida.Visible = false;
            lblDescripcion.Visible = true;
            trDescripcion.Visible = true;
            lblMoneda.Visible = true;
            lblOrdenCompra.Visible = true;
            txtbxDescripcion.Visible = false;
            drpdnMoneda.Visible = false;
            txtbxOrdenCompra.Visible = false;
            lblEntrega.Visible = true;
            lblbrowseEntrega.Visible = true;
            trEntrega.Visible = true;
            lblFolio.Visible = true;
            lblFolioDesc.Visible = true;
            trFolio.Visible = true;
            lnkbtnEnviarCorreo.Enabled = false;
            pnlDatosEnvio.Visible = false;
            anchorEnviado.Visible = false;
            // In browse the replace-tax link shows only when the order already has a substituted
            // tax with a non-zero Id.
            if (lBoPedido.ImpuestoSustituido != null && lBoPedido.ImpuestoSustituido.Id != 0)
            {
                lnkbtnReemplazarImp.Visible = true;
                VerificarPermisoReemplazarImpuesto();                
            }
            else
            {
                lnkbtnReemplazarImp.Visible = false;
            }
            if (lBoPedido.Cliente.EsClienteNuevo)
            {
                lblDescripcionDesc.Visible = false;
                txtbxDescripcion.Visible = false;
                lblDescripcion.Visible = false;
                trDescripcion.Visible = false;
            }
           
            // During visit capture the order can still be modified. Otherwise modification is off,
            // and sending is enabled only when the preferences allow it and the client is not new.
            if (Session["CapturandoNuevaVisita"] != null && (bool)Session["CapturandoNuevaVisita"])//si viene de la pantalla de captura de visitas
            {
                usrctrlAcciones.HabilitarModificacion = true;
            }
            else//si es una visita del navegador
            {
                usrctrlAcciones.HabilitarModificacion = false;
                if (lPrefsCorreoMER.EnviarCorreoDocsVisita && !lBoPedido.Cliente.EsClienteNuevo)
                {
                    lnkbtnEnviarCorreo.Enabled = true;
                }
            }
            // Shows again the send-data panel and anchor that were hidden above, but only when the
            // order is marked as sent.
            pnlDatosEnvio.Visible = lBoPedido.EnviadoPorCorreo;
            anchorEnviado.Visible = lBoPedido.EnviadoPorCorreo;
            usrctrlAcciones.HabilitarEliminacion = false;
        }

        protected override void ConfigurarPantalla()
        {
            TmspListaDeSeleccionMonedas lListaMonedas = new TmspListaDeSeleccionMonedas();
            lListaMonedas.ObtenerDatos();
            drpdnMoneda.DataValueField = "MONEDA_ID";
            drpdnMoneda.DataTextField = "NOMBRE";
            drpdnMoneda.DataSource = lListaMonedas.DatosSelector;
            drpdnMoneda.DataBind();
        }

        protected override void CargarDatosEnPantalla()
        {
            var lBoPedido = (TmspBoPedido)Session["Bo"];
            lblDescImporteNeto.Text = "";
            lblDescripcion.Text = lBoPedido.Descripcion;
            txtbxDescripcion.Text = lBoPedido.Descripcion;
            lblFecha.Text = lBoPedido.Fecha.ToString("dd/MMM/yyyy");
            // A delivery date before 1900 counts as none; for example a default DateTime, year 1,
            // shows an empty label.
            if (lBoPedido.FechaEntrega.Year < 1900)
            {
                lblbrowseEntrega.Text = string.Empty;
            }
            else
            {
                lblbrowseEntrega.Text = lBoPedido.FechaEntrega.ToString("dd/MMM/yyyy");
            }
            lblMoneda.Text = lBoPedido.Moneda.Nombre;
            drpdnMoneda.SelectedValue = lBoPedido.Moneda.Id.ToString(System.Globalization.CultureInfo.CurrentCulture);
            lblNombre.Text = lBoPedido.Cliente.Nombre;
            lblFolio.Text = lBoPedido.Folio;
            if (lBoPedido.Cliente.EsClienteNuevo)
            {
                // For a new client the first '\r'-separated part of the description is shown as
                // the contact; "A\r\nB" gives "A", and text without '\r' is shown whole.
                string[] lPartes = lBoPedido.Descripcion.Split('\r');
                lblContacto.Text = lPartes[0];
                trContacto.Visible = true;
            }
            else
            {
                lblContacto.Text = "";
                trContacto.Visible = false;
            }

            // A currency Id of 0 falls back to the client's currency. This replaces the "0"
            // selection made above and gives the order a recovered currency object.
            if (lBoPedido.Moneda.Id == 0)
            {
                drpdnMoneda.SelectedValue = lBoPedido.Cliente.Moneda.Id.ToString(System.Globalization.CultureInfo.CurrentCulture);
                lBoPedido.Moneda = new TmspBoMoneda();                          
                lBoPedido.Moneda.Id = lBoPedido.Cliente.Moneda.Id;
                lBoPedido.Moneda.Recuperar();
            }
            txtbxOrdenCompra.Text = ((TmspBoPedido)Session["Bo"]).OrdenCompra;
            lblOrdenCompra.Text = ((TmspBoPedido)Session["Bo"]).OrdenCompra;

            lblFechaEnvio.Text = lBoPedido.FechaHoraEnvio.ToString("dd/MMM/yyyy HH:mm");
            lblDireccionCorreo.Text = lBoPedido.Cliente.EmailImp;            

            // Shows a line-item error left in the session once and then clears it; an empty
            // message is left in place.
            if (Session["ErrorEnPartida"] != null)
            {
                string lMensaje = Session["ErrorEnPartida"].ToString();
                if (!string.IsNullOrEmpty(lMensaje))
                {
                    SetMensajeError(lMensaje);
                    Session["ErrorEnPartida"] = null;
                }
            }            
        }

        /// <summary>
        /// Positions the pager for the current line count before binding, so the shown page matches
        /// the list size.
        /// </summary>
        protected override void CargarListaEnPantalla()
        {
            var lBoPedido = (TmspBoPedido)Session["Bo"];
            lstvwPartidas.DataSource = lBoPedido.ListaPartidas;
            PosicionarPagina(lBoPedido.ListaPartidas.Count);
            lstvwPartidas.DataBind();
        }

        protected override void SetParamsMasterPage()
        {
            base.SetParamsMasterPage();
            if (Session["CapturandoNuevaVisita"] != null && (bool)Session["CapturandoNuevaVisita"])
            {
                FMostrarBotonInicio = false;
            }
            var lBoPedido = (TmspBoPedido)Session["Bo"];
            TextoPathUbicacion = "Pedido";
            // Names longer than 9 characters are cut to 9 plus "..."; a 12-character name shows
            // its first 9 characters followed by "...".
            if (TmspStrgyVarGlobales.GetInstancia().Usuario.Nombre.Length > 9)
            {
                TextoUsuarioConectado = TmspStrgyVarGlobales.GetInstancia().Usuario.Nombre.Substring(0, 9) + "...";
            }
            else
            {
                TextoUsuarioConectado = TmspStrgyVarGlobales.GetInstancia().Usuario.Nombre;
            }
            FTituloPagina = TmspStrgyVarGlobales.GetInstancia().Sistema + " - " + TmspStrgyVarGlobales.GetInstancia().Empresa;
            // Status "P" gives "Pedido nuevo" while the Id is 0 and "Pedido pendiente" otherwise.
            // Any status other than P, S or C keeps "Pedido".
            switch (lBoPedido.Estatus)
            {
                case ("P"):
                    if (lBoPedido.Id != 0)
                    {
                        TextoPathUbicacion = "Pedido pendiente";
                    }
                    else
                    {
                        TextoPathUbicacion = "Pedido nuevo";
                    }
                    break;
                case ("S"):
                    TextoPathUbicacion = "Pedido surtido";
                    break;
                case ("C"):
                    TextoPathUbicacion = "Pedido cancelado";
                    break;

            }
        }

        protected override void MostrarTotales()
        {
            TmspBoPedido lBoDocumento = (TmspBoPedido)Session["Bo"];
            // Totals are recalculated first so the labels reflect the current lines and currency.
            lBoDocumento.CalculaTotales();
            // In the current culture 1234.5 shows as "1,234.50"; the discount formats keep two to
            // six decimals, so 0.125 shows "0.125".
            lblSubTotal2.Text = lBoDocumento.SubTotal.ToString("#,##0.00");
            lbltotal2.Text = lBoDocumento.TotalAPagar.ToString("$#,#0.00");
            lblMonedaTotal.Text = lBoDocumento.Moneda.Simbolo;
            lblPartidas2.Text = lBoDocumento.ListaPartidas.Count.ToString("#0");
            lblDescuento.Text = lBoDocumento.TotalDescuentoArt.ToString("#,#0.00####");
            lblDescuentoExtra.Text = lBoDocumento.DsctoImporte.ToString("#,#0.00####");
            lblImporteNeto.Text = lBoDocumento.ImporteNeto.ToString("$#,#0.00");
            lblImpuestos.Text = lBoDocumento.TotalImpuestos.ToString("#,#0.00");
            lblRetenciones.Text = lBoDocumento.TotalRetenciones.ToString("#,#0.00");

            // Each detail row hides when its amount is zero. The net amount row shows only when it
            // differs from the subtotal, and the currency symbol only for a non-local currency.
            trSubtotal.Visible = lBoDocumento.SubTotal != 0;
            trDescuento.Visible = lBoDocumento.TotalDescuentoArt != 0;
            trDescuentoExtra.Visible = lBoDocumento.DsctoImporte != 0;
            trImporteNeto.Visible = lBoDocumento.SubTotal != lBoDocumento.ImporteNeto;
            trImpuestos.Visible = lBoDocumento.TotalImpuestos != 0;
            trRetenciones.Visible = lBoDocumento.TotalRetenciones != 0;

            lblMonedaTotal.Visible = !lBoDocumento.Moneda.EsMonedaLocal;
            trPartidas.Visible = lBoDocumento.ListaPartidas.Count != 0;
        }

        /// <summary>
        /// Rebinds the list and pager on every pre-render so paging always reflects the session
        /// order.
        /// </summary>
        protected void dtpgrPedidos_PreRender(object sender, EventArgs e)
        {
            CargarListaEnPantalla();
            ConfigurarPager();
        }

        protected void drpdnMoneda_SelectedIndexChanged(object sender, EventArgs e)
        {
            CambiarMoneda();
            TmspFocoControl.EstablecerFocoControl(drpdnMoneda, Page);
        }

        /// <summary>
        /// Does nothing when the selection matches the order's currency. Otherwise it recovers the
        /// chosen currency, assigns it, and refreshes the list and totals.
        /// </summary>
        private void CambiarMoneda()
        {
            TmspBoPedido lBoPedido = (TmspBoPedido)Session["Bo"];
            TmspBoMoneda lBoMoneda = new TmspBoMoneda();
            if (lBoPedido.Moneda.Id != TmspOpcion.OpcStrToInt(drpdnMoneda.SelectedValue))
            {
                lBoMoneda.Id = TmspOpcion.OpcStrToInt(drpdnMoneda.SelectedValue);
                lBoMoneda.Recuperar();
                lBoPedido.Moneda = lBoMoneda;
                CargarListaEnPantalla();
                MostrarTotales();
            }
        }

        /// <summary>
        /// During visit capture it returns to the visit page in edit mode, passing LeerBd=false,
        /// instead of the inherited navigation.
        /// </summary>
        protected override void RegresarPaginaAnterior()
        {
            if (Session["CapturandoNuevaVisita"] != null && (bool)Session["CapturandoNuevaVisita"])
            {
                Response.Redirect("TmspPageVisita.aspx?Modo=edicion&LeerBd=false");
            }
            else
            {
                base.RegresarPaginaAnterior();
            }
        }

        /// <summary>
        /// For a saved order in visit capture, it reloads the order and swaps it into the visit.
        /// Removing by the folio stored when editing began, before adding, keeps the visit from
        /// holding the order twice.
        /// </summary>
        protected override void FinalizarGuardar()
        {
            if (Session["CapturandoNuevaVisita"] != null && (bool)Session["CapturandoNuevaVisita"])
            {
                TmspBoVisita lBoVisita = (TmspBoVisita)Session["BoVisita"];
                TmspBoPedido lBoPedido = (TmspBoPedido)Session["Bo"];
                if (lBoPedido.Id > 0)
                {
                    lBoPedido.Recuperar();
                    lBoVisita.RemoverPedido(ViewState["FolioPedido"].ToString());
                    lBoVisita.AnadirPedido(lBoPedido);
                }
            }
            base.FinalizarGuardar();
        }

        /// <summary>
        /// Redisplays the session order first. A new order in visit capture then goes back to the
        /// visit page, and any other case uses the inherited cancel.
        /// </summary>
        protected override void CancelarEdicionDocumento()
        {
            CargarDatosEnPantalla();
            if (((TmspBoPedido)Session["Bo"]).EsNuevo && Session["CapturandoNuevaVisita"] != null && (bool)Session["CapturandoNuevaVisita"])
            {                                
                Response.Redirect("TmspPageVisita.aspx?Modo=edicion&LeerBd=false");                
            }
            else
            {
                base.CancelarEdicionDocumento();
            }
        }

        /// <summary>
        /// Copies the inputs into the session order before leaving, so edits made during visit
        /// capture are not lost, and passes the current Modo on to the tax page.
        /// </summary>
        protected void lnkbtnReemplazarImp_Click(object sender, EventArgs e)
        {
            CargarDatosEnBo();
            Response.Redirect("TmspPageImpuestosSustDoctoVe.aspx?Modo=" + Request.QueryString["Modo"]);            
        }

        /// <summary>
        /// A pending order outside visit capture shows lblCantidadStr and hides lblCantidad, and
        /// every other case does the reverse. This must match the header text set in
        /// lstvwPartidas_LayoutCreated.
        /// </summary>
        protected override void lstvwPartidas_ItemDataBound(object sender, ListViewItemEventArgs e)
        {
            base.lstvwPartidas_ItemDataBound(sender, e);
            TmspBoPedido lBoPedido = (TmspBoPedido)Session["Bo"];            
            var lLblCantidad = e.Item.FindControl("lblCantidad") as Label;
            var lCantidadStr = e.Item.FindControl("lblCantidadStr") as Label;
            if (lBoPedido.Estatus == "P")   
            {
                if (Session["CapturandoNuevaVisita"] == null || !(bool)Session["CapturandoNuevaVisita"])
                {
                    lCantidadStr.Visible = true;
                    lLblCantidad.Visible = false;
                    return;
                }
            }
            lLblCantidad.Visible = true;
            lCantidadStr.Visible = false;

        }
        /// <summary>
        /// Uses the same status and visit-capture test as item binding, so the header reads
        /// "Unids./Surt." exactly when the alternate quantity label is shown.
        /// </summary>
        protected void lstvwPartidas_LayoutCreated(object sender, EventArgs e)
        {
            TmspBoPedido lBoPedido = (TmspBoPedido)Session["Bo"];
            var lHtmlGenericControl = ((ListView)sender).FindControl("EncUnidades") as HtmlGenericControl;
            if (lBoPedido.Estatus == "P")
            {
                if (Session["CapturandoNuevaVisita"] == null || !(bool)Session["CapturandoNuevaVisita"])
                {
                    lHtmlGenericControl.InnerText = "Unids./Surt.";
                    return;
                }                
            }
           
            lHtmlGenericControl.InnerText = "Unidades";
        }

        /// <summary>
        /// Limits the description to 200 characters in the browser on key press and key up.
        /// </summary>
        protected override void RegistrarScripts()
        {
            Page.ClientScript.RegisterStartupScript(GetType(), "ValidarMaxLengthScript", "<script type=\"text/javascript\" src=\"./js/ValidarMaxLength-min.js\"></script>", false);
            txtbxDescripcion.Attributes.Add("onkeypress", " ValidarMaxLength(this, 200);");
            txtbxDescripcion.Attributes.Add("onkeyup", " ValidarMaxLength(this, 200);");
        }

        protected override void AccionesInicializarGuardar()
        {
            base.AccionesInicializarGuardar();           
            // Enforces the same 200 limit on the server when the script did not run; a
            // 250-character description keeps its first 200.
            if (txtbxDescripcion.Text.Length>200)
            {
                txtbxDescripcion.Text = txtbxDescripcion.Text.Substring(0, 200);            
            }
        }

        /// <summary>
        /// During visit capture the cancelled order is removed from the visit by its folio before
        /// the inherited handling.
        /// </summary>
        protected override void FinalizarCancelarDocumento()
        {
            if (Session["CapturandoNuevaVisita"] != null && (bool)Session["CapturandoNuevaVisita"])
            {
                TmspBoVisita lBoVisita = (TmspBoVisita)Session["BoVisita"];
                TmspBoPedido lBoPedido = (TmspBoPedido)Session["Bo"];
                lBoVisita.RemoverPedido(lBoPedido.Folio);              
            }
            base.FinalizarCancelarDocumento();
        }

        /// <summary>
        /// Scrolls back to the "aPartidas" anchor after a page change so the list stays in view.
        /// </summary>
        protected void lstvwPartidas_PagePropertiesChanged(object sender, EventArgs e)
        {
            TmspFocoControl.MoverScroll(this, "aPartidas");
        }
        #endregion

        protected void lnkbtnEnviarCorreo_Click(object sender, EventArgs e)
        {
            EnviarCorreoSelected();
        }

        

        /// <summary>
        /// Works in two phases. A missing sender account, or any other TmspException while
        /// recovering it, shows a message and stops before anything is sent. Errors of other types
        /// are not caught.
        /// </summary>
        private void EnviarCorreoSelected()
        {
            OcultarMensaje(lblMensaje);
            var lBoPedido = (TmspBoPedido)Session["Bo"];
            TmspBoPreferenciasCorreoMER lPrefsCorreoMER = new TmspBoPreferenciasCorreoMER();
            lPrefsCorreoMER.Recuperar();
            TmspPersRemitenteCorreo lPersRemitenteCorreo = new TmspPersRemitenteCorreo(lPrefsCorreoMER);
            try
            {
                lPersRemitenteCorreo.Recuperar(lPrefsCorreoMER.IdCuentaCorreo);
            }
            catch (TmspException ex)
            {
                // Replaces the message only when the record is missing and the error comes from
                // the sender account; other errors keep their own message.
                if (ex.CodigoError == (int)ECodigoErrorModulo.eErrorRegNoExiste && ex.Referencia == "TmspPersRemitenteCorreo")
                {
                    ex.MessageMsp = string.Format("La cuenta de correo electrónico para enviar documentos de las visitas ya no existe. Indique otra cuenta de correo electrónico en las preferencias de la empresa de Zennerex en ruta.");
                }
                SetMensajeError(lblMensaje, ex.MessageMsp);
                return;
            }
            try
            {
                TmspSenderCorreoObj lSenderCorreoObj = new TmspSenderCorreoObj(new TmspFactoryCorreoVe(), lPrefsCorreoMER.IdCuentaCorreo);
                lSenderCorreoObj.EnviarObjeto<TmspBoPedido>(lBoPedido, lPrefsCorreoMER);
                // The send data is set and saved only after sending succeeds, so a failed send
                // leaves the order unmarked.
                lBoPedido.EnviadoPorCorreo = true;
                lBoPedido.FechaHoraEnvio = TmspInfoServerBd.GetFechaHoraServer();
                // The saved address is the Email of the client's principal address, while the
                // screen label shows Cliente.EmailImp.
                lBoPedido.CorreoEnvio = lBoPedido.Cliente.ObtenerDireccionPrincipal().Email;
                lBoPedido.ActualizarDatosEnvio();
                // Refreshes the labels so the new send time and address show before the panel is
                // revealed.
                CargarDatosEnPantalla();
                pnlDatosEnvio.Visible = true;
                anchorEnviado.Visible = true;
                TmspFocoControl.MoverScroll(this, "aEnviadoCorreo");
            }
            catch (TmspException ex)
            {
                // Incomplete data is reported as a missing or invalid client email address.
                if (ex.CodigoError == (int)ECodigoErrorModulo.eErrorDatosIncompletos)
                {
                    ex.MessageMsp = string.Format("El cliente no tiene registrada una dirección de correo o la dirección no es válida");
                }
                SetMensajeError(lblMensaje, ex.MessageMsp);
            }            
        }

              

    }
}
