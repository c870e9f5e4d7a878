/*
 * Shows a paged GridView of records loaded by a TmspVisor subclass, with an optional filter panel
 * offering a main dropdown filter, either a date range or a "last N days" period, and a free-text
 * filter. Every request builds a fresh visor through GetVisor, which instantiates TypeVisor by
 * reflection and restores its saved state with Recuperar. On the first request the saved filter
 * values are copied into the controls and the grid is bound. Applying filters validates the
 * inputs, writes them back into the visor's filter objects, and then CargarVisor fills the data,
 * saves the visor and binds the grid. Switching between the filter panel and the grid also updates
 * master-page controls (lblPath, lblUsuario, lnkbtnNav, divFooter), and row commands redirect to
 * the capture or new-record pages after storing the grid page index in session. The host page must
 * set TypeVisor before this control loads, because Page_Load calls GetVisor on the first request.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using BrilalinComun;
using CyteMex;
using System.Globalization;

namespace JalreVo
{
    public class TmspUCVisor : System.Web.UI.UserControl
    {
        /// <summary>
        /// TipoPeriodo values this control understands: PERIODO_DEL selects an explicit start/end
        /// date range and ULTIMOS_DIAS selects a count of recent days. Any other value makes
        /// EstadoInicialFiltros throw.
        /// </summary>
        private const int PERIODO_DEL = 2;
        private const int ULTIMOS_DIAS = 3;

        /// <summary>
        /// Message left by ValidarFecha or ValidarFiltros when they return false. Callers display
        /// it immediately afterwards. Being a plain field, it does not survive a postback.
        /// </summary>
        private String FErrorValidar;

        protected Label lblCliente;
        protected LinkButton lnkbtnFiltrosAplicados;
        protected Panel pnlFiltros;
        protected Label lblMensajes;
        protected Panel pnlFiltroPrincipal;
        protected Label lblFiltroPrincipal;
        protected DropDownList drpdwnlstFiltroPrincipal;
        protected Panel pnlFiltroPeriodo;
        protected Label lblFiltroPeriodo;
        protected RadioButton rdbtnFiltroPeriodoDel;
        protected TextBox txtbxFechaInicial;
        protected Button btnFechaInicial;
        protected HtmlGenericControl CalendarioInicial;
        protected System.Web.UI.WebControls.Calendar clndrFechaInicial;
        protected Label lblFiltroPeriodoAl;
        protected TextBox txtbxFechaFinal;
        protected Button btnFechaFinal;
        protected HtmlGenericControl CalendarioFinal;
        protected System.Web.UI.WebControls.Calendar clndrFechaFinal;
        protected RadioButton rdbtnFiltroDias;
        protected TextBox txtbxDias;
        protected Label lblDias;
        protected Panel pnlFiltroTexto;
        protected Label lblFiltroTexto;
        protected TextBox txtbxFiltroTexto;
        protected Button btnFiltro;
        protected Button btnCancelar;
        protected HtmlGenericControl divGridView;
        protected GridView grdvwVisor;
        protected Label lblTotal;

        /// <summary>
        /// Gives the host page direct access to the inner grid.
        /// </summary>
        public GridView GridView { get { return grdvwVisor; } }

        /// <summary>
        /// Kept in ViewState so it survives postbacks. It is shown in the master's lblPath while
        /// the grid is visible, and it is also the key under which the grid page index is stored in
        /// Session["PaginaActualVisor"].
        /// </summary>
        public String HeaderVisor
        {
            get { return (String)ViewState["HeaderVisor"]; }
            set { ViewState["HeaderVisor"] = value; }
        }

        /// <summary>
        /// Text placed in the master's lblPath while the filter panel is showing.
        /// </summary>
        public String HeaderFiltros
        {
            get { return (String)ViewState["HeaderFiltros"]; }
            set { ViewState["HeaderFiltros"] = value; }
        }

        /// <summary>
        /// Must be a TmspVisor subclass with a public parameterless constructor, because GetVisor
        /// builds a new instance from it on every call.
        /// </summary>
        public Type TypeVisor
        {
            get { return (Type)ViewState["TypeVisor"]; }
            set { ViewState["TypeVisor"] = value; }
        }

        /// <summary>
        /// Redirect target for the VER_ELEMENTO row command, which appends Id, LeerBd=true and
        /// Modo=browse.
        /// </summary>
        public String PageCaptura
        {
            get { return (String)ViewState["PageCaptura"]; }
            set { ViewState["PageCaptura"] = value; }
        }

        /// <summary>
        /// Redirect target for the NUEVO_ELEMENTO row command, which appends Id, LeerBd=false and
        /// Modo=alta.
        /// </summary>
        public String PageNuevo
        {
            get { return (String)ViewState["PageNuevo"]; }
            set { ViewState["PageNuevo"] = value; }
        }

        /// <summary>
        /// Setup and the first binding happen only on the initial request. Later postbacks rely on
        /// control view state and on the event handlers, but the navigation button is resynced on
        /// every request.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            RegistrarScripts();
            if (!Page.IsPostBack)
            {
                TmspVisor VCMiembro = GetVisor();
                // The grid starts visible with a clickable applied-filters link only when the
                // visor defines a main or period filter. A visor with only a text filter gets
                // neither the panel nor the link, so its filters cannot be opened.
                if (VCMiembro.FiltroPrincipal != null || VCMiembro.FiltroPeriodo != null)
                {
                    MostrarFiltros(false);
                }
                else
                {
                    pnlFiltros.Visible = false;
                    lnkbtnFiltrosAplicados.Visible = false;
                }

                // Each sub-panel appears only when the visor defines the matching filter.
                // ValidarFiltros later keys off pnlFiltroPeriodo.Visible.
                pnlFiltroPrincipal.Visible = (VCMiembro.FiltroPrincipal != null);
                pnlFiltroPeriodo.Visible = (VCMiembro.FiltroPeriodo != null);
                pnlFiltroTexto.Visible = (VCMiembro.FiltroDescripcion != null);

                // Order matters: the dropdown's SelectedValue is set first, because CargarVisor
                // reads SelectedItem.Text to build the applied-filters link. This also means the
                // dropdown items must already have been loaded through LlenarFiltroPrincipal.
                EstadoInicialFiltros(VCMiembro);
                CargarVisor(VCMiembro);
            }
            // The master's navigation link is hidden while the filter panel is open and shown
            // otherwise.
            if (pnlFiltros.Visible)
            {
                MostrarBotonNavegacion(false);
            }
            else
            {
                MostrarBotonNavegacion(true);
            }
        }

        /// <summary>
        /// Copies the visor's saved filter values into the controls. Passing null rebuilds the
        /// visor from TypeVisor; btnCancelar uses this so that unapplied edits are replaced by the
        /// saved values.
        /// </summary>
        private void EstadoInicialFiltros(TmspVisor AVisor)
        {
            TmspVisor VCMiembro;
            if (AVisor == null)
            {
                VCMiembro = GetVisor();
            }
            else
            {
                VCMiembro = AVisor;
            }

            if (VCMiembro.FiltroPrincipal != null)
            {
                drpdwnlstFiltroPrincipal.SelectedValue = VCMiembro.FiltroPrincipal.ValorString;
            }
            if (VCMiembro.FiltroPeriodo != null)
            {
                TmspOpcionPeriodo VOPeriodo = VCMiembro.FiltroPeriodo;
                // Dates are written as dd/MM/yyyy, the same format
                // TmspStrings.StrToDateTimeddMMyyyy parses when the filter is applied.
                txtbxFechaInicial.Text = VOPeriodo.FechaIni.ToString("dd/MM/yyyy");
                txtbxFechaFinal.Text = VOPeriodo.FechaFin.ToString("dd/MM/yyyy");
                txtbxDias.Text = VOPeriodo.Dias.ToString(CultureInfo.CurrentCulture);
                // The saved period type decides which radio is checked and which inputs are
                // enabled. An unsupported type throws instead of defaulting.
                if (VOPeriodo.TipoPeriodo == PERIODO_DEL)
                {
                    rdbtnFiltroPeriodoDel.Checked = true;
                    rdbtnFiltroDias.Checked = false;
                    HabilitarPeriodo();
                }
                else
                {
                    if (VOPeriodo.TipoPeriodo == ULTIMOS_DIAS)
                    {
                        rdbtnFiltroPeriodoDel.Checked = false;
                        rdbtnFiltroDias.Checked = true;
                        HabilitarDias();
                    }
                    else
                    {
                        throw new Exception("La opción de periodo " + VOPeriodo.TipoPeriodo.ToString
                            (CultureInfo.CurrentCulture) 
                            + " no está soportada");
                    }
                }
            }
            // The client filter has no control of its own. Its value comes from the query-string
            // Id, and the label shows Session["NombreCliente"], or an empty string if that is
            // missing.
            if ((VCMiembro.FiltroCliente != null) && (Request.QueryString["Id"] != null))
            {
                VCMiembro.FiltroCliente.ValorString = Request.QueryString["Id"];
                lblCliente.Visible = true;
                lblCliente.Text = Session["NombreCliente"]==null ? "" : Session["NombreCliente"].ToString();
            }
            else
            {
                lblCliente.Visible = false;
            }
        }

        /// <summary>
        /// FindControl returns null when the master has no "lnkbtnNav", and the property access
        /// then throws, so the master page must contain that control.
        /// </summary>
        protected void MostrarBotonNavegacion(Boolean AVisibilidad)
        {
            this.Page.Master.FindControl("lnkbtnNav").Visible = AVisibilidad;
        }
        
        public void SetDescripcionFiltroPrincipal(String ADescripcion)
        {
            lblFiltroPrincipal.Text = ADescripcion;
        }

        /// <summary>
        /// Binds TmspValorDescripcion items, using Valor as the item value and Descripcion as the
        /// visible text. It must run before this control's first load for the reason given in
        /// Page_Load.
        /// </summary>
        public void LlenarFiltroPrincipal(List<TmspValorDescripcion> ALista)
        {
            drpdwnlstFiltroPrincipal.DataSource = ALista;
            drpdwnlstFiltroPrincipal.DataValueField = "Valor";
            drpdwnlstFiltroPrincipal.DataTextField = "Descripcion";
            drpdwnlstFiltroPrincipal.DataBind();
        }

        public void MostrarFiltroPrincipal(Boolean AVisible)
        {
            this.pnlFiltroPrincipal.Visible = AVisible;
        }

        public void MostrarFiltroPeriodo(Boolean AVisible)
        {
            this.pnlFiltroPeriodo.Visible = AVisible;
        }

        public void MostrarFiltroTexto(Boolean AVisible)
        {
            this.pnlFiltroTexto.Visible = AVisible;
        }

        /// <summary>
        /// Toggles the start-date calendar. The text box must first hold a valid date, because the
        /// calendar is positioned on it; otherwise an error is shown and the calendar state stays
        /// as it was.
        /// </summary>
        protected void btnFechaInicial_Click(object sender, EventArgs e)
        {
            OcultarMensajeFiltro();//Oculta mensaje generado por error de la validación del campo fecha.
            if (!ValidarFecha("Inicial"))
            {
                this.MostrarMensajeErrorFiltro(FErrorValidar);
                return;
            }
            lblMensajes.Text = String.Empty;
            DateTime VFecha = TmspStrings.StrToDateTimeddMMyyyy(txtbxFechaInicial.Text);
            clndrFechaInicial.SelectedDate = VFecha;
            clndrFechaInicial.VisibleDate = VFecha;
            // Open or closed state is tracked only by the wrapper's CSS class. Any class other
            // than "BloqueOcultar" counts as open, so the click closes it.
            if (CalendarioInicial.Attributes["class"] == "BloqueOcultar")
            {
                // Opening one calendar forces the other closed, so only one overlays the form at a
                // time, and the controls underneath are disabled.
                CalendarioInicial.Attributes["class"] = "BloqueMostrar";
                CalendarioFinal.Attributes["class"] = "BloqueOcultar";
                clndrFechaInicial.Visible = true;
                DeshabilitarBehindControles("Inicial");
                clndrFechaFinal.Visible = false;
            }
            else
            {
                // A second click closes the calendar, re-enables the covered controls and returns
                // focus to the date box.
                CalendarioInicial.Attributes["class"] = "BloqueOcultar";
                clndrFechaInicial.Visible = false;
                HabilitarBehindControles();
                TmspFocoControl.EstablecerFocoControl(this.txtbxFechaInicial, Page);
            }
        }

        /// <summary>
        /// Validates the start box when given "Inicial" and the final box for any other argument,
        /// requiring a date value. A TmspException becomes false plus FErrorValidar, while any
        /// other exception propagates.
        /// </summary>
        private Boolean ValidarFecha(String ATipoFecha)
        {
            TmspValidaTextBox VTVFechaDesde = null;

            if (ATipoFecha == "Inicial")
            {
                VTVFechaDesde = new TmspValidaTextBox(txtbxFechaInicial,
                lblMensajes, "fecha inicial", TmspCommon.TmspNaturalezaType.STRING,
                TmspCommon.TmspCardinalityType.NOT_NULL);
            }
            else
            {
                VTVFechaDesde = new TmspValidaTextBox(txtbxFechaFinal,
                lblMensajes, "fecha final", TmspCommon.TmspNaturalezaType.STRING,
                TmspCommon.TmspCardinalityType.NOT_NULL);
            }

            try
            {
                VTVFechaDesde.ValidaFecha();
            }
            catch (TmspException VE)
            {
                FErrorValidar = VE.MessageBrilalin;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Writes the picked date back in dd/MM/yyyy form so a later apply can parse it, then
        /// closes the calendar as the toggle button would.
        /// </summary>
        protected void clndrFechaInicial_SelectionChanged(object sender, EventArgs e)
        {
            this.txtbxFechaInicial.Text = this.clndrFechaInicial.SelectedDate.ToString("dd/MM/yyyy");
            CalendarioInicial.Attributes["class"] = "BloqueOcultar";
            clndrFechaInicial.Visible = false;
            HabilitarBehindControles();
            TmspFocoControl.EstablecerFocoControl(this.txtbxFechaInicial, Page);
        }

        /// <summary>
        /// Mirrors btnFechaInicial_Click for the end date, using the same class-based toggle and
        /// closing the start calendar when this one opens.
        /// </summary>
        protected void btnFechaFinal_Click(object sender, EventArgs e)
        {
            OcultarMensajeFiltro();//Oculta mensaje generado por error de la validación del campo fecha.
            if (!ValidarFecha("Final"))
            {
                this.MostrarMensajeErrorFiltro(FErrorValidar);
                return;
            }
            lblMensajes.Text = String.Empty;
            DateTime VFecha = TmspStrings.StrToDateTimeddMMyyyy(txtbxFechaFinal.Text);
            clndrFechaFinal.SelectedDate = VFecha;
            clndrFechaFinal.VisibleDate = VFecha;
            lblMensajes.Text = String.Empty;
            if (CalendarioFinal.Attributes["class"] == "BloqueOcultar")
            {
                CalendarioFinal.Attributes["class"] = "BloqueMostrar";
                CalendarioInicial.Attributes["class"] = "BloqueOcultar";
                clndrFechaFinal.Visible = true;
                DeshabilitarBehindControles("Final");
                clndrFechaInicial.Visible = false;
            }
            else
            {
                CalendarioFinal.Attributes["class"] = "BloqueOcultar";
                clndrFechaFinal.Visible = false;
                HabilitarBehindControles();
                TmspFocoControl.EstablecerFocoControl(this.txtbxFechaFinal, Page);
            }
        }

        protected void clndrFechaFinal_SelectionChanged(object sender, EventArgs e)
        {
            txtbxFechaFinal.Text = clndrFechaFinal.SelectedDate.ToString("dd/MM/yyyy");
            CalendarioFinal.Attributes["class"] = "BloqueOcultar";
            clndrFechaFinal.Visible = false;
            HabilitarBehindControles();
            TmspFocoControl.EstablecerFocoControl(this.txtbxFechaFinal, Page);
        }

        protected void btnFiltro_Click(object sender, EventArgs e)
        {
            AplicarFiltro();
        }

        private void OcultarMensajeFiltro()
        {
            TmspMensajesWeb.Ocultar(lblMensajes);
        }

        private void MostrarMensajeErrorFiltro(String AMensaje)
        {
            TmspMensajesWeb.Error(lblMensajes, AMensaje);
        }

        /// <summary>
        /// Validates the inputs, switches to the grid, copies the control values into a freshly
        /// restored visor and reloads it. Paging also calls this method, so every page change
        /// rebuilds and re-saves the visor from whatever the controls currently hold.
        /// </summary>
        private void AplicarFiltro()
        {
            OcultarMensajeFiltro();//Oculta mensajes generados por ocasión de errores en la validación de valores ingresados en el filtro..
            if (!ValidarFiltros())
            {
                MostrarMensajeErrorFiltro(FErrorValidar);
                return;
            }
            // The grid is shown before loading. If CargarVisor then fails with a TmspException, it
            // reopens the filter panel itself.
            MostrarFiltros(false);
            TmspVisor VCMiembro = GetVisor();
            if (VCMiembro.FiltroPrincipal!=null)
            {
                VCMiembro.FiltroPrincipal.ValorString = drpdwnlstFiltroPrincipal.SelectedValue;
            }
            if (VCMiembro.FiltroPeriodo != null)
            {
                TmspOpcionPeriodo VOPeriodo = VCMiembro.FiltroPeriodo;
                // The period type is taken from whichever radio is checked. If neither is checked
                // while a period filter exists, an exception is thrown.
                if (rdbtnFiltroPeriodoDel.Checked)
                {
                    VOPeriodo.TipoPeriodo = PERIODO_DEL;
                    VOPeriodo.FechaIni = TmspStrings.StrToDateTimeddMMyyyy(txtbxFechaInicial.Text);
                    VOPeriodo.FechaFin = TmspStrings.StrToDateTimeddMMyyyy(txtbxFechaFinal.Text);
                }
                else
                {
                    if (rdbtnFiltroDias.Checked)
                    {
                        VOPeriodo.TipoPeriodo = ULTIMOS_DIAS;
                        VOPeriodo.Dias = int.Parse(txtbxDias.Text);
                    }
                    else
                    {
                        throw new Exception("No se indicó el tipo de período.");
                    }
                }
            }
            if ((VCMiembro.FiltroCliente != null) && (Request.QueryString["Id"] != null))
            {
                VCMiembro.FiltroCliente.ValorString = Request.QueryString["Id"];
                lblCliente.Visible = true;
                lblCliente.Text = Session["NombreCliente"] == null ? "" : Session["NombreCliente"].ToString();
            }
            else
            {
                lblCliente.Visible = false;
            }
            // The text filter is stored exactly as typed, and an empty value is allowed.
            if (VCMiembro.FiltroDescripcion != null)
            {
                VCMiembro.FiltroDescripcion.ValorString = txtbxFiltroTexto.Text;
            }
            CargarVisor(VCMiembro);
        }

        /// <summary>
        /// LlenarVisor loads the rows and Guardar persists the visor, including its filter values,
        /// so later GetVisor calls see the latest selection. The grid is bound afterwards. A
        /// TmspException sends the user back to the filter panel with its message, while other
        /// exceptions propagate.
        /// </summary>
        public void CargarVisor(TmspVisor AVisor)
        {
            try
            {
                AVisor.LlenarVisor();
                AVisor.Guardar();//Cuando se recupere la info del visor (clase) de la página, se tendrá la última selección del usuario.
                grdvwVisor.DataSource = AVisor.DataTableVisor;
                // The saved page is restored only on a first request that has rows. The session
                // list maps each HeaderVisor to a page index, and the entry is removed once used.
                // For example, {"X": 2} yields PageIndex 2 for header "X" and then leaves the list
                // empty.
                if (AVisor.DataTableVisor.Rows.Count > 0 && !Page.IsPostBack)
                {
                    // si viene de un hipervinculo, cargar página guardada
                    if (Session["PaginaActualVisor"] == null)
                    {
                        grdvwVisor.PageIndex = 0;
                    }
                    else
                    {
                        // quizá viene de un link, pero no encuentra el header
                        SortedList<String, int> vlist =
                            (Session["PaginaActualVisor"] as SortedList<String, int>);
                        if(vlist.IndexOfKey(HeaderVisor)<0)
                        {
                            grdvwVisor.PageIndex = 0;
                        }
                        else
                        {
                            grdvwVisor.PageIndex = vlist[HeaderVisor];
                        
                            vlist.Remove(HeaderVisor);
                        }
                    }
                }
                grdvwVisor.DataBind();
                // Exactly 1 row uses the singular name; 0 or several rows use the plural. Both are
                // lowercased, so 0 rows with plural name "Pedidos" shows "0 pedidos".
                if (AVisor.DataTableVisor.Rows.Count == 1)
                {
                    lblTotal.Text = AVisor.DataTableVisor.Rows.Count.ToString() + " " + AVisor.NombreElementoSingular.ToLower();
                }
                else
                {
                    lblTotal.Text = AVisor.DataTableVisor.Rows.Count.ToString() + " " + AVisor.NombreElementoPlural.ToLower();
                }
                // The applied-filters link reads "main filter text - period text". The separator
                // appears only when both parts exist.
                lnkbtnFiltrosAplicados.Text = String.Empty;
                if (AVisor.FiltroPrincipal!=null)
                {
                    lnkbtnFiltrosAplicados.Text = drpdwnlstFiltroPrincipal.SelectedItem.Text;
                }
                if (AVisor.FiltroPeriodo!=null)
                {
                    if (lnkbtnFiltrosAplicados.Text != String.Empty)
                    {
                        lnkbtnFiltrosAplicados.Text = lnkbtnFiltrosAplicados.Text + " - ";
                    }
                    lnkbtnFiltrosAplicados.Text = lnkbtnFiltrosAplicados.Text + AVisor.FiltroPeriodo.TextoPeriodoSel();
                }
            }
            catch (TmspException e)
            {
                MostrarFiltros(true);
                MostrarMensajeErrorFiltro(e.MessageBrilalin);
            }
        }

        /// <summary>
        /// Only the period panel is checked, and only while it is visible; the main and text
        /// filters are never validated here. Each failure stores its message in FErrorValidar and
        /// returns false.
        /// </summary>
        private Boolean ValidarFiltros()
        {
            if (this.pnlFiltroPeriodo.Visible)
            {
                TmspValidaTextBox VTVFechaDesde = null;
                if (this.rdbtnFiltroPeriodoDel.Checked)
                {
                    VTVFechaDesde = new TmspValidaTextBox(txtbxFechaInicial,
                    lblMensajes, "fecha inicial", TmspCommon.TmspNaturalezaType.STRING,
                    TmspCommon.TmspCardinalityType.NOT_NULL);

                    try
                    {
                        VTVFechaDesde.ValidaFecha();
                    }
                    catch (TmspException VE)
                    {
                        FErrorValidar = VE.MessageBrilalin;
                        return false;
                    }
                    try
                    {
                        // One validator object is reused for the end date by swapping its text box
                        // and its label.
                        VTVFechaDesde.SetTextBox(this.txtbxFechaFinal);
                        VTVFechaDesde.SetEtiqueta("fecha final");
                        VTVFechaDesde.ValidaFecha();
                    }
                    catch (TmspException VE)
                    {
                        FErrorValidar = VE.MessageBrilalin;
                        return false;
                    }
                    // An end date earlier than the start date is replaced silently by
                    // TmspPeriodoDeFechas.FinMes of the start date rather than reported as an
                    // error.
                    if (TmspStrings.StrToDateTimeddMMyyyy(txtbxFechaFinal.Text) < TmspStrings.StrToDateTimeddMMyyyy(this.txtbxFechaInicial.Text))
                    {
                        txtbxFechaFinal.Text = TmspPeriodoDeFechas.FinMes(
                            TmspStrings.StrToDateTimeddMMyyyy(this.txtbxFechaInicial.Text)).ToString("dd/MM/yyyy");
                    }
                }
                else
                {
                    // The day count must pass the validator's positive-integer check and is then
                    // clamped into 0..99, so "150" is rewritten as "99" before AplicarFiltro
                    // parses it.
                    if (this.rdbtnFiltroDias.Checked)
                    {
                        VTVFechaDesde = new TmspValidaTextBox(txtbxDias,
                        lblMensajes, "Últimos días", TmspCommon.TmspNaturalezaType.INT,
                        TmspCommon.TmspCardinalityType.POSITIVE);

                        try
                        {
                            VTVFechaDesde.ValidaInt();
                        }
                        catch (TmspException VE)
                        {
                            FErrorValidar = VE.MessageBrilalin;
                            return false;
                        }
                        if (int.Parse(this.txtbxDias.Text) > 99)
                        {
                            this.txtbxDias.Text = "99";
                        }
                        if (int.Parse(this.txtbxDias.Text) < 0)
                        {
                            this.txtbxDias.Text = "0";
                        }
                    }
                }
            }
            // Also returns true when the period panel is hidden or neither radio is checked.
            // AplicarFiltro then handles the missing radio by throwing.
            return true;
        }

        /// <summary>
        /// Switches between the filter panel and the grid together with its labels and link, and
        /// sets the master's lblPath to the matching header. The user name is cut to 9 characters
        /// plus "...", so a 12-character name shows its first 9 characters followed by the
        /// ellipsis.
        /// </summary>
        private void MostrarFiltros(Boolean AMostrar)
        {
            pnlFiltros.Visible = AMostrar;
            if (AMostrar)
            {
                grdvwVisor.Visible = false;
                divGridView.Visible = false;
                lnkbtnFiltrosAplicados.Visible = false;
                lblCliente.Visible = false;
                lblTotal.Visible = false;
                MostrarBotonNavegacion(false);
                ((Label)this.Page.Master.FindControl("lblPath")).Text = this.HeaderFiltros;
            }
            else
            {
                grdvwVisor.Visible = true;
                divGridView.Visible = true;
                lnkbtnFiltrosAplicados.Visible = true;
                lblCliente.Visible = true;
                lblTotal.Visible = true;
                MostrarBotonNavegacion(true);
                ((Label)this.Page.Master.FindControl("lblPath")).Text = this.HeaderVisor;
            }
            if (TmspStrgyVarGlobales.GetInstancia().Usuario.Nombre.Length > 9)
            {
                ((Label)this.Page.Master.FindControl("lblUsuario")).Text =
                    TmspStrgyVarGlobales.GetInstancia().Usuario.Nombre.Substring(0, 9) + "...";
            }
            else
            {
                ((Label)this.Page.Master.FindControl("lblUsuario")).Text =
                    TmspStrgyVarGlobales.GetInstancia().Usuario.Nombre;
            }
        }

        /// <summary>
        /// CommandArgument is taken as a row index into DataKeys, so the grid must have
        /// DataKeyNames set. VER_ELEMENTO first records the current page index under HeaderVisor,
        /// keeping any entry already there, so that CargarVisor can return to that page after
        /// navigation. NUEVO_ELEMENTO redirects without saving the page.
        /// </summary>
        protected void grdvwVisor_RowCommand(object sender, GridViewCommandEventArgs e)
        {
            if (e.CommandName == "VER_ELEMENTO")
            {
                SortedList<String, int> paginaVisor;
                if (Session["PaginaActualVisor"] != null)
                {//Si se regresa a la misma página que contenía el visor, se maneja página actual del mismo.
                    paginaVisor = Session["PaginaActualVisor"] as SortedList<String, int>;
                }
                else
                {
                    paginaVisor = new SortedList<String, int>();
                }
                if (paginaVisor.IndexOfKey(HeaderVisor) < 0)
                {
                    paginaVisor.Add(HeaderVisor, grdvwVisor.PageIndex);
                }
                Session["PaginaActualVisor"] = paginaVisor;
                int i = int.Parse(e.CommandArgument.ToString());
                String VId = grdvwVisor.DataKeys[i].Value.ToString();
                Response.Redirect(PageCaptura + 
                    "?Id=" + VId + "&LeerBd=true&Modo=browse");
            }
            if (e.CommandName == "NUEVO_ELEMENTO")
            {
                int i = int.Parse(e.CommandArgument.ToString());
                String VId = grdvwVisor.DataKeys[i].Value.ToString();
                Response.Redirect(PageNuevo +
                    "?Id=" + VId + "&LeerBd=false&Modo=alta");
            }
        }

        protected void lnkbtnFiltrosAplicados_Click(object sender, EventArgs e)
        {
            FiltrosSelected();
        }

        /// <summary>
        /// Clicking the applied-filters link closes the panel if it is open. Otherwise it reloads
        /// only the period text boxes from the saved visor, opens the panel and focuses the main
        /// dropdown.
        /// </summary>
        private void FiltrosSelected()
        {
            if (pnlFiltros.Visible)
            {
                MostrarFiltros(false);
            }
            else
            {
                RefrescarInformacion();
                MostrarFiltros(true);
                SetFocoInicial();
            }
        }

        private void RefrescarInformacion()
        {
            TmspVisor VCMiembro = GetVisor();
            if (VCMiembro.FiltroPeriodo != null)
            {
                TmspOpcionPeriodo VOPeriodo = VCMiembro.FiltroPeriodo;
                txtbxFechaInicial.Text = VOPeriodo.FechaIni.ToString("dd/MM/yyyy");
                txtbxFechaFinal.Text = VOPeriodo.FechaFin.ToString("dd/MM/yyyy");
                txtbxDias.Text = VOPeriodo.Dias.ToString(CultureInfo.CurrentCulture);
            }
        }

        /// <summary>
        /// Every call creates a new instance and reloads its saved state, so edits made to a visor
        /// persist only through Guardar in CargarVisor. GetConstructor returns null when there is
        /// no public parameterless constructor, and the Invoke call then throws.
        /// </summary>
        private TmspVisor GetVisor()
        {
            //No es posible construir la clase base "TmspVisor" SIN PARÁMETROS, aunque en el constructor no se reciba 
            // ningún argumento.
            //Por tanto, habrá crear explícitamente clases hijas y utilizar el patrón de Template Method.
            TmspVisor VCMiembro = (TmspVisor)this.TypeVisor.GetConstructor(new Type[] { }).Invoke(new Object[] { });
            VCMiembro.Recuperar(false);
            return VCMiembro;
        }

        /// <summary>
        /// Cancel returns to the grid and resets the controls from the saved visor, discarding any
        /// unapplied edits.
        /// </summary>
        protected void btnCancelar_Click(object sender, EventArgs e)
        {
            MostrarFiltros(false);
            OcultarMensajeFiltro();
            EstadoInicialFiltros(null);
        }

        /// <summary>
        /// The radio postback calls MostrarFiltros(true) so the panel stays open and the master
        /// labels match, then moves focus to the start date.
        /// </summary>
        protected void rdbtnFiltroPeriodoDel_CheckedChanged(object sender, EventArgs e)
        {
            HabilitarPeriodo();
            MostrarFiltros(true);
            TmspFocoControl.EstablecerFocoControl(this.txtbxFechaInicial, Page);
        }

        /// <summary>
        /// Enables only the date-range inputs and clears the days radio explicitly. HabilitarDias
        /// does the reverse, so the two inputs are never active together.
        /// </summary>
        private void HabilitarPeriodo()
        {
            lblMensajes.Text = String.Empty;
            txtbxDias.Enabled = false;
            txtbxFechaInicial.Enabled = true;
            txtbxFechaFinal.Enabled = true;
            btnFechaInicial.Enabled = true;
            btnFechaFinal.Enabled = true;
            rdbtnFiltroDias.Checked = false;
        }

        protected void rdbtnDias_CheckedChanged(object sender, EventArgs e)
        {
            HabilitarDias();
            MostrarFiltros(true);
            TmspFocoControl.EstablecerFocoControl(this.txtbxDias, Page);
        }

        private void HabilitarDias()
        {
            lblMensajes.Text = String.Empty;
            txtbxDias.Enabled = true;
            txtbxFechaInicial.Enabled = false;
            txtbxFechaFinal.Enabled = false;
            btnFechaInicial.Enabled = false;
            btnFechaFinal.Enabled = false;
            rdbtnFiltroPeriodoDel.Checked = false;
        }

        /// <summary>
        /// Sets the new page index before reloading. If filter validation fails, AplicarFiltro
        /// returns before binding and the grid shows its previous data.
        /// </summary>
        protected void grdvwVisor_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            grdvwVisor.PageIndex = e.NewPageIndex;
            AplicarFiltro();
        }

        private void RegistrarScripts()
        {
            //Sin logica de validaciones
        }

        private void SetFocoInicial()
        {
            TmspFocoControl.EstablecerFocoControl(this.drpdwnlstFiltroPrincipal, Page);
        }

        /// <summary>
        /// Disables the form controls the open calendar overlays and hides the master footer
        /// through the "Ocultar" class. The final-date box is disabled for "Inicial" but enabled
        /// for "Final", since that box then belongs to the open calendar.
        /// </summary>
        private void DeshabilitarBehindControles(String ACalendario)
        {
            //REALIZA LA MISMA FUNCIONALIDAD QUE deshabilitarControles() {xxxGlobal.js}, pero la realiza 
            //desde la parte del servidor para que siempre deshabilite los controles que están detras del calendario.
            if (ACalendario == "Inicial")
            {
                txtbxFechaFinal.Enabled = false;
            }
            else if (ACalendario == "Final")
            {
                txtbxFechaFinal.Enabled = true;
            }
            btnCancelar.Enabled = false;
            btnFiltro.Enabled = false;
            rdbtnFiltroDias.Enabled = false;
            ((HtmlGenericControl)this.Page.Master.FindControl("divFooter")).Attributes["class"] = "Ocultar";
        }

        /// <summary>
        /// Restores everything DeshabilitarBehindControles changed, including the footer's
        /// "MasterPpalFooter" class.
        /// </summary>
        private void HabilitarBehindControles()
        {//Habilitar controles de nuevo
            txtbxFechaFinal.Enabled = true;
            btnCancelar.Enabled = true;
            btnFiltro.Enabled = true;
            rdbtnFiltroDias.Enabled = true;
            ((HtmlGenericControl)this.Page.Master.FindControl("divFooter")).Attributes["class"] = "MasterPpalFooter";
        }
    }
}
