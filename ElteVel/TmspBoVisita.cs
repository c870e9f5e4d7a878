/*
 * A sales visit object: it holds the visit's client, times, status and ineffective-visit reason,
 * plus two in-memory DataTables that list the orders and collections taken. AnadirPedido and
 * AnadirCobro fill those tables. The Total* getters and GetDocumentos read them, and ValidarDatos
 * and ValidarEliminacion test them. Guardar first reloads the embedded objects, then validates,
 * then hands the object to its TmspPersistorVisita. Each business-rule failure carries a numeric
 * code that RedactarError turns into a user message. The constructor must create the embedded
 * objects before Inicializar runs, because Inicializar resets them.
 */
using System;
using System.Data;
using System.Text;
using BrilalinComun;
using ObdeBex;
using LanraDor;

namespace ElteVel
{
    /// <summary>
    /// Define un objeto de tipo visita.
    /// </summary>
    public class TmspBoVisita: TmspObjetoDeNegocio
    {
        
        #region Miembros privados
        
        /// <summary>
        /// Fallback net total of the orders; TotalImportePedidos returns it only while
        /// DataTablePedidos has no rows.
        /// </summary>
        private decimal FTotalImportePedidos;

        /// <summary>
        /// Fallback order total with taxes; returned only while DataTablePedidos is empty.
        /// </summary>
        private decimal FTotalImportePedidosConImp;

        /// <summary>
        /// Fallback collections total; returned only while DataTableCobros is empty.
        /// </summary>
        private decimal FTotalImporteCobros;

        private DateTime FFechaHoraFinal;

        /// <summary>
        /// Embedded client. CrearObjetosEmbebidos creates it, Inicializar resets it, and
        /// RecuperarObjetosEmbebidos reloads it on every Guardar.
        /// </summary>
        private ObdeBex.TmspBoCliente FCliente;

        private TmspBoDatosClienteNuevo FDatosClienteNuevo;

        private TmspBoResumenDeActividadesVisita FResumenDeActividades;

        private string FObservaciones;

        /// <summary>
        /// An Id of 0 means no reason is chosen. ValidarDatos rejects that for an ineffective
        /// visit, and Guardar uses it to decide whether an "L" visit has any data.
        /// </summary>
        private TmspBoRazonVisInef FRazonVisInef;

        private int FOrdenEjecucion;

        /// <summary>
        /// Inicializar sets this to the year-1900 default value.
        /// </summary>
        private DateTime FFechaPlaneada;

        /// <summary>
        /// Status code; Inicializar sets "P". The value "L" relaxes the date-order and
        /// must-have-documents rules in ValidarDatos, and lets Guardar skip an empty visit.
        /// </summary>
        private string FEstatus;

        /// <summary>
        /// When true, ValidarDatos requires a reason, and it skips the new-client checks and the
        /// must-have-documents rule.
        /// </summary>
        private bool FInefectiva;
		
		#endregion
        
        #region Miembros públicos

        #region Propiedades

        /// <summary>
        /// Monto total importe neto de los pedidos de visita.
        /// </summary>
        public decimal TotalImportePedidos
        {
            get
            {
                // While the table is empty the stored value is returned. Once rows exist, the
                // setter's value is ignored and the sum is recomputed on every read.
                if(DataTablePedidos.Rows.Count == 0)
                    return FTotalImportePedidos;
                decimal aTotal = 0;
                for(int i=0; i < DataTablePedidos.Rows.Count; i++)
                {
                    // Each order's net amount is converted with its own exchange rate. TIPO_CAMBIO
                    // is a string column, hence the parse. Example: rows (100, rate 1) and (50,
                    // rate 20) give 100 + 1000 = 1100.
                    aTotal += TmspOpcion.OpcStrToDecimal(DataTablePedidos.Rows[i]["IMPORTE_NETO"].ToString()) *
                              TmspOpcion.OpcStrToDecimal(DataTablePedidos.Rows[i]["TIPO_CAMBIO"].ToString());
                }
                return aTotal;
            }
            set
            {
                FTotalImportePedidos = value;
            }
        }

        /// <summary>
        /// Monto total importe con impuestos de los pedidos de visita.
        /// </summary>
        public decimal TotalImportePedidosConImp
        {
            get
            {
                if(DataTablePedidos.Rows.Count == 0)
                    return FTotalImportePedidosConImp;
                decimal aTotal = 0;
                for(int i=0; i < DataTablePedidos.Rows.Count; i++)
                {
                    // Same calculation as the net total, but using IMPORTE, which AnadirPedido
                    // fills with the order's TotalAPagar. ValidarSaldosVencidos and
                    // ValidarLimiteCredito both depend on this total.
                    aTotal += TmspOpcion.OpcStrToDecimal(DataTablePedidos.Rows[i]["IMPORTE"].ToString()) *
                              TmspOpcion.OpcStrToDecimal(DataTablePedidos.Rows[i]["TIPO_CAMBIO"].ToString());
                }
                return aTotal;
            }
            set
            {
                FTotalImportePedidosConImp = value;
            }
        }

        /// <summary>
        /// Monto total importe de los cobros de visita.
        /// </summary>
        public decimal TotalImporteCobros
        {
            get
            {
                // An empty table returns the stored value, so a value set by the setter stays
                // visible until the first collection is added.
                if(DataTableCobros.Rows.Count == 0)
                    return FTotalImporteCobros;
                decimal aTotal = 0;
                for(int i=0; i<DataTableCobros.Rows.Count; i++)
                {
                    // Collections have no per-row exchange rate, so their amounts are summed first
                    // and converted once.
                    aTotal+=TmspOpcion.OpcStrToDecimal(DataTableCobros.Rows[i]["IMPORTE"].ToString());
                }
                // If the client's currency is not local, the sum is multiplied by that currency's
                // rate at the current server date and time, so the result can change between
                // reads. Example: 200 at rate 17.5 gives 3500.
                if(!FCliente.Moneda.EsMonedaLocal) {
                    aTotal = aTotal*FCliente.Moneda.GetTipoCambio(TmspInfoServerBd.GetFechaHoraServer());
                }
                return aTotal;
            }
            set
            {
                FTotalImporteCobros = value;
            }
        }
        
        /// <summary>
        /// Fecha y hora inicial de la visita.
        /// </summary>
        public DateTime FechaHoraInicial { get; set; }

        /// <summary>
        /// Fecha y hora final de la visita.
        /// </summary>
        public DateTime FechaHoraFinal
        {
            get { return FFechaHoraFinal; }
            set
            {
                // Only a real change marks the object modified and raises the notification;
                // assigning the same instant again does nothing.
                if(value!=FFechaHoraFinal)
                {
                    FFechaHoraFinal = value;
                    EsModificado = true;
                    FirePropertyChangedNotification("FechaHoraFinal");
                }
            }
        }

        /// <summary>
        /// Cliente de la visita.
        /// </summary>
        public ObdeBex.TmspBoCliente Cliente
        {
            get { return FCliente; }
            set
            {
                // Clients are compared by Id. Assigning a different instance with the same Id
                // keeps the current one and raises nothing. Any assignment where either side is
                // null always replaces and notifies.
                if(FCliente == null || value == null || value.Id!=FCliente.Id)
                {
                    FCliente = value;
                    EsModificado = true;
                    FirePropertyChangedNotification("Cliente");
                }
            }
        }

        /// <summary>
        /// Datos del cliente nuevo.
        /// </summary>
        public TmspBoDatosClienteNuevo DatosClienteNuevo
        {
            get { return FDatosClienteNuevo; }
            set
            {
                // Unlike most setters this one has no equality check, so every assignment marks
                // the object modified and notifies.
                FDatosClienteNuevo = value;
                EsModificado = true;
                FirePropertyChangedNotification("DatosClienteNuevo");
            }
        }

        /// <summary>
        /// Resumen de actividades realizadas durante la visita.
        /// </summary>
        public TmspBoResumenDeActividadesVisita ResumenDeActividades
        {
            get { return FResumenDeActividades; }
            set
            {
                // Assigned unconditionally, like DatosClienteNuevo, so even the same instance
                // raises a notification.
                FResumenDeActividades = value;
                EsModificado = true;
                FirePropertyChangedNotification("ResumenDeActividades");
            }
        }

        /// <summary>
        /// Observaciones a la visita.
        /// </summary>
        public string Observaciones
        {
            get { return FObservaciones; }
            set
            {
                if(value!=FObservaciones)
                {
                    FObservaciones = value;
                    EsModificado = true;
                    FirePropertyChangedNotification("Observaciones");
                }
            }
        }

        /// <summary>
        /// Razón de visita inefectiva.
        /// </summary>
        public TmspBoRazonVisInef RazonVisInef
        {
            get { return FRazonVisInef; }
            set
            {
                // Compared by Id, with the same null handling as Cliente.
                if(FRazonVisInef == null || value == null || value.Id != FRazonVisInef.Id)
                {
                    FRazonVisInef = value;
                    EsModificado = true;
                    FirePropertyChangedNotification("RazonVisInef");
                }
            }
        }

        /// <summary>
        /// Tabla de los pedidos tomados durante la visita.
        /// </summary>
        public DataTable DataTablePedidos { get; set; }

        /// <summary>
        /// Tabla de los cobros cobrados durante la visita.
        /// </summary>
        public DataTable DataTableCobros { get; set; }
		
        /// <summary>
        /// Agente de la visita.
        /// </summary>
        public TmspBoAgente Agente { get; set; }

        /// <summary>
        /// Orden de la visita en la ruta.
        /// </summary>
        public int OrdenEjecucion
        {
            get { return FOrdenEjecucion; }
            set
            {
                // The order within the route only counts as changed when the number differs.
                if(value != FOrdenEjecucion)
                {
                    FOrdenEjecucion = value;
                    EsModificado = true;
                    FirePropertyChangedNotification("OrdenEjecucion");
                }
            }
        }

        /// <summary>
        /// Fecha planeada para la visita.
        /// </summary>
        public DateTime FechaPlaneada
        {
            get { return FFechaPlaneada; }
            set
            {
                if(value != FFechaPlaneada)
                {
                    FFechaPlaneada = value;
                    EsModificado = true;
                    FirePropertyChangedNotification("FechaPlaneada");
                }
            }
        }

        /// <summary>
        /// Estatus de la visita.
        /// </summary>
        public string Estatus
        {
            get { return FEstatus; }
            set
            {
                // Status strings are compared by value with exact casing, so "l" would not count
                // as "L" elsewhere in this class.
                if(value != FEstatus)
                {
                    FEstatus = value;
                    EsModificado = true;
                    FirePropertyChangedNotification("Estatus");
                }
            }
        }

        /// <summary>
        /// Indica si la visita es inefectiva.
        /// </summary>
        public bool Inefectiva
        {
            get { return FInefectiva; }
            set
            {
                if(value != FInefectiva)
                {
                    FInefectiva = value;
                    EsModificado = true;
                    FirePropertyChangedNotification("Inefectiva");
                }
            }
        }
        
        #endregion

        #region Constructores
        
        /// <summary>
        /// Crea e inicializa una nueva instancia de la clase TmspBoVisita.
        /// </summary>
        public TmspBoVisita() 
        {
            // Creación del objeto persistor.
            Persistor = new TmspPersistorVisita(this);

            // Descripciones.
            FDescripcionSingular = "visita";
            FDescripcionPlural = "visitas";

            // Género
            FGenero = TmspCommon.TmspNaturalezaType.Masculino;

        	// Must run before Inicializar below, which calls Inicializar on the client, activities
        	// summary and reason created here.
        	CrearObjetosEmbebidos();

            // Both tables must exist before any Total* getter or validation runs, since those read
            // Rows.Count. Columns without an explicit DataType hold strings, so TIPO_CAMBIO and
            // ES_MONEDA_LOCAL are stored as text and parsed on read; IMPORTE and IMPORTE_NETO are
            // decimal.
            DataTablePedidos = new DataTable();
            DataTablePedidos.Columns.Add("ID");
            DataTablePedidos.Columns.Add("FOLIO");
            DataTablePedidos.Columns.Add("IMPORTE");
            DataTablePedidos.Columns["IMPORTE"].DataType = typeof(decimal);
            DataTablePedidos.Columns.Add("TIPO_CAMBIO");
            DataTablePedidos.Columns.Add("IMPORTE_NETO");
            DataTablePedidos.Columns["IMPORTE_NETO"].DataType = typeof(decimal);
            DataTablePedidos.Columns.Add("MONEDA");
            // Holds "S" or "N" as written by AnadirPedido; GetDocumentos reads it back with
            // OpcStrToBool.
            DataTablePedidos.Columns.Add("ES_MONEDA_LOCAL");

            // The collections table has no exchange-rate or currency column, so TotalImporteCobros
            // and GetDocumentos take the currency from the client.
            DataTableCobros = new DataTable();
            DataTableCobros.Columns.Add("ID");
            DataTableCobros.Columns.Add("FOLIO");
            DataTableCobros.Columns.Add("IMPORTE");
            DataTableCobros.Columns["IMPORTE"].DataType = typeof(decimal);
            // GetDocumentos uses ESTATUS to decide whether a collection's folio is shown.
            DataTableCobros.Columns.Add("ESTATUS");

            FTotalImporteCobros = 0;
            FTotalImportePedidos = 0;

        	// Inicializar is virtual, so a subclass override runs here, before that subclass's own
        	// constructor body.
        	Inicializar();
        }
        
        #endregion

        #region Métodos

        /// <summary>
        /// Generea el ticket de la visita.
        /// </summary>
        /// <param name="AFilePath">Nombre del archivo destino.</param>
        public void GuardarVisitaATicket(string AFilePath)
        {
            ((TmspPersistorVisita) Persistor).GuardarVisitaATicket(AFilePath);
        }

        /// <summary>
        /// Asigna los valores iniciales por default a los miembros de la clase.
        /// </summary>
        public override void Inicializar()
        {
            // TmspObjetoDeNegocio
            base.Inicializar();

            // Start and end both take the server clock, in two separate calls, so the end is never
            // earlier than the start and the date-order check in ValidarDatos passes by default.
            FechaHoraInicial = TmspInfoServerBd.GetFechaHoraServer();
            FFechaHoraFinal = TmspInfoServerBd.GetFechaHoraServer();
            FCliente.Inicializar();
            FResumenDeActividades.Inicializar();
            FFechaPlaneada = new DateTime(1900,1,1);
            // "P" is the initial status; only "L" changes validation and saving.
            FEstatus = "P";
            FOrdenEjecucion = 0;
            FObservaciones="";
            FRazonVisInef.Inicializar();
            FInefectiva = false;
        }

        /// <summary>
        /// Crea los objetos embebidos.
        /// </summary>
        public override void CrearObjetosEmbebidos()
        {
            // Fresh instances replace any existing ones, so references obtained earlier from the
            // properties no longer belong to this visit.
            FCliente = new ObdeBex.TmspBoCliente();
            FDatosClienteNuevo = new TmspBoDatosClienteNuevo();
            FResumenDeActividades = new TmspBoResumenDeActividadesVisita();
            FRazonVisInef = new TmspBoRazonVisInef();
            Agente = new TmspBoAgente();
        }

        /// <summary>
        /// Recupera los objetos embebidos de la visita.
        /// </summary>
        public override void RecuperarObjetosEmbebidos()
        {
            // With Id 0 the new-client data is neither keyed to the visit nor reloaded. An object
            // with pending edits (EsModificado) is not reloaded either, so unsaved new-client data
            // survives the reload that Guardar does before validating.
            if (Id != 0) 
            { 
                FDatosClienteNuevo.Id = Id; 
                if (!FDatosClienteNuevo.EsModificado)
                {
                    FDatosClienteNuevo.Recuperar();
                }
            }
            // The client is reloaded before the summary because its EsClienteNuevo flag selects
            // which kind of summary is loaded next.
            FCliente.Recuperar();
            FRazonVisInef.Recuperar();
            FResumenDeActividades.EsResumenDeClienteNuevo = FCliente.EsClienteNuevo;
            // The summary is keyed by the visit's own Id.
            FResumenDeActividades.Id = Id;
            FResumenDeActividades.Recuperar();
            Agente.Recuperar();
        }

        /// <summary>
        /// Elimina la visita de la base de datos.
        /// </summary>
        public override void Eliminar()
        {
            try
            {
                // Validation runs first, so a visit with orders, collections or a negative Id is
                // not passed to the persistor.
                ValidarEliminacion();
                Persistor.Eliminar();
            }
            catch (TmspException e)
            {
                // The message is rewritten for the "eliminar" action, then the same exception is
                // rethrown with its original stack.
                this.RedactarError(e, "eliminar");
                throw;
            }
        }

        /// <summary>
        /// Valida los datos antes de guardar.
        /// </summary>
        public override void ValidarDatos()
        {
            try
            {
                // An end earlier than the start is rejected with code 2 unless the status is "L".
                if (this.FFechaHoraFinal < this.FechaHoraInicial && FEstatus != "L")
                {
                    throw new TmspExceptionReglaNegocio(2, "Visita.FechaHoraFinal");
                }
                // An ineffective visit must carry a reason with a non-zero Id (code 8).
                if (this.FInefectiva && this.FRazonVisInef.Id == 0)
                {
                    throw new TmspExceptionReglaNegocio(8, "Visita.RazonVisInef");
                }
                // Outside status "L", an effective visit with neither orders nor collections is
                // rejected with code 9.
                if (FEstatus != "L" && !this.FInefectiva && this.DataTableCobros.Rows.Count == 0 && this.DataTablePedidos.Rows.Count == 0)
                {
                    throw new TmspExceptionReglaNegocio(9, "Visita.RazonVisInef");
                }
                // New-client fields are required only for effective visits. They are checked in
                // the order name, RFC/CURP, street, city, phone, so only the first blank field
                // (after Trim) is reported.
                if (Cliente.EsClienteNuevo && !this.Inefectiva)
                {
                    if (DatosClienteNuevo.Nombre.Trim() == string.Empty)
                    {
                        throw new TmspExceptionReglaNegocio(3, "Visita.ClienteNuevo.Nombre");
                    }
                    if (DatosClienteNuevo.RfcCurp.Trim() == string.Empty)
                    {
                        throw new TmspExceptionReglaNegocio(7, "Visita.ClienteNuevo.RFC");
                    }
                    if (DatosClienteNuevo.Calle.Trim() == string.Empty)
                    {
                        throw new TmspExceptionReglaNegocio(4, "Visita.ClienteNuevo.Calle");
                    }
                    if (DatosClienteNuevo.Ciudad.Trim() == string.Empty)
                    {
                        throw new TmspExceptionReglaNegocio(5, "Visita.ClienteNuevo.Ciudad");
                    }
                    if (DatosClienteNuevo.Telefono.Trim() == string.Empty)
                    {
                        throw new TmspExceptionReglaNegocio(6, "Visita.ClienteNuevo.Telefono");
                    }
                }

                // The balance and credit checks run last, only after every simple rule has passed;
                // each one loads the company preferences itself.
                ValidarSaldosVencidos();
                ValidarLimiteCredito();
            }
            catch (TmspExceptionReglaNegocio e)
            {
                // Codes 10 and 11 keep the detailed message built by the checks; every other code
                // is given a fixed text by RedactarError.
                this.RedactarError(e, "Validar");
                throw;
            }
        }

        /// <summary>
        /// Valida los saldos vencidos del cliente.
        /// </summary>
        private void ValidarSaldosVencidos()
        {
            // Se recuperan las preferencias de empresa.
            TmspBoPreferenciasEmpresa bo = new TmspBoPreferenciasEmpresa();
            // Preferences are read from storage on each call; nothing is cached between
            // validations.
            bo.Recuperar();

            // Si la organización verifica saldos vencidos.	
            if (bo.VerificaSaldosVencidos)
            {
                // Si hay pedidos en la visita.
                if (TotalImportePedidosConImp > 0)
                {
                    // Se calcula el saldo de cargos vencidos.
                    var aCalcSaldoCliente = new TmspSaldoDeCargos(Cliente);

                    // The cutoff is the server date at midnight minus the configured number of
                    // days. Example: 30 days from day D at 14:30 gives day D−30 at 00:00. This
                    // becomes TmspSaldoDeCargos.FechaFin, and any charge it counts (NumCargos > 0)
                    // blocks the save.
                    var fechaTemp = TmspInfoServerBd.GetFechaHoraServer();
                    fechaTemp = fechaTemp.Date;
                    aCalcSaldoCliente.FechaFin = fechaTemp.Subtract(new TimeSpan(bo.DiasDeAtrasoSaldosVencidos, 0, 0, 0));
                    aCalcSaldoCliente.CalculaSaldoCargos();

                    // Se valida
                    if (aCalcSaldoCliente.NumCargos > 0)
                    {
                        var mensajeError = new StringBuilder();
                        mensajeError.AppendLine("No es posible guardar la visita con ");
                        // Singular or plural wording depends on the number of order rows.
                        if (DataTablePedidos.Rows.Count == 1)
                        {
							mensajeError.AppendLine("este pedido. ");
                        }
                        else
                        {
                            mensajeError.AppendLine("estos pedidos. ");
                        }
						mensajeError.AppendLine("Cliente suspendido de ventas. El cliente tiene un vencimiento ");
						mensajeError.AppendLine("con un atraso mayor a ");
						// "###,##0" adds group separators, so 1500 prints as 1,500 under a culture
						// that groups with commas. AppendLine puts each fragment on its own line.
						mensajeError.AppendLine(
							bo.DiasDeAtrasoSaldosVencidos.ToString("###,##0"));
						mensajeError.AppendLine(bo.DiasDeAtrasoSaldosVencidos == 1
							                       ? " día."
							                       : " días.");

                        // Code 10 is thrown with a ready-made message, which RedactarError leaves
                        // untouched.
                        throw new TmspExceptionReglaNegocio(
                            mensajeError.ToString(), 
                            10,
                            "Visita.SaldosVencidos");
                    }
                }
            }
        }

        /// <summary>
        /// Valida el límite de crédito del cliente.
        /// </summary>
        private void ValidarLimiteCredito()
        {
            // Se recuperan las preferencias de empresa.
            TmspBoPreferenciasEmpresa bo = new TmspBoPreferenciasEmpresa();
            // Besides the preference, the check needs a credit limit above 0 and orders with a
            // positive total; a client whose limit is 0 or less is not checked at all.
            bo.Recuperar();

            // Si la organización verifica crédito.	
            if (bo.VerificarLimiteCredito && Cliente.LimiteCredito > 0 && TotalImportePedidosConImp > 0)
            {
                // Se recupera la instancia de resumen de actividades del cliente.
                var resumenDeActividades = Cliente.ResumenDeActividades;

                // Se obtiene el saldo del cliente.
                decimal saldoDelCliente = resumenDeActividades.ClienteSaldo;

                // Se recupera el monto de por acreditar del cliente (monto que se descontará del cobro).
                var saldoPorAcreditar = new TmspClienteSaldoPorAcreditar() {ClienteId = Cliente.Id};
                // ObtenerDatos loads the pending-credit amount for the client Id set in the
                // initializer.
                saldoPorAcreditar.ObtenerDatos();
                var montoPorAcreditarCliente = saldoPorAcreditar.Monto;

                // Se obtiene el importe con impuestos del pedido.
                var importeConImp = TotalImportePedidosConImp;

                // Se calcula el importe excedido. Se resta el monto por acreditar al saldo del cliente porque el monto por acreditar se 
                // descontará al momento del cobro.
                decimal importeExcedido = saldoDelCliente - montoPorAcreditarCliente + importeConImp - Cliente.LimiteCredito;

                // Example: balance 8000, pending credit 1000, sale 4000, limit 10000 gives 8000 −
                // 1000 + 4000 − 10000 = 1000 > 0, so the save is blocked. An excess of exactly 0
                // is allowed.
                if (importeExcedido > 0 )
                {
                    // Mensaje de error para control de impresión.
                    var mensajeError = new StringBuilder();
                    mensajeError.AppendLine("No es posible guardar la visita con ");
                    if (DataTablePedidos.Rows.Count == 1)
                    {
						mensajeError.AppendLine("este pedido. ");
                    }
                    else
                    {
						mensajeError.AppendLine("estos pedidos. ");
                    }
					mensajeError.AppendLine("Cliente suspendido de ventas.");
					mensajeError.AppendLine("El cliente tiene su límite de crédito excedido.");
                    // "C" formats with the current culture's currency. The Saldo line shows the
                    // balance before pending credit is subtracted, so the printed lines need not
                    // add up to Excede.
                    mensajeError.AppendLine("   Saldo: " + saldoDelCliente.ToString("C"));
                    mensajeError.AppendLine("   Venta: " + importeConImp.ToString("C"));
                    mensajeError.AppendLine("   Crédito: " + Cliente.LimiteCredito.ToString("C"));
                    mensajeError.AppendLine("   Excede: " + importeExcedido.ToString("C"));

                    // Code 11, like code 10, keeps this message through RedactarError.
                    throw new TmspExceptionReglaNegocio(
                        mensajeError.ToString(),
                        11,
                        "Visita.LimiteCredito");
                }
            }
        }

        /// <summary>
        /// Valida si la visita puede ser eliminada.
        /// </summary>
        public override void ValidarEliminacion()
        {
            try
            {
                // Si tiene pedidos asociados.
                if (DataTablePedidos.Rows.Count > 0)
                {
                    // Order rows are checked before collection rows, so a visit with both reports
                    // code 1000. Codes 1000 to 1002 map to texts in RedactarError.
                    throw new TmspExceptionReglaNegocio(1000, "ValidarEliminacion.Pedidos asociados");
                }

                // Si tiene cobros asociados.
                if (DataTableCobros.Rows.Count > 0)
                {
                    throw new TmspExceptionReglaNegocio(1001, "ValidarEliminacion.Cobros asociados");
                }

                // Si es una visita planeada.
                if (Id < 0)
                {
                    // A negative Id blocks deletion with code 1002, which the message describes as
                    // a planned visit.
                    throw new TmspExceptionReglaNegocio(1002, "ValidarEliminacion.Visita planeada");
                }
            }
            catch (TmspExceptionReglaNegocio e)
            {
                // The message is rewritten for this action and rethrown; Eliminar then catches the
                // same exception and rewrites it again for "eliminar".
                this.RedactarError(e, "ValidarEliminacion");
                throw;
            }
        }

        /// <summary>
        /// Recalcula los conteos del resumen de actividades.
        /// </summary>
        public void RecalcularResumenDeActividades()
        {
            // Reloads the summary with the Id and new-client flag it already holds; unlike
            // RecuperarObjetosEmbebidos, it does not refresh them from the visit.
            FResumenDeActividades.Recuperar();
        }

        /// <summary>
        /// Redacta el mensaje de error de la excepción.
        /// </summary>
        /// <param name="AException">Excepción ocurrida.</param>
        /// <param name="AAccion">Acción que se intento ejecutar.</param>
        protected override void RedactarError(TmspException AException, string AAccion)
        {
        	// Types are compared exactly, so a subclass of these exception types matches none of
        	// the branches. Database errors take their text from
        	// TmspExceptionBaseDatosDescripcion.
        	if(AException.GetType() == typeof(TmspExceptionBaseDatos))
            {
                TmspExceptionBaseDatosDescripcion.AsignarMensajeDeExcepcion(AException as TmspExceptionBaseDatos, this,
                                                                            AAccion);
            }

            StringBuilder aMensajeBase;
            // A plain TmspException gets "No es posible <action> la visita." followed by its own
            // message on a new line.
            if (AException.GetType() == typeof(TmspException))
            {
                aMensajeBase = new StringBuilder();
				aMensajeBase.Append("No es posible ");
                aMensajeBase.Append(AAccion);
                aMensajeBase.Append(" la visita.");
                aMensajeBase.AppendLine();
                aMensajeBase.Append(AException.Message);

                AException.MessageBrilalin = aMensajeBase.ToString();
            }

            if (AException.GetType() == typeof(TmspExceptionReglaNegocio))
            {
                // Each business-rule code maps to a fixed text. Codes 10 and 11 already carry
                // their message, and any unlisted code gets a generic validation text.
                switch (AException.CodigoError)
                {
                    case 10:
                    case 11:
                        break;
                    case 0:
                        aMensajeBase = new StringBuilder();
                        aMensajeBase.Append("La fecha y hora inicial de la visita no han sido indicadas.");
                        AException.MessageBrilalin = aMensajeBase.ToString();
                        break;
                    case 1:
                        aMensajeBase = new StringBuilder();
                        aMensajeBase.Append("La fecha y hora final de la visita no han sido indicadas.");
                        AException.MessageBrilalin = aMensajeBase.ToString();
                        break;
                    case 2:
                        aMensajeBase = new StringBuilder();
                        aMensajeBase.Append("La fecha inicial de la visita es posterior a su fecha final.");
                        AException.MessageBrilalin = aMensajeBase.ToString();
                        break;
                    case 3:
                        aMensajeBase = new StringBuilder();
                        aMensajeBase.Append("El nombre del cliente nuevo no ha sido indicado.");
                        AException.MessageBrilalin = aMensajeBase.ToString();
                        break;
                    case 4:
                        aMensajeBase = new StringBuilder();
                        aMensajeBase.Append("La calle de la dirección del cliente nuevo no ha sido indicada.");
                        AException.MessageBrilalin = aMensajeBase.ToString();
                        break;
                    case 5:
                        aMensajeBase = new StringBuilder();
                        aMensajeBase.Append("La ciudad de la dirección del cliente nuevo no ha sido indicada.");
                        AException.MessageBrilalin = aMensajeBase.ToString();
                        break;
                    case 6:
                        aMensajeBase = new StringBuilder();
                        aMensajeBase.Append("El teléfono del cliente nuevo no ha sido indicado.");
                        AException.MessageBrilalin = aMensajeBase.ToString();
                        break;
                    case 7:
                        aMensajeBase = new StringBuilder();
                        aMensajeBase.Append("El R.F.C. del cliente nuevo no ha sido indicado.");
                        AException.MessageBrilalin = aMensajeBase.ToString();
                        break;
                    case 8:
                        aMensajeBase = new StringBuilder();
                        aMensajeBase.Append("La razón de visita inefectiva no ha sido indicada.");
                        AException.MessageBrilalin = aMensajeBase.ToString();
                        break;
                    case 9:
                        aMensajeBase = new StringBuilder();
                        aMensajeBase.Append(
                                "La visita debe tener pedidos, cobros o registrarse como inefectiva.");
                        AException.MessageBrilalin = aMensajeBase.ToString();
                        break;
                    case 1000:
                        aMensajeBase = new StringBuilder();
                        aMensajeBase.Append("La visita no puede ser eliminada.");
                        aMensajeBase.AppendLine();
                        aMensajeBase.Append("Elimine los pedidos asociados.");
                        AException.MessageBrilalin = aMensajeBase.ToString();
                        break;
                    case 1001:
                        aMensajeBase = new StringBuilder();
                        aMensajeBase.Append("La visita no puede ser eliminada.");
                        aMensajeBase.AppendLine();
                        aMensajeBase.Append("Elimine los cobros asociados.");
                        AException.MessageBrilalin = aMensajeBase.ToString();
                        break;
                    case 1002:
                        aMensajeBase = new StringBuilder();
                        aMensajeBase.Append("No es posible eliminar visitas planeadas.");
                        AException.MessageBrilalin = aMensajeBase.ToString();
                        break;
                    default:
                        aMensajeBase = new StringBuilder();
						aMensajeBase.Append("Error desconocido en validación.");
                        AException.MessageBrilalin = aMensajeBase.ToString();
                        break;
                }
            }
        }

        /// <summary>
        /// Records a link between the visit and a document of the given type and Id through the
        /// persistor. TmspException errors are reworded for the "guardar" action and rethrown.
        /// </summary>
        public void GuardarRelacion(string ATipoDocto, int ADoctoId)
        {
            try
            {
                ((TmspPersistorVisita)Persistor).GuardarRelacion(ATipoDocto, ADoctoId);
            }
            catch (TmspException e)
            {
                RedactarError(e, "guardar");
                throw;
            }
        }

        /// <summary>
        /// Obtiene la tabla de documentos (pedidos y cobros) de la visita.
        /// </summary>
        public DataTable GetDocumentos()
        {
            // The output lists orders first, then collections, each in table order. Only IMPORTE
            // is typed decimal.
            DataTable aDocumentosTable = new DataTable();
            aDocumentosTable.Columns.Add("ID");
            aDocumentosTable.Columns.Add("DESCR_DOC");
            aDocumentosTable.Columns.Add("FOLIO");
            aDocumentosTable.Columns.Add("IMPORTE");
            aDocumentosTable.Columns["IMPORTE"].DataType = typeof(decimal);
            aDocumentosTable.Columns.Add("MONEDA");

            for (int i = 0; i < DataTablePedidos.Rows.Count; i++)
            {
                aDocumentosTable.Rows.Add(aDocumentosTable.NewRow());
                aDocumentosTable.Rows[aDocumentosTable.Rows.Count - 1]["ID"] = DataTablePedidos.Rows[i]["ID"];
				aDocumentosTable.Rows[aDocumentosTable.Rows.Count - 1]["DESCR_DOC"] = "Pedido";
                aDocumentosTable.Rows[aDocumentosTable.Rows.Count - 1]["FOLIO"] = DataTablePedidos.Rows[i]["FOLIO"];
                // The order amount is copied as stored (with taxes, not converted). The currency
                // symbol is filled only for non-local currencies; local ones get an empty string.
                aDocumentosTable.Rows[aDocumentosTable.Rows.Count - 1]["IMPORTE"] = DataTablePedidos.Rows[i]["IMPORTE"];
                if (!TmspOpcion.OpcStrToBool(DataTablePedidos.Rows[i]["ES_MONEDA_LOCAL"].ToString()))
                {
                    aDocumentosTable.Rows[aDocumentosTable.Rows.Count - 1]["MONEDA"] = DataTablePedidos.Rows[i]["MONEDA"].ToString();
                }
                else
                {
                    aDocumentosTable.Rows[aDocumentosTable.Rows.Count - 1]["MONEDA"] = string.Empty;
                }
            }

            for (int i = 0; i < DataTableCobros.Rows.Count; i++)
            {
                aDocumentosTable.Rows.Add(aDocumentosTable.NewRow());
                aDocumentosTable.Rows[aDocumentosTable.Rows.Count - 1]["ID"] = DataTableCobros.Rows[i]["ID"];
				aDocumentosTable.Rows[aDocumentosTable.Rows.Count - 1]["DESCR_DOC"] = "Cobro";
                // A collection's folio is shown only when its ESTATUS is "N"; otherwise it is left
                // blank.
                if (DataTableCobros.Rows[i]["ESTATUS"].ToString() == "N")
                {
                    aDocumentosTable.Rows[aDocumentosTable.Rows.Count - 1]["FOLIO"] = DataTableCobros.Rows[i]["FOLIO"];
                }
                else
                {
                    aDocumentosTable.Rows[aDocumentosTable.Rows.Count - 1]["FOLIO"] = string.Empty;
                }
                aDocumentosTable.Rows[aDocumentosTable.Rows.Count - 1]["IMPORTE"] = DataTableCobros.Rows[i]["IMPORTE"];
                // Collections carry no currency of their own, so the client's currency symbol is
                // used for every collection row.
                if (!Cliente.Moneda.EsMonedaLocal)
                {
                    aDocumentosTable.Rows[aDocumentosTable.Rows.Count - 1]["MONEDA"] = Cliente.Moneda.Simbolo;
                }
                else
                {
                    aDocumentosTable.Rows[aDocumentosTable.Rows.Count - 1]["MONEDA"] = string.Empty;
                }
            }
            return aDocumentosTable;
        }

        /// <summary>
        /// Guarda la instancia en el repositorio designado por la capa de persistencia.
        /// </summary>
        public override void Guardar()
        {
            try
            {
                // Se guardan solo las visitas que tengan datos.
                if(Estatus == "L" && 
                    string.IsNullOrEmpty(Observaciones) && 
                    DataTablePedidos.Rows.Count==0 && 
                    DataTableCobros.Rows.Count==0 && 
                    RazonVisInef.Id == 0)
                {
                    // A status "L" visit with no observations, documents or reason returns
                    // silently. Nothing is reloaded, validated or stored, and the flags keep their
                    // values.
                    return;
                }

                // The reload comes before validation because ValidarDatos reads the reloaded
                // client's new-client flag and credit limit, the new-client data and the reason.
                RecuperarObjetosEmbebidos();
                ValidarDatos();
                Persistor.Guardar();
                // The flags are cleared only after the persistor succeeds, so a failed save leaves
                // the visit marked as new and modified.
                EsNuevo = false;
                EsModificado = false;
            }
            catch (TmspExceptionBaseDatos e)
            {
                // Only database exceptions are caught here. Business-rule exceptions from
                // ValidarDatos already carry their message and pass straight through.
                RedactarError(e, "guardar");
                throw;
            }
        }

        public void AnadirPedido(TmspBoPedido APedido)
        {
            // Any existing row with the same folio is removed first, so re-adding an edited order
            // replaces its row instead of adding a second one.
            RemoverPedido(APedido.Folio);

            DataTablePedidos.Rows.Add(DataTablePedidos.NewRow());
            DataTablePedidos.Rows[DataTablePedidos.Rows.Count-1]["ID"] = APedido.Id;
            DataTablePedidos.Rows[DataTablePedidos.Rows.Count - 1]["FOLIO"] = APedido.Folio;
            // IMPORTE receives the order's total to pay and IMPORTE_NETO its net amount; both are
            // later multiplied by TIPO_CAMBIO in the totals.
            DataTablePedidos.Rows[DataTablePedidos.Rows.Count - 1]["IMPORTE"] = APedido.TotalAPagar;
            DataTablePedidos.Rows[DataTablePedidos.Rows.Count - 1]["IMPORTE_NETO"] = APedido.ImporteNeto;
            DataTablePedidos.Rows[DataTablePedidos.Rows.Count - 1]["TIPO_CAMBIO"] = APedido.TipoCambio;
            DataTablePedidos.Rows[DataTablePedidos.Rows.Count - 1]["ES_MONEDA_LOCAL"] = APedido.Moneda.EsMonedaLocal ? "S" : "N";
            DataTablePedidos.Rows[DataTablePedidos.Rows.Count - 1]["MONEDA"] = APedido.Moneda.Simbolo;
        }

        public void RemoverPedido(string AFolioPedido)
        {
            for(int i=0; i<DataTablePedidos.Rows.Count;i++)
            {
                // Folios are compared as exact strings, with no trimming and case-sensitive.
                if(DataTablePedidos.Rows[i]["FOLIO"].ToString() == AFolioPedido)
                {
                    DataTablePedidos.Rows.RemoveAt(i);
                }
            }
        }

        public void AnadirCobro(TmspBoCobro ACobro)
        {
            // As with orders, an existing row with this folio is dropped before the new one is
            // appended.
            RemoverCobro(ACobro.Folio);

            DataTableCobros.Rows.Add(DataTableCobros.NewRow());
            DataTableCobros.Rows[DataTableCobros.Rows.Count - 1]["ID"] = ACobro.Id;
            DataTableCobros.Rows[DataTableCobros.Rows.Count - 1]["FOLIO"] = ACobro.Folio;
            DataTableCobros.Rows[DataTableCobros.Rows.Count - 1]["IMPORTE"] = ACobro.Importe;
            // ESTATUS is stored as given; GetDocumentos shows the folio only for "N".
            DataTableCobros.Rows[DataTableCobros.Rows.Count - 1]["ESTATUS"] = ACobro.Estatus;
        }

        public void RemoverCobro(string AFolioCobro)
        {
            for(int i=0; i<DataTableCobros.Rows.Count;i++)
            {
                if(DataTableCobros.Rows[i]["FOLIO"].ToString() == AFolioCobro)
                {
                    DataTableCobros.Rows.RemoveAt(i);
                }
            }
        }
        #endregion
        #endregion
    }
}
