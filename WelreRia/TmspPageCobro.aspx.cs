/*
 * Runs the web page for capturing, editing and browsing a payment (cobro) document and its charge
 * rows. The business object lives in Session["Bo"] and is shared by every handler, together with
 * the Session keys "BoVisita", "CapturandoNuevaVisita" and "PartidasIniciales" and the ViewState
 * keys "PaginaActual" and "FolioCobro". The base CRUD page calls the overrides here to set up the
 * screen, copy input into the object, validate it and finish a save, cancel or delete. Row actions
 * such as liquidate, discount, liquidate by age, reset and recalculate each run ValidarCampos and
 * then CargarDatosEnBo before changing the object and rebinding the list. Dropdowns for payment
 * method, deposit account and origin bank are filled from the database and seeded from defaults
 * and client preferences. Those preferences are written back after a save made during a visit
 * capture.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Text.RegularExpressions;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using BrilalinComun;
using CyteMex;
using CyteMex.Pages;
using ObdeBex;
using JalreVo;
using ElteVel;


namespace WelreRia
{
    public partial class TmspPageCobro : TmspPageCRUDDocumento
    {
        /// <summary>
        /// Payment method id last seen by the method dropdown handler. It is a page field, so it
        /// does not survive a postback: within a request, only that handler sets it, and
        /// CargarDatosEnBo and InicioEdicion reset it to 0.
        /// </summary>
        private int FFormaCobroIdAnterior;
        /// <summary>
        /// True by default. Only lnkbtnConfGuardar_Click sets it to false, just before it restarts
        /// the save. That makes AccionesInicializarGuardar skip the leftover-balance confirmation
        /// for that one request.
        /// </summary>
        private bool FChecarSaldoPorAcreditar = true;

        /// <summary>
        /// Returns 1 only when the "Modo" query value is exactly "browse", and 0 otherwise,
        /// including when "Modo" is missing. It is an int, not a bool.
        /// </summary>
        public int MostrarGenerarTicket { get { return Request.QueryString["Modo"] != null && Request.QueryString["Modo"] == "browse" ? 1 : 0; } }
        public TmspBoPreferenciasCc.TmspEmitirCfdiDeLosCobros EmitirCfdiCobros
        {
            // Kept in Session so the value survives postbacks between InicioEdicion or
            // InicioBrowse, which load it from the preferences, and lstvwPartidas_ItemDataBound,
            // which reads it. When nothing is stored yet, it reads as mtrDesactivado.
            get { return Session["PageCobro.EmitirCfdiCobros"] != null ? (TmspBoPreferenciasCc.TmspEmitirCfdiDeLosCobros)Session["PageCobro.EmitirCfdiCobros"] : TmspBoPreferenciasCc.TmspEmitirCfdiDeLosCobros.mtrDesactivado; }
            set {Session["PageCobro.EmitirCfdiCobros"] = value; }
        }

        /// <summary>
        /// Raw "Id" query value as a string. It is not parsed, and it is "0" when the parameter is
        /// absent.
        /// </summary>
        public string IdDocto
        {
            get { return (Request.QueryString["Id"] != null ? Request.QueryString["Id"].ToString() : "0"); }
        }
        #region Métodos protegidos

        protected override void SetParamsCRUD()
        {
            // Hands the base CRUD page the controls and settings it drives: partida list, actions
            // control, message label, business object type, detail page and edit link names,
            // pager, and five page links per pager group.
            this.FListViewPartidas = lstvwPartidas;
            this.FUCCapturaAcciones = usrctrlAcciones;
            LabelMensajes = lblMensaje;
            this.FTypeBo = typeof(TmspBoCobro);
            this.FPageCRUDDetalleNombre = "TmspPageCRUDPartida.aspx";
            this.FLnkBtnEditarNombre = "lnkbtnEditarPartida";
            this.FDataPager = dtpgrCobros;
            this.FNumPaginasXGpo = 5;
        }

        protected void btnAplicacion_Click(object sender, EventArgs e)
        {
            this.MostrarCalendarioFechaAplicacion();
        }

        /// <summary>
        /// Muestra u oculta el calendario de la fecha aplicación.
        /// El calendario se muestra si está oculto y se oculta si está mostrado.
        /// </summary>
        private void MostrarCalendarioFechaAplicacion()
        {
            TmspBoCobro lBoCobro;

            // An empty box is first filled with the server's current date at midnight. This lets
            // the parse and calendar positioning below always work on a date.
            if(txtbxAplicacion.Text.Trim().Length == 0)
            {
                DateTime lFechaHoy = new DateTime(TmspInfoServerBd.GetFechaHoraServer().Year, TmspInfoServerBd.GetFechaHoraServer().Month, TmspInfoServerBd.GetFechaHoraServer().Day);
                txtbxAplicacion.Text = lFechaHoy.ToString("dd/MM/yyyy");
            }

            lBoCobro = (TmspBoCobro)this.Session["Bo"];
            TmspValidaTextBox lValida = new TmspValidaTextBox(txtbxAplicacion, lblMensaje, "fecha de aplicación", TmspCommon.TmspNaturalezaType.Fecha,
                                          TmspCommon.TmspCardinalityType.Monovaluado);
            try
            {
                base.OcultarMensaje();
                if (lBoCobro.Estatus == "P")
                    lValida.ValidaFecha(); //Validamos la fecha sólo para cobros por depositar
                // The text is parsed as dd/MM/yyyy, so the calendar opens on the date the user
                // typed. For status "P" the date was already checked, and an invalid date raises
                // TmspException, which leaves the calendar unchanged and shows the message
                // instead.
                System.DateTime lFechaAplicacion = TmspStrings.StrToDateTimeddMMyyyy(txtbxAplicacion.Text);
                clndrAplicacion.SelectedDate = lFechaAplicacion;
                clndrAplicacion.VisibleDate = lFechaAplicacion;
                // The CSS class on the calendar container is the toggle state. Opening the
                // calendar disables the controls behind it. Closing it re-enables them and returns
                // focus to the date box.
                if (CalendarioAplicacion.Attributes["class"] == "BloqueOcultar")
                {
                    CalendarioAplicacion.Attributes["class"] = "BloqueMostrar";
                    this.clndrAplicacion.Visible = true;
                    this.DeshabilitarBehindControles();
                }
                else
                {
                    CalendarioAplicacion.Attributes["class"] = "BloqueOcultar";
                    this.clndrAplicacion.Visible = false;
                    this.HabilitarBehindControles();
                    TmspFocoControl.EstablecerFocoControl(txtbxAplicacion, this.Page);
                }
            }
            catch (TmspException lException)
            {
                TmspMensajesWeb.Error(LabelMensajes, lException.MessageBrilalin);
            }
        }

        /// <summary>
        /// Every selection reloads the payment method into the object through CambiarFormaCobro.
        /// When the id differs from FFormaCobroIdAnterior, the origin account box is cleared and
        /// the deposit-account and origin-bank dropdowns are rebuilt with their defaults. Last,
        /// VerificarMonedaFormaCobro shows or hides the currency conversion row for the new method.
        /// </summary>
        protected void drpdwnFormaCobro_SelectedIndexChanged(object sender, EventArgs e)
        {
            int lFormaCobroId = int.Parse(((DropDownList)sender).SelectedValue);
            this.CambiarFormaCobro(lFormaCobroId);
            if (FFormaCobroIdAnterior != lFormaCobroId)
            {
                FFormaCobroIdAnterior = lFormaCobroId;
                txtbxCuentaOrigen.Text = String.Empty;
                this.ConfigurarCuentasBancariasDeposito(true);
                this.ConfigurarBancosOrigen(true);
            }
            TmspFocoControl.EstablecerFocoControl(drpdwnFormaCobro, this.Page);
            VerificarMonedaFormaCobro();
        }

        protected void drpdwnCuentaBancaria_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The choice is written straight into the session object.
            // ValidacionesInformacionBancaria reads CuentaBanId from the object, not from the
            // dropdown.
            this.CambiarCuentaBancariaDeposito(int.Parse(((DropDownList)sender).SelectedValue));
            TmspFocoControl.EstablecerFocoControl(drpdwnCuentaBancaria, this.Page);
        }

        protected void drpdwnBancoOrigen_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Like the deposit account, the origin bank goes straight into the object so that bank
            // validation and preference saving see it.
            this.CambiarBancoOrigen(int.Parse(((DropDownList)sender).SelectedValue));
            TmspFocoControl.EstablecerFocoControl(drpdwnBancoOrigen, this.Page);
        }

        /// <summary>
        /// Loads the chosen payment method into the object's FormaCobroCC and derives the
        /// application date. It also shows or hides the reference and banking fields according to
        /// the method's flags.
        /// </summary>
        private void CambiarFormaCobro(int AFormaCobroId)
        {
            TmspBoCobro lBoCobro;

            lBoCobro = (TmspBoCobro)this.Session["Bo"];

            lBoCobro.FormaCobroCC.Id = AFormaCobroId;
            lBoCobro.FormaCobroCC.Recuperar(false);
            // The application date is the document date plus the method's DiasTransito days. For
            // example, a date on day 10 with 3 transit days gives day 13. The days value goes
            // through ToString and double.Parse in the current culture, so it round-trips as a
            // number.
            DateTime lFechaAplicacion = lBoCobro.Fecha.AddDays(double.Parse(lBoCobro.FormaCobroCC.DiasTransito.ToString(System.Globalization.CultureInfo.CurrentCulture)));
            txtbxAplicacion.Text = (lFechaAplicacion).ToString("dd/MM/yyyy");
            lblBrowseAplicacion.Text = (lFechaAplicacion).ToString("dd/MMM/yyyy");
            this.txtbxReferencia.Visible = (lBoCobro.FormaCobroCC.ManejoRefer);
            this.lblReferencia.Visible = (lBoCobro.FormaCobroCC.ManejoRefer);
            this.trReferencia.Visible = (lBoCobro.FormaCobroCC.ManejoRefer);

            Boolean lMostrarInfoBancaria = lBoCobro.FormaCobroCC.RegistrarInfoBancaria;
            this.divInformacionBancaria.Visible = lMostrarInfoBancaria;
            this.lblCuentaBancaria.Visible = lMostrarInfoBancaria;
            this.drpdwnCuentaBancaria.Visible = lMostrarInfoBancaria;
            this.lblBancoOrigen.Visible = lMostrarInfoBancaria;
            this.drpdwnBancoOrigen.Visible = lMostrarInfoBancaria;
            this.lblCuentaOrigen.Visible = lMostrarInfoBancaria;
            this.txtbxCuentaOrigen.Visible = lMostrarInfoBancaria;
            // When the new method does not record banking data, the account, bank and origin
            // number are zeroed or emptied in the object. Values from a previous method are then
            // not kept on the document or checked by ValidacionesInformacionBancaria.
            if (!lMostrarInfoBancaria)
            {
                lBoCobro.CuentaBanId = 0;
                lBoCobro.BancoOrigenId = 0;
                lBoCobro.NumCuentaOrigen = string.Empty;
            }

        }

        private void CambiarCuentaBancariaDeposito(int aCuentaBanId)
        {
            TmspBoCobro lBoCobro;
            lBoCobro = (TmspBoCobro)this.Session["Bo"];
            lBoCobro.CuentaBanId = aCuentaBanId;
        }

        private void CambiarBancoOrigen(int aBancoId)
        {
            TmspBoCobro lBoCobro;
            lBoCobro = (TmspBoCobro)this.Session["Bo"];
            lBoCobro.BancoOrigenId = aBancoId;
        }

        protected void clndrAplicacion_SelectionChanged(object sender, EventArgs e)
        {
            this.FechaAplicacionSelected();
        }

        /// <summary>
        /// Copies the picked date into the edit box (dd/MM/yyyy, the format StrToDateTimeddMMyyyy
        /// reads back) and the browse label (dd/MMM/yyyy). It then closes the calendar the same way
        /// the toggle's hide branch does.
        /// </summary>
        private void FechaAplicacionSelected()
        {
            txtbxAplicacion.Text = clndrAplicacion.SelectedDate.ToString("dd/MM/yyyy");
            lblBrowseAplicacion.Text = clndrAplicacion.SelectedDate.ToString("dd/MMM/yyyy");
            CalendarioAplicacion.Attributes["class"] = "BloqueOcultar";
            this.clndrAplicacion.Visible = false;
            this.HabilitarBehindControles();
            TmspFocoControl.EstablecerFocoControl(txtbxAplicacion, this.Page);
        }

        protected override LinkButton GetBtnAddPartida()
        {
            return this.lnkbtnAnadirPartida;
        }

        /// <summary>
        /// Copies the screen into the session object. Callers run ValidarCampos first, so the
        /// decimal.Parse calls here expect numbers that have already been checked.
        /// </summary>
        protected override void CargarDatosEnBo()
        {
            TmspBoCobro lBoCobro;
            TmspBoVisita lBoVisita;
            
            lBoCobro = (TmspBoCobro)this.Session["Bo"];
            lBoVisita = (TmspBoVisita)this.Session["BoVisita"];

            // For a new client the description comes from the visit's new-client data, not from
            // the text box, which InicioEdicion hides in that case.
            if (lBoCobro.Cliente.EsClienteNuevo)
            {
                lBoCobro.Descripcion = lBoVisita.DatosClienteNuevo.DatosClienteNuevoStr;  
            }
            else
            {
                lBoCobro.Descripcion = txtbxDescripcion.Text;
            }
            
            

            lBoCobro.Importe = decimal.Parse(txtbxImporte.Text);
            // The amount in the payment method's currency is read from its own box only when the
            // client's currency is not local. Otherwise it simply equals Importe.
            if (!lBoCobro.Cliente.Moneda.EsMonedaLocal)
            {
                lBoCobro.ImporteMonedaFormaCobro = decimal.Parse(txtbxImporteMonedaFormaCobro.Text);
            }
            else
            {
                lBoCobro.ImporteMonedaFormaCobro = lBoCobro.Importe;    
            }
            

            if (this.drpdwnFormaCobro.SelectedIndex >= 0)
            {
                lBoCobro.FormaCobroCC.Id = int.Parse(this.drpdwnFormaCobro.SelectedValue);
            }
            else lBoCobro.FormaCobroCC.Id = 0;

            lBoCobro.Referencia = txtbxReferencia.Text;
            // An empty date box leaves the previous FechaAplicacion in place instead of failing to
            // parse.
            if (!string.IsNullOrEmpty(txtbxAplicacion.Text))
            {
                lBoCobro.FechaAplicacion = TmspStrings.StrToDateTimeddMMyyyy(txtbxAplicacion.Text);
            }
            lBoCobro.SaldoPorAcreditar = 0;

            int lIterMin;
            // The ListView only holds the rows of the current page, so each row's index is shifted
            // by the first row of that page. For example, with PaginaActual 3 and PageSize 10,
            // item 0 maps to ListaPartidas[20].
            if(this.ViewState["PaginaActual"] != null)
                lIterMin = (((int.Parse(this.ViewState["PaginaActual"].ToString()) - 1) * dtpgrCobros.PageSize));
            else
                lIterMin = 0;

            for (int i = 0; i < lstvwPartidas.Items.Count; i++)
            {

                TextBox lTxtBxAcreditar = (TextBox)lstvwPartidas.Items[i].FindControl("txtbxAcreditar");
                // A blank credit box is written back as "0.00", so the row both parses and shows
                // zero after the postback.
                if (String.IsNullOrEmpty(lTxtBxAcreditar.Text))
                {
                    lTxtBxAcreditar.Text = "0.00";
                }
                lBoCobro.ListaPartidas[lIterMin + i].ImporteAcreditado = decimal.Parse(lTxtBxAcreditar.Text);
            }
            // SaldoPorAcreditar is set to 0 above and then replaced by whatever the object
            // computes as ImportePorAcreditar once every visible row's credited amount has been
            // updated.
            lBoCobro.SaldoPorAcreditar = lBoCobro.ImportePorAcreditar;

            // Banking fields are copied only for methods that record banking data. A dropdown with
            // nothing selected gives id 0, which the bank validation then rejects.
            if (lBoCobro.FormaCobroCC.RegistrarInfoBancaria)
            {
                if (this.drpdwnCuentaBancaria.SelectedIndex >= 0)
                {
                    lBoCobro.CuentaBanId = int.Parse(this.drpdwnCuentaBancaria.SelectedValue);
                }
                else
                    lBoCobro.CuentaBanId = 0;

                if (this.drpdwnBancoOrigen.SelectedIndex >= 0)
                {
                    lBoCobro.BancoOrigenId = int.Parse(this.drpdwnBancoOrigen.SelectedValue);
                }
                else
                    lBoCobro.BancoOrigenId = 0;

                lBoCobro.NumCuentaOrigen = txtbxCuentaOrigen.Text;
            }
            FFormaCobroIdAnterior = 0;
        }

        /// <summary>
        /// Every check either passes or raises an exception. All the action methods call this
        /// inside a try/catch for TmspException and show its MessageBrilalin.
        /// </summary>
        protected override void ValidarCampos()
        {
            TmspBoCobro lBoCobro = (TmspBoCobro)this.Session["Bo"];
            base.OcultarMensaje();
            TmspValidaTextBox lValida = new TmspValidaTextBox(txtbxImporte, lblMensaje, "Importe", TmspCommon.TmspNaturalezaType.Numero,
                                   TmspCommon.TmspCardinalityType.Monovaluado);
            lValida.ValidaDouble();
            // Both amounts must lie between 0 and 9999999999999.99.
            lValida.ValidaRango(Convert.ToDecimal(0.0), 9999999999999.99M);
            // The second amount is checked only while its box is visible.
            // VerificarMonedaFormaCobro shows it when the method's currency differs from the
            // client's.
            if (txtbxImporteMonedaFormaCobro.Visible)
            {
                TmspValidaTextBox lValSegundoImporte = new TmspValidaTextBox(txtbxImporteMonedaFormaCobro, lblMensaje, "Importe en la moneda de la forma de cobro", TmspCommon.TmspNaturalezaType.Numero,
                                       TmspCommon.TmspCardinalityType.Monovaluado);
                lValSegundoImporte.ValidaDouble();
                lValSegundoImporte.ValidaRango(Convert.ToDecimal(0.0), 9999999999999.99M);
            }
            // The same validator object is reused by switching its text box, cardinality, nature
            // and label. The application date is required only for documents with status "P".
            if (lBoCobro.Estatus == "P")
            {
                lValida.SetTextBox(txtbxAplicacion);
                lValida.SetNumero(TmspCommon.TmspCardinalityType.Monovaluado);
                lValida.SetNaturaleza(TmspCommon.TmspNaturalezaType.Fecha);
                lValida.SetEtiqueta("fecha de aplicación");
                lValida.ValidaFecha();
            }

            lValida.SetEtiqueta("importes a acreditar en los cargos");
            lValida.SetNumero(TmspCommon.TmspCardinalityType.Multivaluado);
            
            foreach (ListViewDataItem lFilaPartida in lstvwPartidas.Items)
            {
                TextBox lTxtBxAcreditar = (TextBox)lFilaPartida.FindControl("txtbxAcreditar");
                // Blank row boxes become "0" so they pass the number check as zero instead of
                // failing it.
                if (String.IsNullOrEmpty(lTxtBxAcreditar.Text))
                {
                    lTxtBxAcreditar.Text = "0";
                }
                lValida.SetTextBox(lTxtBxAcreditar);
                lValida.ValidaDouble();
                lValida.ValidaRango(Convert.ToDecimal(0.0), 9999999999999.99M);
            }
            ValidacionesInformacionBancaria();
        }


        /// <summary>
        /// Runs only for methods that record banking data. The checks stop at the first failure, in
        /// this order: deposit account chosen, that account's number present, RFC of its bank
        /// present, RFC of the origin bank present, and origin account number made of digits. The
        /// account and bank ids are read from the object, which holds values from the dropdown
        /// handlers or the configuration methods at the time ValidarCampos runs.
        /// </summary>
        private void ValidacionesInformacionBancaria()
        {
            TmspBoCobro lBoCobro = (TmspBoCobro)this.Session["Bo"];

            if (lBoCobro.FormaCobroCC.RegistrarInfoBancaria)
            {
                if (lBoCobro.CuentaBanId == 0)
                {
                    throw new TmspException("La cuenta de depósito no ha sido indicada.");
                }
                else
                {
                    TmspBoCuentaBancaria lBoCuentaBancaria = new TmspBoCuentaBancaria();
                    TmspPersistorCuentasBancarias lPersBancosPorCobrar = new TmspPersistorCuentasBancarias(lBoCuentaBancaria);
                    lBoCuentaBancaria.Id = lBoCobro.CuentaBanId;
                    lPersBancosPorCobrar.Recuperar();

                    if (String.IsNullOrEmpty(lBoCuentaBancaria.NumCuenta) ||
                        lBoCuentaBancaria.NumCuenta.Trim() == String.Empty)
                    {
                        throw new TmspException("El número de la cuenta de depósito no ha sido indicado.");
                    }

                    TmspBoBanco lBoBanco = new TmspBoBanco();
                    TmspPersistorBancos lPersCtasBancarias = new TmspPersistorBancos(lBoBanco);
                    lBoBanco.Id = lBoCuentaBancaria.BancoId;
                    lPersCtasBancarias.Recuperar();
                    if (String.IsNullOrEmpty(lBoBanco.RFC) ||
                        lBoBanco.RFC.Trim() == String.Empty)
                    {
                        throw new TmspException("El RFC del banco de la cuenta de depósito no ha sido indicado.");
                    }

                    lBoBanco = new TmspBoBanco();
                    lPersCtasBancarias = new TmspPersistorBancos(lBoBanco);
                    lBoBanco.Id = lBoCobro.BancoOrigenId;
                    lPersCtasBancarias.Recuperar();
                    if (String.IsNullOrEmpty(lBoBanco.RFC) ||
                        lBoBanco.RFC.Trim() == String.Empty)
                    {
                        throw new TmspException("El banco origen no tiene indicado su RFC.");
                    }

                    // The origin account number is copied from the box into the object before it
                    // is checked, so this happens even when the check then fails.
                    lBoCobro.NumCuentaOrigen = txtbxCuentaOrigen.Text;
                    if (String.IsNullOrEmpty(lBoCobro.NumCuentaOrigen) || (!ValidaNumCuentaBanco(lBoCobro.NumCuentaOrigen)))
                    {
                        throw new TmspException("El número de cuenta origen debe contener únicamente dígitos y tener una longitud máxima de 30 caracteres.");
                    }
                }
            }
        }

        /// <summary>
        /// Verifica si el numero de cuenta de depósito contiene únicamente dígitos.
        /// </summary>
        /// <param name="aCuentaBanco"></param>
        /// <returns></returns>
        private bool ValidaNumCuentaBanco(string aCuentaBanco)
        {
            // Matches 1 to 30 ASCII digits and nothing else. For example, "0012345" matches, while
            // "12-34", an empty string and a 31-digit string do not.
            Regex lRegCuentaBan = new Regex("^[0-9]{1,30}$");
            return lRegCuentaBan.IsMatch(aCuentaBanco);
        }

        /// <summary>
        /// Switches the page to edit mode. It first stores the CFDI preference in Session, and
        /// saves the current folio in ViewState so FinalizarGuardar can later find this document in
        /// the visit.
        /// </summary>
        protected override void InicioEdicion()
        {
            TmspBoPreferenciasCc loBoPrefCc = new TmspBoPreferenciasCc();
            loBoPrefCc.Recuperar(false);
            EmitirCfdiCobros = loBoPrefCc.EmitirCfdiCobros;
            TmspBoCobro lBoCobro;
            lBoCobro = (TmspBoCobro)this.Session["Bo"];
            this.ViewState["FolioCobro"] = lBoCobro.Folio;
            this.lblFolioCobro.Visible = false;
            this.lblBrowseFolioCobro.Visible = false;
            this.trFolio.Visible = false;

            // Only statuses "N" and "P" are accepted. Any other status throws a plain Exception,
            // not a TmspException, so the action handlers' catch blocks do not handle it.
            if (lBoCobro.Estatus == "N")
            {
                this.txtbxAplicacion.Visible = false;
                this.lblAplicacionDesc.Visible = false;
                this.btnAplicacion.Visible = false;
                this.trAplicacion.Visible = false;
            }
            else if (lBoCobro.Estatus == "P")
            {
                this.txtbxAplicacion.Visible = true;
                this.lblAplicacionDesc.Visible = true;
                this.btnAplicacion.Visible = true;
                this.trAplicacion.Visible = true;
            }
            else throw new Exception("El estatus no es válido para el cobro.");

            lnkbtnAnadirPartida.Visible = false;
            lnkbtnLiqXAntiguedad.Visible = true;
            lnkbtnIniCargos.Visible = true;

            txtbxDescripcion.Visible = true;
            lblBrowseDescripcion.Visible = false;
            txtbxImporte.Visible = true;
            lblBrowseImporte.Visible = false;
            drpdwnFormaCobro.Visible = true;
            lblBrowseFormaCobro.Visible = false;
            // This runs after the status branch, so trAplicacion ends up visible even for status
            // "N". The text box, label and button hidden there stay hidden.
            trAplicacion.Visible = true;
            lblBrowseAplicacion.Visible = false;
            txtbxPorAcreditar.Visible = false;
            lblBrowsePorAcreditar.Visible = true;
            lblPorAcreditar.Visible = true;

            txtbxReferencia.Visible = true;
            trReferencia.Visible = true;
            lblBrowseReferencia.Visible = false;

            lnkbtnEnviarCorreo.Enabled = false;
            pnlDatosEnvio.Visible = false;
            anchorEnviado.Visible = false;

            dvConfGuardar.Visible = false;

            this.lnkbtnRecalcular.Visible = true;


            // The saved rows are merged back into the initial charge list before the list is
            // bound. CargarListaEnPantalla then shows every charge with its restored balance.
            ActualizarSaldos();
            this.CargarListaEnPantalla();
            if (lBoCobro.Cliente.EsClienteNuevo)
            {
                lblContacto.Visible = true;
                divContacto.Visible = true;
                txtbxDescripcion.Visible = false;
                lblBrowseDescripcion.Visible = false;
                lblDescripcionDesc.Visible = false;
                trDescripcion.Visible = false;
            }
            else
            {
                lblContacto.Visible = false;
                divContacto.Visible = false;
                lblDescripcionDesc.Visible = true;
                txtbxDescripcion.Visible = true;
                trDescripcion.Visible = true; 
                lblBrowseDescripcion.Visible = false;
            }
            if (!lBoCobro.Cliente.Moneda.EsMonedaLocal)
            {
                lblBrowseSimboloMoneda.Text = lBoCobro.Cliente.Moneda.Simbolo;
                
            }
            else
            {
                lblBrowseSimboloMoneda.Text = "";
                
            }
            // The payment method dropdown has to be filled and selected before the conversion
            // check and before the bank dropdowns, because these read FormaCobroCC, which
            // ConfigurarFormasCobro reloads.
            this.ConfigurarFormasCobro(true);    
            VerificarMonedaFormaCobro();
            
            this.ConfigurarCuentasBancariasDeposito(true);
            this.ConfigurarBancosOrigen(true);
            
            Boolean lMostrarInfoBancaria = lBoCobro.FormaCobroCC.RegistrarInfoBancaria;
            this.divInformacionBancaria.Visible = lMostrarInfoBancaria;
            this.lblCuentaBancaria.Visible = lMostrarInfoBancaria;
            this.drpdwnCuentaBancaria.Visible = lMostrarInfoBancaria;
            this.lblBancoOrigen.Visible = lMostrarInfoBancaria;
            this.drpdwnBancoOrigen.Visible = lMostrarInfoBancaria;
            this.lblCuentaOrigen.Visible = lMostrarInfoBancaria;
            this.txtbxCuentaOrigen.Visible = lMostrarInfoBancaria;
            this.lblBrowseCuentaBancaria.Visible = false;
            this.lblBrowseBancoOrigen.Visible = false;
            this.lblBrowseCuentaOrigen.Visible = false;

            FFormaCobroIdAnterior = 0;

            lblBrowseReferencia.Visible = false;

            if (!lBoCobro.FormaCobroCC.ManejoRefer)
            {
                this.lblReferencia.Visible = false;
                this.txtbxReferencia.Visible = false;
                this.trReferencia.Visible = false;
            }
            else
            {
                this.lblReferencia.Visible = true;
                this.txtbxReferencia.Visible = true;
                this.trReferencia.Visible = true;
            }

            // Modification is always offered in edit mode. Status "N" allows cancellation but not
            // deletion, and status "P" allows deletion but not cancellation.
            usrctrlAcciones.HabilitarModificacion = true;
            if (lBoCobro.Estatus == "N")
            {
                usrctrlAcciones.HabilitarEliminacion = false;
                usrctrlAcciones.HabilitarCancelacion = true;
            }
            else
            {
                usrctrlAcciones.HabilitarCancelacion = false;
                usrctrlAcciones.HabilitarEliminacion = true;
            }
        }

        /// <summary>
        /// Shows or hides the converted-amount row and the convert button together.
        /// </summary>
        private void VisibilidadImporteConv(Boolean AVisibilidad)
        {
            trImporteMonedaFormaCobro.Visible = AVisibilidad;
            trBotonConvertir.Visible = AVisibilidad;
        }
        #region Cargar Datos En Pantalla


        /// <summary>
        /// Rebuilds the document's rows for editing a saved document. It only runs when Session
        /// holds "PartidasIniciales" and the object has a nonzero Id.
        /// </summary>
        private void ActualizarSaldos()
        {

            TmspBoCobro lBoCobro = (TmspBoCobro)this.Session["Bo"];
            List<TmspBoCobroPartida> lListaPartidasIni = this.Session["PartidasIniciales"] as List<TmspBoCobroPartida>;
            if (lListaPartidasIni == null || lBoCobro.Id == 0)
                return;
            int lLongitudInferior = lBoCobro.ListaPartidas.Count;

            for (int lIter = 0; lIter < lLongitudInferior; lIter++)
            {
                // Rows are matched by CargoId. Each match copies the current balance, credited
                // amount and discount onto the initial row, and initial rows with no match keep
                // their own values.
                for (int jIter = 0; jIter < lListaPartidasIni.Count; jIter++)
                {
                    if (lListaPartidasIni[jIter].CargoId == lBoCobro.ListaPartidas[lIter].CargoId)
                    {
                        lListaPartidasIni[jIter].SaldoCargo = lBoCobro.ListaPartidas[lIter].SaldoCargo;
                        lListaPartidasIni[jIter].ImporteAcreditado = lBoCobro.ListaPartidas[lIter].ImporteAcreditado;
                        lListaPartidasIni[jIter].DsctoAplicado = lBoCobro.ListaPartidas[lIter].DsctoAplicado;
                    }
                }
            }
            // The object's list is refilled with the same row objects held in
            // Session["PartidasIniciales"]. Later changes to these rows are therefore seen through
            // both lists.
            lBoCobro.ListaPartidas.Clear();
            foreach (TmspBoCobroPartida lBoCobroPartida in lListaPartidasIni)
            {
                lBoCobro.ListaPartidas.Add(lBoCobroPartida);
            }

            // Adds each row's credited amount and discount back onto its balance. For example, a
            // balance of 300 with 200 credited and a 10 discount becomes 510.
            foreach (TmspBoCobroPartida lBoCobroPartida in lBoCobro.ListaPartidas)
            {
                lBoCobroPartida.SaldoCargo += lBoCobroPartida.ImporteAcreditado + lBoCobroPartida.DsctoAplicado; 
            }

        }

        /// <summary>
        /// Switches the page to read-only browse mode. It loads the CFDI and mail preferences,
        /// saves the folio in ViewState and loads the document's due-date terms, then swaps each
        /// input for its label.
        /// </summary>
        protected override void InicioBrowse()
        {

            TmspBoPreferenciasCc loBoPrefCc = new TmspBoPreferenciasCc();
            loBoPrefCc.Recuperar(false);
            EmitirCfdiCobros = loBoPrefCc.EmitirCfdiCobros;
            TmspBoCobro lBoCobro;
            lBoCobro = (TmspBoCobro)this.Session["Bo"];
            
            TmspBoPreferenciasCorreoMER lBoPrefCorreoMER = new TmspBoPreferenciasCorreoMER();
            lBoPrefCorreoMER.Recuperar(false);
            
            this.ViewState["FolioCobro"] = lBoCobro.Folio;
            lBoCobro.CargarPlazosVencimientos(null);
            lnkbtnAnadirPartida.Visible = false;
            lnkbtnLiqXAntiguedad.Visible = false;
            lnkbtnIniCargos.Visible = false;
            txtbxDescripcion.Visible = false;
            lblBrowseDescripcion.Visible = true;
            trDescripcion.Visible = true;
            txtbxImporte.Visible = false;
            lblBrowseImporte.Visible = true;
            drpdwnFormaCobro.Visible = false;
            lblBrowseFormaCobro.Visible = true;
            trAplicacion.Visible = false;
            lblBrowseAplicacion.Visible = true;
            txtbxPorAcreditar.Visible = false;
            lblBrowsePorAcreditar.Visible = true;
            lblPorAcreditar.Visible = true;

            dvConfGuardar.Visible = false;

            txtbxReferencia.Visible = false;
            lblBrowseReferencia.Visible = true;

            lnkbtnEnviarCorreo.Enabled = false;
            pnlDatosEnvio.Visible = false;
            anchorEnviado.Visible = false;

            // In browse mode the bank dropdowns and origin box stay hidden. Only their labels
            // follow the method's RegistrarInfoBancaria flag.
            Boolean lMostrarInfoBancaria = lBoCobro.FormaCobroCC.RegistrarInfoBancaria;
            this.divInformacionBancaria.Visible = lMostrarInfoBancaria;
            this.lblCuentaBancaria.Visible = lMostrarInfoBancaria;
            this.drpdwnCuentaBancaria.Visible = false;
            this.lblBancoOrigen.Visible = lMostrarInfoBancaria;
            this.drpdwnBancoOrigen.Visible = false;
            this.lblCuentaOrigen.Visible = lMostrarInfoBancaria;
            this.txtbxCuentaOrigen.Visible = false;
            this.lblBrowseCuentaBancaria.Visible = lMostrarInfoBancaria;
            this.lblBrowseBancoOrigen.Visible = lMostrarInfoBancaria;
            this.lblBrowseCuentaOrigen.Visible = lMostrarInfoBancaria;


            this.lnkbtnRecalcular.Visible = false;


            this.CargarListaEnPantalla();
            
            txtbxDescripcion.Visible = false;
            lblBrowseDescripcion.Visible = true;
            // The folio row is shown only for documents whose status is not "P".
            if (lBoCobro.Estatus == "P")
            {
                this.lblFolioCobro.Visible = false;
                this.lblBrowseFolioCobro.Visible = false;
                this.trFolio.Visible = false;
            }
            else
            {
                this.lblFolioCobro.Visible = true;
                this.lblBrowseFolioCobro.Visible = true;
                this.trFolio.Visible = true;
            }
            

            if (lBoCobro.Cliente.EsClienteNuevo)
            {
                lblContacto.Visible = true;
                divContacto.Visible = true;
                lblDescripcionDesc.Visible = false;
                lblBrowseDescripcion.Visible = false;
                trDescripcion.Visible = false;
            }
            else
            {
                lblContacto.Visible = false;
                divContacto.Visible = false;
                lblDescripcionDesc.Visible = true;
                trDescripcion.Visible = true;
            }

            if (!lBoCobro.Cliente.Moneda.EsMonedaLocal)
            {
                lblBrowseSimboloMoneda.Text = lBoCobro.Cliente.Moneda.Simbolo;
            }
            else
            {
                lblBrowseSimboloMoneda.Text = "";
            }
            this.ConfigurarFormasCobro(true);
            this.VisibilidadImporteConv(false);
            this.ConfigurarCuentasBancariasDeposito(true);
            this.ConfigurarBancosOrigen(true);

            if (!lBoCobro.FormaCobroCC.ManejoRefer)
            {
                this.lblReferencia.Visible = false;
                this.txtbxReferencia.Visible = false;
                this.lblBrowseReferencia.Visible = false;
                this.trReferencia.Visible = false;
            }
            else
            {
                this.lblReferencia.Visible = true;
                this.lblBrowseReferencia.Visible = true;
                this.txtbxReferencia.Visible = false;
                this.trReferencia.Visible = true;
            }
            
            // Status "N" hides the application date row entirely, and status "P" shows it as a
            // read-only label. Any other status throws a plain Exception.
            if (lBoCobro.Estatus == "N")
            {
                txtbxAplicacion.Visible = false;
                lblAplicacionDesc.Visible = false;
                btnAplicacion.Visible = false;
                lblBrowseAplicacion.Visible = false;
                trAplicacion.Visible = false;
            }
            else if (lBoCobro.Estatus == "P")
            { 
                // Por aplicar
                txtbxAplicacion.Visible = false;
                lblAplicacionDesc.Visible = true;
                btnAplicacion.Visible = false;
                lblBrowseAplicacion.Visible = true;
                trAplicacion.Visible = true;
            }
            else throw new Exception("El estatus no es válido para el cobro.");

            // While a new visit is being captured, the document stays modifiable. Otherwise,
            // modification is off, and sending by email is enabled only when the preference allows
            // it and the client is not a new client.
            if (this.Session["CapturandoNuevaVisita"] != null && (bool)this.Session["CapturandoNuevaVisita"])
            {
                usrctrlAcciones.HabilitarModificacion = true;
            }
            else
            {
                usrctrlAcciones.HabilitarModificacion = false;
                if (lBoPrefCorreoMER.EnviarCorreoDocsVisita && !lBoCobro.Cliente.EsClienteNuevo)
                {
                    lnkbtnEnviarCorreo.Enabled = true;
                }
            }
            if (lBoCobro.Estatus == "N")
            {
                usrctrlAcciones.HabilitarEliminacion = false;
                usrctrlAcciones.HabilitarCancelacion = true;
            }
            else
            {
                usrctrlAcciones.HabilitarCancelacion = false;
                usrctrlAcciones.HabilitarEliminacion = true;
            }

            pnlDatosEnvio.Visible = lBoCobro.EnviadoPorCorreo;
            anchorEnviado.Visible = lBoCobro.EnviadoPorCorreo;
        }

        /// <summary>
        /// Adds the due date and amount columns of the terms grid in code, sets the row keys that
        /// lstvwPartidas_SelectedIndexChanging reads, and fills the application date. A new
        /// document gets the document date plus the method's transit days, as in CambiarFormaCobro,
        /// while a saved one shows its stored date.
        /// </summary>
        protected override void ConfigurarPantalla()
        {
            TmspBoCobro lBoCobro;
            lBoCobro = (TmspBoCobro)this.Session["Bo"];
            
            BoundField lBoundFechaVencimiento = new BoundField();
            lBoundFechaVencimiento.DataField = "FechaVencimiento";
            lBoundFechaVencimiento.HeaderText = "Vence";
            lBoundFechaVencimiento.DataFormatString = "{0:dd/MMM/yy}";
            this.grdvwPlazos.Columns.Add(lBoundFechaVencimiento);

            BoundField lBoundSaldo = new BoundField();
            lBoundSaldo.DataField = "Saldo";
            lBoundSaldo.HeaderText = "Importe";
            lBoundSaldo.HeaderStyle.HorizontalAlign = HorizontalAlign.Right;
            lBoundSaldo.DataFormatString = "{0:#,#0.00}";
            lBoundSaldo.ItemStyle.HorizontalAlign = HorizontalAlign.Right;
            lBoundSaldo.ItemStyle.CssClass = "ElemTablaEspIzq";
            this.grdvwPlazos.Columns.Add(lBoundSaldo);
            pnlPlazos.Visible = false;
            lstvwPartidas.DataKeyNames = new string[] { "NombreConcepto", "FolioSinFormato", "CargoId" };

            DateTime lFechaAplicacion;
            if(lBoCobro.EsNuevo)
            {
                lFechaAplicacion = lBoCobro.Fecha.AddDays(double.Parse(lBoCobro.FormaCobroCC.DiasTransito.ToString(System.Globalization.CultureInfo.CurrentCulture)));
                this.txtbxAplicacion.Text = (lFechaAplicacion).ToString("dd/MM/yyyy");
            }
            else
            {
                lFechaAplicacion = lBoCobro.FechaAplicacion;
                this.txtbxAplicacion.Text = (lFechaAplicacion).ToString("dd/MM/yyyy");
            }
            lblBrowseAplicacion.Text = lFechaAplicacion.ToString("dd/MMM/yyyy");
        }

        /// <summary>
        /// Fills every label and box from the session object after rebinding the row list.
        /// </summary>
        protected override void CargarDatosEnPantalla()
        {
            CargarListaEnPantalla();
            TmspBoCobro lBoCobro = (TmspBoCobro)this.Session["Bo"];
            lblFecha.Text = lBoCobro.Fecha.ToString("dd/MMM/yyyy");
            this.lblNombre.Text = lBoCobro.Cliente.Nombre;
            this.lblBrowseFolioCobro.Text = TmspFormatos.FolioSinJustificar(lBoCobro.Folio);
            if (lBoCobro.Cliente.EsClienteNuevo)
            {
                // For a new client, the contact label shows the text of Descripcion before its
                // first carriage return. A description with no carriage return is shown whole.
                string[] lDatosClienteNuevo = lBoCobro.Descripcion.Split('\r');
                lblContacto.Text = lDatosClienteNuevo[0];
            }
            else lblContacto.Text = "";
            
            this.txtbxDescripcion.Text = lBoCobro.Descripcion;
            lblBrowseDescripcion.Text = txtbxDescripcion.Text;
            // The amounts are written with group separators such as "1,234.50". CargarDatosEnBo
            // can read them back because decimal.Parse accepts group separators of the current
            // culture.
            txtbxImporte.Text = lBoCobro.Importe.ToString("#,##0.00");
            txtbxImporteMonedaFormaCobro.Text = lBoCobro.ImporteMonedaFormaCobro.ToString("#,##0.00");

           
            lblBrowseImporte.Text = lBoCobro.Importe.ToString("$#,##0.00");
            lblBrowseDescto.Text = lBoCobro.Descuento.ToString("#,##0.00");


            this.drpdwnFormaCobro.SelectedValue = (lBoCobro.FormaCobroCC.Id).ToString(System.Globalization.CultureInfo.CurrentCulture);
            lblBrowseFormaCobro.Text = lBoCobro.FormaCobroCC.Nombre;
            
            this.txtbxReferencia.Text = lBoCobro.Referencia;
            lblBrowseReferencia.Text = txtbxReferencia.Text;

            lblBrowsePorAcreditar.Text = lBoCobro.SaldoPorAcreditar.ToString("#,##0.00");

            // The bank dropdown selections are restored only for methods that record banking data.
            // The browse labels below are always looked up by id in the database.
            if (lBoCobro.FormaCobroCC.RegistrarInfoBancaria)
            {
                this.drpdwnCuentaBancaria.SelectedValue = (lBoCobro.CuentaBanId).ToString(System.Globalization.CultureInfo.CurrentCulture);
                this.drpdwnBancoOrigen.SelectedValue = (lBoCobro.BancoOrigenId).ToString(System.Globalization.CultureInfo.CurrentCulture);
            }

            TmspBoCuentaBancaria lBoCuentaBanDep = new TmspBoCuentaBancaria();
            TmspPersistorCuentasBancarias lPersCuentaBanDep = new TmspPersistorCuentasBancarias(lBoCuentaBanDep);
            lBoCuentaBanDep.Id = lBoCobro.CuentaBanId;
            lPersCuentaBanDep.Recuperar();
            lblBrowseCuentaBancaria.Text = lBoCuentaBanDep.Nombre;

            TmspBoBanco lBoBanco = new TmspBoBanco();
            TmspPersistorBancos lPersBanco = new TmspPersistorBancos(lBoBanco);
            lBoBanco.Id = lBoCobro.BancoOrigenId;
            lPersBanco.Recuperar();
            lblBrowseBancoOrigen.Text = lBoBanco.Nombre;

            lblBrowseCuentaOrigen.Text = lBoCobro.NumCuentaOrigen;

            // The discount row is shown only when the document has a nonzero discount.
            if (lBoCobro.Descuento == 0)
            {
                lblDescuento.Visible = false;
                lblBrowseDescto.Visible = false;
                trDescuento.Visible = false;
            }
            else
            {
                lblDescuento.Visible = true;
                lblBrowseDescto.Visible = true;
                trDescuento.Visible = true;
            }

            this.lblFechaEnvio.Text = lBoCobro.FechaHoraEnvio.ToString("dd/MMM/yyyy HH:mm");
            this.lblDireccionCorreo.Text = lBoCobro.CorreoEnvioImp;
        }

        /// <summary>
        /// Picks the row source from the "Modo" query value. "browse" binds the credited charges,
        /// "alta" and "edicion" bind the editable ListaPartidas, and any other or missing value
        /// binds nothing. Each bind fires lstvwPartidas_ItemDataBound for every row.
        /// </summary>
        protected override void CargarListaEnPantalla()
        {
            TmspBoCobro lBoCobro;
            lBoCobro = (TmspBoCobro)this.Session["Bo"];
            if (Request.QueryString["Modo"] != null && Request.QueryString["Modo"] == "browse")
            {
                lstvwPartidas.DataSource = lBoCobro.GetListaCargosAcreditados();
            }
            else
            {
                if (Request.QueryString["Modo"] != null && (
                    Request.QueryString["Modo"] == "alta" || Request.QueryString["Modo"] == "edicion"))
                {
                    lstvwPartidas.DataSource = lBoCobro.ListaPartidas;
                }
                else
                {
                    lstvwPartidas.DataSource = null;
                }
            }
            lstvwPartidas.DataBind();
        }

        
        protected override void SetParamsMasterPage()
        {
            base.SetParamsMasterPage();
            if (Session["CapturandoNuevaVisita"] != null && (bool)Session["CapturandoNuevaVisita"])
            {
                this.FMostrarBotonInicio = false;
            }
            TmspBoCobro lBoCobro;
            lBoCobro = (TmspBoCobro)this.Session["Bo"];
            this.TextoPathUbicacion = "Cobro";
            // User names longer than 9 characters are cut to 9 and followed by "...". For example,
            // a 12-character name shows as its first 9 characters plus "...".
            if (TmspStrgyVarGlobales.GetInstancia().Usuario.Nombre.Length > 9)
            {
                this.TextoUsuarioConectado =
                    TmspStrgyVarGlobales.GetInstancia().Usuario.Nombre.Substring(0, 9) + "...";
            }
            else
            {
                this.TextoUsuarioConectado = TmspStrgyVarGlobales.GetInstancia().Usuario.Nombre;
            }
            this.FTituloPagina = TmspStrgyVarGlobales.GetInstancia().Sistema + " - " +
                TmspStrgyVarGlobales.GetInstancia().Empresa;

            // The first matching case sets the location text, in this order: new, cancelled,
            // status "N", status "P", and otherwise empty. A cancelled document therefore shows
            // "Cobro cancelado" whatever its status.
            if (lBoCobro.EsNuevo)
            {
                this.TextoPathUbicacion = "Cobro nuevo";
            }
            else if (lBoCobro.Cancelado)
            {
                this.TextoPathUbicacion = "Cobro cancelado";
            }
            else if(lBoCobro.Estatus == "N")
            {
                this.TextoPathUbicacion = "Cobro aplicado";
            }
            else if (lBoCobro.Estatus == "P")
            {
                this.TextoPathUbicacion = "Cobro por depositar";
            }
            else this.TextoPathUbicacion = String.Empty;
        }
        protected override void RegistrarScripts()
        {


            // Loads the client script and calls it on each key press and key release to limit the
            // description to 200 characters. AccionesInicializarGuardar also cuts the text at 200
            // characters on the server.
            Page.ClientScript.RegisterStartupScript(this.GetType(), "ValidarMaxLengthScript", "<script type=\"text/javascript\" src=\"./js/ValidarMaxLength-min.js\"></script>", false);
            txtbxDescripcion.Attributes.Add("onkeypress", " ValidarMaxLength(this, 200);");
            txtbxDescripcion.Attributes.Add("onkeyup", " ValidarMaxLength(this, 200);");
        }

        protected bool VisibilidadNoHayPlazos(object ATienePlazos)
        {
            // Markup helper. The argument must be a boxed bool, or the cast throws.
            return !((bool)ATienePlazos);
        }

        protected string FormatoFechaDsctoPPag(object AFecha)
        {
            DateTime lFecha = (DateTime)AFecha;
            // A date in year 1900 is shown as an empty string. Any other date is shown as
            // dd/MMM/yy.
            return (lFecha.Year == 1900 ? "" : lFecha.ToString("dd/MMM/yy"));
        }
        #endregion
        #endregion
        #region Liquidar cargos btns



        protected void lnkbtnLiqCargo(object sender, EventArgs e)
        {
            // The button's CommandArgument is parsed as an index into ListaPartidas.
            this.LiquidarCargo(int.Parse(((LinkButton)sender).CommandArgument));
        }

        /// <summary>
        /// Checks and loads the screen, then liquidates one row only if its charge has no factoring
        /// and no pending cancellation. Otherwise nothing changes and no message is shown. The list
        /// is rebound before Recalcular, which reads the row boxes back into the object and so sees
        /// the liquidated amount. The page then scrolls to the row's "A"+CargoId anchor.
        /// </summary>
        private void LiquidarCargo(int AIndex)
        {
            try
            {
                this.ValidarCampos();
                this.CargarDatosEnBo();

                TmspBoCobro lBoCobro;
                lBoCobro = (TmspBoCobro)this.Session["Bo"];
                TmspPersistorCobro lPersist =
                   new TmspPersistorCobro(lBoCobro);
                if (!lPersist.TieneCargoFactoraje(lBoCobro.ListaPartidas[AIndex].CargoId))
                {
                    if (!lPersist.TieneCargoPendCancelacion(lBoCobro.ListaPartidas[AIndex].CargoId))
                    {
                        lBoCobro.LiquidarSaldo(lBoCobro.ListaPartidas[AIndex]);
                        CargarListaEnPantalla();
                        Recalcular();
                        TmspFocoControl.MoverScroll(
                            this, "A" + lBoCobro.ListaPartidas[AIndex].CargoId.ToString(System.Globalization.CultureInfo.CurrentCulture));
                    }
                }
            }
            catch (TmspException lException)
            {
                TmspMensajesWeb.Error(LabelMensajes, lException.MessageBrilalin);
            }
        }




        #endregion

        #region Con Descuento en Cargos
        protected void lnkbtnDescto(object sender, EventArgs e)
        {
            this.CalcularDsctoPPag(int.Parse(((LinkButton)sender).CommandArgument));
        }

        /// <summary>
        /// Same sequence as LiquidarCargo, but it applies the prompt-payment discount to the chosen
        /// row, without the factoring or cancellation checks.
        /// </summary>
        private void CalcularDsctoPPag(int AIndex)
        {
            try
            {
                this.ValidarCampos();
                this.CargarDatosEnBo();

                TmspBoCobro lBoCobro;
                lBoCobro = (TmspBoCobro)this.Session["Bo"];
                lBoCobro.AplicaDscto(lBoCobro.ListaPartidas[AIndex]);
                CargarListaEnPantalla();
                Recalcular();
                TmspFocoControl.MoverScroll(
                    this, "A" + lBoCobro.ListaPartidas[AIndex].CargoId.ToString(System.Globalization.CultureInfo.CurrentCulture));
            }
            catch (TmspException lException)
            {
                TmspMensajesWeb.Error(LabelMensajes, lException.MessageBrilalin);
            }
        }
        #endregion

        #region Liquidar Saldo por Antigüedad
        protected void LiqSaldosXAnt(object sender, EventArgs e)
        {
            this.LiquidarSaldosXAntiguedad();
        }

        /// <summary>
        /// Validates, loads the screen, recomputes discounts and lets the object spread the amount
        /// over charges by age, then redisplays. The scroll to "TOP" runs even when a validation
        /// error was shown.
        /// </summary>
        private void LiquidarSaldosXAntiguedad()
        {

            try
            {
                this.ValidarCampos();
                TmspBoCobro lBoCobro;
                lBoCobro = (TmspBoCobro)this.Session["Bo"];
                this.CargarDatosEnBo();
                this.ActualizaDesctos();
                lBoCobro.LiquidarCargosXAntiguedad();
                CargarDatosEnPantalla();
            }
            catch (TmspException lException)
            {
                TmspMensajesWeb.Error(LabelMensajes, lException.MessageBrilalin);
            }
            TmspFocoControl.MoverScroll(this,"TOP");
        }
        #endregion

        #region Inicializar Cargos
        protected void InicializarCargos(object sender, EventArgs e)
        {
            this.InicializarCargosDelCobro();
            
        }

        /// <summary>
        /// Same sequence as LiquidarSaldosXAntiguedad, but it calls the object's InicializarCargos
        /// before redisplaying.
        /// </summary>
        private void InicializarCargosDelCobro()
        {
            try
            {
                this.ValidarCampos();
                TmspBoCobro lBoCobro;
                lBoCobro = (TmspBoCobro)this.Session["Bo"];
                this.CargarDatosEnBo();
                this.ActualizaDesctos();
                lBoCobro.InicializarCargos();
                CargarDatosEnPantalla();
            }
            catch (TmspException lException)
            {
                TmspMensajesWeb.Error(LabelMensajes, lException.MessageBrilalin);
            }
            TmspFocoControl.MoverScroll(this, "TOP");
        }
        #endregion

        #region Métodos públicos




        
        /// <summary>
        /// Configures each row as it is bound. When CFDI emission from payments is active, the
        /// per-row discount blocks are hidden whatever the mode.
        /// </summary>
        protected override void lstvwPartidas_ItemDataBound(object sender, ListViewItemEventArgs e)
        {
            if (EmitirCfdiCobros == TmspBoPreferenciasCc.TmspEmitirCfdiDeLosCobros.mtrActivado)
            {
                HtmlGenericControl lDvPctjeDsctoPpagCargo = e.Item.FindControl("dvPctjeDsctoPpagCargo") as HtmlGenericControl;
                HtmlGenericControl lDvDsctoAplicado = e.Item.FindControl("dvDsctoAplicado") as HtmlGenericControl;
                HtmlGenericControl lDvBtnDescto = e.Item.FindControl("dvBtnDescto") as HtmlGenericControl;

                lDvPctjeDsctoPpagCargo.Visible = false;
                lDvDsctoAplicado.Visible = false;
                lDvBtnDescto.Visible = false;
            }

            //BrowseAcreditar-TextAcreditar
            Label lLblBrowseAcreditar = (e.Item.FindControl("lblBrowseAcreditar") as Label);
            TextBox lTxtBxAcreditar = (e.Item.FindControl("txtbxAcreditar") as TextBox);
            // Edit style needs a "Modo" value that is present and not "browse". A missing "Modo"
            // gets the browse style. In edit style the credit box is disabled for charges with a
            // pending cancellation or factoring, which are the same charges LiquidarCargo skips.
            if (Request.QueryString["Modo"] != null && Request.QueryString["Modo"] != "browse")
            {
                lLblBrowseAcreditar.Visible = false;
                lTxtBxAcreditar.Visible = true;
                TmspBoCobroPartida lPartida = (TmspBoCobroPartida)e.Item.DataItem;
                if (lPartida.TieneCargoPendCancelacion || lPartida.TieneCargoFactoraje)
                {
                    lTxtBxAcreditar.Enabled = false;
                }
                else
                {
                    lTxtBxAcreditar.Enabled = true;
                }
            }
            else
            {
                lLblBrowseAcreditar.Visible = true;
                lTxtBxAcreditar.Visible = false;
            }

            //Pct_disc_pp-Imp_disc_pp-Descto-Btn_desc?Encabezados
            TmspBoCobro lBoCobro = (TmspBoCobro)this.Session["Bo"];
            Label lLblPctjeDsctoPpag = (e.Item.FindControl("lblPctjeDsctoPpag") as Label);
            Label lLblImporteDsctoPpag = (e.Item.FindControl("lblImporteDsctoPpag") as Label);
            Label lLblDescto = (e.Item.FindControl("lblDescto") as Label);
            
            // In edit style, the discount labels follow the concept's prompt-payment flag. In
            // browse style, they are shown only when the document has a discount.
            if (Request.QueryString["Modo"] != null && Request.QueryString["Modo"] != "browse")
            {
                if (lBoCobro.Concepto.AplicaDsctoxPPago)
                {
                    lLblPctjeDsctoPpag.Visible = true;
                    lLblImporteDsctoPpag.Visible = true;
                    lLblDescto.Visible = true;
                }
                else
                {
                    lLblPctjeDsctoPpag.Visible = false;
                    lLblImporteDsctoPpag.Visible = false;
                    lLblDescto.Visible = false;
                }               
            }
            else
            {
                if (lBoCobro.Descuento > 0)
                {
                    lLblPctjeDsctoPpag.Visible = true;
                    lLblImporteDsctoPpag.Visible = true;
                    lLblDescto.Visible = true;
                }
                else
                {
                    lLblPctjeDsctoPpag.Visible = false;
                    lLblImporteDsctoPpag.Visible = false;
                    lLblDescto.Visible = false;
                }
            }

            //Btn_liq-Btn_descPpago init

            LinkButton lBtnLiqCargo = (e.Item.FindControl("lnkbtnLiqCargo") as LinkButton);
            LinkButton lBtnDescto = (e.Item.FindControl("lnkbtnDescto") as LinkButton);
            // The click handlers are attached in code on each bind, to the buttons created for
            // that row.
            lBtnLiqCargo.Click += new EventHandler(lnkbtnLiqCargo);
            lBtnDescto.Click += new EventHandler(lnkbtnDescto);
            // The liquidate button is hidden only when "Modo" is exactly "browse". The discount
            // button also needs the concept's prompt-payment flag and a present, non-browse
            // "Modo".
            if (Request.QueryString["Modo"] != null && Request.QueryString["Modo"] == "browse")
            {
                lBtnLiqCargo.Visible = false;             
            }
            else
            {
                lBtnLiqCargo.Visible = true;
                
            }

            if (lBoCobro.Concepto.AplicaDsctoxPPago && Request.QueryString["Modo"] != null && Request.QueryString["Modo"] != "browse")
            {
                lBtnDescto.Visible = true;
            }
            else
            {
                lBtnDescto.Visible = false;
            }
            //Btn_liq-Btn_descPpago End
        
        }
        


        private void RecalcularSelected()
        {
            
            this.Recalcular();
            

            
        }
        #endregion
        #region Métodos privados


        /// <summary>
        /// Full refresh sequence: validate, copy the screen into the object, recompute discounts,
        /// and redisplay. On a TmspException it shows the message and returns without scrolling; on
        /// success it scrolls to the "PorAcreditar" anchor.
        /// </summary>
        private void Recalcular()
        {
            try
            {
                this.ValidarCampos();
                this.CargarDatosEnBo();
                this.ActualizaDesctos();
                this.CargarDatosEnPantalla();
            }
            catch (TmspException lException)
            {
                TmspMensajesWeb.Error(LabelMensajes, lException.MessageBrilalin);
                return;
            }
            TmspFocoControl.MoverScroll(this, "PorAcreditar");
        }

        /// <summary>
        /// Every row's discount is cleared first. The discount is then reapplied only where the
        /// credited amount and the row's discount percentage are both above zero. For example, a
        /// row with a 5% discount but 0 credited ends with no discount.
        /// </summary>
        private void ActualizaDesctos()
        {
            TmspBoCobro lBoCobro;
            lBoCobro = (TmspBoCobro)this.Session["Bo"];
            foreach (TmspBoCobroPartida lBoPartida in lBoCobro.ListaPartidas)
            {
                lBoPartida.DsctoAplicado = 0.00M;
                if (lBoPartida.ImporteAcreditado > 0.00M && lBoPartida.PctjeDsctoPpagCargo > 0.00M)
                {
                    lBoCobro.AplicaDscto(lBoPartida);
                }
            }
        }

        protected void lstvwPartidas_SelectedIndexChanging(object sender, ListViewSelectEventArgs e)
        {
            // The keys set in ConfigurarPantalla give the concept, unformatted folio and charge id
            // of the newly selected row.
            MostrarPlazo(lstvwPartidas.DataKeys[e.NewSelectedIndex]["NombreConcepto"].ToString(),
                lstvwPartidas.DataKeys[e.NewSelectedIndex]["FolioSinFormato"].ToString(),
                lstvwPartidas.DataKeys[e.NewSelectedIndex]["CargoId"].ToString());
        }


        /// <summary>
        /// Shows the terms panel for one charge, binds its terms from the client, and fills the
        /// concept and folio labels.
        /// </summary>
        private void MostrarPlazo(string AConcepto, string AFolio, string ACargoId)
        {
            TmspBoCobro lBoCobro;
            lBoCobro = (TmspBoCobro)this.Session["Bo"];
            pnlPlazos.Visible = true;
            List<TmspPlazoSaldo> lListaPlazos = lBoCobro.Cliente.GetPlazos(int.Parse(ACargoId));
            grdvwPlazos.DataSource = lListaPlazos;
            grdvwPlazos.DataBind();
            lblBrowseConcepto.Text = AConcepto;
            lblBrowseFolio.Text = AFolio;

            // The count and total labels are updated only when the charge has at least one term,
            // so an empty list leaves their previous text. For example, terms of 100, 50.50 and 20
            // give "   3 plazos" and "$170.50", and a single term gives "plazo".
            if (lListaPlazos.Count > 0)
            {
                StringBuilder lBuilderNumPlazos = new StringBuilder();
                lBuilderNumPlazos.Append("   ");
                if (lListaPlazos.Count == 0)
                {
                    lBuilderNumPlazos.Append("0");
                }
                else
                {
                    lBuilderNumPlazos.Append(lListaPlazos.Count.ToString("#,###"));
                }

                if (lListaPlazos.Count == 1)
                {
                    lBuilderNumPlazos.Append(" plazo");
                }
                else
                {
                    lBuilderNumPlazos.Append(" plazos");
                }
                decimal lTotalDocSaldo = 0.00M;

                foreach (TmspPlazoSaldo lDocPlazoSaldo in lListaPlazos)
                {
                    lTotalDocSaldo = lTotalDocSaldo + lDocPlazoSaldo.Saldo;
                }
                lblNumeroPlazos.Text = lBuilderNumPlazos.ToString();
                lblTotalPlazos.Text = lTotalDocSaldo.ToString("$#,#0.00");
            }

            TmspFocoControl.MoverScroll(this, "plazos");
        }
        #endregion

        #region Pager

        protected void dtpgrCobros_PreRender(object sender, EventArgs e)
        {
            // The list is rebound just before rendering, so it shows any change made to the object
            // during this request's events.
            this.CargarListaEnPantalla();
            base.ConfigurarPager();
        }


        protected void lstvwPartidas_PagePropertiesChanging(object sender, PagePropertiesChangingEventArgs e)
        {
            // Converts the first row index into a 1-based page number. For example, StartRowIndex
            // 20 with MaximumRows 10 gives page 3.
            this.GuardarPaginaActual((e.StartRowIndex / e.MaximumRows) + 1);
        }

        private void GuardarPaginaActual(int APaginaActual)
        {
            // Recalcular must run before the new page is stored. CargarDatosEnBo maps the visible
            // boxes to rows using the old PaginaActual offset, and storing first would write them
            // into the rows of the new page.
            this.Recalcular();
            this.ViewState["PaginaActual"] = APaginaActual;
        }

        /// <summary>
        /// Keeps only the payment methods whose CLAVE_FISCAL appears in a catalog read with the
        /// filters BANCARIZADA "Sí" and CLAVE "01".
        /// </summary>
        private void FiltrarFormasCobroBancarizadas(TmspListaDeSeleccionFormasCobroMonedas AListaSelFormasCobro)
        {

            TmspListaDeSeleccionFormasCobroSAT lSelFormasCobroSAT = new TmspListaDeSeleccionFormasCobroSAT();
            lSelFormasCobroSAT.ListaFiltros = new SortedList<string, object>();
            lSelFormasCobroSAT.ListaFiltros["BANCARIZADA"] = "Sí";
            lSelFormasCobroSAT.ListaFiltros["CLAVE"] = "01";

            lSelFormasCobroSAT.SetSesion("Metadatos");
            lSelFormasCobroSAT.ObtenerDatos();
            // The loop reads from a copy of the table while rows of the original are marked
            // deleted by the same index. AcceptChanges then removes the marked rows.
            DataTable lDatosFilFormasCobro = AListaSelFormasCobro.DatosSelector.Copy();
            for (int i = 0; i < lDatosFilFormasCobro.Rows.Count; i++)
            {
                Boolean lExisteClaveFiscal = false;
                foreach (DataRow lFormaCobroSatRow in lSelFormasCobroSAT.DatosSelector.Rows)
                {
                    if (lDatosFilFormasCobro.Rows[i]["CLAVE_FISCAL"].ToString() == lFormaCobroSatRow["CLAVE"].ToString())
                    {
                        lExisteClaveFiscal = true;
                    }
                }
                if (!lExisteClaveFiscal)
                {
                    AListaSelFormasCobro.DatosSelector.Rows[i].Delete();
                }
            }
            AListaSelFormasCobro.DatosSelector.AcceptChanges();
        }

        /// <summary>
        /// Fills the payment method dropdown with the methods for the client's currency and the
        /// local currency. When the preference for bank integration is on, it narrows them with
        /// FiltrarFormasCobroBancarizadas, then picks a selection and reloads FormaCobroCC from it.
        /// </summary>
        private void ConfigurarFormasCobro(Boolean AAsignarPredeterminada)
        {
            TmspBoCobro lBoCobro;
            lBoCobro = (TmspBoCobro)this.Session["Bo"];

            TmspPersistorMisc lMiscPersistor = new TmspPersistorMisc();

            TmspListaDeSeleccionFormasCobroMonedas lSelFormasCobro = new TmspListaDeSeleccionFormasCobroMonedas();
            lSelFormasCobro.ListaFiltros = new SortedList<string, object>();
            lSelFormasCobro.ListaFiltros["MONEDA1"] = lBoCobro.Cliente.Moneda.Id;
            lSelFormasCobro.ListaFiltros["MONEDA2"] = lMiscPersistor.GetMonedaLocalId();


            TmspListaDeSeleccionFormasCobroMonedas LDatos1 = lSelFormasCobro;
            LDatos1.ObtenerDatos();

            TmspBoPreferenciasCc lConfUsoFormasCobroCXC = new TmspBoPreferenciasCc();
            TmspPersPreferenciasCc lUsoFormasCobroCXC = new TmspPersPreferenciasCc(lConfUsoFormasCobroCXC);
            lUsoFormasCobroCXC.Recuperar();

            if(lConfUsoFormasCobroCXC.IntegracionConBancos)
            {
                FiltrarFormasCobroBancarizadas(LDatos1);                
            }


            drpdwnFormaCobro.DataValueField = "FORMA_COBRO_CC_ID";
            drpdwnFormaCobro.DataTextField = "NOMBRE";
            drpdwnFormaCobro.DataSource = LDatos1.DatosSelector;
            drpdwnFormaCobro.DataBind();

            if (LDatos1.DatosSelector.Rows.Count > 0)
            {
                // For a new document with AAsignarPredeterminada set, the default for the client's
                // currency wins if it is nonzero. Otherwise every item whose currency equals the
                // client's is selected in turn, so the last match stays selected. A nonzero client
                // preference then overrides either result.
                if (lBoCobro.EsNuevo & AAsignarPredeterminada)
                {
                    int lFormaCobroId = lBoCobro.FormaCobroCC.GetFormaCobroPredet(lBoCobro.Cliente.Moneda.Id);
                    if (lFormaCobroId != 0)
                    {
                        drpdwnFormaCobro.SelectedValue = lFormaCobroId.ToString(System.Globalization.CultureInfo.CurrentCulture);
                    }
                    else
                    {
                        drpdwnFormaCobro.SelectedIndex = 0;
                        foreach (ListItem lItem in drpdwnFormaCobro.Items)
                        {
                            int lIntTemp;
                            int.TryParse(lItem.Value, out lIntTemp);
                            TmspBoFormaCobroCC lBoFormaCobroCCAux = new TmspBoFormaCobroCC();
                            lBoFormaCobroCCAux.Id = lIntTemp;
                            lBoFormaCobroCCAux.Recuperar(false);
                            if (lBoFormaCobroCCAux.Moneda.Id == lBoCobro.Cliente.Moneda.Id)
                            {
                                drpdwnFormaCobro.SelectedValue = lBoFormaCobroCCAux.Id.ToString(System.Globalization.CultureInfo.CurrentCulture);                                
                            }
                        }
                    }

                    TmspClientePreferencias lPrefForCobCte = new TmspClientePreferencias();
                    lPrefForCobCte.IdCliente = lBoCobro.Cliente.Id;
                    lPrefForCobCte.IdFormaCobroAConsultar = 0;
                    TmspPersClientePreferencias lPersFormCobClte = new TmspPersClientePreferencias(lPrefForCobCte);
                    lPersFormCobClte.Recuperar();

                    if (lPrefForCobCte.IdFormaCobroPreferencia != 0)
                    {
                        this.drpdwnFormaCobro.SelectedValue = lPrefForCobCte.IdFormaCobroPreferencia.ToString(System.Globalization.CultureInfo.CurrentCulture);
                    }
                }
                else
                {
                    this.drpdwnFormaCobro.SelectedValue = (lBoCobro.FormaCobroCC.Id).ToString(System.Globalization.CultureInfo.CurrentCulture);
                }
                // Whatever ends up selected is loaded into the object's FormaCobroCC, so later
                // steps see that method's flags and currency.
                lBoCobro.FormaCobroCC.Id = Convert.ToInt32(this.drpdwnFormaCobro.SelectedValue);
                lBoCobro.FormaCobroCC.Recuperar(false);
                this.lblBrowseFormaCobro.Text = lBoCobro.FormaCobroCC.Nombre;
            }
            else
            {
                lblBrowseFormaCobro.Text = String.Empty;
                drpdwnFormaCobro.DataSource = null;
                drpdwnFormaCobro.DataBind();
            }
        }




        private void ConfigurarCuentasBancariasDeposito(Boolean aAsignarPredeterminada)
        {

            TmspBoCobro lBoCobro = (TmspBoCobro)this.Session["Bo"];

            // For methods that do not record banking data, nothing is done and the dropdown keeps
            // its current items.
            if (!lBoCobro.FormaCobroCC.RegistrarInfoBancaria)
            {
                return;
            }

            List<TmspBoCuentaBancaria> lListaCuentasBancarias = new TmspPersistorCuentasBancarias().RecuperarCuentasBancariasPorMoneda(lBoCobro.FormaCobroCC.Moneda.Id);

            drpdwnCuentaBancaria.DataValueField = "Id";
            drpdwnCuentaBancaria.DataTextField = "Nombre";
            drpdwnCuentaBancaria.DataSource = lListaCuentasBancarias;
            drpdwnCuentaBancaria.DataBind();

            if (lListaCuentasBancarias != null && lListaCuentasBancarias.Count > 0)
            {
                // A new document starts from the account marked EsPredet, or the first account if
                // none is marked. A nonzero account id from the object's RecuperarCuentaBanIdPrefs
                // then overrides it. A saved document reselects its own account when that id is
                // nonzero.
                if (lBoCobro.EsNuevo & aAsignarPredeterminada)
                {
                    int lCuentaBanIdPredet = 0;

                    TmspBoCuentaBancaria lBoCuentaBanPredet = lListaCuentasBancarias.Find(delegate(TmspBoCuentaBancaria c) { return c.EsPredet == true; });
                    if (lBoCuentaBanPredet == null)
                    {
                        if (lListaCuentasBancarias.Count > 0)
                        {
                            lCuentaBanIdPredet = lListaCuentasBancarias[0].Id;
                        }
                    }
                    else
                    {
                        lCuentaBanIdPredet = lBoCuentaBanPredet.Id;
                    }

                    if (lCuentaBanIdPredet != 0)
                    {
                        drpdwnCuentaBancaria.SelectedValue = lCuentaBanIdPredet.ToString(System.Globalization.CultureInfo.CurrentCulture);
                    }
                    else
                    {
                        drpdwnCuentaBancaria.SelectedIndex = 0;
                    }

                    int lCuentaBanIdPref = lBoCobro.RecuperarCuentaBanIdPrefs();

                    if (lCuentaBanIdPref != 0)
                    {
                        drpdwnCuentaBancaria.SelectedValue = lCuentaBanIdPref.ToString(System.Globalization.CultureInfo.CurrentCulture);
                    }
                }
                else if (lBoCobro.CuentaBanId != 0)
                {
                    drpdwnCuentaBancaria.SelectedValue = lBoCobro.CuentaBanId.ToString(System.Globalization.CultureInfo.CurrentCulture);
                }

                if (!String.IsNullOrEmpty(this.drpdwnCuentaBancaria.SelectedValue))
                {

                    // The selection is written back to CuentaBanId. The browse label is cleared
                    // when the id is not found in the loaded list.
                    lBoCobro.CuentaBanId = int.Parse(drpdwnCuentaBancaria.SelectedValue);

                    if (lListaCuentasBancarias != null && lListaCuentasBancarias.Count > 0)
                    {
                        TmspBoCuentaBancaria lBoCuentaBancaria = lListaCuentasBancarias.Find(delegate(TmspBoCuentaBancaria c) { return c.Id == lBoCobro.CuentaBanId; });
                        if (lBoCuentaBancaria == null)
                        {
                            this.lblBrowseCuentaBancaria.Text = string.Empty;
                            return;
                        }

                        this.lblBrowseCuentaBancaria.Text = lBoCuentaBancaria.Nombre;
                    }
                }
            }
            else
            {
                lblBrowseCuentaBancaria.Text = String.Empty;
                drpdwnCuentaBancaria.DataSource = null;
                drpdwnCuentaBancaria.DataBind();
            }
        }


        private void ConfigurarBancosOrigen(Boolean aAsignarPredeterminada)
        {

            TmspBoCobro lBoCobro = (TmspBoCobro)this.Session["Bo"];
            
            if (!lBoCobro.FormaCobroCC.RegistrarInfoBancaria)
            {
                return;
            }

            // Banks are not filtered by currency. The bank list has the same default, preference
            // and write-back steps as the deposit accounts.
            List<TmspBoBanco> lListaBancos = new TmspPersistorBancos().RecuperarListaBancos();

            drpdwnBancoOrigen.DataValueField = "Id";
            drpdwnBancoOrigen.DataTextField = "Nombre";
            drpdwnBancoOrigen.DataSource = lListaBancos;
            drpdwnBancoOrigen.DataBind();

            if (lListaBancos != null && lListaBancos.Count > 0)
            {
                if (lBoCobro.EsNuevo & aAsignarPredeterminada == true)
                {
                    int lIdBancoPredet = 0;

                    TmspBoBanco lBoBancoPredet = lListaBancos.Find(delegate (TmspBoBanco c) { return c.EsPredet == true; });
                    if (lBoBancoPredet == null)
                    {
                        if (lListaBancos.Count > 0)
                        {
                            lIdBancoPredet = lListaBancos[0].Id;
                        }
                    }
                    else
                    {
                        lIdBancoPredet = lBoBancoPredet.Id;

                    }

                    if (lIdBancoPredet != 0)
                    {
                        drpdwnBancoOrigen.SelectedValue = lIdBancoPredet.ToString(System.Globalization.CultureInfo.CurrentCulture);
                    }
                    else
                    {
                        drpdwnBancoOrigen.SelectedIndex = 0;
                    }

                    // For a new document, the client's preferences supply the origin bank when its
                    // id is positive. They always overwrite the origin account box with the stored
                    // number.
                    TmspClientePreferencias lClientePrefs = new TmspClientePreferencias();
                    lClientePrefs.IdCliente = lBoCobro.Cliente.Id;
                    lClientePrefs.IdFormaCobroAConsultar = 0;
                    TmspPersistor lClienteBancosPersist = new TmspPersClientePreferencias(lClientePrefs);
                    lClienteBancosPersist.Recuperar();
                    
                    if(lClientePrefs.BancoOrigId > 0)
                    {
                        drpdwnBancoOrigen.SelectedValue = lClientePrefs.BancoOrigId.ToString(System.Globalization.CultureInfo.CurrentCulture);
                    }
                    txtbxCuentaOrigen.Text = lClientePrefs.NumCuentaPago;

                }
                else if (lBoCobro.BancoOrigenId != 0)
                {
                    drpdwnBancoOrigen.SelectedValue = lBoCobro.BancoOrigenId.ToString(System.Globalization.CultureInfo.CurrentCulture);
                }

                if (!String.IsNullOrEmpty(this.drpdwnBancoOrigen.SelectedValue))
                {

                    lBoCobro.BancoOrigenId = int.Parse(drpdwnBancoOrigen.SelectedValue);

                    if (lListaBancos != null && lListaBancos.Count > 0)
                    {
                        TmspBoBanco lBoBanco = lListaBancos.Find(delegate (TmspBoBanco c) { return c.Id == lBoCobro.BancoOrigenId; });
                        if (lBoBanco == null)
                        {
                            this.lblBrowseBancoOrigen.Text = string.Empty;
                            return;
                        }

                        this.lblBrowseBancoOrigen.Text = lBoBanco.Nombre;
                    }
                }
            }
            else
            {
                this.lblBrowseBancoOrigen.Text = string.Empty;
                this.drpdwnBancoOrigen.DataSource = null;
                this.drpdwnBancoOrigen.DataBind();
            }
        }

        /// <summary>
        /// Compares the currency of the method selected in the dropdown with the client's currency.
        /// An unparsable or empty selection is treated as id 0.
        /// </summary>
        private void VerificarMonedaFormaCobro()
        {

            TmspBoCobro lBoCobro;
            lBoCobro = (TmspBoCobro)this.Session["Bo"];
            
            int lFormaCobroId;
            
            int.TryParse(this.drpdwnFormaCobro.SelectedValue, out lFormaCobroId);

            TmspBoFormaCobroCC lBoFormaCobro = new TmspBoFormaCobroCC();
            lBoFormaCobro.Id = lFormaCobroId;
            lBoFormaCobro.Recuperar(false);
            // In the same currency, the conversion row is hidden and the amount box is editable.
            // In a different currency, the conversion row shows, the amount box is disabled and
            // the second amount is reset to "0.00" until it is converted.
            if (lBoFormaCobro.Moneda.Id == lBoCobro.Cliente.Moneda.Id)
            {
                this.VisibilidadImporteConv(false);
                txtbxImporte.Enabled = true;
            }
            else
            {
                this.VisibilidadImporteConv(true);
                txtbxImporte.Enabled = false;
                txtbxImporteMonedaFormaCobro.Text = "0.00";
            }
            this.lblBrowseSimboloMonedaImporteMU.Text = lBoFormaCobro.Moneda.Simbolo;

        }

        protected override void RegresarPaginaAnterior()
        {
            // During visit capture, going back returns to the visit page in edit mode with
            // LeerBd=false instead of the base navigation.
            if (Session["CapturandoNuevaVisita"] != null && (bool)Session["CapturandoNuevaVisita"])
            {
                Response.Redirect("TmspPageVisita.aspx?Modo=edicion&LeerBd=false");
            }
            else
            {
                base.RegresarPaginaAnterior();
            }
        }
        #endregion

        protected override void CancelarEdicionDocumento()
        {
            // The screen is reloaded from the object before leaving. A new document under visit
            // capture then returns to the visit page, and any other case uses the base cancel.
            this.CargarDatosEnPantalla();
            if (((TmspBoCobro)this.Session["Bo"]).EsNuevo
                && Session["CapturandoNuevaVisita"] != null && (bool)Session["CapturandoNuevaVisita"])
            {
                Response.Redirect("TmspPageVisita.aspx?Modo=edicion&LeerBd=false");
            }
            else
            {
                base.CancelarEdicionDocumento();
            }
        }
        protected void lnkbtnRecalcular_Click(object sender, EventArgs e)
        {
            this.RecalcularSelected();
        }

        private void MostrarPaginaNormal()
        {
            dvConfGuardar.Visible = false;
            usrctrlAcciones.Visible = true;
            dvGeneral.Visible = true;
        }

        protected void lnkbtnConfGuardar_Click(object sender, EventArgs e)
        {
            // The flag is cleared first, so the save restarted by GuardarBo skips the
            // leftover-balance question in AccionesInicializarGuardar.
            this.FChecarSaldoPorAcreditar = false;
            this.MostrarPaginaNormal();
            this.usrctrlAcciones.GuardarBo();
        }

        protected void lnkbtnCancGuardar_Click(object sender, EventArgs e)
        {
            // Restores the normal view and the master footer that the confirmation had hidden,
            // without saving.
            this.MostrarPaginaNormal();
            HtmlGenericControl lFooter = (HtmlGenericControl)Master.FindControl("divFooter");
            lFooter.Visible = true;
        }
        
        protected override void AccionesInicializarGuardar()
        {
            base.AccionesInicializarGuardar();
            TmspBoCobro lBoCobro;
            lBoCobro = (TmspBoCobro)this.Session["Bo"];

            TmspBoUsuario lUsuario;
            lUsuario = TmspStrgyVarGlobales.GetInstancia().Usuario;
            //¿El cobro tiene un saldo por acreditar?
            if(lBoCobro.SaldoPorAcreditar != 0.00M && FChecarSaldoPorAcreditar)
            {
                string lMensaje = "El cobro tiene " + lBoCobro.SaldoPorAcreditar.ToString("#,###.00") + " " + lBoCobro.Cliente.Moneda.Simbolo + " por acreditar. ¿Desea guardar el cobro?";

                lblConfGuardar.Text = lMensaje;
                dvConfGuardar.Visible = true;
                usrctrlAcciones.Visible = false;
                dvGeneral.Visible = false;
                HtmlGenericControl lFooter = (HtmlGenericControl)Master.FindControl("divFooter");
                lFooter.Visible = false;
                this.Recalcular();
                throw new TmspException((int)TmspCommon.TmspErrorType.Questionable, "PageCobro.ValidarSaldoPorAcreditar");
            }
            // When the amount paid is below the rows' charge balance and something is left to
            // credit, the user needs a privilege. Status "N" requires "5CP" and fails as
            // Questionable; any other status requires "5PI" and fails as Forbidden.
            if (lBoCobro.Importe < lBoCobro.SaldoCargoPartidas)
            {
                if (lBoCobro.Estatus == "N")
                {
                    if (lBoCobro.SaldoPorAcreditar != 0 && !TmspVerificadorDePrivilegio.VerificarPrivilegio(lUsuario, "5CP"))
                    {
                        throw new TmspException(@"No está autorizado para efectuar la acción ""Dejar monto por acreditar en los cobros"" sobre ""Créditos"". ", (int)TmspCommon.TmspErrorType.Questionable,
                            "TmspPageCobro.ValidarCampos");
                    }
                }
                else if (lBoCobro.SaldoPorAcreditar != 0 && !TmspVerificadorDePrivilegio.VerificarPrivilegio(lUsuario, "5PI"))
                {
                    throw new TmspException(@"No está autorizado para efectuar la acción ""Dejar monto por acreditar en los cobros"" sobre ""Cobros por depositar"". ", (int)TmspCommon.TmspErrorType.Forbidden,
                        "TmspPageCobro.ValidarCampos");
                }
            }

            // When the method's currency differs from the client's, the object converts the
            // amounts and both boxes are refreshed with the converted values.
            if (lBoCobro.Cliente.Moneda.Id != lBoCobro.FormaCobroCC.Moneda.Id)
            {
                lBoCobro.ConvertirImporte();
                txtbxImporte.Text = lBoCobro.Importe.ToString("#,#0.00");
                txtbxImporteMonedaFormaCobro.Text = lBoCobro.ImporteMonedaFormaCobro.ToString("#,#0.00");
            }

            this.usrctrlAcciones.MensajePersonalizadoErrorDescGuardar = "No es posible guardar el cobro. ";

            lblBrowsePorAcreditar.Text = lBoCobro.SaldoPorAcreditar.ToString("#,#0.00");
            
            // Server-side cut to 200 characters, the same limit the client script applies while
            // typing.
            if (txtbxDescripcion.Text.Length > 200)
            {
                txtbxDescripcion.Text = txtbxDescripcion.Text.Substring(0, 200);
            }
        }

        /// <summary>
        /// Sets the discount column header with the same rules as the row labels in
        /// lstvwPartidas_ItemDataBound: the concept flag in edit style, or a nonzero document
        /// discount in browse style. When there is no discount, the header shows "&amp;nbsp".
        /// </summary>
        protected void lstvwPartidas_LayoutCreated(object sender, EventArgs e)
        {
            TmspBoCobro lBoCobro = (TmspBoCobro)this.Session["Bo"];

            HtmlGenericControl lDivEncDescto = (((ListView)sender).FindControl("lblEncDescto") as HtmlGenericControl);
            if (Request.QueryString["Modo"] != null && Request.QueryString["Modo"] != "browse")
            {
                if (lBoCobro.Concepto.AplicaDsctoxPPago)
                {
                    lDivEncDescto.InnerHtml = "Descto";
                }
                else
                {
                    lDivEncDescto.InnerHtml = "&nbsp";
                }
            }
            else
            {
                if (lBoCobro.Descuento > 0)
                {
                    lDivEncDescto.InnerHtml = "Descto";
                }
                else
                {
                    lDivEncDescto.InnerHtml = "&nbsp";
                }
            }
        }

        protected override void FinalizarCancelarDocumento()
        {
            // During visit capture, the cancelled payment is also removed from the visit held in
            // Session, by its folio.
            if (Session["CapturandoNuevaVisita"] != null && (bool)Session["CapturandoNuevaVisita"])
            {
                TmspBoVisita lBoVisita = (TmspBoVisita)this.Session["BoVisita"];
                TmspBoCobro lBoCobro = (TmspBoCobro)this.Session["Bo"];
                lBoVisita.RemoverCobro(lBoCobro.Folio);
            }
            base.FinalizarCancelarDocumento();
        }

        protected override void FinalizarEliminar()
        {
            // Like cancelling: during visit capture, the deleted payment is removed from the visit
            // by its folio before the base handler runs.
            if (Session["CapturandoNuevaVisita"] != null && (bool)Session["CapturandoNuevaVisita"])
            {
                TmspBoVisita lBoVisita = (TmspBoVisita)this.Session["BoVisita"];
                TmspBoCobro lBoCobro = (TmspBoCobro)this.Session["Bo"];
                lBoVisita.RemoverCobro(lBoCobro.Folio);
            }
            base.FinalizarEliminar();
        }

        protected override void FinalizarGuardar()
        {
            // The object is reloaded from the database, then replaced in the visit. The removal
            // uses the folio stored in ViewState when the page started, so the old entry is found
            // even if the save gave the document a different folio.
            if (Session["CapturandoNuevaVisita"] != null && (bool)Session["CapturandoNuevaVisita"])
            {
                TmspBoVisita lBoVisita = (TmspBoVisita)this.Session["BoVisita"];
                TmspBoCobro lBoCobro = (TmspBoCobro)this.Session["Bo"];
                lBoCobro.Recuperar(false);
                lBoVisita.RemoverCobro(ViewState["FolioCobro"].ToString());
                lBoVisita.AnadirCobro(lBoCobro);
                GuardarPreferencias();
            }
            base.FinalizarGuardar();
        }
        /// <summary>
        /// Stores the client's payment method, origin account number and origin bank, plus the
        /// deposit account through the object. ConfigurarFormasCobro, ConfigurarBancosOrigen and
        /// ConfigurarCuentasBancariasDeposito read these back for the client's next new document.
        /// </summary>
        protected void GuardarPreferencias()
        {
            TmspBoCobro lBoCobro;
            lBoCobro = (TmspBoCobro)this.Session["Bo"];
            TmspClientePreferencias lPrefForCobCte = new TmspClientePreferencias();
            TmspPersClientePreferencias lPersFormCobClte = new TmspPersClientePreferencias(lPrefForCobCte);
            lPrefForCobCte.IdCliente = lBoCobro.Cliente.Id;
            lPrefForCobCte.IdFormaCobroPreferencia = lBoCobro.FormaCobroCC.Id;
            lPrefForCobCte.NumCuentaPago = lBoCobro.NumCuentaOrigen;
            lPrefForCobCte.BancoOrigId = lBoCobro.BancoOrigenId;
            lPersFormCobClte.Guardar();

            lBoCobro.GuardarCuentaBanIdPrefs();
        }
        protected void lstvwPartidas_PagePropertiesChanged(object sender, EventArgs e)
        {
            TmspFocoControl.MoverScroll(this, "aPartidas");
        }
        /// <summary>
        /// Locks the controls behind the open calendar and hides the master footer by switching its
        /// CSS class. HabilitarBehindControles reverses every change.
        /// </summary>
        private void DeshabilitarBehindControles()
        {
            lnkbtnLiqXAntiguedad.Enabled = false;
            lnkbtnIniCargos.Enabled = false;
            lstvwPartidas.Enabled = false;
            txtbxDescripcion.Enabled = false;
            HtmlGenericControl lFooter = (HtmlGenericControl)Master.FindControl("divFooter");
            lFooter.Attributes["class"] = "Ocultar";
        }

        private void HabilitarBehindControles()
        {
            lnkbtnLiqXAntiguedad.Enabled = true;
            lnkbtnIniCargos.Enabled = true;
            lstvwPartidas.Enabled = true;
            txtbxDescripcion.Enabled = true;
            HtmlGenericControl lFooter = (HtmlGenericControl)Master.FindControl("divFooter");
            lFooter.Attributes["class"] = "MasterPpalFooter";
        }

        protected void lnkbtnEnviarCorreo_Click(object sender, EventArgs e)
        {
            EnviarCorreoSelected();
        }

        /// <summary>
        /// The sending mail account is loaded first. Error code 1 from TmspPersRemitenteCorreo is
        /// replaced by a message saying the configured account no longer exists, and the method
        /// stops without sending.
        /// </summary>
        private void EnviarCorreoSelected()
        {
            OcultarMensaje(LabelMensajes);

            TmspBoCobro lBoCobro = (TmspBoCobro)this.Session["Bo"];

            TmspBoPreferenciasCorreoMER lBoPrefCorreoMER = new TmspBoPreferenciasCorreoMER();
            
            lBoPrefCorreoMER.Recuperar(false);

            TmspPersRemitenteCorreo lPersRemitenteCorreo = new TmspPersRemitenteCorreo(lBoPrefCorreoMER);
            try
            {
                lPersRemitenteCorreo.Recuperar(lBoPrefCorreoMER.IdCuentaCorreo);
            }
            catch (TmspException lException)
            {
                if (lException.CodigoError == 1 && lException.Referencia == "TmspPersRemitenteCorreo")
                {
                    lException.MessageBrilalin = "La cuenta de correo electrónico para enviar documentos de las visitas ya no existe. Indique otra cuenta de correo electrónico en las preferencias de la empresa de Zennerex en ruta.";
                }
                SetMensajeError(lblMensaje, lException.MessageBrilalin);
                return;
            }

            try
            {
                ImspFactoryCorreoObj lFactoryCorreoObjCxc = new TmspFactoryCorreoCc();
                
                TmspSenderCorreoObj lSenderCobro = new TmspSenderCorreoObj(lFactoryCorreoObjCxc,
                    lBoPrefCorreoMER.IdCuentaCorreo);
                // After a successful send, the object is marked as sent with the server time and
                // the client's main email address. Those send details are saved and shown in the
                // send panel. Error code 3 from the send is replaced by a message about a missing
                // or invalid client address.
                lSenderCobro.EnviarObjeto<TmspBoCobro>(lBoCobro, lBoPrefCorreoMER);

                lBoCobro.EnviadoPorCorreo = true;
                lBoCobro.FechaHoraEnvio = TmspInfoServerBd.GetFechaHoraServer();
                lBoCobro.CorreoEnvio = lBoCobro.Cliente.ObtenerDireccionPrincipal().Email;
                lBoCobro.ActualizarDatosEnvio();
                this.CargarDatosEnPantalla();
                this.pnlDatosEnvio.Visible = true;
                this.anchorEnviado.Visible = true;
                TmspFocoControl.MoverScroll(this, "aEnviadoCorreo");
            }
            catch (TmspException lException)
            {
                if(lException.CodigoError == 3)
                {
                    lException.MessageBrilalin = "El cliente no tiene registrada una dirección de correo o la dirección no es válida";
                }
                SetMensajeError(lblMensaje, lException.MessageBrilalin);
            }
        }

        protected void btnConvertirImporte_Click(object sender, EventArgs e)
        {
            this.ConvertirImporte();
        }

        /// <summary>
        /// Validates and loads the screen, then lets the object convert between the two currencies
        /// and shows both results. A non-TmspException whose message contains "Error#4" is reported
        /// as a missing amount, and any other is reported with its own message.
        /// </summary>
        private void ConvertirImporte()
        {
            TmspBoCobro lBoCobro = (TmspBoCobro)this.Session["Bo"];
            try
            {
                this.ValidarCampos();
                this.CargarDatosEnBo();
                lBoCobro.ConvertirImporte();
                txtbxImporte.Text = lBoCobro.Importe.ToString("#,#0.00");
                txtbxImporteMonedaFormaCobro.Text = lBoCobro.ImporteMonedaFormaCobro.ToString("#,#0.00");
            }
            catch (TmspException lException)
            {
                this.SetMensajeError(lblMensaje, lException.MessageBrilalin);
            }
            catch (Exception lException)
            {
                if (lException.Message.Contains("Error#4"))
                {
                    this.SetMensajeError(lblMensaje, "El importe no ha sido indicado.");
                }
                else
                {
                    this.SetMensajeError(lblMensaje, "Error desconocido: " + lException.Message);
                }
            }
        }

    }
}
