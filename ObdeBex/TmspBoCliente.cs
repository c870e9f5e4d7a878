/*
 * Models a customer as a business object: the data it holds, its credit standing and its
 * addresses. A persistor reads and checks the stored data, and the class has no save of its own.
 * Each constructor sets up the persistor, the credit policy object and the company preferences,
 * then the embedded currency and activity summary, and only then calls Inicializar. Recuperar
 * loads the customer, and a full load also fills the embedded objects. CargarCargosyPlazos builds
 * the charge balance that SuspendidoVentas reads, so it has to run before that property is used.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using BrilalinComun;

namespace ObdeBex
{
    public class TmspBoCliente : TmspObjetoDeNegocio
    {
		//--------------------------------------------------------------
		//    CONSTANTES DE TEXTOS ADICIONALES A LANZAR EN ERRORES
		//--------------------------------------------------------------
        private const string cClienteExistenteNombre = "El nombre ya se encuentra registrado.";
        private const string cClienteExistenteRFC = "El RFC ya se encuentra registrado.";

        #region Campos y propiedades
        /// <summary>
        /// Only CargarCargosyPlazos assigns this in this class. Until it runs the field stays null,
        /// and SuspendidoVentas throws for any customer that is not the new-customer record.
        /// </summary>
        TmspSaldoDeCargos FSaldoCargos;
        public TmspSaldoDeCargos SaldoCargos { get { return this.FSaldoCargos; } }


        /// <summary>
        /// Every constructor assigns a TmspBoPreferenciasEmpresa here, separate from
        /// FBoPrefEmpresa. It supplies the credit rules read by SuspendidoVentas and
        /// CreditoDisponible, and the overdue allowance used by CargarCargosyPlazos.
        /// </summary>
        public BrilalinComun.ImspPoliticasCredito StrategyPoliticasCredito { get; set; }

        BrilalinComun.TmspBoPreferenciasEmpresa FBoPrefEmpresa;


        bool FEsClienteNuevo;
        public bool EsClienteNuevo { get { return this.FEsClienteNuevo; } }

        /// <summary>
        /// Each setter with a backing field in this region follows one pattern: store the value,
        /// mark the object modified, and raise a change notification under the property name.
        /// Auto-properties such as DireccionImp and Notas do neither.
        /// </summary>
        string FNombre;
        public string Nombre
        {
            get { return this.FNombre; }
            set
            {
                this.FNombre = value;
                EsModificado = true;
                this.FirePropertyChangedNotification("Nombre");
            }
        }

        string FContacto;
        public string Contacto
        {
            get { return this.FContacto; }
            set
            {
                this.FContacto = value;
                EsModificado = true;
                this.FirePropertyChangedNotification("Contacto");
            }
        }

        public string DireccionImp { get; set; }

        public string Notas { get; set; }

        public int CondPagoId { get; set; } 

        int FTipoId;
        public int TipoId
        {
            get { return this.FTipoId; }
            set
            {
                this.FTipoId = value;
                EsModificado = true;
                this.FirePropertyChangedNotification("TipoId");
            }
        }


        int FZonaId;
        public int ZonaId
        {
            get { return this.FZonaId; }
            set
            {
                this.FZonaId = value;
                EsModificado = true;
                this.FirePropertyChangedNotification("ZonaId");
            }
        }

        int FVendedorId;
        public int VendedorId
        {
            get { return this.FVendedorId; }
            set
            {
                this.FVendedorId = value;
                EsModificado = true;
                this.FirePropertyChangedNotification("VendedorId");
            }
        }

        decimal FLimiteCredito;
        public decimal LimiteCredito
        {
            get { return this.FLimiteCredito; }
            set
            {
                this.FLimiteCredito = value;
                EsModificado = true;
                this.FirePropertyChangedNotification("LimiteCredito");
            }
        }

        decimal FSaldoCliente;
        public decimal SaldoCliente
        {
            get { return this.FSaldoCliente; }
            set
            {
                this.FSaldoCliente = value;
                EsModificado = true;
                this.FirePropertyChangedNotification("SaldoCliente");
            }
        }

        /// <summary>
        /// The checks run in a fixed order and the first hit returns true. The new-customer record
        /// is never suspended. A status other than "A" suspends. Any overdue charge counted in
        /// FSaldoCargos suspends. Credit is checked last, and only for a nonzero limit: a limit of
        /// 5000 with 0 available suspends, while a limit of 0 skips the check.
        /// </summary>
        public bool SuspendidoVentas
        {
            get 
            {
                if (this.EsClienteNuevo)
                    return false;

                if (this.FSaldoCargos == null)
                    throw new TmspException("No se puede determinar si el cliente está suspendido de ventas. Recupere el cliente con LazyMode = false", 0, "TmspBoCliente");

                // Verifica Situación de Cliente (Activo)
                if (this.StrategyPoliticasCredito.VerificaSituacionCliente && this.SituacionCliente != "A")
                    return true;

                // Verifica saldos vencidos
                if (this.StrategyPoliticasCredito.VerificaSaldosVencidos && this.FSaldoCargos.NumCargos > 0)
                    return true;

                // Verifica crédito disponible... FLimiteCredito = 0 -> no tiene límite de crédito...
                if (this.StrategyPoliticasCredito.VerificarLimiteCredito && (this.FLimiteCredito != 0m) && (this.CreditoDisponible <= 0m))
                    return true;

                return false;
            }
        }

        BrilalinComun.TmspBoMoneda FMoneda;
        public BrilalinComun.TmspBoMoneda Moneda
        {
            get { return this.FMoneda; }
            set
            {
                this.FMoneda = value;
                EsModificado = true;
                this.FirePropertyChangedNotification("Moneda");
            }
        }

        TmspBoResumenDeActividadesCliente FResumenDeActividades;
        public TmspBoResumenDeActividadesCliente ResumenDeActividades
        {
            get { return this.FResumenDeActividades; }
            set
            {
                this.FResumenDeActividades = value;
                EsModificado = true;
                this.FirePropertyChangedNotification("ResumenDeActividades");
            }
        }

        bool FCobrarImpuestos;
        public bool CobrarImpuestos
        {
            get { return this.FCobrarImpuestos; }
            set
            {
                this.FCobrarImpuestos = value;
                EsModificado = true;
                this.FirePropertyChangedNotification("CobrarImpuestos");
            }

        }

        bool FRetieneImpuestos;
        public bool RetieneImpuestos
        {
            get { return this.FRetieneImpuestos; }
            set
            {
                this.FRetieneImpuestos = value;
                EsModificado = true;
                this.FirePropertyChangedNotification("RetieneImpuestos");
            }

        }

        /// <summary>
        /// With limit checking off, this returns a fixed constant and the activity summary is never
        /// read. With it on, the value comes from the summary, which is filled only by a full
        /// (non-lazy) Recuperar.
        /// </summary>
        public decimal CreditoDisponible
        {
            get
            {
                if (this.StrategyPoliticasCredito.VerificarLimiteCredito)
                    return this.ResumenDeActividades.ClienteCreditoDisponible;
                else
                    return 999999999999m;
            }
            
        }

        public string SituacionCliente { get; set; }

        SortedList<String, TmspPlazoSaldo> FListaPlazos;
        public SortedList<String, TmspPlazoSaldo> ListaPlazos { get { return this.FListaPlazos; } }

        public List<TmspBoCobroPartida> ListaCargos { get; set; }

        public bool CapturaCobros { get { return this.FBoPrefEmpresa.PermitirCapturarCobros; } }
        public bool CapturaPedidos { get { return this.FBoPrefEmpresa.PermitirCapturarPedidos; } }

        public int CobradorId { get; set; }

        public string Clave { get; set; }

        /// <summary>
        /// Joins the primary address's emails, each followed by "; ", then cuts off the final two
        /// characters. Entries A and B give "A; B; ", trimmed to "A; B". It returns an empty string
        /// when there is no primary address or it has no emails.
        /// </summary>
        public string EmailImp
        {
            get
            {
                TmspDireccionCliente wmspDirPrincipal = this.ObtenerDireccionPrincipal();

                if (wmspDirPrincipal != null && wmspDirPrincipal.Email.Count > 0)
                {
                    StringBuilder wmspEmailClie = new StringBuilder();
                    foreach (string wmspEmailDir in wmspDirPrincipal.Email)
                    {
                        wmspEmailClie.Append(wmspEmailDir + "; ");
                    }

                    return wmspEmailClie.ToString().Substring(0, wmspEmailClie.ToString().Length - 2);
                }
                else
                    return string.Empty;

            }
        }

        public List<TmspDireccionCliente> Direcciones { get; set; }

        #endregion

        #region Contructores
        /// <summary>
        /// Loads both preference objects right away with Recuperar(false), so creating a customer
        /// reads the company settings.
        /// </summary>
        public TmspBoCliente()
            : base()
        {
            Persistor = new TmspPersistorCliente(this);
            this.StrategyPoliticasCredito = new TmspBoPreferenciasEmpresa();
            ((TmspBoPreferenciasEmpresa)this.StrategyPoliticasCredito).Recuperar(false);
            this.FBoPrefEmpresa = new TmspBoPreferenciasEmpresa();
            this.FBoPrefEmpresa.Recuperar(false);

            //Metadata de clase
            this.FDescripcionSingular = "cliente";
            this.FDescripcionPlural = "clientes";
            this.FGenero = TmspCommon.TmspNaturalezaType.Femenina;
            this.ListaCargos = new List<TmspBoCobroPartida>();
            this.FListaPlazos = new SortedList<string, TmspPlazoSaldo>();
            // The embedded objects must exist before Inicializar, because Inicializar calls
            // Inicializar on the currency and the summary and would hit null otherwise.
            CrearObjetosEmbebidos();
            this.Inicializar();
        }

        /// <summary>
        /// Passes the database session on to the persistor, both preference objects and the
        /// embedded objects. This overload does not call Recuperar on the preferences.
        /// </summary>
        public TmspBoCliente(TmspSesionBD ASesion)
            : base()
        {
            Persistor = new TmspPersistorCliente(this, ASesion);
            this.StrategyPoliticasCredito = new TmspBoPreferenciasEmpresa(ASesion);
            this.FBoPrefEmpresa = new TmspBoPreferenciasEmpresa(ASesion);

            //Metadata de clase
            this.FDescripcionSingular = "cliente";
            this.FDescripcionPlural = "clientes";
            this.FGenero = TmspCommon.TmspNaturalezaType.Femenina;
            this.ListaCargos = new List<TmspBoCobroPartida>();
            this.FListaPlazos = new SortedList<string, TmspPlazoSaldo>();         
            CrearObjetosEspecSesion(ASesion);
            this.Inicializar();
        }

        /// <summary>
        /// Here the session name goes to the persistor through SetSesion, and each preference
        /// object is loaded right after it is built.
        /// </summary>
        public TmspBoCliente(string ASesion)
            : base()
        {
            Persistor = new TmspPersistorCliente(this);
            ((TmspPersistorCliente)Persistor).SetSesion(ASesion);
            this.StrategyPoliticasCredito = new TmspBoPreferenciasEmpresa(ASesion);
            ((TmspBoPreferenciasEmpresa)this.StrategyPoliticasCredito).Recuperar(false);
            this.FBoPrefEmpresa = new TmspBoPreferenciasEmpresa(ASesion);
            this.FBoPrefEmpresa.Recuperar(false);

            //Metadata de clase
            this.FDescripcionSingular = "cliente";
            this.FDescripcionPlural = "clientes";
            this.FGenero = TmspCommon.TmspNaturalezaType.Femenina;
            this.ListaCargos = new List<TmspBoCobroPartida>();
            this.FListaPlazos = new SortedList<string, TmspPlazoSaldo>();
            CrearObjetosEspecSesion(ASesion);
            this.Inicializar();
        }
        #endregion

        #region Métodos internos
        /// <summary>
        /// Assigns the backing fields directly, so none of these resets raises a change
        /// notification. Status "A" is the value SuspendidoVentas treats as active. Direcciones
        /// gets a new list instead of being cleared.
        /// </summary>
        public override void Inicializar()
        {
            base.Inicializar();
            this.FNombre = string.Empty;
            this.FEsClienteNuevo = false;
            this.FContacto = string.Empty;
            this.FNombre = string.Empty;
            this.FLimiteCredito = 0;
            this.FSaldoCliente = 0;
            this.FMoneda.Inicializar();
            this.FResumenDeActividades.Inicializar();
            this.FTipoId = 0;
            this.FZonaId = 0;
            this.FCobrarImpuestos = false;
            this.FRetieneImpuestos = false;
            this.DireccionImp = string.Empty;
            this.SituacionCliente = "A";
            this.CobradorId = 0;
            if (this.ListaCargos != null)
                this.ListaCargos.Clear();
            this.Clave = string.Empty;
            this.Notas = string.Empty;
            this.Direcciones = new List<TmspDireccionCliente>();
        }
        
        /// <summary>
        /// The summary is keyed by the customer's own Id. The currency is reloaded using whatever
        /// Id it already holds.
        /// </summary>
        public override void RecuperarObjetosEmbebidos()
        {
            this.FResumenDeActividades.Id = this.Id;
            this.FResumenDeActividades.Recuperar(false);

            this.FMoneda.Id = this.Moneda.Id;
            this.FMoneda.Recuperar(false);
        }

        /// <summary>
        /// Pending charges and due dates are read first, then the balance object is built over this
        /// customer. Its cutoff is the server's current date, at midnight, minus the policy's
        /// allowed days late. With a 5-day allowance, the cutoff is five days before today.
        /// CalculaSaldoCargos then computes the balance that SuspendidoVentas uses.
        /// </summary>
        public void CargarCargosyPlazos(TmspBoCobro ACobro)
        {
            this.RecuperarCargosPendientes(ACobro);
            this.RecuperarVencimientosCliente(ACobro);
            this.FSaldoCargos = new TmspSaldoDeCargos(this);
            this.FSaldoCargos.FechaFin = TmspInfoServerBd.GetFechaHoraServer().Date.Subtract(new TimeSpan(this.StrategyPoliticasCredito.DiasDeAtrasoSaldosVencidos, 0, 0, 0));

            this.FSaldoCargos.CalculaSaldoCargos();
        }
        /// <summary>
        /// Same sequence as the overload above, but loading the charges, due dates and balance
        /// through the named session.
        /// </summary>
        public void CargarCargosyPlazos(TmspBoCobro ACobro, string ASesion)
        {
            this.RecuperarCargosPendientes(ACobro,ASesion);
            this.RecuperarVencimientosCliente(ACobro,ASesion);
            this.FSaldoCargos = new TmspSaldoDeCargos(this,ASesion);
            this.FSaldoCargos.FechaFin = TmspInfoServerBd.GetFechaHoraServerSesion("EmpresaBrilalin").Date.Subtract(new TimeSpan(this.StrategyPoliticasCredito.DiasDeAtrasoSaldosVencidos, 0, 0, 0));

            this.FSaldoCargos.CalculaSaldoCargos();

        }

        /// <summary>
        /// Asegura la recuperación de los cargos pendientes del cliente. Está separado del constructor level si se requiere forzar la recuperación de los saldos desde otro programa.
        /// </summary>
        public void RecuperarCargosPendientes(TmspBoCobro ACobro)
        {
            ((TmspPersistorCliente)this.Persistor).RecuperarCargosPendientes(ACobro);
        }
        public void RecuperarCargosPendientes(TmspBoCobro ACobro, string ASesion)
        {
            ((TmspPersistorCliente)this.Persistor).RecuperarCargosPendientes(ACobro,ASesion);
        }
        /// <summary>
        /// These wrappers cast Persistor to TmspPersistorCliente. They rely on the constructors
        /// having set that type.
        /// </summary>
        public void RecuperarVencimientosCliente(TmspBoCobro ACobro)
        {
            ((TmspPersistorCliente)this.Persistor).RecuperarVencimientosCliente(ACobro);
        }
        public void RecuperarVencimientosCliente(TmspBoCobro ACobro, string ASesion)
        {
            ((TmspPersistorCliente)this.Persistor).RecuperarVencimientosCliente(ACobro, ASesion);
        }

        public override void CrearObjetosEmbebidos()
        {
            this.FMoneda = new TmspBoMoneda();
            this.FResumenDeActividades = new TmspBoResumenDeActividadesCliente();
        }

        /// <summary>
        /// Session-aware counterparts of CrearObjetosEmbebidos, called by the constructors that
        /// take a session instead of the override.
        /// </summary>
        public void CrearObjetosEspecSesion(string ASesion)
        {
            this.FMoneda = new TmspBoMoneda(ASesion);
            this.FResumenDeActividades = new TmspBoResumenDeActividadesCliente(ASesion);
        }
        public void CrearObjetosEspecSesion(TmspSesionBD ASesion)
        {
            this.FMoneda = new TmspBoMoneda(ASesion);
            this.FResumenDeActividades = new TmspBoResumenDeActividadesCliente(ASesion);
        }

        /// <summary>
        /// Id must be set before calling, because the new-customer flag compares it with the
        /// preferences' ClienteNuevoId before anything is read. A lazy load reads only the
        /// customer's own data, so the summary, and with it CreditoDisponible, stays unfilled. The
        /// state flags are cleared only after the load succeeds.
        /// </summary>
        public override void Recuperar(bool ALazyMode)
        {
            try
            {
                this.FEsClienteNuevo = this.FBoPrefEmpresa.ClienteNuevoId == this.Id;

                this.Persistor.Recuperar();         //Requerido antes del LazyMode, ya que necesita el ID del objeto

                //Recupera los datos de la venta, guarda el objeto completo
                if (!ALazyMode)
                {
                    this.FResumenDeActividades.EsResumenDeClienteNuevo = this.FEsClienteNuevo;
                    RecuperarObjetosEmbebidos();  
                }

                this.EsNuevo = false;
                this.EsModificado = false;
            }
            catch (TmspException E)
            {
                RedactarError(E, "leer");        //Muestra SOLO el error
                // A bare throw rethrows the same exception with its stack trace, after
                // RedactarError has filled in its message text.
                throw;                          //Lanza la excepción creada para hacer el rollback
            }
        }

        /// <summary>
        /// Compares exact runtime types, so a subclass of either exception type matches neither
        /// branch and is left unchanged. A plain TmspException gets the read-failure sentence, a
        /// line break and then its own message. AAccion is used only in the database branch.
        /// </summary>
        protected override void RedactarError(TmspException AException, string AAccion)
        {
            if ((AException.GetType() == typeof(TmspExceptionBaseDatos)))
                TmspExceptionBaseDatosDescripcion.AsignarMensajeDeExcepcion(AException as TmspExceptionBaseDatos, this, AAccion);

            if ((AException.GetType() == typeof(TmspException)))
            {
                StringBuilder wmspMsg = new StringBuilder();
                wmspMsg.Append("No es posible leer el cliente.");
                wmspMsg.AppendLine();
                wmspMsg.Append(AException.Message);

                AException.MessageBrilalin = wmspMsg.ToString();
            }
        }

        /// <summary>
        /// Always throws, so saving a customer through this class fails.
        /// </summary>
        public override void Guardar()
        {
            throw new TmspException("No hay implementación del Guardar para el cliente.", 0, "BoCliente");
        }

        #endregion

        #region Métodos públicos
        /// <summary>
        /// Scans all values of ListaPlazos and returns those for the given charge, in the list's
        /// key order. If nothing matches, the result is an empty list, never null.
        /// </summary>
        public List<TmspPlazoSaldo> GetPlazos(int ACargoId)
        {
            List<TmspPlazoSaldo> wPlazos = new List<TmspPlazoSaldo>();
            for (int wIndex = 0; wIndex < this.ListaPlazos.Count; wIndex++)
            {
                if (this.ListaPlazos.Values[wIndex].CargoId == ACargoId)
                    wPlazos.Add(this.ListaPlazos.Values[wIndex]);
            }

            return wPlazos;
        }

        /// <summary>
        /// Normalizes each address's RFC/CURP in place by passing it through TmspRfc and storing
        /// its Rfc value back. Addresses with a null value are skipped.
        /// </summary>
        public override void ValidarDatos()
        {
            if (this.Direcciones.Count > 0)
            {
                foreach (TmspDireccionCliente wmspDir in this.Direcciones)
                {
                    if (wmspDir.RFCCurp != null)
                    {
                        BrilalinComun.TmspRfc wmspRfc = new BrilalinComun.TmspRfc(wmspDir.RFCCurp);
                        wmspDir.RFCCurp = wmspRfc.Rfc;
                    }
                }
            }
        }

        /// <summary>
        /// Asks the persistor whether the name is already registered and throws with
        /// cClienteExistenteNombre if so.
        /// </summary>
        public void ValidarExistenciaDeNombreDeCliente()
        {
            var wmspPersistorCte = (TmspPersistorCliente)this.Persistor;

            if (wmspPersistorCte.ExisteClienteNombre())
                throw new TmspException(cClienteExistenteNombre, 0, "");
        }

        /// <summary>
        /// Same check as above, applied to the RFC, throwing with cClienteExistenteRFC.
        /// </summary>
        public void ValidarExistenciaDeRFCDeCliente()
        {
            var wmspPersistorCte = (TmspPersistorCliente)this.Persistor;

            if (wmspPersistorCte.ExisteClienteRfc())
                throw new TmspException(cClienteExistenteRFC, 0, "");
        }

        /// <summary>
        /// Returns the first address flagged as principal, in list order. It returns null when the
        /// list is empty or no address is flagged.
        /// </summary>
        public TmspDireccionCliente ObtenerDireccionPrincipal()
        { 
            TmspDireccionCliente wmspDireccionPrincipal = null;

            if (this.Direcciones.Count > 0)
            {
                if ((from m in this.Direcciones.AsEnumerable()
                    where m.EsDireccionPrincipal == true
				    select m).ToList().Count > 0)
                {
                    wmspDireccionPrincipal = (from m in this.Direcciones.AsEnumerable()
                                  where m.EsDireccionPrincipal == true
                                  select m).ToList()[0];
                }
            }
            
            return wmspDireccionPrincipal;
        }


        /// <summary>
        /// Matches the name with string equality, so the comparison is case-sensitive. It returns
        /// the first match in list order, or null.
        /// </summary>
        public TmspDireccionCliente ObtenerDireccionDeConsignatario(string ANombreConsignatario)
        { 
            TmspDireccionCliente wmspDireccionCteInfo = null;

            if (this.Direcciones.Count > 0 && (from m in this.Direcciones.AsEnumerable()
                    where m.NombreConsignatario == ANombreConsignatario
                    select m).ToList().Count > 0)
            {
                wmspDireccionCteInfo = (from m in this.Direcciones.AsEnumerable()
                               where m.NombreConsignatario == ANombreConsignatario
			                   select m).ToList()[0];
            }

            return wmspDireccionCteInfo;
        }

        /// <summary>
        /// True only when ObtenerDireccionDeConsignatario finds an address with that exact name.
        /// </summary>
        public bool ExisteDireccionDeConsignatario(string ANombreConsignatario)
        {
            if (ObtenerDireccionDeConsignatario(ANombreConsignatario) != null)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        #endregion
    }
}
