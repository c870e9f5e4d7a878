using System;
using System.Text;
using BrilalinComun;
using BrilalinComun.TmspCommon;

namespace ObdeBex
{
    /// <summary>
    /// Clase que representa la partida de un cargo que la forma de cobro estará acreditando
    /// </summary>
    public class TmspBoCobroPartida : TmspObjetoDeNegocio
    {
        private decimal FImporteAcreditado;
        private decimal FDsctoAplicado;

        /// <summary>
        /// Importe que de cobro que estará acreditando en la partida
        /// </summary>
        public decimal ImporteAcreditado
        {
            get { return FImporteAcreditado; }
            set
            {
                // Rounded to cents through TmspNumFuncs.RoundMin before it is stored, so
                // ValidarDatos compares the rounded amount against the balance.
                FImporteAcreditado = TmspNumFuncs.RoundMin(value, (decimal)0.01);
                EsModificado = true;
                // The setter dereferences Cobro, so it cannot run before the constructor assigns
                // Cobro. It also marks the parent cobro as modified.
                Cobro.EsModificado = true;
                this.FirePropertyChangedNotification("ImporteAcreditado");
            }
        }

        /// <summary>
        /// Importe del descuento por pago del cargo al que se le estará cobrando en la partida
        /// </summary>
        public decimal DsctoAplicado
        {
            get { return FDsctoAplicado; }
            set 
            { 
                // Unlike ImporteAcreditado, the discount is stored without rounding.
                FDsctoAplicado = value;
                EsModificado = true;
                Cobro.EsModificado = true;
                this.FirePropertyChangedNotification("DsctoAplicado");
            }
        }

        /// <summary>
        /// Indica si se tiene asignado a la partida un cargo con cancelación pendiente
        /// </summary>
        public bool TieneCargoPendCancelacion
        {
            get
            {
                // Every read builds a new persistor on an empty cobro and asks it again. The
                // result is not cached, so avoid reading this inside loops.
                TmspPersistorCobro lPersistorCob = new TmspPersistorCobro(new TmspBoCobro());
                return lPersistorCob.TieneCargoPendCancelacion(CargoId);
            }
        }

        /// <summary>
        /// Like TieneCargoPendCancelacion, every read creates a new persistor for CargoId and
        /// nothing is cached.
        /// </summary>
        public bool TieneCargoFactoraje
        {
            get
            {
                TmspPersistorCobro lPersistorCob = new TmspPersistorCobro(new TmspBoCobro());
                return lPersistorCob.TieneCargoFactoraje(CargoId);
            }
        }

        /// <summary>
        /// Inicializar sets this to "R".
        /// </summary>
        public string TipoImpte { get; set; }

        /// <summary>
        /// Se almacena el saldo del cargo. Propiedad que llena el persistor.
        /// </summary>
        public decimal SaldoCargo { get; set; }

        /// <summary>
        /// Se almacena la fecha en la que se otorgó el descuento por pago
        /// </summary>
        public DateTime FechaDsctoCargo { get; set; }

        /// <summary>
        /// Fecha en la que se otorgó el descuento por pago, en formato dd/mmm/yyyy.
        /// </summary>
        public string StrFechaDsctoCargo
        {
            get
            {
                // Year 1900 is the "no date" value that Inicializar assigns, so it is shown as an
                // empty string.
                if (FechaDsctoCargo.Year == 1900)
                {
                    return "";
                }
                else
                {
                    // "MMM" produces an abbreviated month name taken from the current culture.
                    return this.FechaDsctoCargo.ToString("dd/MMM/yyyy");
                }
            }
        }

        /// <summary>
        /// Se almacena la fecha de vencimiento del cargo
        /// </summary>
        public DateTime FechaVencimientoCargo { get; set; }

        /// <summary>
        /// Fecha de vencimiento del cargo en formato dd/mmm/yyyy
        /// </summary>
        public string FechaVencimientoCargoStr
        {
            get
            {
                // Year 9999 marks a charge paid in instalments. It is shown as the text "Plazos"
                // instead of a date.
                if (FechaVencimientoCargo.Year == 9999)
                {
                    return "Plazos";
                }
                else
                {
                    return this.FechaVencimientoCargo.ToString("dd/MMM/yyyy");
                }
            }
        }

        /// <summary>
        /// Almacena el folio del cargo.
        /// </summary>
        public string Folio { get; set; }

        /// <summary>
        /// Obtiene el folio del cargo sin justificar.
        /// </summary>
        public string FolioSinFormato
        {
            get
            {
                return TmspFormatos.FolioSinJustificar(Folio);
            }
        }

        /// <summary>
        /// Nombre del concepto CXC relacionado al cargo de la partida
        /// </summary>
        public string NombreConcepto { get; set; }

        /// <summary>
        /// Contiene el porcentaje de descuento por pronto pago aplicable al cargo al que se le estará acreditando en la partida
        /// </summary>
        public decimal PctjeDsctoPpagCargo { get; set; }
        
        /// <summary>
        /// Referencia a elobjeto que representa el cobro
        /// </summary>
        public TmspBoCobro Cobro { get; set; }

        /// <summary>
        /// Indica si el cargo se manejará en esquema de plazos
        /// </summary>
        public bool TienePlazos { get; set; }

        /// <summary>
        /// Contiene la fecha del cargo que se estará liquidando en le parida.
        /// </summary>
        public DateTime FechaCargo { get; set; }

        /// <summary>
        /// Contiene código del cargo que se estará liquidando en la partida.
        /// </summary>
        public int CargoId { get; set; }
        
        /// <summary>
        /// Calcula el numero de días del atraso de la cuenta por cobrar
        /// </summary>
        public int Atraso
        {
            get 
            {
                // Si tiene plazos regresa 0
                if (!TienePlazos)
                {
                    // Uses the server date, not the local clock, and ignores time of day. Both
                    // ends count as a day of delay. Example: due on the 8th, today the 10th gives
                    // 2 + 1 = 3. Due today gives 1. Due tomorrow gives 0.
                    int diasAtraso = TmspInfoServerBd.GetFechaHoraServer().Date.Subtract(FechaVencimientoCargo.Date).Days + 1;
                    if (diasAtraso > 0)
                    {
                        return diasAtraso;
                    }
                    else
                    {
                        return 0;
                    }
                }
                else
                {
                    // A charge paid in instalments always reports zero days of delay.
                    return 0;
                }
            }
        }

        /// <summary>
        /// Método constructor de la clase
        /// </summary>
        public TmspBoCobroPartida(TmspBoCobro ACobro)
        {
            // Rejected up front because the property setters and ValidarDatos dereference Cobro.
            if (ACobro == null)
            {
                throw new TmspException("No se indicó cobro.", 0, "");
            }
            this.FDescripcionSingular = "partida";
            this.FDescripcionPlural = "partidas";
            this.FGenero = TmspNaturalezaType.tmspFemenino;
            this.CrearObjetosEmbebidos();
            this.Inicializar();
            // Cobro is assigned last. This works only because Inicializar writes the backing
            // fields directly and does not go through setters that touch Cobro.
            this.Cobro = ACobro;
        }

        /// <summary>
        /// Inicializa los valores de los atributos de la clase
        /// </summary>
        public override void Inicializar()
        {
            base.Inicializar();
            this.FImporteAcreditado = 0;
            this.FDsctoAplicado = 0;
            this.TipoImpte = "R";
            this.SaldoCargo = 0;
            this.FechaDsctoCargo = new DateTime(1900, 1, 1);
            this.Folio = string.Empty;
            this.NombreConcepto = string.Empty;
            this.PctjeDsctoPpagCargo = 0;
            this.TienePlazos = false;
            this.FechaCargo = new DateTime(1900, 1, 1);
            this.CargoId = 0;
            this.EsNuevo = false;
        }

        /// <summary>
        /// Inicializa el importe acreditado y el descuento por pago aplicado
        /// </summary>
        public void InicializarImporteAcreditado()
        {
            // Unlike Inicializar, this goes through the setters, so the partida and its cobro are
            // marked modified and notifications are raised.
            this.ImporteAcreditado = 0;
            this.DsctoAplicado = 0;
        }

        /// <summary>
        /// Se validan los datos de la partida
        /// </summary>
        public override void ValidarDatos()
        {
            try
            {
                // Se valida qie se haya proporcionado el id del cargo
                if (this.CargoId == 0)
                {
                    // The rules are checked in order and the first failure stops validation.
                    // RedactarError turns codes 200 to 203 into messages.
                    throw new TmspExceptionReglaNegocio(200, "Partida");
                }

                // Validar la fecha del cobro. No puede ser anterior a la del cargo
                if (this.FechaCargo > this.Cobro.Fecha)
                {
                    // Only a charge dated after the cobro fails. The same date is accepted.
                    throw new TmspExceptionReglaNegocio(201, "Partida.Fecha");
                }

                // Validar que la suma del importe acreditado más el descuento por pago aplicado, no supere al saldo del cargo
                if (this.FImporteAcreditado + this.FDsctoAplicado > this.SaldoCargo)
                {
                    // Equality with the balance is allowed. Example: balance 100, amount 95,
                    // discount 5 passes. An amount of 95.01 raises 202.
                    throw new TmspExceptionReglaNegocio(202, "Partida.SaldoExcedido");
                }

                if (this.FImporteAcreditado <= 0 || this.FImporteAcreditado > 9999999999999)
                {
                    // Accepted range is above zero up to 9999999999999, so a zero or negative
                    // amount fails even when the balance allows it.
                    throw new TmspExceptionReglaNegocio(203, "Partida.ImporteAcreditado");
                }
            }
            catch (TmspExceptionReglaNegocio exc)
            {
                this.RedactarError(exc, "Validar");
                // The message is written first, then the exception is rethrown with its original
                // stack trace.
                throw;
            }
        }

        /// <summary>
        /// Redacta el mensaje detallado de la excepción
        /// </summary>
        /// <param name="AException"></param>
        protected override void RedactarError(TmspException AException, string AAccion)
        {
            // The checks compare exact types, so an exception of a derived type matches no branch
            // and keeps its message unchanged.
            if (AException.GetType() == typeof(TmspExceptionBaseDatos))
            {
                TmspExceptionBaseDatosDescripcion.AsignarMensajeDeExcepcion(AException as TmspExceptionBaseDatos, this, AAccion);
            }
            if (AException.GetType() == typeof(TmspException))
            {
                StringBuilder lMsgEx = new StringBuilder();
                lMsgEx.Append("No es posible " + AAccion + " el cargo acreditado con folio '" + FolioSinFormato + "'");
                lMsgEx.AppendLine();
                lMsgEx.Append(AException.Message);
                AException.MessageBrilalin = lMsgEx.ToString();
            }

            if (AException.GetType() == typeof(TmspExceptionReglaNegocio))
            {
                StringBuilder lMsgEx = new StringBuilder();
                switch (AException.CodigoError)
                {
                    case 200:
                        lMsgEx.Append("El cargo acreditado no está indicado.");
                        AException.MessageBrilalin = lMsgEx.ToString();
                        break;
                    case 201:
                        lMsgEx.AppendLine("La fecha del cobro no puede ser anterior a la del cargo ");
                        lMsgEx.Append("acreditado con folio '" + FolioSinFormato);
                        lMsgEx.Append("' y fecha " + this.FechaCargo.ToString("dd/MMM/yyyy"));
                        AException.MessageBrilalin = lMsgEx.ToString();
                        break;
                    case 202:
                        lMsgEx.Append("El importe acreditado al cargo " + NombreConcepto + " " + FolioSinFormato + " excede al saldo.");
                        AException.MessageBrilalin = lMsgEx.ToString();
                        break;
                    case 203:
                        lMsgEx.Append("El importe acreditado al cargo con folio '" + FolioSinFormato + "' está incorrecto.");
                        AException.MessageBrilalin = lMsgEx.ToString();
                        break;
                    // Any other rule code leaves MessageBrilalin untouched.
                    default: break;
                }
            }
        }

        /// <summary>
        /// Guarda los datos de la partida
        /// </summary>
        public override void Guardar()
        {
            // Always throws, so callers must not call Guardar on a partida.
            throw new TmspException("No hay implementación del Guardar para cobro partida.", 0, "BoCobroPartida");
        }

        /// <summary>
        /// Actualiza el objeto con los datos de la partida
        /// </summary>
        /// <param name="AId">Id del objeto</param>
        /// <param name="ALazyMode">Indica si además del objeto principal se actualizarán sus elementos asociados </param>
        public override void Recuperar(int AId, bool ALazyMode)
        {
            // Always throws. A partida cannot be loaded by id.
            throw new TmspException("No hay implementación del Recuperar por id para cobro partida.", 0, "BoCobroPartida");
        }

        /// <summary>
        /// Actualiza el objeto con los datos del cobro
        /// </summary>
        /// <param name="ALazyMode"></param>
        public override void Recuperar(Boolean ALazyMode)
        {
            // Always throws, whatever ALazyMode is.
            throw new TmspException("No hay implementación del Recuperar para cobro partida.", 0, "BoCobroPartida");
        }
    }
}
