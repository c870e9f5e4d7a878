/*
 * Represents a customer payment in accounts receivable. It holds the amount received and its
 * partidas against the customer's charges, and spreads that amount over the charges with
 * prompt-payment discounts. Construction attaches a TmspPersistorCobro, loads company preferences
 * and a default concept, then resets every field through Inicializar or its session variant.
 * RecuperarPartidasIniciales or CargarCargosyPlazos fill ListaPartidas, LiquidarCargosXAntiguedad
 * and LiquidarSaldo set each partida's ImporteAcreditado and DsctoAplicado, and any remainder goes
 * to SaldoPorAcreditar. ValidarDatos refuses the cobro unless ImportePorAcreditar is exactly zero.
 * GuardarEstado and RecuperarEstado copy the editable state to and from a second TmspBoCobro kept
 * in FEstadoCobro.
 */
using System;
using System.Collections.Generic;
using System.Text;
using BrilalinComun;

namespace ObdeBex
{
  /// <summary>
  /// Objeto para manipular las operaciones tipo cobro de CxC.
  /// </summary>
  public class TmspBoCobro : TmspObjetoDeNegocio
  {
    /// <summary>
    /// Constantes para el tipo de facturación de cobros.
    /// </summary>
    public enum TmspModalidadFacturacion
    {
      /// <summary>
      /// ValidarEdicion and ValidarCancelacion treat the Cfd, Cfdi and ImpCbb values as fiscal
      /// cobros; Preimp and NoAsignada are not blocked there.
      /// </summary>
      mdlddfctrcnPreimp,
      mdlddfctrcnCfd,
      mdlddfctrcnCfdi,
      mdlddfctrcnImpCbb,
        mdlddfctrcnNoAsignada
    }

    private decimal FTipoCambio;
    private List<TmspBoCobroPartida> FListaPartidas;
    private SortedList<string, TmspPlazoSaldo> FListaPlazos;
    private string FDescripcion;
    private string FNaturaleza;
    private TmspBoConceptoCc FConcepto;
    /// <summary>
    /// Local-currency amount received, kept on a 0.01 step by the Importe setter; it is the total
    /// that ImportePorAcreditar and ImportePorAcreditarSinSaldoxAcr subtract credits from.
    /// </summary>
    private decimal FImporte = 0;
    private decimal FImporteMonedaFormaCobro = 0;
    /// <summary>
    /// Snapshot built by GuardarEstado and read by RecuperarEstado; InicializarEstado sets it back
    /// to null, and RecuperarEstado does nothing while it is null.
    /// </summary>
    private TmspBoCobro FEstadoCobro;
    private DateTime FFecha;
    /// <summary>
    /// Company preferences, retrieved once during construction; they supply the default concept id
    /// and the CarpetaCobros flag that picks the initial Estatus in Inicializar.
    /// </summary>
    private TmspBoPreferenciasEmpresa FPreferEmpresa;
    private TmspBoFormaCobroCC FFormaCobroCC;
    private DateTime FFechaAplicacion;
    private string FReferencia;
    /// <summary>
    /// Set to "P" or "N" by Inicializar; "N" prints the folio on the ticket and enables the fiscal
    /// edit check, while "P" blocks cancellation.
    /// </summary>
    private string FEstatus;
    private Int32 FCobradorId;
    private bool FEnviadoPorCorreo;
    private DateTime FFechaHoraEnvio;
    private List<string> FCorreoEnvio;


    public TmspBoCliente Cliente { get; set; }
    /// <summary>
    /// Part of the amount left unapplied to any charge, set by the liquidation methods and
    /// subtracted in ImportePorAcreditar; as a plain field it raises no notification and does not
    /// touch EsModificado.
    /// </summary>
    public decimal SaldoPorAcreditar = 0;
    /// <summary>
    /// Suma los saldos de los cargos agregados en las partidas del cobro, 
    /// sin considerar los importes acreditados.
    /// </summary>
    public decimal SaldoCargoPartidas
    {
      get
      {
        // Sums SaldoCargo over all partidas, so an empty list gives 0.
        decimal Result = 0;
        foreach (TmspBoCobroPartida Partida in this.ListaPartidas)
        {
          Result += Partida.SaldoCargo;
        }

        return Result;
      }
    }

    /// <summary>
    /// Fecha para la contabilidad de cobros.
    /// </summary>
    public DateTime Fecha
    {
      // The date part of this value is compared with each partida's discount deadline and with the
      // capture period in ValidarDatos.
      get { return FFecha; }
      set
      {
        if (FFecha != value)
        {
          FFecha = value;
          this.EsModificado = true;
          FirePropertyChangedNotification("Fecha");
        }
      }
    }

    /// <summary>
    /// Tipo de cambio con el que se registra el cobro.
    /// </summary>
    public decimal TipoCambio
    {
      // Inicializar sets 1, and ValidarDatos rejects 0.
      get { return FTipoCambio; }
      set
      {
        if (value != FTipoCambio)
        {
          FTipoCambio = value;
          this.EsModificado = true;
          FirePropertyChangedNotification("TipoCambio");
        }
      }
    }

    /// <summary>
    /// Lista de partidas del cobro.
    /// </summary>
    public List<TmspBoCobroPartida> ListaPartidas
    {
      // There is no equality check here, so assigning even the same list marks the cobro modified
      // and raises a notification.
      get { return FListaPartidas; }
      set
      {
        FListaPartidas = value;
        this.EsModificado = true;
        FirePropertyChangedNotification("ListaPartidas");
      }
    }

    /// <summary>
    /// Descuento del cobro por pronto pago.
    /// </summary>
    public decimal Descuento
    {
      get
      {
        // A total above zero makes GenerarTextoTicket add the discount header line.
        decimal Suma = 0;
        foreach (TmspBoCobroPartida Partida in this.ListaPartidas)
        {
          Suma += Partida.DsctoAplicado;
        }

        return Suma;
      }
    }

    /// <summary>
    /// Importe por acreditar en una partida del cobro.
    /// </summary>
    public decimal ImportePorAcreditar
    {
      get
      {
        decimal Importe = 0;
        foreach (TmspBoCobroPartida Partida in this.ListaPartidas)
        {
          Importe += Partida.ImporteAcreditado;
        }

        // Example: Importe 1000, partidas credited 600 and 300, SaldoPorAcreditar 100 gives 1000 −
        // (900 + 100) = 0, which ValidarDatos requires; over-applying makes the result negative.
        return this.FImporte - (Importe + this.SaldoPorAcreditar);
      }
    }

    /// <summary>
    /// Equivalente a ImportePorAcreditar, pero considera el SaldoPorAcreditar de forma independiente.
    /// </summary>
    public decimal ImportePorAcreditarSinSaldoxAcr
    {
      get
      {
        decimal Importe = 0;
        foreach (TmspBoCobroPartida Partida in this.ListaPartidas)
        {
            Importe += Partida.ImporteAcreditado;
        }

        // With the same numbers this gives 100; the liquidation methods read it as the amount
        // still free to apply, then move it into SaldoPorAcreditar.
        return this.FImporte - Importe;
      }
    }


    /// <summary>
    /// Descripción del cobro.
    /// </summary>
    public string Descripcion
    {
      get { return FDescripcion; }
      set
      {
        if (value != FDescripcion)
        {
          FDescripcion = value;
          this.EsModificado = true;
          this.FirePropertyChangedNotification("Descripcion");
        }
      }
    }

    /// <summary>
    /// Naturaleza del cobro.
    /// </summary>
    public string Naturaleza
    {
      get { return FNaturaleza; }
      set
      {
        if (value != FNaturaleza)
        {
          FNaturaleza = value;
          this.EsModificado = true;
          this.FirePropertyChangedNotification("Naturaleza");
        }
      }
    }

    /// <summary>
    /// Concepto del cobro.
    /// </summary>
    public TmspBoConceptoCc Concepto
    {
      get { return FConcepto; }
      set
      {
        // Changes are detected by Id: assigning another object with the same Id is ignored and the
        // existing instance stays, while a null on either side always replaces.
        if ((FConcepto == null) || (value == null) || (value.Id != FConcepto.Id))
        {
          FConcepto = value;
          this.EsModificado = true;
          this.FirePropertyChangedNotification("Concepto");
        }
      }
    }

    /// <summary>
    /// Importe del cobro en moneda local.
    /// </summary>
    public decimal Importe
    {
      get { return FImporte; }
      set
      {
        // The value is put on a 0.01 step by TmspNumFuncs.RoundMin before comparing, so both the
        // stored amount and the change check use that value.
        decimal Importe = TmspNumFuncs.RoundMin(value, 0.01M);
        if (Importe != FImporte)
        {
          FImporte = Importe;
          this.EsModificado = true;
          this.FirePropertyChangedNotification("Importe");
        }
      }
    }

    /// <summary>
    /// Importe del cobro en la moneda de cobro en el dispositivo.
    /// </summary>
    public decimal ImporteMonedaFormaCobro
    {
        get
        {
            return FImporteMonedaFormaCobro;
        }
        set
        {
            // Same 0.01 step as Importe, applied to the amount in the payment method's currency.
            decimal Importe = TmspNumFuncs.RoundMin(value, 0.01M);
            if (Importe != FImporteMonedaFormaCobro)
            {
                FImporteMonedaFormaCobro = Importe;
                this.EsModificado = true;
                this.FirePropertyChangedNotification("ImporteMonedaFormaCobro");
            }
        }
    }

    /// <summary>
    /// Folio del cobro.
    /// </summary>
    public string Folio { get; set; }

    /// <summary>
    /// Forma de cobro.
    /// </summary>
    public TmspBoFormaCobroCC FormaCobroCC
    {
      get { return FFormaCobroCC; }
      set
      {
        FFormaCobroCC = value;
        this.EsModificado = true;
        FirePropertyChangedNotification("FormaCobroCC");
      }
    }

    /// <summary>
    /// Fecha de aplicación del cobro.
    /// </summary>
    public DateTime FechaAplicacion
    {
      get { return FFechaAplicacion; }
      set
      {
        FFechaAplicacion = value;
        this.EsModificado = true;
        FirePropertyChangedNotification("FechaAplicacion");
      }
    }

    /// <summary>
    /// Referencia del cobro.
    /// </summary>
    public string Referencia
    {
      get { return FReferencia; }
      set
      {
        FReferencia = value;
        this.EsModificado = true;
        FirePropertyChangedNotification("Referencia");
      }
    }

    /// <summary>
    /// Nombre de la forma de cobro.
    /// </summary>
    public string NombreFormaCobro
    {
      // Reads the name from whatever FormaCobroCC object is currently held, as last retrieved or
      // assigned.
      get { return FFormaCobroCC.Nombre; }
    }

    /// <summary>
    /// Estatus del cobro.
    /// </summary>
    public string Estatus
    {
      get { return FEstatus; }
      set
      {
        FEstatus = value;
        this.EsModificado = true;
        FirePropertyChangedNotification("Estatus");
      }
    }

    /// <summary>
    /// Identificador del cobrador para el cobro actual.
    /// </summary>
    public Int32 CobradorId
    {
      get { return FCobradorId; }
      set
      {
        if (value != FCobradorId)
        {
          FCobradorId = value;
          this.EsModificado = true;
          FirePropertyChangedNotification("CobradorId");
        }
      }
    }

    /// <summary>
    /// Indica si el cobro fue enviado por correo.
    /// </summary>
    public bool EnviadoPorCorreo
    {
      get { return FEnviadoPorCorreo; }
      set
      {
        if (value != FEnviadoPorCorreo)
        {
          FEnviadoPorCorreo = value;
          this.EsModificado = true;
          FirePropertyChangedNotification("EnviadoPorCorreo");
        }
      }
    }

    /// <summary>
    /// Fecha y hora de solicitud del envío por correo.
    /// </summary>
    public DateTime FechaHoraEnvio
    {
      get { return FFechaHoraEnvio; }
      set
      {
        if (value != FFechaHoraEnvio)
        {
          FFechaHoraEnvio = value;
          this.EsModificado = true;
          FirePropertyChangedNotification("FechaHoraEnvio");
        }
      }
    }

    public List<string> CorreoEnvio
    {
      get { return FCorreoEnvio; }
      set
      {
        if (value != FCorreoEnvio)
        {
          FCorreoEnvio = value;
          this.EsModificado = true;
          FirePropertyChangedNotification("CorreoEnvio");
        }
      }
    }

    public string CorreoEnvioImp
    {
      get
      {
        // Joins the addresses with "; " and drops the trailing two characters. For example,
        // entries A and B produce "A; B", and an empty list gives an empty string.
        if (this.CorreoEnvio.Count > 0)
        {
          StringBuilder Correos = new StringBuilder();
          foreach (string Correo in this.CorreoEnvio)
          {
            Correos.Append(Correo + "; ");
          }
          return Correos.ToString().Substring(0, Correos.ToString().Length - 2);
        }
        else
        {
          return string.Empty;
        }
      }
    }

    public bool Cancelado { get; set; }
    public string NumCuentaPago { get; set; }
    /// <summary>
    /// Not reset by Inicializar; ValidarEdicion and ValidarCancelacion read it.
    /// </summary>
    public TmspModalidadFacturacion ModalidadFacturacion { get; set; }

    //Campo para papturar si el CFDI se ha certificado
    public bool CfdiCertificado { get; set; }

    //Campos para los datos del complemento de pago en formatoo CDFI4.0
    public int CuentaBanId { get; set; }
    public int BancoOrigenId { get; set; }
    public string NumCuentaOrigen { get; set; }

    public int IdDeSucursal { get; set; }

    /// <summary>
    /// Constructor.
    /// </summary>
    public TmspBoCobro() 
    {
        // All setup is done in TmspBoCobroInterno, which also runs Inicializar.
        this.TmspBoCobroInterno();
    }

    /// <summary>
    /// Genera el texto con el cobro para ticket
    /// </summary>
    /// <param name="ATicket">Cadena donde se guarda el texto</param>
    public void GenerarTextoTicket(StringBuilder ATicket)
    {
        // Writes a fixed 30-column layout: a header, one block per partida, optional pending
        // balance, total, then a dashed separator.
        ATicket.AppendLine("Cobro");
        if (this.Estatus == "N")
        {
            // The folio is printed only when Estatus is "N".
            ATicket.AppendLine("Folio: " + TmspFormatos.FolioSinJustificar(this.Folio));
        }
        ATicket.AppendLine("Fecha: " + this.Fecha.ToString("dd/MM/yy"));
        // Reloads the payment method through its persistor, so each ticket prints the stored name
        // for the current FormaCobroCC Id.
        new TmspPersistorFormaCobroCC(this.FormaCobroCC).Recuperar();
        ATicket.AppendLine("Forma cobro: " + this.FormaCobroCC.Nombre);
        ATicket.AppendLine();
        // Column headings are written only when partidas exist; the discount heading appears only
        // when the cobro carries a discount.
        if (this.ListaPartidas.Count > 0)
        {
            ATicket.AppendLine();
            ATicket.AppendLine("CONCEPTO, FOLIO");
            ATicket.AppendLine("SALDO, VENCIMIENTO");
            if (this.Descuento > 0)
            {
                ATicket.AppendLine("DESCUENTO (%)");
            }
            // PadLeft(30) right-aligns amounts to the width of the 30-dash separator at the end.
            ATicket.AppendLine("MONTO ACREDITADO".PadLeft(30));
        }
        foreach (TmspBoCobroPartida Partida in this.ListaPartidas)
        {
            string Vencimiento = "";
            // Charges paid in instalments show "Plazos" instead of a single due date.
            if (Partida.TienePlazos)
            {
                Vencimiento = "Plazos";
            }
            else
            {
                Vencimiento = Partida.FechaVencimientoCargo.ToString("dd/MM/yy");
            }

            ATicket.AppendLine(Partida.NombreConcepto + ", " + Partida.FolioSinFormato);
            ATicket.AppendLine(Partida.SaldoCargo.ToString("$#,##0.00") + ", " + Vencimiento);
            if (Partida.DsctoAplicado > 0)
            {
                // Discount is printed with the partida's percentage, for example a 50 discount at
                // 5 percent prints as $50.00(5%).
                ATicket.AppendLine(Partida.DsctoAplicado.ToString("$#,#0.00") + "(" + Partida.PctjeDsctoPpagCargo + "%)");
            }
            ATicket.AppendLine(Partida.ImporteAcreditado.ToString("$#,#0.00").PadLeft(30));
        }
        ATicket.AppendLine();
        if (this.SaldoPorAcreditar > 0)
        {
            ATicket.AppendLine("Por acreditar: ".PadRight(18) +
            this.SaldoPorAcreditar.ToString("$#,#0.00").PadLeft(12));
        }
        // The 18-character label plus a 12-character amount fills 30 columns when the amount fits.
        // Customers whose currency is not local get its symbol in front of the amount; longer
        // amounts are not cut.
        ATicket.AppendLine("Total: ".PadRight(18) + 
           ((this.Cliente.Moneda.EsMonedaLocal ? "" : this.Cliente.Moneda.Simbolo) + " " +
          this.Importe.ToString("$#,##0.00")).PadLeft(12));

        ATicket.AppendLine();
        ATicket.AppendLine();
        ATicket.AppendLine();

        ATicket.AppendLine("------------------------------");
    }

    /// <summary>
    /// Guarda uin pedido en el shapshot para que pueda imprimirse
    /// </summary>
    /// <param name="AFilePath">Archivo donde se guardara la información</param>
    public void GuardarPedidoATicket(string AFilePath)
    {
      ((TmspPersistorCobro)this.Persistor).GuardarPedidoATicket(AFilePath);
    }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="ASesion">Sesión a la que pertenece</param>
    public TmspBoCobro(string ASesion)
    {
        // Same setup as the parameterless constructor, but every lookup goes through the given
        // session.
        this.TmspBoCobroInterno(ASesion);
    }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="ACliente">Objeto con los datos del Cliente</param>
    public TmspBoCobro(TmspBoCliente ACliente)
    {
      // The check runs before TmspBoCobroInterno, so a missing customer is rejected before any
      // preference or concept lookups.
      if (ACliente == null)
      {
        throw new TmspException("No se indicó cliente.", 0, "");
      }

      this.TmspBoCobroInterno();

      // Assigned after TmspBoCobroInterno because Inicializar there resets Cliente; setting it
      // afterwards keeps the given customer's data intact.
      this.Cliente = ACliente;

      SaldoPorAcreditar = 0;
      
    }

    private void TmspBoCobroInterno()
    {
        // Order matters here. The preferences must be retrieved before the concept id is read and
        // before Inicializar checks CarpetaCobros. CrearObjetosEmbebidos must create Cliente and
        // FFormaCobroCC before Inicializar calls their Inicializar.
        this.Persistor = new TmspPersistorCobro(this);
        base.FDescripcionSingular = "cobro";
        base.FDescripcionPlural = "cobros";
        base.FGenero = TmspCommon.TmspNaturalezaType.ntrlzFEMENINO;
        this.FFecha = TmspInfoServerBd.GetFechaHoraServer();
        this.FListaPartidas = new List<TmspBoCobroPartida>();
        this.FListaPlazos = new SortedList<string, TmspPlazoSaldo>();
        this.FPreferEmpresa = new TmspBoPreferenciasEmpresa();
        this.FPreferEmpresa.Recuperar(false);
        this.CrearObjetosEmbebidos();
        // The default concept comes from the company preferences.
        this.FConcepto = new TmspBoConceptoCc() { Id = this.FPreferEmpresa.ConceptoCobroId };
        this.FConcepto.Recuperar(false);
        // If that Id yields no name, the concept is looked up again with Id 0 and the argument
        // "P".
        if (String.IsNullOrEmpty(this.FConcepto.Nombre))
        {
            this.FConcepto.Id = 0;
            this.FConcepto.Recuperar("P", false);
        }
        this.Inicializar();
    }

    private void TmspBoCobroInterno(string ASesion)
    {
        // Mirrors the parameterless setup step for step, using session-specific constructors and
        // server time.
        this.Persistor = new TmspPersistorCobro(this, ASesion);
        base.FDescripcionSingular = "cobro";
        base.FDescripcionPlural = "cobros";
        base.FGenero = TmspCommon.TmspNaturalezaType.ntrlzFEMENINO;
        this.FFecha = TmspInfoServerBd.GetFechaHoraServerSesion(ASesion);
        this.FListaPartidas = new List<TmspBoCobroPartida>();
        this.FListaPlazos = new SortedList<string, TmspPlazoSaldo>();
        this.FPreferEmpresa = new TmspBoPreferenciasEmpresa(ASesion);
        this.FPreferEmpresa.Recuperar(false);
        this.CrearObjetosEspecSesion(ASesion);
        this.FConcepto = new TmspBoConceptoCc(ASesion) { Id = this.FPreferEmpresa.ConceptoCobroId };
        this.FConcepto.Recuperar(false);
        if (String.IsNullOrEmpty(this.FConcepto.Nombre))
        {
            this.FConcepto.Id = 0;
            this.FConcepto.Recuperar("P", false);
        }
        this.InicializarEspecSesion(ASesion);
  }

    /// <summary>
    /// Crea los objetos embebidos.
    /// </summary>
    public override void CrearObjetosEmbebidos()
    {
      // Replaces any current customer and payment method with new empty instances and clears
      // SaldoPorAcreditar.
      this.Cliente = new TmspBoCliente();
      this.SaldoPorAcreditar = 0;
      this.FFormaCobroCC = new TmspBoFormaCobroCC();
    }

    /// <summary>
    /// Crea los objetos embebidos de sesión particular.
    /// </summary>
    public void CrearObjetosEspecSesion(string ASesion)
    {
        this.Cliente = new TmspBoCliente(ASesion);
        this.SaldoPorAcreditar = 0;
        this.FFormaCobroCC = new TmspBoFormaCobroCC(ASesion);
    }

    /// <summary>
    /// Inicializa cada campo del objeto.
    /// </summary>
    public override void Inicializar()
    {
      // The base reset runs first, then each field is written directly, so those writes raise no
      // notifications.
      base.Inicializar();

      this.FFecha = TmspInfoServerBd.GetFechaHoraServer();
      this.Cliente.Inicializar();
      this.FListaPartidas.Clear();
      this.FDescripcion = String.Empty;
      // A rate of 1 lets the zero check in ValidarDatos pass until a rate is set.
      this.FTipoCambio = 1;
      this.FImporte = 0;
      this.SaldoPorAcreditar = 0;
      this.Folio = String.Empty;
      this.FNaturaleza = "R";
      FListaPlazos.Clear();
      this.Cliente.Inicializar();
      this.FFechaAplicacion = TmspInfoServerBd.GetFechaHoraServer();
      this.FFormaCobroCC.Inicializar();
      this.FReferencia = String.Empty;
      // Estatus starts as "P" and becomes "N" when CarpetaCobros is "C". If the receivables
      // preferences have IntegracionConBancos on, it returns to "P" whatever the company setting
      // says.
      this.FEstatus = "P";
      this.FCobradorId = 0;
      if (this.FPreferEmpresa.CarpetaCobros == "C")
      {
        this.FEstatus = "N";
      }

      TmspBoPreferenciasCc Pref = new TmspBoPreferenciasCc();
      // Receivables preferences are read from storage on every call.
      new TmspPersPreferenciasCc(Pref).Recuperar();
      if (Pref.IntegracionConBancos)
      {
        this.FEstatus = "P";
      }

      // These four go through property setters instead of fields. A new list is a different
      // reference, so the CorreoEnvio setter marks the cobro modified each time this runs.
      this.EnviadoPorCorreo = false;
      this.FechaHoraEnvio = DateTime.MinValue;
      this.CorreoEnvio = new List<string>();
      this.Cancelado = false;
    }

    /// <summary>
    /// Inicializa cada campo del objeto de una sesión particular.
    /// </summary>
    public void InicializarEspecSesion(string ASesion)
    {
        // Same reset as Inicializar but with session-bound server time and preferences; it calls
        // base.Inicializar, not the override.
        base.Inicializar();

        this.FFecha = TmspInfoServerBd.GetFechaHoraServerSesion(ASesion);
        this.Cliente.Inicializar();
        this.FListaPartidas.Clear();
        this.FDescripcion = String.Empty;
        this.FTipoCambio = 1;
        this.FImporte = 0;
        this.SaldoPorAcreditar = 0;
        this.Folio = String.Empty;
        this.FNaturaleza = "R";
        FListaPlazos.Clear();
        this.Cliente.Inicializar();
        this.FFechaAplicacion = TmspInfoServerBd.GetFechaHoraServerSesion(ASesion);
        this.FFormaCobroCC.Inicializar();
        this.FReferencia = String.Empty;
        this.FEstatus = "P";
        this.FCobradorId = 0;
        if (this.FPreferEmpresa.CarpetaCobros == "C")
        {
            this.FEstatus = "N";
        }

        TmspBoPreferenciasCc Pref = new TmspBoPreferenciasCc(ASesion);
        new TmspPersPreferenciasCc(Pref, ASesion).Recuperar();
        if (Pref.IntegracionConBancos)
        {
            this.FEstatus = "P";
        }

        this.EnviadoPorCorreo = false;
        this.FechaHoraEnvio = DateTime.MinValue;
        this.CorreoEnvio = new List<string>();
        this.Cancelado = false;
    }

    /// <summary>
    /// Recupera los objetos embebidos.
    /// </summary>
    public override void RecuperarObjetosEmbebidos()
    {
      // Loads the customer and payment method from storage using the Ids they currently hold.
      this.Cliente.Recuperar(false);
      this.FFormaCobroCC.Recuperar(false);
    }

    /// <summary>
    /// Recupera las partidas iniciales de un nuevo cobro.
    /// </summary>
    public void RecuperarPartidasIniciales()
    {
      // Only new cobros are filled; for a saved cobro this returns and leaves the existing
      // partidas.
      if (!this.EsNuevo)
      {
        return;
      }
      // A customer with a nonzero Id is required, because the partidas come from that customer's
      // charge list.
      if ((this.Cliente == null) || (this.Cliente.Id == 0))
      {
        throw new TmspException("No se indicó cliente.", 0, "");
      }

      TmspBoPreferenciasCc PrefCc = new TmspBoPreferenciasCc();
      PrefCc.Recuperar(false);
      // Rebuilds the list with one partida per entry in Cliente.ListaCargos, copying the charge
      // fields over.
      this.ListaPartidas.Clear();
      foreach (var Cargo in Cliente.ListaCargos)
      {
        // Each partida gets its own TmspBoCobro for the same customer, dated with the charge's
        // cobro date; each such construction runs the full initialization, including preference
        // lookups.
        var Partida = new TmspBoCobroPartida(this) {
          CargoId = Cargo.CargoId,
          DsctoAplicado = Cargo.DsctoAplicado,
          FechaCargo = Cargo.FechaCargo,
          FechaDsctoCargo = Cargo.FechaDsctoCargo,
          FechaVencimientoCargo = Cargo.FechaVencimientoCargo,
          Folio = Cargo.Folio, 
          Id = Cargo.Id, 
          ImporteAcreditado = Cargo.ImporteAcreditado,
          NombreConcepto = Cargo.NombreConcepto,
          SaldoCargo = Cargo.SaldoCargo,
          TienePlazos = Cargo.TienePlazos, 
          TipoImpte = Cargo.TipoImpte,
          Cobro = new TmspBoCobro(Cliente) { Fecha = Cargo.Cobro.Fecha }
        };
        // The prompt-payment percentage is kept only when CFDI emission for cobros is not
        // mtrDesactivado. Otherwise it is 0, which makes FactorDsctoPPag return 0 for that
        // partida.
        if (PrefCc.EmitirCfdiCobros != TmspBoPreferenciasCc.TmspEmitirCfdiDeLosCobros.mtrDesactivado)
        {
          Partida.PctjeDsctoPpagCargo = Cargo.PctjeDsctoPpagCargo;
        }
        else
        {
          Partida.PctjeDsctoPpagCargo = 0;
        }
        this.ListaPartidas.Add(Partida);
      }
    }

    /// <summary>
    /// Devuelve la lista de cargos que ya han sido acreditados.
    /// </summary>
    /// <returns>Lista de cargos.</returns>
    public List<TmspBoCobroPartida> GetListaCargosAcreditados()
    {
      // Returns a new list holding the partidas whose ImporteAcreditado is nonzero, negatives
      // included.
      return FListaPartidas.FindAll(FiltrarCargosNoAcreditados);
    }

    private static bool FiltrarCargosNoAcreditados(TmspBoCobroPartida APartida)
    {
      return APartida.ImporteAcreditado != 0;
    }

    /// <summary>
    /// Liquida un cargo con el saldo por acreditar.
    /// </summary>
    /// <param name="APartida">Partida que se va a liquidar.</param>
    public void LiquidarSaldo(TmspBoCobroPartida APartida)
    {
      // Nothing is applied for a new customer or when no amount remains outside SaldoPorAcreditar.
      if (Cliente.EsClienteNuevo || ImportePorAcreditarSinSaldoxAcr <= 0)
      {
        return;
      }

      // The partida's credit is reset before SaldoPAcr is read, so the available amount is
      // measured after that reset.
      APartida.InicializarImporteAcreditado();

      decimal SaldoPAcr = ImportePorAcreditarSinSaldoxAcr;
      
      // ImporteAcreditado briefly holds the gross charge balance; the net cash figure and discount
      // are derived from it, and it is overwritten below.
      APartida.ImporteAcreditado = APartida.SaldoCargo; 
      // Example: SaldoCargo 1000 with a 5 percent discount gives a factor of 0.05, so ImpteCML is
      // 950 and Desc is 50.
      decimal ImpteCML = TmspNumFuncs.RoundMin(APartida.ImporteAcreditado
                                               * (1 - FactorDsctoPPag(APartida)), 0.01M);
      decimal Desc = TmspNumFuncs.RoundMin(APartida.ImporteAcreditado - ImpteCML, 0.01M);

      // If the net amount exceeds what is left, say 600, the credit becomes 600. The discount is
      // then scaled from the net amount: 600 × 0.05 / 0.95 ≈ 31.58 on a 0.01 step.
      if (TmspNumFuncs.DblComp(ImpteCML, SaldoPAcr, 0.000001M) > 0)
      {
        APartida.ImporteAcreditado = SaldoPAcr;
        ImpteCML = APartida.ImporteAcreditado;
        Desc = DsctoPPag(APartida);
      }
      APartida.ImporteAcreditado = ImpteCML;
      APartida.DsctoAplicado = Desc;
       
    }

    /// <summary>
    /// Liquida los saldos pendientes por antigüedad.
    /// </summary>
    public void LiquidarCargosXAntiguedad()
    {
      // This instance stands in until the loop finds the partida matching each plazo.
      TmspBoCobroPartida Partida = new TmspBoCobroPartida(this);
      // A new customer has no charges to apply to, so any free amount goes entirely to
      // SaldoPorAcreditar.
      if (Cliente.EsClienteNuevo)
      {
        this.InicializarCargos();
        if (ImportePorAcreditarSinSaldoxAcr > 0)
        {
          SaldoPorAcreditar = ImportePorAcreditarSinSaldoxAcr;
        }
        return;
      }
      // Credits are reset before the customer's charges and plazos are reloaded, so the
      // distribution starts from zero.
      InicializarCargos();
      FormarListaPlazosDesglozados();
      // Plazos are visited in the order Cliente.ListaPlazos yields them, and the loop stops once
      // no free amount remains.
      foreach (var PlazoSaldo in Cliente.ListaPlazos.Values)
      {
        if (!(ImportePorAcreditarSinSaldoxAcr > 0))
        {
          break;
        }

        // Finds the partida for this plazo's charge by CargoId.
        foreach (var CPartida in ListaPartidas)
        {
          if (CPartida.CargoId == PlazoSaldo.CargoId)
          {
            Partida = CPartida;
            break;
          }
        }

        // Charges pending cancellation or under factoring receive nothing.
        if (Partida.TieneCargoPendCancelacion || Partida.TieneCargoFactoraje)
        {
          continue;
        }

        // A charge without plazos is paid whole through LiquidarSaldo, which sets its credit
        // rather than adding to it.
        if (!PlazoSaldo.Plazos)
        {
            LiquidarSaldo(Partida);
        }
        else
        {
          decimal FactorDsctoPPag;
          // Same rule as FactorDsctoPPag: no discount after the discount deadline or when the
          // concept does not allow prompt-payment discounts.
          if ((this.Fecha.Date > Partida.FechaDsctoCargo.Date) || !this.Concepto.AplicaDsctoxPPago)
          {
            FactorDsctoPPag = 0;
          }
          else
          {
            FactorDsctoPPag = Partida.PctjeDsctoPpagCargo / 100;
          }

          // Example: a plazo balance of 200 at 10 percent gives ImpteCML 180 and Desc 20. If only
          // 90 is free, the credit is 90 and the discount is 90 × 0.1 / 0.9 = 10.
          decimal ImpteCML = TmspNumFuncs.RoundMin(PlazoSaldo.Saldo * (1 - FactorDsctoPPag), 0.01M);
          decimal Desc = TmspNumFuncs.RoundMin(PlazoSaldo.Saldo - ImpteCML, 0.01M);

          if (TmspNumFuncs.DblComp(ImpteCML, ImportePorAcreditarSinSaldoxAcr, 0.000001M) > 0)
          {
            ImpteCML = ImportePorAcreditarSinSaldoxAcr;
            Desc = TmspNumFuncs.RoundMin(ImpteCML * FactorDsctoPPag
                                            / (1 - FactorDsctoPPag), 0.01M);
          }

          // Amounts are added, so several plazos of the same charge accumulate on one partida.
          Partida.ImporteAcreditado += ImpteCML;
          Partida.DsctoAplicado += Desc;
        }
      }
      // Any leftover goes to SaldoPorAcreditar, which brings ImportePorAcreditar to zero as
      // ValidarDatos requires.
      if (ImportePorAcreditarSinSaldoxAcr > 0)
      {
        SaldoPorAcreditar = ImportePorAcreditarSinSaldoxAcr;
      }
    }

    /// <summary>
    /// Aplica descuento por pronto pago de una partida.
    /// </summary>
    /// <param name="APartida">Partida.</param>
    public void AplicaDscto(TmspBoCobroPartida APartida)
    {
        // Recomputes the discount from the partida's current credit; for example, 950 credited at
        // 5 percent yields 50.
        APartida.DsctoAplicado = DsctoPPag(APartida);
    }

    /// <summary>
    /// Inicializa el saldo por acreditar y los importes acreditados de las partidas.
    /// </summary>
    public void InicializarCargos()
    {
      // SaldoPorAcreditar is cleared even for a new customer, whose partidas are left untouched.
      SaldoPorAcreditar = 0;
      if (Cliente.EsClienteNuevo)
      {
        return;
      }

      foreach (var Partida in this.FListaPartidas)
      {
        Partida.InicializarImporteAcreditado();
      }
    }

    /// <summary>
    /// The comparison is strictly after, so a cobro dated on the deadline itself still gets the
    /// discount.
    /// </summary>
    private decimal FactorDsctoPPag(TmspBoCobroPartida APartida)
    {
      if (this.Fecha.Date > APartida.FechaDsctoCargo.Date || !Concepto.AplicaDsctoxPPago)
      {
        return 0;
      }

      // Example: a percentage of 5 gives 0.05.
      return APartida.PctjeDsctoPpagCargo / 100;
    }

    /// <summary>
    /// Converts a net credit into its discount so that credit plus discount equals the gross amount
    /// paid off: 950 × 0.05 / 0.95 = 50, and 950 + 50 = 1000.
    /// </summary>
    private decimal DsctoPPag(TmspBoCobroPartida APartida)
    {
      decimal FactorDsctoPPag = this.FactorDsctoPPag(APartida);

      return TmspNumFuncs.RoundMin(APartida.ImporteAcreditado * FactorDsctoPPag
                                      / (1 - FactorDsctoPPag), 0.01M);
    }

    private void FormarListaPlazosDesglozados()
    {
      // Loads the customer's charges and plazos, with this cobro as context, into
      // Cliente.ListaPlazos for the loop in LiquidarCargosXAntiguedad.
      Cliente.CargarCargosyPlazos(this);
    }

    /// <summary>
    /// Valida los datos a fin de que se cumplan las reglas de negocios 
    /// antes de guardarlos.
    /// </summary>
    public override void ValidarDatos()
    {
      // Rules are checked in a fixed order and the first failure throws; the catch fills in the
      // user message and rethrows the same exception.
      decimal Importe = 0;
      try
      {
        if (FConcepto.Id == 0)
        {
          throw new TmspExceptionReglaNegocio((int)TmspExceptionReglaNegocio.TmspEnumReglasDeNegocios.rnRegCobroConceptoNoIndicado, "Cobro.Concepto");
        }

        if (String.IsNullOrEmpty(FFecha.ToString()))
        {
          throw new TmspExceptionReglaNegocio((int)TmspExceptionReglaNegocio.TmspEnumReglasDeNegocios.rnRegCobroFechaNoIndicada, "Cobro.Fecha");
        }

        if (Cliente.Id == 0)
        {
          throw new TmspExceptionReglaNegocio((int)TmspExceptionReglaNegocio.TmspEnumReglasDeNegocios.rnRegCobroClienteNoIndicado, "Cobro.Cliente");
        }

        if (FTipoCambio == 0)
        {
          throw new TmspExceptionReglaNegocio((int)TmspExceptionReglaNegocio.TmspEnumReglasDeNegocios.rnRegCobroTipoCambioNoIndicado, "Cobro.TipoCambio");
        }

        // An existing customer needs some credited amount or a SaldoPorAcreditar; a new customer
        // can only carry SaldoPorAcreditar.
        if (!Cliente.EsClienteNuevo)
        {
          foreach (var Partida in FListaPartidas)
          {
            Importe += Partida.ImporteAcreditado;
          }
          // Si no hay partidas o el ImporteAcreditado totla en la lista de partidas es cero,
          // entonces no hay partidas por acreditar.
          if ((FListaPartidas.Count == 0 || Importe == 0) && SaldoPorAcreditar == 0)
          {
            throw new TmspExceptionReglaNegocio((int)TmspExceptionReglaNegocio.TmspEnumReglasDeNegocios.rnRegCobroNoHayPartidasPorAcreditar, "Cobro.ListaPartidas");
          }
        }
        else if (SaldoPorAcreditar == 0)
        {
          throw new TmspExceptionReglaNegocio((int)TmspExceptionReglaNegocio.TmspEnumReglasDeNegocios.rnRegCobroNoHaySaldoPorAcreditar, "Cobro.SaldoPorAcreditar");
        }

        // Must be exactly zero, with no tolerance; any unapplied or over-applied amount fails.
        if (ImportePorAcreditar != 0)
        {
          throw new TmspExceptionReglaNegocio((int)TmspExceptionReglaNegocio.TmspEnumReglasDeNegocios.rnRegCobroConImporteSinAcreditar, "Cobro.ImportePorAcreditar");
        }

        if (FFormaCobroCC.Id == 0)
        {
          throw new TmspExceptionReglaNegocio((int)TmspExceptionReglaNegocio.TmspEnumReglasDeNegocios.rnRegCobroFormaCobroNoIndicada, "Cobro.FormaCobro");
        }

        // A reference is required only when the payment method says so; whitespace alone does not
        // count.
        if (FFormaCobroCC.ReferObligatoria && FReferencia.Trim() == "")
        {
          throw new TmspExceptionReglaNegocio((int)TmspExceptionReglaNegocio.TmspEnumReglasDeNegocios.rnRegCobroReferenciaNoIndicada, "Cobro.Referencia");
        }

        // Only the date parts are compared, so the same day with an earlier time passes.
        if (FFechaAplicacion.Date < FFecha.Date)
        {
          throw new TmspExceptionReglaNegocio((int)TmspExceptionReglaNegocio.TmspEnumReglasDeNegocios.rnRegCobroFechaAplicacionAnterior, "Cobro.FechaAplicacion");
        }

        // Partidas with neither credit nor discount are not validated.
        foreach (TmspBoCobroPartida Partida in this.ListaPartidas)
        {
          if ((Partida.ImporteAcreditado + Partida.DsctoAplicado) > 0)
          {
            Partida.ValidarDatos();
          }
        }

        // The cobro date must fall inside the receivables capture period, with both ends
        // inclusive.
        TmspPeriodoCapturaSistemasNG Periodo = new TmspPeriodoCapturaSistemasNG();
        Periodo.ObtenerDatos(TmspSistemasBrilalinNG.CuentasPorCobrar);
        if (FFecha.Date < Periodo.FechaInicial.Date || FFecha.Date > Periodo.FechaFinal.Date)
        {
          throw new TmspExceptionReglaNegocio((int)TmspExceptionReglaNegocio.TmspEnumReglasDeNegocios.rnRegCobroFechaFueraPeriodo, "Cobro.PeriodoCaptura");
        }

      }
      catch (TmspExceptionReglaNegocio ExceptionReglaNegocio)
      {
        // Sets MessageBrilalin before the bare throw rethrows with the original stack trace.
        RedactarError(ExceptionReglaNegocio, "Validar");
        throw;
      }
    }

    /// <summary>
    /// Valida que se cumplan las reglas de negocios antes de eliminar
    /// el registro.
    /// </summary>
    public override void ValidarEliminacion()
    {
    }

    /// <summary>
    /// Valida que se cumplan las reglas de negocios para editar un cobro móvil.
    /// Permite editar únicamente los cobros no fiscales.
    /// </summary>
    public override void ValidarEdicion()
    {
        // Applies only to saved cobros with Estatus "N"; fiscal modalities cannot be edited there.
        if (!this.EsNuevo && this.Estatus == "N")
        {
            if (this.ModalidadFacturacion == TmspModalidadFacturacion.mdlddfctrcnCfd ||
                this.ModalidadFacturacion == TmspModalidadFacturacion.mdlddfctrcnCfdi ||
                this.ModalidadFacturacion == TmspModalidadFacturacion.mdlddfctrcnImpCbb)
            {
                throw new TmspException("No es posible modificar un cobro fiscal en el dispositivo móvil. Sólo es posible cancelarlo.", 0, "TmspBoCobro.ValidarEdicionCobro");
            }
        }
    }

    /// <summary>
    /// Valida que se cumplan las reglas de negocios antes de cancelar el cobro.
    /// </summary>
    public override void ValidarCancelacion()
    {
        // Cobros still in "P" cannot be cancelled, nor can a CFDI cobro once certified.
        if (this.Estatus == "P")
        {
            throw new TmspExceptionReglaNegocio((int)TmspExceptionReglaNegocio.TmspEnumReglasDeNegocios.rnRegErrNoSePuedeCancelarCobroPendiente, "ValidarCancelacon");
        }

        if (this.ModalidadFacturacion == TmspModalidadFacturacion.mdlddfctrcnCfdi && this.CfdiCertificado)
        {
            throw new TmspExceptionReglaNegocio((int)TmspExceptionReglaNegocio.TmspEnumReglasDeNegocios.rnRegErrNoSePuedeCancelarCobroCFDI, "ValidarCFDITimbrado");
        }
    }

    /// <summary>
    /// Redacta el mensaje de error de la excepción.
    /// </summary>
    /// <param name="AException">Excepción con el error.</param>
    /// <param name="AAccion">Acción que se hacía cuando ocurre el error.</param>
    protected override void RedactarError(TmspException AException, string AAccion)
    {
      StringBuilder Mensaje;

      // GetType() == typeof compares exact types, so only the branch for the exception's own type
      // runs.
      if (AException.GetType() == typeof(TmspExceptionBaseDatos))
      {
        TmspExceptionBaseDatosDescripcion.AsignarMensajeDeExcepcion(AException as TmspExceptionBaseDatos, this, AAccion);
      }

      if (AException.GetType() == typeof(TmspException))
      {
        Mensaje = new StringBuilder();
        Mensaje.Append("No es posible ");
        Mensaje.Append(AAccion);
        Mensaje.Append(" el cobro.");
        Mensaje.AppendLine();
        Mensaje.Append(AException.Message);

        AException.MessageBrilalin = Mensaje.ToString();
      }

      if (AException.GetType() == typeof(TmspExceptionReglaNegocio))
      {
        // Codes not listed here leave MessageBrilalin unchanged.
        switch (AException.CodigoError)
        {

          case ((int)TmspExceptionReglaNegocio.TmspEnumReglasDeNegocios.rnRegCobroConceptoNoIndicado):
            Mensaje = new StringBuilder();
            Mensaje.Append("El concepto del cobro no ha sido indicado.");

            AException.MessageBrilalin = Mensaje.ToString();
            return;

          case ((int)TmspExceptionReglaNegocio.TmspEnumReglasDeNegocios.rnRegCobroFechaNoIndicada):
            Mensaje = new StringBuilder();
            Mensaje.Append("La fecha del cobro no ha sido indicada.");

            AException.MessageBrilalin = Mensaje.ToString();
            return;

          case ((int)TmspExceptionReglaNegocio.TmspEnumReglasDeNegocios.rnRegCobroClienteNoIndicado):
            Mensaje = new StringBuilder();
            Mensaje.Append("El cliente no ha sido indicado.");

            AException.MessageBrilalin = Mensaje.ToString();
            return;

          case ((int)TmspExceptionReglaNegocio.TmspEnumReglasDeNegocios.rnRegCobroTipoCambioNoIndicado):
            Mensaje = new StringBuilder();
            Mensaje.Append("No fue posible localizar el tipo de cambio.");

            AException.MessageBrilalin = Mensaje.ToString();
            return;

          // This code and rnRegCobroNoHaySaldoPorAcreditar produce the same text.
          case ((int)TmspExceptionReglaNegocio.TmspEnumReglasDeNegocios.rnRegCobroNoHayPartidasPorAcreditar):
            Mensaje = new StringBuilder();
            Mensaje.Append("La aplicación del cobro no ha sido indicada.");

            AException.MessageBrilalin = Mensaje.ToString();
            return;

          case ((int)TmspExceptionReglaNegocio.TmspEnumReglasDeNegocios.rnRegCobroNoHaySaldoPorAcreditar):
            Mensaje = new StringBuilder();
            Mensaje.Append("La aplicación del cobro no ha sido indicada.");

            AException.MessageBrilalin = Mensaje.ToString();
            return;

          case ((int)TmspExceptionReglaNegocio.TmspEnumReglasDeNegocios.rnRegCobroConImporteSinAcreditar):
            Mensaje = new StringBuilder();
            Mensaje.Append("El cobro no está acreditado correctamente.");
            Mensaje.AppendLine();
            Mensaje.Append("El importe por acreditar debe quedar en cero.");

            AException.MessageBrilalin = Mensaje.ToString();
            return;

          case ((int)TmspExceptionReglaNegocio.TmspEnumReglasDeNegocios.rnRegCobroFormaCobroNoIndicada):
            Mensaje = new StringBuilder();
            Mensaje.Append("La forma de cobro no ha sido indicada.");

            AException.MessageBrilalin = Mensaje.ToString();
            return;

          case ((int)TmspExceptionReglaNegocio.TmspEnumReglasDeNegocios.rnRegCobroReferenciaNoIndicada):
            Mensaje = new StringBuilder();
            Mensaje.Append("La referencia del cobro no ha sido indicada.");

            AException.MessageBrilalin = Mensaje.ToString();
            return;

          case ((int)TmspExceptionReglaNegocio.TmspEnumReglasDeNegocios.rnRegCobroFechaAplicacionNoIndicada):
            Mensaje = new StringBuilder();
            Mensaje.Append("La fecha de aplicación del cobro no ha sido indicada.");

            AException.MessageBrilalin = Mensaje.ToString();
            return;

          case ((int)TmspExceptionReglaNegocio.TmspEnumReglasDeNegocios.rnRegCobroFechaAplicacionAnterior):
            Mensaje = new StringBuilder();
            Mensaje.Append("La fecha de aplicación del cobro no debe ser anterior a la del cobro.");

            AException.MessageBrilalin = Mensaje.ToString();
            return;

          case ((int)TmspExceptionReglaNegocio.TmspEnumReglasDeNegocios.rnRegCobroFechaFueraPeriodo):
            Mensaje = new StringBuilder();
            Mensaje.Append("La fecha del cobro no es del período de trabajo del sistema de CxC Zennerex.");

            AException.MessageBrilalin = Mensaje.ToString();
            return;

          case ((int)TmspExceptionReglaNegocio.TmspEnumReglasDeNegocios.rnRegCobroCuentaBancariaIndicada):
            Mensaje = new StringBuilder();
            Mensaje.Append("El número de cuenta bancaria no ha sido indicado.");

            AException.MessageBrilalin = Mensaje.ToString();
            return;

          case ((int)(TmspExceptionReglaNegocio.TmspEnumReglasDeNegocios.rnRegCobrNumCtaBancariaIgual)):
            Mensaje = new StringBuilder();
            Mensaje.Append("El número de cuenta bancaria está incorrecto. Indique los últimos 4 dígitos. ");
            AException.MessageBrilalin = Mensaje.ToString();
            break;

          case ((int)(TmspExceptionReglaNegocio.TmspEnumReglasDeNegocios.rnRegErrNoSePuedeCancelarCobroPendiente)):
            Mensaje = new StringBuilder();
            Mensaje.Append("Los cobros por depositar no pueden ser cancelados.");

            AException.MessageBrilalin = Mensaje.ToString();
            return;

          case ((int)TmspExceptionReglaNegocio.TmspEnumReglasDeNegocios.rnRegErrNoSePuedeCancelarCobroCFDI):
            Mensaje = new StringBuilder();
            Mensaje.Append("No es posible cancelar un cobro fiscal ya timbrado en el dispositivo móvil.");

            AException.MessageBrilalin = Mensaje.ToString();
            return;
        }
      }
    }

    /// <summary>
    /// Carga los cargos y lee los plazos de cada uno para especificar
    /// si c/u tiene plazos, desconoce los plazos o si es cargo único.
    /// </summary>
    public void CargarCargosyPlazos()
    {
      // After loading, ListaPartidas is replaced through its setter with what Cliente.ListaCargos
      // returns, so the cobro is marked modified.
      Cliente.CargarCargosyPlazos(this);
      this.ListaPartidas = this.Cliente.ListaCargos;
    }

    /// <summary>
    /// Carga plazos vencimientos.
    /// </summary>
    /// <param name="ACobro">Cobro.</param>
    public void CargarPlazosVencimientos(TmspBoCobro ACobro)
    {
      // Works on the cobro passed in, not necessarily this one.
      Cliente.RecuperarVencimientosCliente(ACobro);
    }

    /// <summary>
    /// Método para recuperar la cuenta de depósito (bancaria) en la pantalla 
    /// de cobros (desde las preferencias) antes de guardarlo.
    /// </summary>
    /// <returns></returns>
    public int RecuperarCuentaBanIdPrefs()
    {
      // Reads the option CuentaBanDestinoId stored under the current user's MER\Cobros path in the
      // Empresa session. If Usuario is null, the ?. yields null and the path starts without a user
      // name.
      int Resultado = 0;

      TmspOpcion Prefs = new TmspOpcion("\\" + TmspStrgyVarGlobales.GetInstancia().Usuario?.ToString() 
                                         + "\\MER\\Cobros", "CuentaBanDestinoId");

        TmspPersistorOpcion PersPref = new TmspPersistorOpcion(TmspStrgyVarGlobales.GetInstancia().GetSesion("Empresa"));
        Prefs.Nombre = "CuentaBanDestinoId";
        PersPref.Recuperar(Prefs);

      // An empty value or "0" yields 0; any other text goes through Convert.ToInt32, which throws
      // FormatException if it is not numeric.
      if (!String.IsNullOrEmpty(Prefs.ValorString)
          && Prefs.ValorString != "0")
      {
        Resultado = Convert.ToInt32(Prefs.ValorString);
      }

      return Resultado;
    }

    /// <summary>
    /// Método para guardar la cuenta de depósito (bancaria) en la pantalla 
    /// de cobros (en las preferencias) antes de guardarlo.
    /// </summary>
    public void GuardarCuentaBanIdPrefs()
    {
        // Writes CuentaBanId under the same path and name that RecuperarCuentaBanIdPrefs reads, so
        // a stored 0 reads back as 0.
        TmspOpcion Prefs = new TmspOpcion("\\" + TmspStrgyVarGlobales.GetInstancia().Usuario?.ToString()
                                        + "\\MER\\Cobros", "CuentaBanDestinoId");
        TmspPersistorOpcion PersPref = new TmspPersistorOpcion(TmspStrgyVarGlobales.GetInstancia().GetSesion("Empresa"));
        Prefs.Nombre = "CuentaBanDestinoId";
        Prefs.ValorString = this.CuentaBanId.ToString();

        PersPref.Guardar(Prefs);
    }

    /// <summary>
    /// Guarda el estado del cobro.
    /// </summary>
    public override void GuardarEstado()
    {
      // The snapshot is a full TmspBoCobro for the same customer, so building it runs the same
      // preference lookups as any construction.
      this.FEstadoCobro = new TmspBoCobro(this.Cliente);
      this.FEstadoCobro.ListaPartidas.Clear();
      for (int CPartida = 0; CPartida < this.ListaPartidas.Count; CPartida++)
      {
        // Each partida is copied field by field into a new TmspBoCobroPartida owned by this cobro.
        this.FEstadoCobro.ListaPartidas.Add(new TmspBoCobroPartida(this));
        this.FEstadoCobro.ListaPartidas[CPartida].FechaVencimientoCargo = this.ListaPartidas[CPartida].FechaVencimientoCargo;
        this.FEstadoCobro.ListaPartidas[CPartida].CargoId = this.ListaPartidas[CPartida].CargoId;
        this.FEstadoCobro.ListaPartidas[CPartida].Cobro = this.ListaPartidas[CPartida].Cobro;
        this.FEstadoCobro.ListaPartidas[CPartida].DsctoAplicado = this.ListaPartidas[CPartida].DsctoAplicado;
        this.FEstadoCobro.ListaPartidas[CPartida].EsModificado = this.ListaPartidas[CPartida].EsModificado;
        this.FEstadoCobro.ListaPartidas[CPartida].EsNuevo = this.ListaPartidas[CPartida].EsNuevo;
        this.FEstadoCobro.ListaPartidas[CPartida].FechaCargo = this.ListaPartidas[CPartida].FechaCargo;
        this.FEstadoCobro.ListaPartidas[CPartida].FechaDsctoCargo = this.ListaPartidas[CPartida].FechaDsctoCargo;
        this.FEstadoCobro.ListaPartidas[CPartida].Folio = this.ListaPartidas[CPartida].Folio;
        this.FEstadoCobro.ListaPartidas[CPartida].Id = this.ListaPartidas[CPartida].Id;
        this.FEstadoCobro.ListaPartidas[CPartida].ImporteAcreditado = this.ListaPartidas[CPartida].ImporteAcreditado;
        this.FEstadoCobro.ListaPartidas[CPartida].NombreConcepto = this.ListaPartidas[CPartida].NombreConcepto;
        this.FEstadoCobro.ListaPartidas[CPartida].PctjeDsctoPpagCargo = this.ListaPartidas[CPartida].PctjeDsctoPpagCargo;
        this.FEstadoCobro.ListaPartidas[CPartida].Persistor = this.ListaPartidas[CPartida].Persistor;
        this.FEstadoCobro.ListaPartidas[CPartida].SaldoCargo = this.ListaPartidas[CPartida].SaldoCargo;
        this.FEstadoCobro.ListaPartidas[CPartida].TienePlazos = this.ListaPartidas[CPartida].TienePlazos;
        this.FEstadoCobro.ListaPartidas[CPartida].TipoImpte = this.ListaPartidas[CPartida].TipoImpte;
      }
      this.FEstadoCobro.SaldoPorAcreditar = this.SaldoPorAcreditar;
      // Cliente and Concepto are assigned as references, so changes made inside those objects
      // later are not undone by RecuperarEstado.
      this.FEstadoCobro.Cliente = this.Cliente;
      this.FEstadoCobro.CobradorId = this.CobradorId;
      this.FEstadoCobro.Concepto = this.Concepto;
      this.FEstadoCobro.Descripcion = this.Descripcion;
      this.FEstadoCobro.EsModificado = this.EsModificado;
      this.FEstadoCobro.EsNuevo = this.EsNuevo;
      this.FEstadoCobro.Estatus = this.Estatus;
      this.FEstadoCobro.Fecha = this.Fecha;
      this.FEstadoCobro.FechaAplicacion = this.FechaAplicacion;
      this.FEstadoCobro.Folio = this.Folio;
      // Only the payment method's Id is copied; the snapshot reloads the rest from storage.
      this.FEstadoCobro.FormaCobroCC.Id = this.FormaCobroCC.Id;
      this.FEstadoCobro.FormaCobroCC.Recuperar(true);
      this.FEstadoCobro.Id = this.Id;
      this.FEstadoCobro.Importe = this.Importe;
      this.FEstadoCobro.SaldoPorAcreditar = this.SaldoPorAcreditar;
      this.FEstadoCobro.Naturaleza = this.Naturaleza;
      this.FEstadoCobro.Persistor = this.Persistor;
      this.FEstadoCobro.Referencia = this.Referencia;
      this.FEstadoCobro.TipoCambio = this.TipoCambio;
    }

    public void RecuperarImporteMonedaCliente()
    {
    }

    /// <summary>
    /// Recupera el estado del cobro.
    /// </summary>
    public override void RecuperarEstado()
    {
      // Without a snapshot from GuardarEstado, the current state is left as is.
      if (this.FEstadoCobro == null)
      {
        return;
      }

      // Partidas are rebuilt as new objects from the snapshot's copies, not taken from the
      // snapshot list itself.
      this.ListaPartidas.Clear();
      for (int CPartida = 0; CPartida < this.FEstadoCobro.ListaPartidas.Count; CPartida++)
      {
        this.ListaPartidas.Add(new TmspBoCobroPartida(this));
        this.ListaPartidas[CPartida].FechaVencimientoCargo = this.FEstadoCobro.ListaPartidas[CPartida].FechaVencimientoCargo;
        this.ListaPartidas[CPartida].CargoId = this.FEstadoCobro.ListaPartidas[CPartida].CargoId;
        this.ListaPartidas[CPartida].Cobro = this.FEstadoCobro.ListaPartidas[CPartida].Cobro;
        this.ListaPartidas[CPartida].DsctoAplicado = this.FEstadoCobro.ListaPartidas[CPartida].DsctoAplicado;
        this.ListaPartidas[CPartida].EsModificado = this.FEstadoCobro.ListaPartidas[CPartida].EsModificado;
        this.ListaPartidas[CPartida].EsNuevo = this.FEstadoCobro.ListaPartidas[CPartida].EsNuevo;
        this.ListaPartidas[CPartida].FechaCargo = this.FEstadoCobro.ListaPartidas[CPartida].FechaCargo;
        this.ListaPartidas[CPartida].FechaDsctoCargo = this.FEstadoCobro.ListaPartidas[CPartida].FechaDsctoCargo;
        this.ListaPartidas[CPartida].Folio = this.FEstadoCobro.ListaPartidas[CPartida].Folio;
        this.ListaPartidas[CPartida].Id = this.FEstadoCobro.ListaPartidas[CPartida].Id;
        this.ListaPartidas[CPartida].ImporteAcreditado = this.FEstadoCobro.ListaPartidas[CPartida].ImporteAcreditado;
        this.ListaPartidas[CPartida].NombreConcepto = this.FEstadoCobro.ListaPartidas[CPartida].NombreConcepto;
        this.ListaPartidas[CPartida].PctjeDsctoPpagCargo = this.FEstadoCobro.ListaPartidas[CPartida].PctjeDsctoPpagCargo;
        this.ListaPartidas[CPartida].Persistor = this.FEstadoCobro.ListaPartidas[CPartida].Persistor;
        this.ListaPartidas[CPartida].SaldoCargo = this.FEstadoCobro.ListaPartidas[CPartida].SaldoCargo;
        this.ListaPartidas[CPartida].TienePlazos = this.FEstadoCobro.ListaPartidas[CPartida].TienePlazos;
        this.ListaPartidas[CPartida].TipoImpte = this.FEstadoCobro.ListaPartidas[CPartida].TipoImpte;
      }
      this.SaldoPorAcreditar = this.FEstadoCobro.SaldoPorAcreditar;
      this.Cliente = this.FEstadoCobro.Cliente;
      this.CobradorId = this.FEstadoCobro.CobradorId;
      this.Concepto = this.FEstadoCobro.Concepto;
      this.Descripcion = this.FEstadoCobro.Descripcion;
      this.EsModificado = this.FEstadoCobro.EsModificado;
      this.EsNuevo = this.FEstadoCobro.EsNuevo;
      this.Estatus = this.FEstadoCobro.Estatus;
      this.Fecha = this.FEstadoCobro.Fecha;
      this.FechaAplicacion = this.FEstadoCobro.FechaAplicacion;
      this.Folio = this.FEstadoCobro.Folio;
      // The payment method is reloaded from storage by Id, not copied.
      this.FormaCobroCC.Id = this.FEstadoCobro.FormaCobroCC.Id;
      this.FormaCobroCC.Recuperar(true);
      this.Id = this.FEstadoCobro.Id;
      this.Importe = this.FEstadoCobro.Importe;
      this.SaldoPorAcreditar = this.FEstadoCobro.SaldoPorAcreditar;
      this.Naturaleza = this.FEstadoCobro.Naturaleza;
      this.Persistor = this.FEstadoCobro.Persistor;
      this.Referencia = this.FEstadoCobro.Referencia;
      this.TipoCambio = this.FEstadoCobro.TipoCambio;
    }

    /// <summary>
    /// Inicializa el estado.
    /// </summary>
    public override void InicializarEstado()
    {
      // Drops the snapshot, so a later RecuperarEstado has nothing to restore.
      this.FEstadoCobro = null;
    }

    /// <summary>
    /// Actualiza el campo de Descripción de la tabla de cobros de clientes.
    /// </summary>
    public void ActualizarDescripcion()
    {
      ((TmspPersistorCobro)this.Persistor).ActualizarDescripcion();
    }

    /// <summary>
    /// Actualiza los campos de Correo Enviado, Fecha de solicitud envío y Correos de envío.
    /// </summary>
    public void ActualizarDatosEnvio()
    {
      ((TmspPersistorCobro)Persistor).ActualizarDatosEnvio();
    }

    /// <summary>
    /// Actualiza la columna de importe en la moneda del cliente.
    /// </summary>
    public void ConvertirImporte()
    {
      ((TmspPersistorCobro)Persistor).ConvertirImporte();
    }
  }
}
