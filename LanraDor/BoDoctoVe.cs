using System;
using System.Collections.Generic;
using System.Text;
using BrilalinComun;
using ObdeBex;
using DorreRel;

namespace LanraDor
{
    /// <summary>
    ///     Strategy aplicado como decorador de las clases de tipo documento de ventas facturas, pedidos y cotizaciones.
    /// 
    ///Este objeto solo debe ser utilizado por los forms de ingreso de documentos, lista de documentos y por ILanraDor   
    /// </summary>
    public class TmspBoDoctoVe : ImspObjetoDeNegocio
    {
        /// <summary>
        /// FValidaciones and FRedaccionesErrores are never assigned in this class. A subclass
        /// constructor must set them before ValidarDatos or RedactarError is called.
        /// </summary>
        protected ImspStrgyDoctoValidaciones FValidaciones;
        protected ImspStrgyDoctoRedaccionErrores FRedaccionesErrores;
        protected ImspStrgyCalcTotalesDoctoVe FCalcTotales;
        // Atributos de un objeto BoDoctoVe
        private Boolean FEsNuevo; // Indica si el objeto fue creado (aun no se hace Commit)
        private Boolean FEsModificado; // Indica si el objeto fue modificado

        private String FOrdenCompra;


        private Boolean FTotalesCalculados; // Indica si ya han sido calculados algunos de los totales
        private DateTime FFecha;
        private Decimal FTipoCambio;
        private String FFolio;
        private List<TmspBoPartidaVe> FListaPartidas;
        private TmspBoImpuesto FImpuestoSustituido;
        private TmspBoImpuesto FImpuestoSustituto;
        private TmspBoMoneda FMoneda;
        private String FDescripcion;
        private String FEstatus;
        private Boolean FEnviadoPorCorreo;
        private DateTime FFechaHoraEnvio;
        private List<String> FCorreoEnvio;

        //Propiedades publicas concretas y de solo lectura Documento
        //Properties declaration
        public String DescripcionPlural {
            get;
            set;
        }

        public String DescripcionSingular {
            get;
            set;
        }

        public TmspCommon.TmspNaturalezaType Genero {
            get;
            set;
        }

        /// <summary>
        ///     Id del documento
        /// </summary>
        public Int32 Id {
            get;
            set;
        }

        /// <summary>
        /// Indica si el objeto está recién creado
        /// </summary>
        public Boolean EsNuevo {
            get { return FEsNuevo; }
            set { FEsNuevo = value; }
        }

        /// <summary>
        /// Indica si el objeto está o no modificado
        /// </summary>
        public Boolean EsModificado {
            get {
                // El documento es modificado si se modifica negocio de alguna partida
                Boolean lEsModificaPartidas = false;
                // FListaPartidas is null until CrearObjetosEmbebidos runs, so reading EsModificado
                // before that throws. Setting EsModificado to false clears only the document's own
                // flag, so a modified partida still makes this getter return true.
                foreach ( TmspBoPartidaVe lPartida in FListaPartidas ) {
                    if ( lPartida.EsModificado ) {
                        lEsModificaPartidas = true;
                    }
                }
                // The document counts as modified if its own flag is set or any partida reports a
                // change.
                return lEsModificaPartidas | FEsModificado;
            }
            set { FEsModificado = value; }
        }

        String FSerie;

        public String Serie {
            get {
                return FSerie;
            }
            set {
                FSerie = value;
            }
        }

        public String OrdenCompra {
            get {
                return FOrdenCompra;
            }
            set {
                // Assigning the value already held leaves EsModificado untouched. The same
                // compare-then-mark rule applies to the other tracked setters.
                if ( value != this.FOrdenCompra ) {
                    this.FOrdenCompra = value;
                    this.EsModificado = true;
                }
            }
        }

        /// <summary>
        /// Indica si los totales de los documentos ya fueron calculados
        /// </summary>
        public Boolean TotalesCalculados {
            get {
                Boolean lTotalesCalculados = true;
                // With no partidas this loop leaves the value true, so the result rests only on
                // the document's own flag.
                foreach ( TmspBoPartidaVe lPartida in FListaPartidas ) {
                    if ( !lPartida.TotalesCalculados ) {
                        lTotalesCalculados = false;
                    }
                }
                return ( FTotalesCalculados
                                & lTotalesCalculados
                        ); 
            }

            set {
                FTotalesCalculados = value;
                // Setting true is pushed down to every partida. Setting false touches only the
                // document's flag, which is enough because the getter ANDs it with the partidas.
                if ( FTotalesCalculados ) {
                    foreach ( TmspBoPartidaVe lPartida in FListaPartidas ) {
                        lPartida.TotalesCalculados = true;
                    }
                }
            }
        }
        //Documento campos basicos

        public TmspBoCliente Cliente {
            get;
            set;
        }

        public DateTime Fecha {
            get {
                return FFecha;
            }
            set {
                if ( value != this.FFecha ) {
                    this.FFecha = value;
                    this.EsModificado = true;
                }
            }
        }

        public DateTime FechaEntrega {
            get;
            set;
        }

        public Decimal TipoCambio {
            get {
                return FTipoCambio;
            }
            set {
                if ( value != this.FTipoCambio ) {
                    this.FTipoCambio = value;
                    this.EsModificado = true;
                }
            }
        }

        // Lista de partidas en el documento
        public List<TmspBoPartidaVe> ListaPartidas {
            get {
                return FListaPartidas;
            }

            set {
                // Replacing the whole list marks the document modified but leaves
                // TotalesCalculados as it was, unlike AddPartida and RemovePartida.
                FListaPartidas = value;
                EsModificado = true;
            }
        }

        public TmspBoImpuesto ImpuestoSustituido {
            get {
                return FImpuestoSustituido;
            }

            set {
                // A null on either side always reassigns and invalidates totals. Otherwise only a
                // different Id does, so a new instance with the same Id is discarded and the old
                // object is kept.
                if ( ( this.FImpuestoSustituido == null ) || ( value == null ) || ( value.Id != this.FImpuestoSustituido.Id ) ) {
                    this.FImpuestoSustituido = value;
                    this.EsModificado = true;
                    this.TotalesCalculados = false;
                }
            }
        }

        public TmspBoImpuesto ImpuestoSustituto {
            get {
                return FImpuestoSustituto;
            }

            set {
                if ((this.FImpuestoSustituto == null ) || (value == null) || (value.Id != this.FImpuestoSustituto.Id)) {
                    this.FImpuestoSustituto = value;
                    this.EsModificado = true;
                    this.TotalesCalculados = false;
                }
            }
        }

        public TmspBoMoneda Moneda {
            get {
                return FMoneda;
            }

            set {
                // A null Moneda is rejected because NombreMoneda and the totals read it. Changes
                // are detected by Id only.
                if ( value == null ) {
                    throw new Exception( "No puede asignarse una moneda nula." );
                }
                if ( (this.FMoneda == null) || (this.FMoneda.Id != value.Id) ) {
                    this.FMoneda = value;
                    this.EsModificado = true;
                    this.TotalesCalculados = false;
                }
            }
        }

        public String Descripcion {
            get {
                return FDescripcion;
            }
            set {
                if ( value != this.FDescripcion ) {
                    this.FDescripcion = value;
                    this.EsModificado = true;
                }
            }
        }

        public String TipoDscto {
            get;
            set;
        }

        public Decimal DsctoPctje {
            get;
            set;
        }

        public Decimal DsctoImporte {
            get;
            set;
        }

        public Decimal TotalImpuestos {
            get;
            set;
        }

        public Decimal TotalRetenciones {
            get;
            set;
        }

        public Decimal SubTotal {
            get;
            set;
        }

        public Decimal ImporteNeto {
            get;
            set;
        }

        public Decimal TotalDescuentoArt {
            get;
            set;
        }

        public Decimal TotalAPagar {
            get {
                // Computed on every read, never stored. Example: ImporteNeto 100 + Fletes 10 +
                // OtrosCargos 5 + TotalImpuestos 16 - TotalRetenciones 4 = 127.
                return ImporteNeto + Fletes + OtrosCargos + TotalImpuestos - TotalRetenciones;
            }
        }

        public Decimal Fletes {
            get;
            set;
        }

        public Decimal OtrosCargos {
            get;
            set;
        }

        public String Estatus {
            get {
                return FEstatus;
            }

            set {
                if ( value != this.FEstatus ) {
                    this.FEstatus = value;
                    this.EsModificado = true;
                }
            }
        }

        public String Folio {
            get {
                // Folio and FolioJustificado share FFolio. Folio returns it through
                // FolioSinJustificar, while FolioJustificado returns the stored text as is.
                // Neither setter marks the document modified.
                return TmspFormatos.FolioSinJustificar(FFolio);
            }
            set {
                FFolio = value;
            }
        }

        public String FolioJustificado {
            get {
                return FFolio;
            }
            set {
                FFolio = value;
            }
        }

        public String NombreMoneda {
            get {
                // Throws while FMoneda is still null, that is, before CrearObjetosEmbebidos has
                // run.
                return Moneda.Nombre;
            }
        }

        public Int32 AlmacenId {
            get;
            set;
        }

        public Int32 VendedorId {
            get;
            set;
        }

        public Boolean EnviadoPorCorreo {
            get {
                return FEnviadoPorCorreo;
            }
            set {
                if ( value != this.FEnviadoPorCorreo ) {
                    this.FEnviadoPorCorreo = value;
                    this.EsModificado = true;
                }
            }
        }

        public DateTime FechaHoraEnvio {
            get {
                return FFechaHoraEnvio;
            }
            set {
                if ( value != this.FFechaHoraEnvio ) {
                    this.FFechaHoraEnvio = value;
                    this.EsModificado = true;
                }
            }
        }

        public List<String> CorreoEnvio {
            get {
                return FCorreoEnvio;
            }
            set {
                if ( value != FCorreoEnvio ) {
                    FCorreoEnvio = value;
                    EsModificado = true;
                }
            }
        }

        public String CorreoEnvioImp {
            get {
                // Throws if CorreoEnvio is null; Inicializar sets it to an empty list. Each
                // address gets "; " appended and the last two characters are cut, so ["uno",
                // "dos"] gives "uno; dos", and an empty list gives an empty string.
                if ( this.CorreoEnvio.Count > 0 ) {
                    StringBuilder lCorreoEnvio = new StringBuilder();
                    foreach ( String lCorreo in CorreoEnvio ) {
                        lCorreoEnvio.Append( lCorreo + "; " );
                    }

                    return lCorreoEnvio.ToString().Substring( 0, lCorreoEnvio.ToString().Length - 2 );
                }else {
                    return String.Empty;
                }
            }
        }
        
        /// <summary>
        /// Crea la instancia de un nuevo documento de venta con los datos de la sesión pasada como parámetro
        ///  Constructor
        /// </summary>
        public TmspBoDoctoVe( String ANombreSesion ) : base() {
            // Esta línea de código es semántica, optimamente asignaría el valor por parámetro
            FCalcTotales = new TmspStrgyCalcTotalesDoctoVe( ANombreSesion );
        }

        /// <summary>
        /// Both constructors create only the totals strategy. Cliente, Moneda, the taxes and the
        /// partida list stay null until a subclass calls CrearObjetosEmbebidos and then
        /// Inicializar.
        /// </summary>
        public TmspBoDoctoVe( TmspSesionBD ASesion ) : base() {
            // Esta línea de código es semántica, optimamente asignaría el valor por parámetro
            FCalcTotales = new TmspStrgyCalcTotalesDoctoVe( ASesion );
        }

        /// <summary>
        /// Must run before Inicializar, which calls Inicializar on these objects and clears
        /// FListaPartidas. Moneda and the taxes go through their setters and so set EsModificado,
        /// which Inicializar resets afterwards.
        /// </summary>
        public void CrearObjetosEmbebidos( String ANombreSesion ) {
            Cliente = new TmspBoCliente( ANombreSesion );
            Moneda = new TmspBoMoneda( ANombreSesion );
            ImpuestoSustituido = new TmspBoImpuesto( ANombreSesion );
            ImpuestoSustituto = new TmspBoImpuesto( ANombreSesion );
            FListaPartidas = new List<TmspBoPartidaVe>();
        }

        public void CrearObjetosEmbebidos( TmspSesionBD ASesion ) {
            Cliente = new TmspBoCliente( ASesion );
            Moneda = new TmspBoMoneda( ASesion );
            ImpuestoSustituido = new TmspBoImpuesto( ASesion );
            ImpuestoSustituto = new TmspBoImpuesto( ASesion );
            FListaPartidas = new List<TmspBoPartidaVe>();
        }

        /// <summary>
        /// Limpia los campos del objeto documento poniéndolos en algún valor por dafault
        /// </summary>
        public void Inicializar( String ANombreSesion ) {
            // Fields are written directly where possible so that resetting does not trip change
            // tracking.
            FEstatus = "P";
            Cliente.Inicializar(); // Tiene que inicializarse aquí por que la ventana forma, le da función OnSelect del Cliente y en esta función inicializa el cliente. Y se redispara esta inicialización por eso la parte del Clear.
            FFecha = TmspInfoServerBd.GetFechaHoraServerSesion( ANombreSesion ); // Obtiene la fecha del servidor
            FImpuestoSustituido.Inicializar();
            FImpuestoSustituto.Inicializar();
            FMoneda.Inicializar();
            // A new document starts with an exchange rate of 1.
            FTipoCambio = 1;
            FDescripcion = "";
            TipoDscto = "I"; // El valor default del tipo del descuento
            DsctoPctje = 0;
            DsctoImporte = 0;
            TotalImpuestos = 0;
            TotalRetenciones = 0;
            SubTotal = 0;
            ImporteNeto = 0;
            TotalDescuentoArt = 0;
            Cliente.Inicializar();
            FFolio = "";
            FOrdenCompra = "";
            FListaPartidas.Clear();
            FechaEntrega = new DateTime();
            VendedorId = 0;
            AlmacenId = 0;
            Fletes = 0;
            OtrosCargos = 0;
            EnviadoPorCorreo = false;
            FechaHoraEnvio = System.DateTime.MinValue;
            CorreoEnvio = new List<string>(); 
            TotalesCalculados = false;
            EsNuevo = true;
            // This must stay after the setters above: EnviadoPorCorreo, FechaHoraEnvio and
            // CorreoEnvio mark the document modified. CorreoEnvio always does, since a new list
            // never equals the old one.
            EsModificado = false;
            Id = 0;
        }

        /// <summary>
        /// Same steps as the overload that takes a session name; a change to one must be made to
        /// both.
        /// </summary>
        public void Inicializar( TmspSesionBD ASesion ) {
            FEstatus = "P";
            Cliente.Inicializar();  //Tiene que inicializarse aqui por que la ventana forma, le da función OnSelect del Cliente y en esta función inicializa el cliente. Y se redispara esta inicialización por eso la parte del Clear.
            FFecha = TmspInfoServerBd.GetFechaHoraServerSesion( ASesion );  //Obtiene la fecha del servidor
            FImpuestoSustituido.Inicializar();
            FImpuestoSustituto.Inicializar();
            FMoneda.Inicializar();
            FTipoCambio = 1;
            FDescripcion = "";
            TipoDscto = "I";  //El valor default del tipo del descuento
            DsctoPctje = 0;
            DsctoImporte = 0;
            TotalImpuestos = 0;
            TotalRetenciones = 0;
            SubTotal = 0;
            ImporteNeto = 0;
            TotalDescuentoArt = 0;
            Cliente.Inicializar();
            FFolio = "";
            FOrdenCompra = "";
            FListaPartidas.Clear();
            FechaEntrega = new DateTime();
            VendedorId = 0;
            AlmacenId = 0;
            Fletes = 0;
            OtrosCargos = 0;
            EnviadoPorCorreo = false;
            FechaHoraEnvio = System.DateTime.MinValue;
            CorreoEnvio = new List<string>();
            TotalesCalculados = false;
            EsNuevo = true;
            EsModificado = false;
            Id = 0;
        }

        public void ValidarDatos() {
            FValidaciones.ValidarDatos( this );
        }

        public void ValidarDatos( TmspSesionBD ASesion ) {
            FValidaciones.ValidarDatos( this, ASesion );
        }

        public String RedactarError( TmspException AException ) {
            return FRedaccionesErrores.RedactarError( AException );
        }

        /// <summary>
        /// Calcula los totales de los documentos
        /// </summary>
        public void CalcularTotales() {
            // Any setter that sets TotalesCalculados to false forces the next call to recalculate.
            if ( this.TotalesCalculados ) {
                return;
            }

            // This reduces to !EsNuevo && !EsModificado. It is true only for a saved document with
            // no pending changes: EsNuevo false and EsModificado false gives true, and any edit or
            // a new document gives false.
            Boolean lNecesitaPersistir = ( !this.EsNuevo && ( this.EsNuevo || !this.EsModificado ) );

            FCalcTotales.CalculaTotales( this, lNecesitaPersistir );

            // Also marks every partida as calculated through the TotalesCalculados setter.
            this.TotalesCalculados = true; // util para evitar recalcular los totales del documento por cuestiones de optmizacion de velocidad
        }

        public void AddPartida( TmspBoPartidaVe APartida ) {
            // A null partida is ignored. Duplicates are not checked, so the same partida can be
            // added twice.
            if ( APartida == null ) {
                return;
            }

            this.ListaPartidas.Add( APartida );
            this.EsModificado = true;
            this.TotalesCalculados = false;
        }

        public void RemovePartida( TmspBoPartidaVe APartida ) {
            if ( APartida == null ) {
                return;
            }

            // Only the first occurrence is removed. A partida not in the list leaves both flags
            // unchanged.
            if ( this.ListaPartidas.IndexOf( APartida ) != -1 ) {
                this.ListaPartidas.Remove( APartida );
                this.EsModificado = true;
                this.TotalesCalculados = false;
            }
        }
    } // fin de la clase BoDoctoVe
}
