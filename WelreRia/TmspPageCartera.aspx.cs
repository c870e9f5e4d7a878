/*
 * Shows one client's receivables on a web page: current balance, amounts to be credited, advances,
 * pending deposits, available credit, and overdue and not-yet-due balances split into three day
 * ranges, plus paged lists of charges and pending collections. On the first request it loads the
 * client from the "Id" query value, builds a TmspCarteraCliente, and stores both in Session; every
 * later step and postback reads them back from "Cliente" and "Cartera". The overdue and
 * not-yet-due period lengths come from per-user stored options and can be changed from the page. A
 * change recalculates the cartera, saves the new value and refreshes the labels. Selecting a
 * charge fills a grid with its payment terms.
 */
using System;
#region Namespaces
using System.Linq;
using System.Text;
using System.Data;
using BrilalinComun;
using JalreVo;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using ObdeBex;
using CyteMex;
using CyteMex.Pages; 
#endregion
namespace WelreRia
{
    /// <summary>
    /// Page class whose handlers read and update the TmspCarteraCliente kept in Session["Cartera"]
    /// and the TmspBoCliente kept in Session["Cliente"], both placed there by ConfigurarPantalla.
    /// </summary>
    public class TmspPageCartera : TmspPage
    {
        #region Members
        protected LinkButton lnkbtnAnadirPartida;
        protected Label lblMensaje;
        protected Panel pnlGeneral;
        protected Label lblNombre;
        protected Label lblSaldoActualDesc;
        protected global::System.Web.UI.HtmlControls.HtmlAnchor aSaldoActualDesc;
        protected Label lblBrowseSaldoActual;
        protected Label lblMonedaSaldoActual;
        protected Label lblSaldoPorAcreditar;
        protected Label lblBrowseSaldoPorAcreditar;
        protected Label lblMonedaSaldoPorAcreditar;
        protected Label lblAnticipos;
        protected Label lblBrowseAnticipos;
        protected Label lblMonedaAnticipos;
        /// <summary>
        /// Row for the pending-deposit amount. ConfigurarPantalla shows it only when the sum of the
        /// IMPORTE column in CobrosXLiberar is not zero.
        /// </summary>
        protected HtmlTableRow trSaldoPorDepositar;
        protected Label lblBrowseSaldoPorDepositar;
        protected Label lblMonedaSaldoPorDepositar;
        /// <summary>
        /// Row for available credit. It is hidden when the client has no credit limit or the
        /// company preference does not check limits; otherwise it keeps its declared visibility.
        /// </summary>
        protected HtmlTableRow trCreditoDisp;
        protected Label lblCreditoDisp;
        protected Label lblBrowseCreditoDisp;
        protected Label lblMonedaCreditoDisp;
        protected Label lblSaldoVencidoDesc;
        protected global::System.Web.UI.HtmlControls.HtmlAnchor aSaldoVencidoDesc;
        protected Label lblBrowseSaldoVencido;
        protected Label lblBrowsePctjeVencido;
        protected Label lblSaldoPorVencerDesc;
        protected global::System.Web.UI.HtmlControls.HtmlAnchor aSaldoPorVencerDesc;
        protected Label lblBrowseSaldoxVencer;
        protected Label lblBrowsePctjexVencer;
        protected Panel pnlVencido;
        protected Label lblVencido;
        protected Label lblMensajePnlVencido;
        protected Label lblPeriodoVencido;
        protected TextBox txtbxPeriodoVencido;
        protected Button btnPeriodoVencido;
        protected Label lblSaldoVencidoPnlV;
        protected Label lblBrowseSaldoVencidoPnlV;
        protected Label lblBrowsePctjeVencidoPnlV;
        protected Label lblRangoVencido1;
        protected Label lblBrowseRangoVencido1;
        protected Label lblBrowseRangoVencidoPctje1;
        protected Label lblRangoVencido2;
        protected Label lblBrowseRangoVencido2;
        protected Label lblBrowseRangoVencidoPctje2;
        protected Label lblRangoVencido3;
        protected Label lblBrowseRangoVencido3;
        protected Label lblBrowseRangoVencidoPctje3;
        protected Panel pnlPorVencer;
        protected Label lblPorVencer;
        protected Label lbpMensajePnlPorVencer;
        protected Label lblPeriodoPorVencer;
        protected TextBox txtbxPeriodoPorVencer;
        protected Button btnPeriodoPorVencer;
        protected Label lblPorVencerPnlPorV;
        protected Label lblBrowsePorVencerPnlPorV;
        protected Label lblBrowsePorVencerPctjePnlPorV;
        protected Label lblRangoPorVencer1;
        protected Label lblBrowseRangoPorVencer1;
        protected Label lblRangoPorVencerPctje1;
        protected Label lblRangoPorVencer2;
        protected Label lblBrowseRangoPorVencer2;
        protected Label lblRangoPorVencerPctje2;
        protected Label lblRangoPorVencer3;
        protected Label lblBrowseRangoPorVencer3;
        protected Label lblRangoPorVencerPctje3;
        protected Panel pnlCargos;
        protected Label lblCargos;
        protected ListView lstvwCargos;
        protected DataPager dtpgrCargos;
        protected Label lblTotalCargos;
        protected Label lblImporteCargos;
        protected Panel pnlCobros;
        protected Label lblCobros;
        protected ListView lstvwCobros;
        protected DataPager dtpgrCobros;
        protected Label lblTotalCobros;
        protected Label lblImporteCobros;
        protected Panel pnlPlazos;
        protected Label lblTituloPlazos;
        protected Label lblBrowseConcepto;
        protected Label lblBrowseFolio;
        protected GridView grdvwPlazos;
        protected Label lblTotalPlazos;
        protected Label lblCantTotPlazos;
        /// <summary>
        /// Business-object type and viewer page set together in SetParamsCRUD on every request;
        /// nothing else in this class reads them.
        /// </summary>
        protected Type FTypeBo;
        protected string FPageVisorNombre;
        #endregion
        #region Eventos del ciclo de vida
        /// <summary>
        /// Runs on every request. The CRUD parameters come first so they exist on postbacks too.
        /// Only the first load builds the cartera into Session and fills the summary labels.
        /// ConfigurarPantalla must run before CargarDatosEnPantalla, because the latter reads
        /// Session["Cartera"], which the former stores.
        /// </summary>
        protected override void Page_Load_Hook(object sender, System.EventArgs e)
        {
            SetParamsCRUD();

            if (!Page.IsPostBack)
            {
                InicioBrowse();
                ConfigurarPantalla();
                CargarDatosEnPantalla();
            }

            // Runs on postbacks as well, so the charge and collection lists are rebound from the
            // Session cartera and their DataKeys exist for selection and paging events.
            CargarListaEnPantalla();
        }
        #endregion
        #region Métodos
        /// <summary>
        /// Returns true only when the value is DBNull.Value; a null reference or any real date
        /// gives false.
        /// </summary>
        protected bool VisibilidadPlazos(object AFechaPlazos)
        {
            return AFechaPlazos == DBNull.Value;
        }
        /// <summary>
        /// Sets the texts used by the master page: back-button caption, location path, connected
        /// user and page title ("Sistema - Empresa").
        /// </summary>
        protected override void SetParamsMasterPage()
        {
            FTextoBotonNav = "Regresar";
            FMostrarBotonInicio = false;
            TextoPathUbicacion = "Cartera";
            // Names longer than nine characters are shortened: "abcdefghijk" becomes
            // "abcdefghi...". A name of exactly nine characters is shown whole.
            if (TmspStrgyVarGlobales.GetInstancia().Usuario.Nombre.Length > 9)
            {
                TextoUsuarioConectado = TmspStrgyVarGlobales.GetInstancia().Usuario.Nombre.Substring(0, 9) + "...";
            }
            else
            {
                TextoUsuarioConectado = TmspStrgyVarGlobales.GetInstancia().Usuario.Nombre;
            }
            FTituloPagina = TmspStrgyVarGlobales.GetInstancia().Sistema + " - " + TmspStrgyVarGlobales.GetInstancia().Empresa;
        }
        /// <summary>
        /// Define parámetros requeridos por la rutina de Actualizar.
        /// </summary>
        protected void SetParamsCRUD()
        {
            FTypeBo = typeof(TmspBoCliente);
            FPageVisorNombre = "TmspPageCliente.aspx?LeerBd=false";
            LabelMensajes = lblMensaje;
        }
        /// <summary>
        /// Runs only on the first load. It adds the two term-grid columns, loads the client and its
        /// charges and terms, computes the cartera with the stored period lengths, stores client
        /// and cartera in Session, and sets visibility from the computed totals.
        /// </summary>
        protected void ConfigurarPantalla()
        {
            BoundField BoundFieldFechaVencimiento = new BoundField();
            BoundFieldFechaVencimiento.DataField = "FechaVencimiento";
            BoundFieldFechaVencimiento.HeaderText = "Vence";
            BoundFieldFechaVencimiento.DataFormatString = "{0:dd/MMM/yy}";
            // The column is added in code and only on the first load, so the term grid gets its
            // date and amount columns here and nowhere else in this class.
            grdvwPlazos.Columns.Add(BoundFieldFechaVencimiento);

            BoundField BoundFieldImporte = new BoundField();
            BoundFieldImporte.DataField = "Saldo";
            BoundFieldImporte.ItemStyle.HorizontalAlign = HorizontalAlign.Right;
            BoundFieldImporte.HeaderText = "Importe";
            BoundFieldImporte.DataFormatString = "{0:#,##0.00}";
            BoundFieldImporte.ItemStyle.CssClass = "ElemTablaEspIzq";
            grdvwPlazos.Columns.Add(BoundFieldImporte);
            // Int32.Parse throws if the "Id" query value is missing or not numeric, so the page
            // needs a numeric client id in its URL.
            int AId = Int32.Parse(Request.QueryString["Id"]);
            TmspBoCliente ABoCliente = new TmspBoCliente();
            ABoCliente.Recuperar(AId, false);
            // MostrarPlazo later reads this same object from Session to fetch a charge's terms.
            Session["Cliente"] = ABoCliente;
            TmspCarteraCliente ACarteraCliente = new TmspCarteraCliente();
            ACarteraCliente.Cliente = ABoCliente;
            // Charges and terms must be loaded before CalcularCartera, and both period lengths
            // must be set before it, because the ranges are computed from them.
            ACarteraCliente.Cliente.CargarCargosyPlazos(null);
            // Each period falls back to 30 days when the stored option leaves the preset value
            // unchanged (see RecuperarPrefDiasxPeriodo).
            ACarteraCliente.DiasPeriodoVencido = RecuperarPrefDiasxPeriodo("SaldosVencidosDias");
            ACarteraCliente.DiasPeriodoxVencer = RecuperarPrefDiasxPeriodo("SaldosPorVencerDias");
            ACarteraCliente.CalcularCartera();
            TmspBoPreferenciasEmpresa ABoPreferenciasEmpresa = new TmspBoPreferenciasEmpresa();
            // Cargamos las preferencias
            ABoPreferenciasEmpresa.Recuperar(false);
            Session["Cartera"] = ACarteraCliente;
            // These three keys are the ones lstvwCargos_SelectedIndexChanging reads to show the
            // selected charge's terms.
            lstvwCargos.DataKeyNames = new string[] { "NOMBRE_CONCEPTO", "FOLIO_SIN_FORMATO", "CARGO_ID" };

            //V. Saldo Actual
            if (ACarteraCliente.ClienteSaldo == 0)
            {
                aSaldoActualDesc.Visible = false;
                lblSaldoActualDesc.Visible = true;
            }
            else
            {
                aSaldoActualDesc.Visible = true;
                lblSaldoActualDesc.Visible = false;
            }

            //V. Saldo por depositar
            if (TotalCobrosXLiberar(ACarteraCliente) != 0)
            {
                trSaldoPorDepositar.Visible = true;
            }
            else
            {
                trSaldoPorDepositar.Visible = false;
            }

            //V. Credito disponible
            if (ABoCliente.LimiteCredito == 0 || !ABoPreferenciasEmpresa.VerificarLimiteCredito)
            {
                trCreditoDisp.Visible = false;
            }

            //V. Saldo vencido
            if (ACarteraCliente.TotalSaldoVencido == 0)
            {
                lblSaldoVencidoDesc.Visible = true;
                aSaldoVencidoDesc.Visible = false;
            }
            else
            {
                lblSaldoVencidoDesc.Visible = false;
                aSaldoVencidoDesc.Visible = true;
            }

            //V. Saldo por Vencer
            if (ACarteraCliente.TotalSaldoxVencer == 0)
            {
                lblSaldoPorVencerDesc.Visible = true;
                aSaldoPorVencerDesc.Visible = false;
            }
            else
            {
                lblSaldoPorVencerDesc.Visible = false;
                aSaldoPorVencerDesc.Visible = true;
            }

            //Mostrar panel Vencido
            if (ACarteraCliente.TotalSaldoVencido > 0)
            {
                pnlVencido.Visible = true;
            }
            else
            {
                pnlVencido.Visible = false;
            }

            //Mostrar panel Por Vencer
            if (ACarteraCliente.TotalSaldoxVencer > 0)
            {
                pnlPorVencer.Visible = true;
            }
            else
            {
                pnlPorVencer.Visible = false;
            }
        }
        protected void InicioBrowse()
        {
            pnlPlazos.Visible = false;
        }
        /// <summary>
        /// Fills every summary and range label from the Session cartera. It runs on the first load
        /// and again after a period change, once CalcularCartera has refreshed the amounts.
        /// </summary>
        protected void CargarDatosEnPantalla()
        {
            TmspCarteraCliente ACarteraCliente = (TmspCarteraCliente)this.Session["Cartera"];

            lblNombre.Text = ACarteraCliente.Cliente.Nombre;

            //V. Saldo Actual
            //Montos 
            lblBrowseSaldoActual.Text = ACarteraCliente.ClienteSaldo.ToString("$#,##0.00");
            lblBrowseSaldoPorAcreditar.Text = ACarteraCliente.ClienteSaldoPorAcreditar.ToString("$#,##0.00");
            lblBrowseAnticipos.Text = ACarteraCliente.ClienteTotalAnticipos.ToString("$#,##0.00");
            lblBrowseSaldoPorDepositar.Text = TotalCobrosXLiberar(ACarteraCliente).ToString("$#,##0.00");
            lblBrowseCreditoDisp.Text = ACarteraCliente.ClienteCreditoDisponible.ToString("$#,##0.00");
            lblBrowseSaldoVencido.Text = ACarteraCliente.TotalSaldoVencido.ToString("$#,##0.00");
            lblBrowseSaldoxVencer.Text = ACarteraCliente.TotalSaldoxVencer.ToString("$#,##0.00");
            
            //Moneda
            if (!ACarteraCliente.Cliente.Moneda.EsMonedaLocal)
            {
                lblMonedaSaldoActual.Text = ACarteraCliente.Cliente.Moneda.Simbolo;
                lblMonedaSaldoPorAcreditar.Text = ACarteraCliente.Cliente.Moneda.Simbolo;
                lblMonedaAnticipos.Text = ACarteraCliente.Cliente.Moneda.Simbolo;
                lblMonedaSaldoPorDepositar.Text = ACarteraCliente.Cliente.Moneda.Simbolo;
                lblMonedaCreditoDisp.Text = ACarteraCliente.Cliente.Moneda.Simbolo;
            }
            else
            {
                lblMonedaSaldoActual.Text = string.Empty;
                lblMonedaSaldoPorAcreditar.Text = string.Empty;
                lblMonedaAnticipos.Text = string.Empty;
                lblMonedaSaldoPorDepositar.Text = string.Empty;
                lblMonedaCreditoDisp.Text = string.Empty;
            }

            //Porcentajes
            if (ACarteraCliente.ClienteSaldo != 0)
            {
                lblBrowsePctjeVencido.Text = ((ACarteraCliente.TotalSaldoVencido * 100) / ACarteraCliente.ClienteSaldo).ToString("##0.00") + "%";
                lblBrowsePctjexVencer.Text = ((ACarteraCliente.TotalSaldoxVencer * 100) / ACarteraCliente.ClienteSaldo).ToString("##0.00") + "%";
            }

            //P. Mora Activa
            TmspMensajesWeb.Ocultar(lblMensajePnlVencido);
            //Periodo Vencido
            txtbxPeriodoVencido.Text = ACarteraCliente.DiasPeriodoVencido.ToString(System.Globalization.CultureInfo.CurrentCulture);
            
            //Montos 
            lblBrowseRangoVencido1.Text = ACarteraCliente.SaldoVencido1.ToString("$#,##0.00");
            lblBrowseRangoVencido2.Text = ACarteraCliente.SaldoVencido2.ToString("$#,##0.00");
            lblBrowseRangoVencido3.Text = ACarteraCliente.SaldoVencido3.ToString("$#,##0.00");
            lblBrowseSaldoVencidoPnlV.Text = ACarteraCliente.TotalSaldoVencido.ToString("$#,##0.00");

            //Porcentajes
            if (ACarteraCliente.ClienteSaldo != 0)
            {
                lblBrowseRangoVencidoPctje1.Text = ((ACarteraCliente.SaldoVencido1 * 100) / ACarteraCliente.ClienteSaldo).ToString("##0.00") + "%";
                lblBrowseRangoVencidoPctje2.Text = ((ACarteraCliente.SaldoVencido2 * 100) / ACarteraCliente.ClienteSaldo).ToString("##0.00") + "%";
                lblBrowseRangoVencidoPctje3.Text = ((ACarteraCliente.SaldoVencido3 * 100) / ACarteraCliente.ClienteSaldo).ToString("##0.00") + "%";
                lblBrowsePctjeVencidoPnlV.Text = ((ACarteraCliente.TotalSaldoVencido * 100) / ACarteraCliente.ClienteSaldo).ToString("##0.00") + "%";
            }
            else
            {
                lblBrowseRangoVencidoPctje1.Text = "0%";
                lblBrowseRangoVencidoPctje2.Text = "0%";
                lblBrowseRangoVencidoPctje3.Text = "0%";
                lblBrowsePctjeVencidoPnlV.Text = "0%";
            }

            //P. Cartera x Vencer
            TmspMensajesWeb.Ocultar(lbpMensajePnlPorVencer);
            //Periodo Por Vencer
            txtbxPeriodoPorVencer.Text = ACarteraCliente.DiasPeriodoxVencer.ToString(System.Globalization.CultureInfo.CurrentCulture);
            
            //Montos
            lblBrowseRangoPorVencer1.Text = ACarteraCliente.SaldoxVencer1.ToString("$#,##0.00");
            lblBrowseRangoPorVencer2.Text = ACarteraCliente.SaldoxVencer2.ToString("$#,##0.00");
            lblBrowseRangoPorVencer3.Text = ACarteraCliente.SaldoxVencer3.ToString("$#,##0.00");
            lblBrowsePorVencerPnlPorV.Text = ACarteraCliente.TotalSaldoxVencer.ToString("$#,##0.00");

            //Porcentajes
            if (ACarteraCliente.ClienteSaldo != 0)
            {
                lblRangoPorVencerPctje1.Text = ((ACarteraCliente.SaldoxVencer1 * 100) / ACarteraCliente.ClienteSaldo).ToString("##0.00") + "%";
                lblRangoPorVencerPctje2.Text = ((ACarteraCliente.SaldoxVencer2 * 100) / ACarteraCliente.ClienteSaldo).ToString("##0.00") + "%";
                lblRangoPorVencerPctje3.Text = ((ACarteraCliente.SaldoxVencer3 * 100) / ACarteraCliente.ClienteSaldo).ToString("##0.00") + "%";
                lblBrowsePorVencerPctjePnlPorV.Text = ((ACarteraCliente.TotalSaldoxVencer * 100) / ACarteraCliente.ClienteSaldo).ToString("##0.00") + "%";
            }
            else
            {
                lblRangoPorVencerPctje1.Text = "0%";
                lblRangoPorVencerPctje2.Text = "0%";
                lblRangoPorVencerPctje3.Text = "0%";
                lblBrowsePorVencerPctjePnlPorV.Text = "0%";
            }
            
            //Períodos
            lblRangoVencido1.Text = "1 a " + ACarteraCliente.DiasPeriodoVencido.ToString(System.Globalization.CultureInfo.CurrentCulture) + " días:";
            lblRangoVencido2.Text = (ACarteraCliente.DiasPeriodoVencido + 1).ToString(System.Globalization.CultureInfo.CurrentCulture) + " a " + (ACarteraCliente.DiasPeriodoVencido * 2).ToString(System.Globalization.CultureInfo.CurrentCulture) + " días: ";
            lblRangoVencido3.Text = ((ACarteraCliente.DiasPeriodoVencido * 2) + 1).ToString(System.Globalization.CultureInfo.CurrentCulture) + " o más:";
            lblRangoPorVencer1.Text = "1 a " + ACarteraCliente.DiasPeriodoxVencer.ToString(System.Globalization.CultureInfo.CurrentCulture) + " días:";
            lblRangoPorVencer2.Text = (ACarteraCliente.DiasPeriodoxVencer + 1).ToString(System.Globalization.CultureInfo.CurrentCulture) + " a " + (ACarteraCliente.DiasPeriodoxVencer * 2).ToString(System.Globalization.CultureInfo.CurrentCulture) + " días: ";
            lblRangoPorVencer3.Text = ((ACarteraCliente.DiasPeriodoxVencer * 2) + 1).ToString(System.Globalization.CultureInfo.CurrentCulture) + " o más:";
        }
        /// <summary>
        /// Rebinds both lists and refreshes their totals. Page_Load_Hook calls it on every request,
        /// and both period handlers call it again after recalculating.
        /// </summary>
        protected void CargarListaEnPantalla()
        {
            // Carga lista cargos.
            CargarListaCargosEnPantalla();
            // Carga lista cobros.
            CargarListaCobrosEnPantalla();
            TmspCarteraCliente ACarteraCliente = (TmspCarteraCliente)this.Session["Cartera"];
            LlenarTotales(ACarteraCliente);
        }
        /// <summary>
        /// Binds pending collections only when the table exists and has rows; otherwise the whole
        /// panel is hidden and the list is not bound.
        /// </summary>
        private void CargarListaCobrosEnPantalla()
        {
            TmspCarteraCliente ACarteraCliente = (TmspCarteraCliente)this.Session["Cartera"];

            if (ACarteraCliente.CobrosXLiberar != null && ACarteraCliente.CobrosXLiberar.Rows.Count > 0)
            {
                lstvwCobros.DataSource = ACarteraCliente.CobrosXLiberar;
                lstvwCobros.DataBind();
                pnlCobros.Visible = true;
            }
            else
            {
                pnlCobros.Visible = false;
            }

        }
        /// <summary>
        /// CargosDelCliente must not be null here, since its Rows are read without a check. With no
        /// rows the panel is hidden and the list is not bound.
        /// </summary>
        private void CargarListaCargosEnPantalla()
        {
            DataTable ADataTableCargos = ((TmspCarteraCliente)this.Session["Cartera"]).CargosDelCliente;
            if (ADataTableCargos.Rows.Count > 0)
            {

                lstvwCargos.DataSource = ADataTableCargos;
                lstvwCargos.DataBind();
                pnlCargos.Visible = true;
            }
            else
            {
                pnlCargos.Visible = false;
            }

        }
        /// <summary>
        /// Exposes the add-item link button to callers.
        /// </summary>
        protected LinkButton GetBtnAddPartida()
        {
            return lnkbtnAnadirPartida;
        }
        /// <summary>
        /// Guarda en la opción de usuario el número de días del periodo
        /// </summary>
        /// <param name="ALlave"> El texto debe ser "SaldosVencidosDias" ó "SaldosPorVencerDias",
        /// dependiendo del periodo que se modificará</param>
        /// <param name="ADias">Valor de los días del periodo</param>
        private void GuardarPrefDiasxPeriodo(String ALlave, int ADias)
        {
            // Only the two known keys are accepted; any other key throws before anything is
            // stored.
            if (ALlave != "SaldosVencidosDias" && ALlave != "SaldosPorVencerDias")
            {
                throw new ApplicationException("El valor especificado en ALlave debe ser " + @"""SaldosVencidosDias"" ó " + @"""SaldosPorVencerDias""");
            }
           
            // The option path is built as "\<user>\<system>\CarteraCliente", the same path
            // RecuperarPrefDiasxPeriodo builds. Save and read therefore meet at one entry per user
            // and key.
            TmspOpcion AOpcion = new TmspOpcion(@"\" + TmspStrgyVarGlobales.GetInstancia().Usuario.Nombre + @"\" + TmspStrgyVarGlobales.GetInstancia().Sistema + @"\CarteraCliente",
                ALlave);
            TmspPersistorOpcion APersistorOpcion = new TmspPersistorOpcion();
            AOpcion.ValorString = ADias.ToString(System.Globalization.CultureInfo.CurrentCulture);
            APersistorOpcion.Guardar(AOpcion);
        }
        /// <summary>
        /// Regresa de la opción de usuario el número de días del periodo
        /// </summary>
        /// <param name="ALlave"> El texto debe ser "SaldosVencidosDias" ó "SaldosPorVencerDias",
        /// dependiendo del periodo que se modificará</param>
        private int RecuperarPrefDiasxPeriodo(String ALlave)
        {
            if (ALlave != "SaldosVencidosDias" && ALlave != "SaldosPorVencerDias")
            {
                throw new ApplicationException("El valor especificado en ALlave debe ser " + @"""SaldosVencidosDias"" o " + @"""SaldosPorVencerDias""");
            }
           
            TmspOpcion AOpcion = new TmspOpcion(@"\" + TmspStrgyVarGlobales.GetInstancia().Usuario.Nombre + @"\" + TmspStrgyVarGlobales.GetInstancia().Sistema + @"\CarteraCliente",
                ALlave);
            TmspPersistorOpcion APersistorOpcion = new TmspPersistorOpcion();
            // The preset "30" is what gets parsed whenever Recuperar leaves ValorString unchanged,
            // so 30 days is the effective default.
            AOpcion.ValorString = "30";
            APersistorOpcion.Recuperar(AOpcion);
            // A stored value that is not an integer makes Int32.Parse throw while the page loads.
            return Int32.Parse(AOpcion.ValorString);
        }
        #endregion

        #region Manejadores de eventos
        /// <summary>
        /// Applies a new overdue period. A TmspException from that step is caught and only scrolls
        /// back to the "aVencido" anchor; any other exception propagates. Both paths end at the
        /// same anchor.
        /// </summary>
        protected void btnPeriodoVencido_Click(object sender, EventArgs e)
        {
            try
            {
                AplicarPeriodoSaldoVencido();
            }
            catch (TmspException)
            {
                TmspFocoControl.MoverScroll(this, "aVencido");
                return;
            }

            TmspFocoControl.MoverScroll(this, "aVencido");
        }
        /// <summary>
        /// Order matters. It hides the old message, validates the text as an integer in 1..365,
        /// updates the Session cartera and recalculates it, stores the value as the user's
        /// preference, and then refreshes every label and list from the new amounts.
        /// </summary>
        private void AplicarPeriodoSaldoVencido()
        {
            TmspMensajesWeb.Ocultar(lblMensajePnlVencido);
            TmspCarteraCliente ACarteraCliente = (TmspCarteraCliente)this.Session["Cartera"];
            TmspValidaTextBox ATmspValidaTextBoxPeriodoVencido = new TmspValidaTextBox(txtbxPeriodoVencido, lblMensajePnlVencido, "Días del Período Vencido", BrilalinComun.TmspCommon.TmspNaturalezaType.IsInt);
            // Valida que sea entero
            ATmspValidaTextBoxPeriodoVencido.ValidaInt();
            // Valida que el periodo  sea [1..365]
            ATmspValidaTextBoxPeriodoVencido.ValidaRango(1, 365);
            // The cartera object in Session is changed in place, so later postbacks in this
            // session see the new period without reloading.
            ACarteraCliente.DiasPeriodoVencido = Int32.Parse(txtbxPeriodoVencido.Text);
            //Calcula los montos en los controles en base al periodo proporcionado
            ACarteraCliente.CalcularCartera();
            // Guarda el periodo como preferencia
            GuardarPrefDiasxPeriodo("SaldosVencidosDias", Int32.Parse(txtbxPeriodoVencido.Text));
            
            // CargarDatosEnPantalla runs again here because Page_Load_Hook only fills the labels
            // on the first load.
            CargarDatosEnPantalla();
            CargarListaEnPantalla();
        }

        /// <summary>
        /// Same flow as btnPeriodoVencido_Click, for the not-yet-due period and the "aPorVencer"
        /// anchor.
        /// </summary>
        protected void btnPeriodoPorVencer_Click(object sender, EventArgs e)
        {
            try
            {
                AplicarPeriodoSaldoPorVencer();
            }
            catch (TmspException)
            {
                TmspFocoControl.MoverScroll(this, "aPorVencer");
                return;
            }

            TmspFocoControl.MoverScroll(this, "aPorVencer");
        }
        /// <summary>
        /// Mirrors AplicarPeriodoSaldoVencido for the not-yet-due period, with the same 1..365
        /// range, recalculation, saved preference and refresh.
        /// </summary>
        private void AplicarPeriodoSaldoPorVencer()
        {
            TmspMensajesWeb.Ocultar(lbpMensajePnlPorVencer);
            TmspCarteraCliente ACarteraCliente = (TmspCarteraCliente)this.Session["Cartera"];
            TmspValidaTextBox ATmspValidaTextBoxPeriodoPorVencer = new TmspValidaTextBox(txtbxPeriodoPorVencer, lbpMensajePnlPorVencer, "Días del Período por Vencer", BrilalinComun.TmspCommon.TmspNaturalezaType.IsInt);
            // Valida que sea entero
            ATmspValidaTextBoxPeriodoPorVencer.ValidaInt();
            // Valida que el periodo este en [1,365]
            ATmspValidaTextBoxPeriodoPorVencer.ValidaRango(1, 365);
            ACarteraCliente.DiasPeriodoxVencer = Int32.Parse(txtbxPeriodoPorVencer.Text);
            //Calcula los montos en los controles en base al periodo proporcionado
            ACarteraCliente.CalcularCartera();
            // Guarda el periodo como preferencia
            GuardarPrefDiasxPeriodo("SaldosPorVencerDias", Int32.Parse(txtbxPeriodoPorVencer.Text));
            CargarDatosEnPantalla();
            CargarListaEnPantalla();
        }
        #endregion

        #region Métodos modificados para la cartera
        /// <summary>
        /// Writes the count and amount totals under both lists. Charges are always written, while
        /// collection totals are written only when there is at least one pending collection.
        /// </summary>
        void LlenarTotales(TmspCarteraCliente ACartera)
        {
            StringBuilder str = new StringBuilder();
            String Moneda;
            Decimal SaldoCargos;
            // Se carga la lista con los datos de los cargos del dataTable para poder calcular el saldo
            DataTable ADataTableCargos = ACartera.CargosDelCliente;
            // Ahora se carga el total de los cargos
            str = new StringBuilder();
            str.Append("   ");
            // The "#,###" pattern prints nothing for zero, so zero is appended as a literal "0".
            // Counts print with separators: 1234 becomes "1,234", followed by " cargos".
            if (ADataTableCargos.Rows.Count != 0)
            {
                str.Append(ADataTableCargos.Rows.Count.ToString("#,###"));
            }
            else
            {
                str.Append("0");
            }
            // Exactly one row takes the singular " cargo"; zero and more than one take " cargos".
            if (ADataTableCargos.Rows.Count == 1)
            {
                str.Append(" cargo");
            }
            else
            {
                str.Append(" cargos");
            }

            if (ACartera.Cliente.Moneda.EsMonedaLocal)
            {
                Moneda = "";
            }
            else
            {
                Moneda = ACartera.Cliente.Moneda.Simbolo;
            }
            SaldoCargos = 0;
            for (int i = 0; i < ADataTableCargos.Rows.Count; i++)
            {
                // Each SALDO_CARGO cell is turned to text and parsed with the current culture. A
                // DBNull cell gives an empty string and Decimal.Parse throws.
                SaldoCargos = SaldoCargos + Decimal.Parse(ADataTableCargos.Rows[i]["SALDO_CARGO"].ToString());
            }

            // Se llenan los totales con su información
            string[] Totales = { str.ToString(), SaldoCargos.ToString("$#,##0.00"), Moneda };
            lblTotalCargos.Text = Totales[0];
            // The amount is followed by a space and the currency symbol; for a local currency the
            // symbol is empty and only the space remains.
            lblImporteCargos.Text = Totales[1] + " " + Totales[2];

            // Ahora se cargan los Cobros por aplicar
            if (ACartera.CobrosXLiberar.Rows.Count > 0)
            {
                str = new StringBuilder();
                str.Append("   ");

                // Inside this block the count is at least one, so the count is always printed with
                // the "#,###" pattern here.
                if (ACartera.CobrosXLiberar.Rows.Count != 0)
                {
                    str.Append((ACartera.CobrosXLiberar.Rows.Count).ToString("#,###"));
                }
                else
                {
                    str.Append("0");
                }
                if (ACartera.CobrosXLiberar.Rows.Count == 1)
                {
                    str.Append(" cobro");
                }
                else
                {
                    str.Append(" cobros");
                }


                if (ACartera.Cliente.Moneda.EsMonedaLocal)
                {
                    Moneda = "";
                }
                else
                {
                    Moneda = ACartera.Cliente.Moneda.Simbolo;
                }

                // The format string ends in a space and another space is added before the symbol,
                // so two spaces separate amount and symbol.
                string[] Totales2 = { str.ToString(), TotalCobrosXLiberar(ACartera).ToString("$#,##0.00 "), Moneda };
                lblTotalCobros.Text = Totales2[0];
                lblImporteCobros.Text = Totales2[1] + " " + Totales2[2];
            }

        }
        /// <summary>
        /// Sums the IMPORTE column of the pending collections. The cast unboxes each cell, so every
        /// cell must hold a decimal; DBNull or another numeric type throws. An empty table gives 0.
        /// </summary>
        private decimal TotalCobrosXLiberar(TmspCarteraCliente ACartera)
        {
            decimal SaldoCobros;
            SaldoCobros = 0;
            for (int i = 0; i < ACartera.CobrosXLiberar.Rows.Count; i++)
            {
                SaldoCobros = SaldoCobros + (decimal)(ACartera.CobrosXLiberar.Rows[i]["IMPORTE"]);
            }
            return SaldoCobros;
        }
        /// <summary>
        /// Reads the three keys of the selected row, set up in ConfigurarPantalla, and shows that
        /// charge's terms. The keys exist because the list is rebound on every request.
        /// </summary>
        protected void lstvwCargos_SelectedIndexChanging(Object sender, ListViewSelectEventArgs e)
        {

            MostrarPlazo(lstvwCargos.DataKeys[e.NewSelectedIndex]["NOMBRE_CONCEPTO"].ToString(), lstvwCargos.DataKeys[e.NewSelectedIndex]["FOLIO_SIN_FORMATO"].ToString(), lstvwCargos.DataKeys[e.NewSelectedIndex]["CARGO_ID"].ToString());
       
        }
        /// <summary>
        /// Shows the terms panel for one charge. It binds the grid from GetPlazos on the Session
        /// client, sets the concept and folio labels, writes the count and amount totals, and
        /// scrolls to "aPlazos".
        /// </summary>
        private void MostrarPlazo(string AConcepto, string AFolio, string ACargoId)
        {
            TmspBoCliente ACliente = (TmspBoCliente)this.Session["Cliente"];
            pnlPlazos.Visible = true;
            // ACargoId comes from the CARGO_ID data key, which must therefore parse as an integer.
            grdvwPlazos.DataSource = ACliente.GetPlazos(Int32.Parse(ACargoId));
            grdvwPlazos.DataBind();
            lblBrowseConcepto.Text = AConcepto;
            lblBrowseFolio.Text = AFolio;
            //Se cargan el total
            if (ACliente.GetPlazos(Int32.Parse(ACargoId)).Count > 0)
            {
                StringBuilder str = new StringBuilder();
                str.Append("   ");
                if (ACliente.GetPlazos(Int32.Parse(ACargoId)).Count != 0)
                {
                    str.Append(ACliente.GetPlazos(Int32.Parse(ACargoId)).Count.ToString("#,###"));
                }
                else
                {
                    str.Append("0");
                }

                if (ACliente.GetPlazos(Int32.Parse(ACargoId)).Count == 1)
                {
                    str.Append(" plazo");
                }
                else
                {
                    str.Append(" plazos");
                }

                // The amount total sums Saldo over every term, matching the "Importe" column added
                // in ConfigurarPantalla.
                Decimal AImporteTotal = 0;
                for (int i = 0; i < ACliente.GetPlazos(Int32.Parse(ACargoId)).Count; i++)
                {
                    TmspPlazoSaldo APlazo = ACliente.GetPlazos(Int32.Parse(ACargoId))[i];
                    AImporteTotal += APlazo.Saldo;
                }

                string[] Totales = { str.ToString(), AImporteTotal.ToString("$#,##0.00") };
                lblTotalPlazos.Text = Totales[0];
                lblCantTotPlazos.Text = Totales[1];

            }
            TmspFocoControl.MoverScroll(this, "aPlazos");
        }
        /// <summary>
        /// Retorna a la página anterior
        /// </summary>
        protected override void RegresarPaginaAnterior()
        {
            // While a visit is being captured, going back returns to the visit page in edit mode
            // with LeerBd=false; otherwise the base class decides. A Session value that is not a
            // Boolean makes the cast throw.
            if (Session["CapturandoNuevaVisita"] != null && (Boolean)Session["CapturandoNuevaVisita"])
            {
                Response.Redirect("TmspPageVisita.aspx?Modo=edicion&LeerBd=false");
            }
            else
            {
                base.RegresarPaginaAnterior();
            }
        }
        #endregion
        #region Listview paging Métodos y manejadores de eventos
        /// <summary>
        /// Rebinds just before rendering so the pager works on the current data source;
        /// ConfigurarPager reads lstvwCobros.DataSource.
        /// </summary>
        protected void dtpgrCobros_PreRender(object sender, EventArgs e)
        {
            CargarListaCobrosEnPantalla();
            ConfigurarPager(dtpgrCobros);
        }
        /// <summary>
        /// Same as the collections pager: rebind the charges, then configure their pager.
        /// </summary>
        protected void dtpgrCargos_PreRender(object sender, EventArgs e)
        {
            CargarListaCargosEnPantalla();
            ConfigurarPager(dtpgrCargos);
        }
        /// <summary>
        /// Stores the 1-based page number: StartRowIndex 20 with MaximumRows 10 gives integer
        /// division 2, so page 3. ConfigurarPager reads it back.
        /// </summary>
        protected void lstvwCargos_PagePropertiesChanging(object sender, PagePropertiesChangingEventArgs e)
        {
            //Guardar la página actual para lista cargos
            this.ViewState["PaginaActualCargos"] = (Int32)(decimal.Truncate((e.StartRowIndex / e.MaximumRows) + 1));
            TmspFocoControl.MoverScroll(this.Page, "aCargos");
        }
        /// <summary>
        /// Same calculation as for charges, stored under its own ViewState key so each list keeps
        /// its own page.
        /// </summary>
        protected void lstvwCobros_PagePropertiesChanging(object sender, PagePropertiesChangingEventArgs e)
        {
            //Guardar la página actual para lista cobro
            this.ViewState["PaginaActualCobros"] = (Int32)(decimal.Truncate((e.StartRowIndex / e.MaximumRows) + 1));
            TmspFocoControl.MoverScroll(this.Page, "aCobros");
        }
        /// <summary>
        /// Hides the pager when all rows fit on one page. Otherwise it hides "previous" in the
        /// first block of five pages and "next" in the last block. Elsewhere each button shows as
        /// it is enabled.
        /// </summary>
        private void ConfigurarPager(DataPager ADataPager)
        {
            if (ADataPager == null)
            {
                return;
            }

            Int32 PaginaActual = 0;
            DataTable ADataTable = new DataTable();
            // The buttons are taken by position: the first child of pager field 0 and of pager
            // field 2. The pager's markup must keep that layout.
            LinkButton btnPrevius = ADataPager.Controls[0].Controls[0] as LinkButton;
            LinkButton btnNext = ADataPager.Controls[2].Controls[0] as LinkButton;

            // Recuperamos la página actual.
            if (ADataPager.ID == "dtpgrCargos")
            {
                if (this.ViewState["PaginaActualCargos"] != null)
                {
                    PaginaActual = (Int32)this.ViewState["PaginaActualCargos"];
                }
                else
                {
                    // With no stored page, as on the first load, page 1 is assumed.
                    PaginaActual = 1;
                }

                ADataTable = lstvwCargos.DataSource as DataTable;
            }
            else if (ADataPager.ID == "dtpgrCobros")
            {
                if (this.ViewState["PaginaActualCobros"] != null)
                {
                    PaginaActual = (Int32)this.ViewState["PaginaActualCobros"];
                }
                else
                {
                    PaginaActual = 1;
                }
                ADataTable = lstvwCobros.DataSource as DataTable;
            }

            // Configuramos el control ASP:DataPager
            if (ADataTable.Rows.Count <= ADataPager.MaximumRows)
            {
                ADataPager.Visible = false;
            }
            else
            {
                ADataPager.Visible = true;
                // Configuramos el botón btnPrevious
                decimal APreviousPage = (decimal)PaginaActual / 5;
                if (APreviousPage > decimal.Truncate(APreviousPage))
                {
                    APreviousPage = decimal.Truncate(APreviousPage) + 1;
                }

                // This is the last block, also rounded up: 53 rows at 10 per page gives 5.3 pages,
                // and 5.3 / 5 = 1.06 becomes block 2.
                decimal ALastPage = (ADataPager.TotalRowCount / decimal.Parse(ADataPager.PageSize.ToString(System.Globalization.CultureInfo.CurrentCulture))) / 5;
                if (ALastPage > decimal.Truncate(ALastPage))
                {
                    ALastPage = decimal.Truncate(ALastPage) + 1;
                }
                if (APreviousPage == 1)
                {
                    btnPrevius.Visible = false;
                }
                else
                {
                    // Outside the first block, the button is shown only if the pager has enabled
                    // it.
                    btnPrevius.Visible = btnPrevius.Enabled;
                }
                
                // Configuramos el botón btnNext
                if (APreviousPage == ALastPage)
                {
                    btnNext.Visible = false;
                }
                else
                {
                    btnNext.Visible = btnNext.Enabled;
                }
            }
        }
        #endregion
    }
}
