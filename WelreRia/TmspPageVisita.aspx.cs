/*
 * Code-behind for an ASP.NET Web Forms page that creates, edits or shows one client visit,
 * selected by the query-string value "Modo" ("alta", "edicion" or "browse"). EstablecerBo finds or
 * builds the visit and places it in Session["Bo"], and in Session["BoVisita"] for new and browsed
 * visits. The base CRUD page then calls the overridden hooks, which set up the screen, copy the
 * visit into controls and copy controls back into it. Before redirecting to the order, payment or
 * portfolio page, the edits are copied into the visit and Session["Bo"] is replaced by the order
 * or payment. Session["CapturandoNuevaVisita"] marks that a visit is being captured. ViewState
 * keeps the original start time and observations, so that saving a visit with no real change puts
 * its start time back.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Globalization;
using BrilalinComun;
using CyteMex;
using JalreVo;
using ElteVel;
using LanraDor;
using ObdeBex;

namespace WelreRia
{
    /// <summary>
    /// Page class whose protected hooks are overridden and called by the CRUD document base page;
    /// the control fields below are bound to controls declared in the page markup.
    /// </summary>
    public class TmspPageVisita : CyteMex.Pages.TmspPageCRUDDocumento
    {
        protected TmspUCCapturaAcciones usrctrlAcciones;
        protected LinkButton lnkbtnAddPartida;
        protected Label lblMensaje;
        protected LinkButton lnkbtnCartera;
        protected LinkButton lnkbtnNuevoPedido;
        protected LinkButton lnkbtnNuevoCobro;
        protected Panel pnlGeneral;
        protected Label lblNombre;
        protected HtmlAnchor aRazonesSusp;
        protected Label lblFecha;
        protected HtmlTableRow trSaldoActual;
        protected Label lblSaldoActualDesc;
        protected Label lblBrowseSaldoActual;
        protected Label lblMonedaSaldoActual;
        protected HtmlTableRow trCreditoDisp;
        protected Label lblCreditoDisponibleDesc;
        protected Label lblBrowseCreditoDisponible;
        protected Label lblMonedaCreditoDisp;
        protected Label lblEmail;
        protected Label lblBrowseEmail;
        protected Label lblObservacionesDesc;
        protected Label lblBrowseObservaciones;
        protected TextBox txtbxObservaciones;
        protected CheckBox chkbxInefectiva;
        protected Label lblDescInefectiva;
        protected DropDownList drpdwnInefectiva;
        protected Label lblBrowseInefectiva;
        protected Panel pnlDatosClienteNuevo;
        protected Label lblTituloClienteNuevo;
        protected Label lblMensajePnlClienteNuevo;
        protected Label lblNombreCteNvo;
        protected TextBox txtbxNombreCteNvo;
        protected Label lblContactoDesc;
        protected TextBox txtbxContacto;
        protected Label lblRfcCurp;
        protected TextBox txtbxRfcCurp;
        protected Label lblTelefonoDesc;
        protected TextBox txtbxTelefono;
        protected Label lblEmailDesc;
        protected TextBox txtbxEmail;
        protected Label lblCalle;
        protected TextBox txtbxCalle;
        protected Label lblReferencia;
        protected TextBox txtbxReferencia;
        protected Label lblCiudad;
        protected TextBox txtbxCiudad;
        protected Label lblCP;
        protected TextBox txtbxCP;
        protected global::System.Web.UI.WebControls.Panel pnlDocumentos;
        protected global::System.Web.UI.WebControls.Label lblTituloDocumentos;
        protected global::System.Web.UI.WebControls.GridView grdvwDocumentos;
        protected Panel pnlTotales;
        protected Label lblTituloTotales;
        protected GridView grdvwTotales;
        protected Panel pnlRazonesSusp;
        protected Label lblTituloRazonesSusp;
        protected Label lblBrowseRazonesSuspension;
        protected ListView lstvwPartidas;

        /// <summary>
        /// Error text shown by lnkbtnNuevoCobro_Click when the receivables preference for issuing
        /// CFDI on payments is undefined; it holds HTML line breaks because a label renders it.
        /// </summary>
        private const String cMensajePrefEmitirCfdis = "No es posible dar de alta el cobro. <br />La preferencia \"Emitir CFDI de los cobros\" no está definida en las preferencias de empresa de Cuentas por cobrar. <br />Indíquela para continuar.";

        ///<summary>1 si el usuario puede generar ticket de ventas, 0 en otro caso</summary>
        public int MostrarGenerarTicket
        {
            // Returns 1 only when Modo is "alta" or "edicion", a visit is in Session["Bo"] and it
            // has at least one payment or order row; for example Modo=browse always gives 0.
            get
            { 
                TmspBoVisita vBoVisita = (TmspBoVisita)Session["Bo"];

                if (Request.QueryString["Modo"] != null)
                    if (Request.QueryString["Modo"] == "alta" ||Request.QueryString["Modo"] == "edicion")
                        if (vBoVisita != null)
                            if (vBoVisita.DataTableCobros.Rows.Count > 0 || vBoVisita.DataTablePedidos.Rows.Count > 0)
                                    return 1;

                return 0;

            }
        }

        
        #region Métodos protegidos Base

        /// <summary>
        /// Builds the navigation path text, the shortened user name and the page title shown by the
        /// master page.
        /// </summary>
        protected override void SetParamsMasterPage()
        {
            base.SetParamsMasterPage();

            //Informa de la ubicación en el path de navegación:
            TextoPathUbicacion = "Visita ";

            // Names longer than 9 characters are cut to their first 9 plus "..."; a 12-character
            // name shows as 9 characters and "...".
            if (TmspStrgyVarGlobales.GetInstancia().Usuario.Nombre.Length > 9)
            {
                TextoUsuarioConectado = TmspStrgyVarGlobales.GetInstancia().
                   Usuario.Nombre.Substring(0, 9) + "...";

            }
            else
            {
                TextoUsuarioConectado = TmspStrgyVarGlobales.GetInstancia().Usuario.Nombre;
            }

            // Reads Session["BoVisita"] rather than Session["Bo"]; EstablecerBo sets that key for
            // the "alta" and "browse" modes, and the "edicion" mode expects it to be set already.
            TmspBoVisita vBoVisita = (TmspBoVisita)Session["BoVisita"];

            if (vBoVisita.EsNuevo)
            {                
                TextoPathUbicacion += "nueva";
            }
            else
            {
                switch (vBoVisita.Estatus)
                {
                    case "L":
                        TextoPathUbicacion += "planeada";
                        break;
                    case "F":
                        TextoPathUbicacion += "efectiva";
                        break;
                    case "I":
                        TextoPathUbicacion += "inefectiva";
                        break;
                    case "N":
                        TextoPathUbicacion += "incumplida";
                        break;
                }
                
            }

            FTituloPagina = (TmspStrgyVarGlobales.GetInstancia().Sistema + " - " +
               TmspStrgyVarGlobales.GetInstancia().Empresa);
        }

        /// <summary>Carga en pantalla los totales de la visita o los documentos asociados a ella</summary>
        protected override void CargarListaEnPantalla()
        {
            // In browse mode shows the sales and payment totals grid; otherwise shows the
            // documents linked to the visit.
            TmspBoVisita vBoVisita = (TmspBoVisita)Session["Bo"];

            if (Request.QueryString["Modo"] != null)
            {
                // Browse mode builds a two-row table (sales, payments) and returns early, so the
                // documents grid is not bound.
                if (Request.QueryString["Modo"] == "browse")
                {                                        
                    DataTable vDataTableVentaCobro = new DataTable();
                    vDataTableVentaCobro.Columns.Add("DESCRIPCION");
                    vDataTableVentaCobro.Columns.Add("IMPORTE");
                    // The column is typed Decimal so the grid's "{0:$#,##0.00}" format applies;
                    // with a string column the numeric format would be ignored.
                    vDataTableVentaCobro.Columns["IMPORTE"].DataType = typeof(Decimal);
                    vDataTableVentaCobro.Rows.Add(vDataTableVentaCobro.NewRow());
                    vDataTableVentaCobro.Rows.Add(vDataTableVentaCobro.NewRow());
                    vDataTableVentaCobro.Rows[0]["DESCRIPCION"] = "Ventas:";
                    vDataTableVentaCobro.Rows[0]["IMPORTE"] = vBoVisita.TotalImportePedidos;
                    vDataTableVentaCobro.Rows[1]["DESCRIPCION"] = "Cobros:";
                    vDataTableVentaCobro.Rows[1]["IMPORTE"] = vBoVisita.TotalImporteCobros;
                    grdvwTotales.DataSource = vDataTableVentaCobro;
                    grdvwTotales.DataBind();
                    return;
                }
            }

            // Outside browse mode the documents grid is bound, and its panel is hidden when the
            // visit has no linked documents.
            DataTable vDataTable = vBoVisita.GetDocumentos();

            if (vDataTable.Rows.Count > 0)
            {
                pnlDocumentos.Visible = true;
                grdvwDocumentos.DataSource = vDataTable;
                grdvwDocumentos.DataBind();
            }
            else
            {
                pnlDocumentos.Visible = false;
            }
        }

        /// <summary>Actualiza las opciones que el usuario dispone para
        /// la edición de operaciones de acuerdo a su nivel de acceso.</summary>
        protected override void ConfigurarOpcionesUsuario()
        {

            // Each rule after the preference lines can only switch an option off, so their order
            // does not change the result; only the first two assignments can turn the buttons on.
            TmspBoVisita vBoVisita = (TmspBoVisita)Session["Bo"];

            TmspBoPreferenciasEmpresa vBoPrefEmpresa = new TmspBoPreferenciasEmpresa();
            vBoPrefEmpresa.Recuperar(false);

            lnkbtnNuevoPedido.Enabled = vBoPrefEmpresa.PermitirCapturarPedidos;
            lnkbtnNuevoCobro.Enabled = vBoPrefEmpresa.PermitirCapturarCobros;
            // Existing clients suspended for sales cannot receive new orders; new clients are
            // exempt from this rule.
            if (vBoVisita.Cliente.SuspendidoVentas && !vBoVisita.Cliente.EsClienteNuevo)
                lnkbtnNuevoPedido.Enabled = false;

            if (Request.QueryString["Modo"] != null)
            {
                if (Request.QueryString["Modo"] == "browse")
                {
                    lnkbtnNuevoPedido.Enabled = false;
                    lnkbtnNuevoCobro.Enabled = false;
                }
            }

            // An ineffective visit cannot take new orders or payments.
            if (chkbxInefectiva.Checked)
            {
                lnkbtnNuevoPedido.Enabled = false;
                lnkbtnNuevoCobro.Enabled = false;
            }

            //Nuevos clientes no tienen cartera
            if (vBoVisita.Cliente.EsClienteNuevo)
                lnkbtnCartera.Enabled = false;

            //Verificar si se puede vender a clientes nuevos
            if (!vBoPrefEmpresa.PermitirVenderAClientesNuevos && vBoVisita.Cliente.EsClienteNuevo)   
                lnkbtnNuevoPedido.Enabled = false;

            // In browse mode the credit row shows only for planned visits (L). Otherwise it needs
            // a positive credit limit and the credit-check preference; for example a limit of 0
            // hides it even when the preference is on.
            if (Request.QueryString["Modo"] == "browse" && vBoVisita.Estatus != "L")
            {
                trCreditoDisp.Visible = false;
            }
            else
            {
                trCreditoDisp.Visible = true;
                if (vBoVisita.Cliente.LimiteCredito <= 0 || !vBoPrefEmpresa.VerificarLimiteCredito)                   
                    trCreditoDisp.Visible = false;
            }

        }

        /// <summary>Establece las propiedades para la UC de captura de acciones</summary>
        protected override void SetParamsCRUD()
        {
            // Hands the partidas list, the actions control, the message label and the
            // business-object type to the base CRUD page.
            FListViewPartidas = lstvwPartidas;
            FUCCapturaAcciones = usrctrlAcciones;
            LabelMensajes = lblMensaje;
            FTypeBo = typeof(TmspBoVisita);
        }

        /// <summary>
        /// Switches to editable observations. New clients get the new-client data panel instead of
        /// the balance and credit rows, since they have no account history.
        /// </summary>
        protected override void InicioEdicion()
        {
            TmspBoVisita vBoVisita = (TmspBoVisita)Session["Bo"];
            lblBrowseObservaciones.Visible = false;
            txtbxObservaciones.Visible = true;
            pnlTotales.Visible = false;
            lblDescInefectiva.Visible = false;
            lblBrowseInefectiva.Visible = false;

            if (vBoVisita.Cliente.EsClienteNuevo)
            {
                pnlDatosClienteNuevo.Visible = true;
                trCreditoDisp.Visible = false;
                trSaldoActual.Visible = false;
            }
            else
            {
                pnlDatosClienteNuevo.Visible = false;
                trCreditoDisp.Visible = true;
                trSaldoActual.Visible = true;
            }
            usrctrlAcciones.HabilitarModificacion = true;
        }

        /// <summary>
        /// Read-only view. Delete and cancel are always off, and only planned visits (L) can be
        /// modified or open the portfolio.
        /// </summary>
        protected override void InicioBrowse()
        {
            TmspBoVisita vBoVisita = (TmspBoVisita)Session["Bo"];

            lblBrowseObservaciones.Visible = true;
            txtbxObservaciones.Visible = false;
            lblBrowseEmail.Visible = true;
            pnlDatosClienteNuevo.Visible = false;
            pnlDocumentos.Visible = false;

            if (vBoVisita.Estatus == "F")
                pnlTotales.Visible = true;
            else
                pnlTotales.Visible = false;

            usrctrlAcciones.HabilitarEliminacion = false;
            usrctrlAcciones.HabilitarCancelacion = false;

            if (vBoVisita.Estatus == "L")
            {
                usrctrlAcciones.HabilitarModificacion = true;
                lnkbtnCartera.Visible = true;
            }
            else
            {
                usrctrlAcciones.HabilitarModificacion = false;
                lnkbtnCartera.Visible = false;
                // Non-planned visits never show the suspension reasons, whatever
                // CargarDatosEnPantalla decided.
                aRazonesSusp.Visible = false;
                pnlRazonesSusp.Visible = false;
            }

            chkbxInefectiva.Visible = false;
            lblDescInefectiva.Visible = true;
            drpdwnInefectiva.Visible = false;
            lblBrowseInefectiva.Visible = true;

            // The ineffective-reason label stays visible only for statuses other than F, N and L,
            // such as I.
            if (vBoVisita.Estatus == "F" || vBoVisita.Estatus == "N" || vBoVisita.Estatus == "L")
            {
                lblDescInefectiva.Visible = false;
                lblBrowseInefectiva.Visible = false;
            }

            lnkbtnNuevoPedido.Visible = false;
            lnkbtnNuevoCobro.Visible = false;

            // Balance and credit rows appear only for planned visits of existing clients.
            if (!vBoVisita.Cliente.EsClienteNuevo && vBoVisita.Estatus == "L")
            {
                trCreditoDisp.Visible = true;
                trSaldoActual.Visible = true;
            }
            else
            {
                trCreditoDisp.Visible = false;
                trSaldoActual.Visible = false;
            }

            // Called last so that its credit-row rule overrides the visibility set above.
            ConfigurarOpcionesUsuario();
        }

        /// <summary>
        /// Same screen setup as InicioEdicion, used when a visit is being created.
        /// </summary>
        protected override void InicioAlta()
        {
            TmspBoVisita vBoVisita = (TmspBoVisita)Session["Bo"];

            lblBrowseObservaciones.Visible = false;
            txtbxObservaciones.Visible = true;
            lblDescInefectiva.Visible = false;
            lblBrowseInefectiva.Visible = false;
            pnlTotales.Visible = false;

            if (vBoVisita.Cliente.EsClienteNuevo)
            {
                pnlDatosClienteNuevo.Visible = true;
                trCreditoDisp.Visible = false;
                trSaldoActual.Visible = false;
            }
            else
            {
                pnlDatosClienteNuevo.Visible = false;
                trCreditoDisp.Visible = true;
                trSaldoActual.Visible = true;
            }
            usrctrlAcciones.HabilitarModificacion = true;
        }

        /// <summary>
        /// Columns are built in code because AutoGenerateColumns is off; this must run before the
        /// grids are bound.
        /// </summary>
        protected override void ConfigurarPantalla()
        {
            drpdwnInefectiva.DataTextField = "NOMBRE";
            drpdwnInefectiva.DataValueField = "RAZON_VIS_INEF_ID";

            grdvwDocumentos.AutoGenerateColumns = false;
            grdvwDocumentos.ShowHeader = false;
            grdvwDocumentos.GridLines = GridLines.None;

            ButtonField vBtnDescripcion = new ButtonField();
            // The "Select" command turns the description into a link that raises
            // SelectedIndexChanging, handled by grdvwDocumentos_SelectedIndexChanging.
            vBtnDescripcion.CommandName = "Select";
            vBtnDescripcion.DataTextField = "DESCR_DOC";
            vBtnDescripcion.ItemStyle.HorizontalAlign = HorizontalAlign.Left;
            vBtnDescripcion.ItemStyle.CssClass = "ElemTablaEspDer";
            grdvwDocumentos.Columns.Add(vBtnDescripcion);

            // FOLIO ends up as column index 1, which grdvwDocumentos_RowDataBound reformats.
            BoundField vFolioField = new BoundField();
            vFolioField.DataField = "FOLIO";
            vFolioField.ItemStyle.HorizontalAlign = HorizontalAlign.Left;
            vFolioField.ItemStyle.CssClass = "ElemTablaEspDer";
            grdvwDocumentos.Columns.Add(vFolioField);

            vFolioField = new BoundField();
            vFolioField.DataField = "IMPORTE";
            vFolioField.ItemStyle.HorizontalAlign = HorizontalAlign.Right;
            // For example 1234.5 is shown as "$1,234.50".
            vFolioField.DataFormatString = "{0:$#,##0.00}";
            grdvwDocumentos.Columns.Add(vFolioField);

            vFolioField = new BoundField();
            vFolioField.DataField = "MONEDA";
            vFolioField.ItemStyle.CssClass = "PaddLeft03";
            vFolioField.ItemStyle.HorizontalAlign = HorizontalAlign.Left;            
            grdvwDocumentos.Columns.Add(vFolioField);                       

            // The selection handler reads these two keys to learn the document type and its id.
            grdvwDocumentos.DataKeyNames = new[] { "DESCR_DOC", "ID" };

            //Configura grid totales
            grdvwTotales.AutoGenerateColumns = false;
            grdvwTotales.ShowHeader = false;
            grdvwTotales.GridLines = GridLines.None;

            BoundField vBoundFieldDesc = new BoundField();
            vBoundFieldDesc.DataField = "DESCRIPCION";
            vBoundFieldDesc.ItemStyle.HorizontalAlign = HorizontalAlign.Left;
            vBoundFieldDesc.ItemStyle.CssClass = "ElemTablaEspDer";
            grdvwTotales.Columns.Add(vBoundFieldDesc);

            BoundField vBoundField = new BoundField();
            vBoundField.DataField = "IMPORTE";
            vBoundField.ItemStyle.HorizontalAlign = HorizontalAlign.Right;
            vBoundField.DataFormatString = "{0:$#,##0.00}";
            grdvwTotales.Columns.Add(vBoundField);

        }

        /// <summary>
        /// Copies the visit in Session["Bo"] into the page controls and then applies the option
        /// rules.
        /// </summary>
        protected override void CargarDatosEnPantalla()
        {

            TmspBoVisita vBoVisita = (TmspBoVisita)Session["Bo"];

            // While a visit is being captured, the client is reloaded from the database so balance
            // and terms are current.
            if (Session["CapturandoNuevaVisita"] != null)
                if ((Boolean)Session["CapturandoNuevaVisita"])
                {
                    vBoVisita.Cliente.Recuperar(false);
                    vBoVisita.Cliente.CargarCargosyPlazos(null);
                }


            lblNombre.Text = vBoVisita.Cliente.Nombre;

            lblBrowseEmail.Text = vBoVisita.Cliente.EmailImp;

            // New-client fields are filled only when editable; browse mode does not show that
            // panel.
            if ((vBoVisita.Cliente.EsClienteNuevo) && (Request.QueryString["Modo"] != "browse"))
            {
                txtbxNombreCteNvo.Text = vBoVisita.DatosClienteNuevo.Nombre;
                txtbxContacto.Text = vBoVisita.DatosClienteNuevo.Contacto;
                txtbxRfcCurp.Text = vBoVisita.DatosClienteNuevo.RfcCurp;
                txtbxCalle.Text = vBoVisita.DatosClienteNuevo.Calle;
                txtbxReferencia.Text = vBoVisita.DatosClienteNuevo.Referencia;
                txtbxCiudad.Text = vBoVisita.DatosClienteNuevo.Ciudad;
                txtbxCP.Text = vBoVisita.DatosClienteNuevo.CodigoPostal;
                txtbxTelefono.Text = vBoVisita.DatosClienteNuevo.Telefono;
                txtbxEmail.Text = vBoVisita.DatosClienteNuevo.Email;
            }

            if (vBoVisita.Cliente.SuspendidoVentas && !vBoVisita.Cliente.EsClienteNuevo)
            {
                // Suspension reasons are shown while editing, or in browse mode for a planned
                // visit.
                if ((Request.QueryString["Modo"] != "browse") || (vBoVisita.Estatus == "L"))
                {
                    pnlRazonesSusp.Visible = true;
                    aRazonesSusp.Visible = true;

                    TmspRazonesSuspensionClienteMer vRazonesSusp = new TmspRazonesSuspensionClienteMer();

                    lblBrowseRazonesSuspension.Text = TmspMensajesWeb.FormatearLista(vRazonesSusp.RazonesSuspensionCliente(vBoVisita.Cliente));

                    // A leading "<br />" (6 characters) is removed; for example "<br />A<br />B"
                    // becomes "A<br />B".
                    if (lblBrowseRazonesSuspension.Text.IndexOf("<br />", StringComparison.CurrentCulture) == 0)
                    {
                        lblBrowseRazonesSuspension.Text = lblBrowseRazonesSuspension.Text.Substring(6, lblBrowseRazonesSuspension.Text.Length - 6);

                    }
                }
                else
                {
                    aRazonesSusp.Visible = false;
                    pnlRazonesSusp.Visible = false;

                }


            }
            else
            {
                aRazonesSusp.Visible = false;
                pnlRazonesSusp.Visible = false;
            }

            if (Request.QueryString["Modo"] != null)
            {
                if (Request.QueryString["Modo"] == "browse")
                {
                    // Planned and unfulfilled visits show only the date; effective and ineffective
                    // ones show the start date and time plus " a " and the end time. The month
                    // name follows the current culture.
                    if (vBoVisita.Estatus == "L" || vBoVisita.Estatus == "N")
                    {
                        lblFecha.Text = vBoVisita.FechaHoraInicial.ToString("dd/MMM/yyyy");
                    }
                    else if (vBoVisita.Estatus == "F" || vBoVisita.Estatus == "I")
                    {
                        lblFecha.Text = vBoVisita.FechaHoraInicial.ToString("dd/MMM/yyyy HH:mm");
                        lblFecha.Text += " a " + vBoVisita.FechaHoraFinal.ToString("HH:mm");
                    }


                }
                else if (Request.QueryString["Modo"] == "alta" || Request.QueryString["Modo"] == "edicion")
                {
                    lblFecha.Text = vBoVisita.FechaHoraInicial.ToString("dd/MMM/yyyy HH:mm");
                }
            }

            // The reasons list is reloaded and bound on each call, before the selection below is
            // applied.
            TmspListaDeSeleccionRazonesVisInef vRazonesVisInef = new TmspListaDeSeleccionRazonesVisInef();
            vRazonesVisInef.ObtenerDatos();
            drpdwnInefectiva.DataSource = vRazonesVisInef.DatosSelector;
            drpdwnInefectiva.DataBind();

            Int32 vIdRazonVisInef;

            vIdRazonVisInef = vBoVisita.RazonVisInef.Id;

            // Id 0 means no reason. The default reason is preselected in the list, but the
            // checkbox stays unchecked.
            if (vIdRazonVisInef == 0)
            {
                vIdRazonVisInef =  vBoVisita.RazonVisInef.GetRazonVisInefPredet();            
                chkbxInefectiva.Checked = false;
            }
            else
            {
                chkbxInefectiva.Checked = true;
            }

            // When there is no reason and no default, the first item is selected; with an empty
            // source the list is cleared.
            if (vIdRazonVisInef != 0)
            {
                drpdwnInefectiva.SelectedValue = vIdRazonVisInef.ToString(CultureInfo.CurrentCulture);

                lblBrowseInefectiva.Text = drpdwnInefectiva.SelectedItem.Text;

            }
            else
            {
                if ((drpdwnInefectiva.DataSource as DataTable).Rows.Count <= 0)
                {
                    drpdwnInefectiva.DataSource = new DataTable();
                    drpdwnInefectiva.Text = "";
                }
                else
                {
                    drpdwnInefectiva.SelectedIndex = 0;
                }
             
            }

            // Once the visit has orders or payments, it can no longer be marked ineffective.
            if ((vBoVisita.DataTableCobros.Rows.Count > 0) || (vBoVisita.DataTablePedidos.Rows.Count > 0))                                
                chkbxInefectiva.Enabled = false;
                                    
        

            // Outside browse mode the reason list is visible only while the checkbox is checked.
            if (Request.QueryString["Modo"] != "browse")
            {
                if (chkbxInefectiva.Checked)
                {
                    drpdwnInefectiva.Visible = true;
                }
                else
                {
                    drpdwnInefectiva.Visible = false;
                }
            }

            lblBrowseObservaciones.Text = vBoVisita.Observaciones;
            txtbxObservaciones.Text = vBoVisita.Observaciones;

            // Run after the checkbox state is set, because it reads chkbxInefectiva.Checked.
            ConfigurarOpcionesUsuario();

            lblBrowseSaldoActual.Text = vBoVisita.Cliente.SaldoCliente.ToString("$#,##0.00");
            lblBrowseCreditoDisponible.Text = vBoVisita.Cliente.CreditoDisponible.ToString("$#,##0.00");

            // The currency symbol is shown only for non-local currencies; local amounts show the
            // bare "$" format.
            if (!vBoVisita.Cliente.Moneda.EsMonedaLocal)
            {
                lblMonedaSaldoActual.Text = vBoVisita.Cliente.Moneda.Simbolo;
                lblMonedaCreditoDisp.Text = vBoVisita.Cliente.Moneda.Simbolo;
            }
            else
            {
                lblMonedaSaldoActual.Text = String.Empty;
                lblMonedaCreditoDisp.Text = String.Empty;
            }
        }

        /// <summary>
        /// Copies the editable controls into the session visit. The handlers that leave the page
        /// call it first, so edits survive the redirect.
        /// </summary>
        protected override void CargarDatosEnBo()
        {
            TmspBoVisita vBoVisita = (TmspBoVisita)Session["Bo"];

            vBoVisita.Observaciones = txtbxObservaciones.Text;

            vBoVisita.Inefectiva = chkbxInefectiva.Checked;

            if (chkbxInefectiva.Checked)
            {
                // The reason is reloaded from the database by the selected id. Unchecking stores
                // id 0, which AccionesInicializarGuardar reads as "no reason".
                vBoVisita.RazonVisInef.Id = TmspOpcion.OpcStrToInt(drpdwnInefectiva.SelectedValue);
                vBoVisita.RazonVisInef.Recuperar(false);
            }
            else
                vBoVisita.RazonVisInef.Id = 0;



            if (vBoVisita.Cliente.EsClienteNuevo)
            {
                vBoVisita.DatosClienteNuevo.Nombre = txtbxNombreCteNvo.Text;
                vBoVisita.DatosClienteNuevo.Telefono = txtbxTelefono.Text;
                vBoVisita.DatosClienteNuevo.Email = txtbxEmail.Text;
                vBoVisita.DatosClienteNuevo.RfcCurp = txtbxRfcCurp.Text;
                vBoVisita.DatosClienteNuevo.Contacto = txtbxContacto.Text;
                vBoVisita.DatosClienteNuevo.Calle = txtbxCalle.Text;
                vBoVisita.DatosClienteNuevo.Referencia = txtbxReferencia.Text;
                vBoVisita.DatosClienteNuevo.Ciudad = txtbxCiudad.Text;
                vBoVisita.DatosClienteNuevo.CodigoPostal = txtbxCP.Text;


                // Writes the new-client data into the description of each linked order and
                // payment.
                LlenarDescripcionEnDoctos();
            }
        }

        /// <summary>
        /// Tells the base page which button adds a partida.
        /// </summary>
        protected override LinkButton GetBtnAddPartida()
        {
            return lnkbtnAddPartida;
        }

        #endregion
        #region Eventos

        protected void lnkbtnCartera_Click(object sender, EventArgs e)
        {
            MostrarCartera();
        }

        /// <summary>Muestra la pantalla de cartera del cliente con el que se hizo la visita</summary>
        private void MostrarCartera()
        {
            // Saves the on-screen edits into the visit before leaving for the portfolio page,
            // which gets the client id.
            CargarDatosEnBo();

            TmspBoVisita vBoVisita = (TmspBoVisita)Session["Bo"];
            Response.Redirect("TmspPageCartera.aspx?Id=" + vBoVisita.Cliente.Id);
        }

        protected void chkbxInefectiva_CheckedChanged(object sender, EventArgs e)
        {
            CambioEstadoVisita();
        }

        /// <summary>
        /// Handles toggling the ineffective checkbox: new-client data is hidden while ineffective,
        /// and the reason id follows the list or is 0.
        /// </summary>
        private void CambioEstadoVisita()
        {

            TmspMensajesWeb.Ocultar(lblMensaje);

            TmspBoVisita vBoVisita = (TmspBoVisita)Session["Bo"];

            if (chkbxInefectiva.Checked)
            {
                if (vBoVisita.Cliente.EsClienteNuevo)
                    pnlDatosClienteNuevo.Visible = false;

                drpdwnInefectiva.Visible = true;

                // With no items in the list the reason id is set to 0, which avoids parsing an
                // empty value.
                if (drpdwnInefectiva.Items.Count > 0)
                    vBoVisita.RazonVisInef.Id = Int32.Parse(drpdwnInefectiva.SelectedValue);
                else
                    vBoVisita.RazonVisInef.Id = 0;

                TmspFocoControl.EstablecerFocoControl(drpdwnInefectiva, this);
            }
            else
            {
                if (vBoVisita.Cliente.EsClienteNuevo)
                    pnlDatosClienteNuevo.Visible = true;

                drpdwnInefectiva.Visible = false;
                vBoVisita.RazonVisInef.Id = 0;
            }

            // Re-applies the order and payment button rules for the new checkbox state.
            ConfigurarOpcionesUsuario();
        }

        protected void drpdwnInefectiva_SelectedIndexChanged(object sender, EventArgs e)
        {
            CambioSeleccionRazonVisitaInef();
        }

        /// <summary>
        /// Does nothing for an empty value or an unchanged id. Otherwise it loads a new reason
        /// object by id and replaces the visit's reason.
        /// </summary>
        private void CambioSeleccionRazonVisitaInef()
        {
            TmspBoVisita vBoVisita = (TmspBoVisita)Session["Bo"];

            if (!String.IsNullOrEmpty(drpdwnInefectiva.SelectedValue))
                if (vBoVisita.RazonVisInef.Id != Int32.Parse(drpdwnInefectiva.SelectedValue))
                {
                    TmspBoRazonVisInef vBoRazonVisInef = new TmspBoRazonVisInef
                                                             {Id = Int32.Parse(drpdwnInefectiva.SelectedValue)};
                    vBoRazonVisInef.Recuperar(false);

                    vBoVisita.RazonVisInef = vBoRazonVisInef;
                }

        }

        /// <summary>
        /// Saves edits and then opens the clicked document. Only the DESCR_DOC values "Pedido" and
        /// "Cobro" are handled; any other value does nothing.
        /// </summary>
        protected void grdvwDocumentos_SelectedIndexChanging(object sender, GridViewSelectEventArgs e)
        {
            CargarDatosEnBo();

            if (grdvwDocumentos.DataKeys[e.NewSelectedIndex]["DESCR_DOC"].ToString() == "Pedido")
            {
                TmspBoPedido vBoPedido = new TmspBoPedido
                                           {
                                               Id = TmspOpcion.OpcStrToInt(grdvwDocumentos.DataKeys[e.NewSelectedIndex]["ID"].ToString())
                                           };

                vBoPedido.Recuperar(false);

                SeleccionarPedido(vBoPedido);

            }
            else if (grdvwDocumentos.DataKeys[e.NewSelectedIndex]["DESCR_DOC"].ToString() == "Cobro")
            {
                TmspBoCobro vBoCobro = new TmspBoCobro
                                           {
                                               Id = TmspOpcion.OpcStrToInt(grdvwDocumentos.DataKeys[e.NewSelectedIndex]["ID"].ToString())
                                           };

                vBoCobro.Recuperar(false);
                // The payment's client charges and terms are loaded against that payment before it
                // is shown.
                vBoCobro.Cliente.CargarCargosyPlazos(vBoCobro);

                SeleccionarCobro(vBoCobro);
            }
        }

        /// <summary>
        /// Puts the order in Session["Bo"], replacing the visit there.
        /// </summary>
        private void SeleccionarPedido(TmspBoPedido APedido)
        {
            Session["Bo"] = APedido;

            // During capture the order page uses the session object (LeerBd=false); otherwise it
            // reloads the order by Id from the database.
            if (Session["CapturandoNuevaVisita"] != null)
                if ((Boolean)Session["CapturandoNuevaVisita"])
                {
                    Response.Redirect("TmspPagePedido.aspx?LeerBd=false&Modo=browse");
                    return;
                }

            Response.Redirect("TmspPagePedido.aspx?Id=" + APedido.Id + "&LeerBd=true&Modo=browse");
        }

        private void SeleccionarCobro(TmspBoCobro ACobro)
        {
            // A fresh payment for the same client supplies the initial partidas, which are stored
            // in Session["PartidasIniciales"] before Session["Bo"] is replaced.
            TmspBoCobro vBoCobroAux = new TmspBoCobro(ACobro.Cliente);
            vBoCobroAux.RecuperarPartidasIniciales();
            Session["PartidasIniciales"] = vBoCobroAux.ListaPartidas;

            Session["Bo"] = ACobro;

            if (Session["CapturandoNuevaVisita"] != null)
                if ((Boolean)Session["CapturandoNuevaVisita"])
                {
                    Response.Redirect("TmspPageCobro.aspx?LeerBd=false&Modo=browse");
                    return;
                }

            Response.Redirect("TmspPageCobro.aspx?Id=" + ACobro.Id + "&LeerBd=true&Modo=browse");
        }

        /// <summary>
        /// Maps ValidarDatos error codes 3 to 7 to messages about the missing new-client field; any
        /// other code returns an empty string.
        /// </summary>
        private String RedactarErrorClienteNuevo(Int32 AIdError)
        {
            String vErrorText = String.Empty;

            switch (AIdError)
            {
                case 3:
                    vErrorText = "El nombre del cliente nuevo no ha sido indicado.";
                    break;
                case 4:
                    vErrorText = "La calle de la dirección del cliente nuevo no ha sido indicada.";
                    break;
                case 5:
                    vErrorText = "La ciudad de la dirección del cliente nuevo no ha sido indicada.";
                    break;
                case 6:
                    vErrorText = "El teléfono del cliente nuevo no ha sido indicado.";
                    break;
                case 7:
                    vErrorText = "El R.F.C. del cliente nuevo no ha sido indicado.";
                    break;

            }

            return vErrorText;
        }

        protected void lnkbtnNuevoPedido_Click(object sender, EventArgs e)
        {
            NuevoPedido();
        }


        /// <summary>
        /// Validates new-client data only while a visit is being captured. On failure it shows the
        /// error in the new-client panel, scrolls to "aDatosClienteNuevo" and stays on the page.
        /// </summary>
        private void NuevoPedido()
        {
            CargarDatosEnBo();

            TmspBoVisita vBoVisita = (TmspBoVisita)Session["Bo"];

            if (Session["CapturandoNuevaVisita"] != null)
                if ((Boolean)Session["CapturandoNuevaVisita"])
                    if (vBoVisita.Cliente.EsClienteNuevo)
                    {
                        TmspMensajesWeb.Ocultar(lblMensajePnlClienteNuevo);
                        try
                        {
                            vBoVisita.DatosClienteNuevo.ValidarDatos();
                        }
                        catch (TmspExceptionReglaNegocio ex)
                        {
                            TmspMensajesWeb.Error(lblMensajePnlClienteNuevo, RedactarErrorClienteNuevo(ex.CodigoError));
                            TmspFocoControl.MoverScroll(this, "aDatosClienteNuevo");
                            return;
                        }
                    }


            // The new order belongs to the visit's client and takes the agent's warehouse and
            // seller; for a new client its name becomes the order description.
            TmspBoPedido vBoPedido = new TmspBoPedido(vBoVisita.Cliente);

            if (vBoVisita.Cliente.EsClienteNuevo)
                vBoPedido.Descripcion = vBoVisita.DatosClienteNuevo.Nombre;

            vBoPedido.AlmacenId = vBoVisita.Agente.AlmacenId;
            vBoPedido.VendedorId = vBoVisita.Agente.VendedorId;


            Session["Bo"] = vBoPedido;

            // EnSesion=true with LeerBd=false tells the order page to use the unsaved order in
            // Session["Bo"].
            Response.Redirect("TmspPagePedido.aspx?LeerBd=false&Modo=edicion&EnSesion=true");

        }



        protected void lnkbtnNuevoCobro_Click(object sender, EventArgs e)
        {
            // A payment can be created only when the CFDI-on-payments preference is defined;
            // otherwise the error is shown and nothing else happens.
            TmspBoPreferenciasCc vBoPrefcc = new TmspBoPreferenciasCc();
            vBoPrefcc.Recuperar(false);
            if ((vBoPrefcc.EmitirCfdiCobros == TmspBoPreferenciasCc.TmspEmitirCfdiDeLosCobros.mtrNoDefinido)) 
            {
                TmspMensajesWeb.Error(lblMensaje,cMensajePrefEmitirCfdis);
                return;
            }
            
            NuevoCobro();
        }

        /// <summary>
        /// Follows the same validation path as NuevoPedido, then builds a payment for the visit's
        /// client.
        /// </summary>
        private void NuevoCobro()
        {
            CargarDatosEnBo();

            TmspBoVisita vBoVisita = (TmspBoVisita)Session["Bo"];

            if (Session["CapturandoNuevaVisita"] != null)
                if ((Boolean)Session["CapturandoNuevaVisita"])
                    if (vBoVisita.Cliente.EsClienteNuevo)
                    {
                        TmspMensajesWeb.Ocultar(lblMensajePnlClienteNuevo);
                        try
                        {
                            vBoVisita.DatosClienteNuevo.ValidarDatos();
                        }
                        catch (TmspExceptionReglaNegocio ex)
                        {
                            TmspMensajesWeb.Error(lblMensajePnlClienteNuevo, RedactarErrorClienteNuevo(ex.CodigoError));
                            TmspFocoControl.MoverScroll(this, "aDatosClienteNuevo");
                            return;
                        }
                    }

            // The client is reloaded, with charges and terms, so the new payment starts from
            // current balances.
            vBoVisita.Cliente.Recuperar(false);
            vBoVisita.Cliente.CargarCargosyPlazos(null);

            var vBoCobro = new TmspBoCobro(vBoVisita.Cliente);
            vBoCobro.RecuperarPartidasIniciales();

            if (vBoVisita.Cliente.EsClienteNuevo)
                vBoCobro.Descripcion = vBoVisita.DatosClienteNuevo.Nombre;

            vBoCobro.CobradorId = vBoVisita.Agente.CobradorId;

            // The payment takes the agent's collector and the current branch from the global
            // settings.
            vBoCobro.IdDeSucursal = TmspStrgyVarGlobales.GetInstancia().SucursalId;

            Session["Bo"] = vBoCobro;

            Response.Redirect("TmspPageCobro.aspx?LeerBd=false&Modo=edicion&EnSesion=true");

        }

        #endregion
        #region Otros Métodos

        /// <summary>
        /// Chooses or builds the visit for the mode. The ViewState keys are cleared first, so only
        /// the paths that replace the start time keep the originals.
        /// </summary>
        protected override void EstablecerBo()
        {
            ViewState["FechaHoraInicialVisita"] = null;
            ViewState["ObservacionesVisita"] = null;

            if ((Request.QueryString["Modo"] != null) && (Request.QueryString["Modo"] == "alta"))
            {
                var vBoVisita = new TmspBoVisita();
                Session["Bo"] = vBoVisita;
                Session["BoVisita"] = vBoVisita;

                var persisMisc = new TmspPersistorMisc();

                // "alta" first looks for a planned visit for the client Id and the user. If it
                // finds one (id not 0) that visit is loaded; otherwise a new visit is bound to the
                // client and to the agent of the logged-in user.
                vBoVisita.Id = persisMisc.GetVisitaPlaneada(TmspOpcion.OpcStrToInt(Request.QueryString["Id"]),
                                                            TmspStrgyVarGlobales.GetInstancia().Usuario.Nombre);

                if (vBoVisita.Id != 0)
                    vBoVisita.Recuperar(false);
                else
                {
                    vBoVisita.Cliente.Id = TmspOpcion.OpcStrToInt(Request.QueryString["Id"]);
                    vBoVisita.Cliente.Recuperar(false);
                    vBoVisita.Agente.RecuperarPorUsuarioBrilalin(((TmspBoUsuario)Session["Usuario"]).Nombre, false);
                }

                vBoVisita.Cliente.CargarCargosyPlazos(null);

                // The original start time and observations are kept before the start time becomes
                // the server's current time; AccionesInicializarGuardar restores them if nothing
                // changes.
                ViewState["FechaHoraInicialVisita"] = vBoVisita.FechaHoraInicial;
                ViewState["ObservacionesVisita"] = vBoVisita.Observaciones;

                vBoVisita.FechaHoraInicial = TmspInfoServerBd.GetFechaHoraServer();

                Session["CapturandoNuevaVisita"] = true;

            }
            else if ((Request.QueryString["Modo"] != null) && (Request.QueryString["Modo"] == "edicion"))
            {
                var vBoVisita = (TmspBoVisita)Session["BoVisita"];
                Session["Bo"] = vBoVisita;

                // In "edicion" only a planned visit whose start time is exactly 00:00:00 gets the
                // server time; a time such as 09:30 is kept and nothing is stored in ViewState.
                if (vBoVisita.Estatus == "L")
                    if (vBoVisita.FechaHoraInicial.Hour == 0)
                        if (vBoVisita.FechaHoraInicial.Minute == 0)
                            if (vBoVisita.FechaHoraInicial.Second == 0)
                            {
                                ViewState["FechaHoraInicialVisita"] = vBoVisita.FechaHoraInicial;
                                ViewState["ObservacionesVisita"] = vBoVisita.Observaciones;

                                vBoVisita.FechaHoraInicial = TmspInfoServerBd.GetFechaHoraServer();
                            }



                Session["CapturandoNuevaVisita"] = true;

            }
            else if (Request.QueryString["Modo"] != null && Request.QueryString["Modo"] == "browse")
            {
                // Int32.Parse throws when the Id parameter is missing or not numeric.
                var vIdVisita = Int32.Parse(Request.QueryString["Id"]);
                var vBoVisita = new TmspBoVisita();
                vBoVisita.Recuperar(vIdVisita, false);

                vBoVisita.Cliente.CargarCargosyPlazos(null);
                Session["Bo"] = vBoVisita;
                Session["BoVisita"] = vBoVisita;

                if (vBoVisita.Cliente.EsClienteNuevo)
                    LlenarDatosClienteNuevo();
            }
        }

        /// <summary>
        /// Rebuilds the new-client fields from the description of the first linked order, or else
        /// of the first payment. Lines are split on '\r' and then any '\n' is removed, so
        /// CRLF-separated text works.
        /// </summary>
        private void LlenarDatosClienteNuevo()
        {
            if (Request.QueryString["Modo"] != null)
                if (Request.QueryString["Modo"] == "browse")
                    return;


            TmspBoVisita vBoVisita = (TmspBoVisita)Session["Bo"];

            String[] vStrDatosClienteNuevo = new String[] { };

            if (vBoVisita.DataTablePedidos.Rows.Count > 0)
            {
                TmspBoPedido vBoPedido = new TmspBoPedido();
                vBoPedido.Id = TmspOpcion.OpcStrToInt(vBoVisita.DataTablePedidos.Rows[0]["ID"].ToString());
                vBoPedido.Recuperar(false);
                vStrDatosClienteNuevo = vBoPedido.Descripcion.Split('\r');
            }
            else if (vBoVisita.DataTableCobros.Rows.Count > 0)
            {
                TmspBoCobro vBoCobro = new TmspBoCobro();
                vBoCobro.Id = TmspOpcion.OpcStrToInt(vBoVisita.DataTableCobros.Rows[0]["ID"].ToString());
                vBoCobro.Recuperar(false);
                vStrDatosClienteNuevo = vBoCobro.Descripcion.Split('\r');
            }

            for (int i = 0; i < vStrDatosClienteNuevo.Length; i++)
                vStrDatosClienteNuevo[i] = vStrDatosClienteNuevo[i].Replace('\n'.ToString(CultureInfo.CurrentCulture), String.Empty);

            // At least 8 lines are needed to fill name through phone; with fewer lines these
            // fields are left as they were.
            if (vStrDatosClienteNuevo.Length >= 8)
            {
                vBoVisita.DatosClienteNuevo.Nombre = vStrDatosClienteNuevo[0];
                vBoVisita.DatosClienteNuevo.Contacto = vStrDatosClienteNuevo[1];
                vBoVisita.DatosClienteNuevo.RfcCurp = vStrDatosClienteNuevo[2];
                vBoVisita.DatosClienteNuevo.Calle = vStrDatosClienteNuevo[3];
                vBoVisita.DatosClienteNuevo.Referencia = vStrDatosClienteNuevo[4];
                vBoVisita.DatosClienteNuevo.Ciudad = vStrDatosClienteNuevo[5];
                vBoVisita.DatosClienteNuevo.CodigoPostal = vStrDatosClienteNuevo[6];
                vBoVisita.DatosClienteNuevo.Telefono = vStrDatosClienteNuevo[7];
            }

            // A ninth line is the email; with 8 or fewer lines the email is cleared.
            if (vStrDatosClienteNuevo.Length > 8)
                vBoVisita.DatosClienteNuevo.Email = vStrDatosClienteNuevo[8];
            else
                vBoVisita.DatosClienteNuevo.Email = String.Empty;

        }

        /// <summary>
        /// Blocks cancelling while documents are linked, checking payments before orders. The
        /// payment message asks to cancel or delete them depending on whether CarpetaCobros is "C".
        /// </summary>
        protected override void ValidarCancelarEdicionDocumento()
        {

            TmspBoVisita vBoVisita = (TmspBoVisita)Session["Bo"];

            TmspBoPreferenciasEmpresa vBoPrefEmpresa = new TmspBoPreferenciasEmpresa();
            vBoPrefEmpresa.Recuperar(false);
            if (vBoVisita.DataTableCobros.Rows.Count > 0)
                throw new TmspException("La visita no puede ser cancelada. " +
                    (vBoPrefEmpresa.CarpetaCobros == "C" ? "Cancele los cobros asociados." : "Elimine los cobros asociados."), 0, "TmspPageVisita");
            else if (vBoVisita.DataTablePedidos.Rows.Count > 0)
                throw new TmspException("La visita no puede ser cancelada. Elimine los pedidos asociados.", 0, "TmspPageVisita");

        }

        /// <summary>
        /// Clears the capture flag before going back.
        /// </summary>
        protected override void CancelarEdicionDocumento()
        {
            Session["CapturandoNuevaVisita"] = false;
            RegresarPaginaAnterior();
        }

        /// <summary>
        /// Clears the capture flag and sends document emails before the base save completes.
        /// </summary>
        protected override void FinalizarGuardar()
        {
            Session["CapturandoNuevaVisita"] = false;
            EnviarCorreos();

            base.FinalizarGuardar();
        }

        /// <summary>
        /// Emails each linked payment and order and marks them as sent.
        /// </summary>
        private void EnviarCorreos()
        {
            TmspBoVisita vBoVisita = (TmspBoVisita)Session["Bo"];

            TmspBoPreferenciasCorreoMER vPrefCorreoMer = new TmspBoPreferenciasCorreoMER();
            vPrefCorreoMer.Recuperar(false);

            TmspPersRemitenteCorreo vPersRemitenteCorreo = new TmspPersRemitenteCorreo(vPrefCorreoMer);

            // If the sender account cannot be loaded, the method returns quietly and nothing is
            // sent.
            try
            {
                vPersRemitenteCorreo.Recuperar(vPrefCorreoMer.IdCuentaCorreo);
            }
            catch
            {
                return;
            }

            if (!vPrefCorreoMer.EnviarCorreoDocsVisita)
                return;

            // Any exception is swallowed so a mail failure does not stop the save; documents sent
            // before the failure stay marked as sent.
            try
            {

                var vSenderCorreoIn = new TmspSenderCorreoObj(new TmspFactoryCorreoCc(),
                                                              vPrefCorreoMer.IdCuentaCorreo);
                // One payment object is reused for every row; Recuperar reloads it for each id.
                var vBoCobro = new TmspBoCobro(vBoVisita.Cliente);

                for (int i = 0; i < vBoVisita.DataTableCobros.Rows.Count; i++)
                {
                    vBoCobro.Id = TmspOpcion.OpcStrToInt(vBoVisita.DataTableCobros.Rows[i]["ID"].ToString());
                    vBoCobro.Recuperar(false);
                    vSenderCorreoIn.EnviarObjeto(vBoCobro, vPrefCorreoMer);


                    vBoCobro.EnviadoPorCorreo = true;
                    vBoCobro.FechaHoraEnvio = TmspInfoServerBd.GetFechaHoraServer();
                    // The recorded address is the email of the client's main address, with the
                    // send time taken from the server.
                    vBoCobro.CorreoEnvio = vBoVisita.Cliente.ObtenerDireccionPrincipal().Email;
                    vBoCobro.ActualizarDatosEnvio();                   
                }

                // Orders use a separate sender built with the sales factory and no account id.
                vSenderCorreoIn = new TmspSenderCorreoObj(new TmspFactoryCorreoVe());
                var vPedido = new TmspBoPedido(vBoVisita.Cliente);

                for (int i = 0; i < vBoVisita.DataTablePedidos.Rows.Count; i++)
                {
                    vPedido.Id = TmspOpcion.OpcStrToInt(vBoVisita.DataTablePedidos.Rows[i]["ID"].ToString());
                    vPedido.Recuperar(false);
                    // Totals are computed before the order is sent.
                    vPedido.CalculaTotales();
                    vSenderCorreoIn.EnviarObjeto(vPedido, vPrefCorreoMer);

                    vPedido.EnviadoPorCorreo = true;
                    vPedido.FechaHoraEnvio = TmspInfoServerBd.GetFechaHoraServer();
                    vPedido.CorreoEnvio = vBoVisita.Cliente.ObtenerDireccionPrincipal().Email;
                    vPedido.ActualizarDatosEnvio();      
                }
            }

            catch (Exception)
            {
            }


        }


        /// <summary>
        /// Before saving, decides whether the visit really happened. With unchanged observations,
        /// no reason and no documents, the original start time is restored and the method returns
        /// without setting status or end time.
        /// </summary>
        protected override void AccionesInicializarGuardar()
        {
            TmspBoVisita vBoVisita = (TmspBoVisita)Session["Bo"];
            DateTime vStrFechaHoraInicioVisita;

            if ((ViewState["FechaHoraInicialVisita"] != null) && (ViewState["ObservacionesVisita"] != null))
                if ((vBoVisita.Observaciones == ViewState["ObservacionesVisita"].ToString()) &&
                    (vBoVisita.RazonVisInef.Id == 0) &&
                    (vBoVisita.DataTableCobros.Rows.Count == 0) &&
                    (vBoVisita.DataTablePedidos.Rows.Count == 0))
                {
                    vStrFechaHoraInicioVisita = (DateTime)ViewState["FechaHoraInicialVisita"];
                    vBoVisita.FechaHoraInicial = vStrFechaHoraInicioVisita;

                    return;
                }

            // Observations are cut to 200 characters, the same limit the client script enforces.
            if (txtbxObservaciones.Text.Length > 200)
                txtbxObservaciones.Text = txtbxObservaciones.Text.Substring(0, 200);

            if (vBoVisita.Cliente.EsClienteNuevo)
                LlenarDescripcionEnDoctos();

            // Documents make the visit effective (F); otherwise a reason makes it ineffective (I);
            // otherwise the status is left unchanged.
            if (vBoVisita.DataTableCobros.Rows.Count > 0 || vBoVisita.DataTablePedidos.Rows.Count > 0)
                vBoVisita.Estatus = "F";
            else if (vBoVisita.RazonVisInef.Id != 0)
                vBoVisita.Estatus = "I";

            // Changed observations alone, with no reason and no documents, also restore the
            // original start time and skip the end time.
            if ((ViewState["FechaHoraInicialVisita"] != null) && (ViewState["ObservacionesVisita"] != null))
                if ((vBoVisita.Observaciones != ViewState["ObservacionesVisita"].ToString()) &&
                    (vBoVisita.RazonVisInef.Id == 0) &&
                    (vBoVisita.DataTableCobros.Rows.Count == 0) &&
                    (vBoVisita.DataTablePedidos.Rows.Count == 0))
                {
                    vStrFechaHoraInicioVisita = (DateTime)ViewState["FechaHoraInicialVisita"];
                    vBoVisita.FechaHoraInicial = vStrFechaHoraInicioVisita;

                    return;
                }

            // Any other case stamps the end time with the server's current time.
            vBoVisita.FechaHoraFinal = TmspInfoServerBd.GetFechaHoraServer();            
        }


        /// <summary>
        /// Reverse of LlenarDatosClienteNuevo: writes DatosClienteNuevoStr as the description of
        /// each linked order and payment, with one object per type that has only Id and Descripcion
        /// set.
        /// </summary>
        private void LlenarDescripcionEnDoctos()
        {
            TmspBoVisita vBoVisita = (TmspBoVisita)Session["Bo"];
            TmspBoPedido vBoPedido = new TmspBoPedido();
            TmspBoCobro vBoCobro = new TmspBoCobro();

            for (int i = 0; i < vBoVisita.DataTablePedidos.Rows.Count; i++)
            {
                vBoPedido.Id = TmspOpcion.OpcStrToInt(vBoVisita.DataTablePedidos.Rows[i]["ID"].ToString());
                vBoPedido.Descripcion = vBoVisita.DatosClienteNuevo.DatosClienteNuevoStr;
                vBoPedido.ActualizarDescripcion();
            }

            for (int i = 0; i < vBoVisita.DataTableCobros.Rows.Count; i++)
            {
                vBoCobro.Id = TmspOpcion.OpcStrToInt(vBoVisita.DataTableCobros.Rows[i]["ID"].ToString());
                vBoCobro.Descripcion = vBoVisita.DatosClienteNuevo.DatosClienteNuevoStr;
                vBoCobro.ActualizarDescripcion();
            }
        }

        /// <summary>
        /// Clears the capture flag before the base page navigates back.
        /// </summary>
        protected override void RegresarPaginaAnterior()
        {
            Session["CapturandoNuevaVisita"] = false;

            base.RegresarPaginaAnterior();
        }

        /// <summary>
        /// Loads the length-check script and limits observations to 200 characters on each key
        /// press and key release.
        /// </summary>
        protected override void RegistrarScripts()
        {

            Page.ClientScript.RegisterStartupScript(this.GetType(), "ValidarMaxLengthScript", "<script type=\"text/javascript\" src=\"./js/ValidarMaxLength-min.js\"></script>", false);

            txtbxObservaciones.Attributes.Add("onkeypress", " ValidarMaxLength(this, 200);");
            txtbxObservaciones.Attributes.Add("onkeyup", " ValidarMaxLength(this, 200);");
        }

        protected void grdvwDocumentos_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                // Skips empty cells and the "&nbsp;" that GridView renders for empty values, then
                // reformats the folio in column 1.
                if (!String.IsNullOrEmpty(e.Row.Cells[1].Text) && e.Row.Cells[1].Text != "&nbsp;")
                {
                    e.Row.Cells[1].Text = TmspFormatos.FolioSinJustificar(e.Row.Cells[1].Text);
                }
            }


        }
        #endregion
    }
}
