/*
 * Holds the sales preferences: the order e-mail body text, the switches for checking customer
 * status, overdue balances and credit limit, the action text for two of those checks, and the
 * days-overdue value. Both constructors attach a TmspPersPreferenciasVe persistor bound to this
 * object, then reset the fields through Inicializar. They also set the singular and plural
 * description and the feminine gender kept by the base class. The only difference is that the
 * second constructor hands the persistor a session string. RedactarError turns a failed action
 * into the message shown to the user.
 */
using System.Linq;
using System.Text;
using BrilalinComun;
using ObdeBex;

namespace LanraDor
{
    public class TmspBoPreferenciasVe : TmspObjetoDeNegocio, ImspPoliticasCredito
    {
        #region "Campos específicos de la clase"

        public string CorreoPedido { get; set; }
        public bool VerificaSituacionCliente { get; set; }
        public bool VerificaSaldosVencidos { get; set; }
        public string VerificaSaldosVencidosAccion { get; set; }
        public int DiasDeAtrasoSaldosVencidos { get; set; }
        public bool VerificarLimiteCredito { get; set; }
        public string VerificaLimiteCreditoAccion { get; set; }

        #endregion

        #region "Constructores"


        #endregion
        #region "Métodos"

        public TmspBoPreferenciasVe()
        {
            Persistor = new TmspPersPreferenciasVe(this);
            Inicializar();

            FDescripcionSingular = "preferencia de ventas";
            FDescripcionPlural = "preferencias de ventas";
            FGenero = TmspCommon.TmspNaturalezaType.Femenino;
        }

        /// <summary>
        /// Constructor que se emplea para llamar a los métodos que están involucrados en transacciones
        /// </summary>
        /// <param name="ASesion">Recibe la sesión para la comunicación con la BD</param>
        public TmspBoPreferenciasVe(string ASesion)
        {
            // Same setup as the parameterless constructor; only the persistor construction
            // differs, receiving ASesion.
            Persistor = new TmspPersPreferenciasVe(this, ASesion);
            Inicializar();

            FDescripcionSingular = "preferencia de ventas";
            FDescripcionPlural = "preferencias de ventas";
            FGenero = TmspCommon.TmspNaturalezaType.Femenino;

        }

        /// <summary>
        /// Runs the base reset first, then clears every sales field. DiasDeAtrasoSaldosVencidos
        /// starts at -1, not 0, so a fresh object holds a value outside any real count of days.
        /// </summary>
        public override void Inicializar()
        {
            base.Inicializar();
            CorreoPedido = string.Empty;
            VerificarLimiteCredito = false;
            VerificaSaldosVencidos = false;
            VerificaSituacionCliente = false;
            VerificaSaldosVencidosAccion = string.Empty;
            VerificaLimiteCreditoAccion = string.Empty;
            DiasDeAtrasoSaldosVencidos = -1;
        }
        /// <summary>
        /// The checks compare exact types, so an exception of any other type, including a subclass
        /// of either one, leaves MessageBrilalin untouched. A database exception gets its text from
        /// TmspExceptionBaseDatosDescripcion, built from this object and AAccion. A plain
        /// TmspException gets a fixed "cannot read the sales preferences" line with its own message
        /// on the next line, whatever action was passed.
        /// </summary>
        protected override void RedactarError(TmspException AException, string AAccion)
        {
            if (AException.GetType() == typeof(TmspExceptionBaseDatos))
            {
                TmspExceptionBaseDatosDescripcion.AsignarMensajeDeExcepcion(AException as TmspExceptionBaseDatos, this, AAccion);
            }

            if (AException.GetType() == typeof(TmspException))
            {
                StringBuilder lMensaje = new StringBuilder();
                lMensaje.Append("No es posible leer las preferencias de ventas.");
                lMensaje.AppendLine();
                lMensaje.Append(AException.Message);

                AException.MessageBrilalin = lMensaje.ToString();
            }
        }
        #endregion
    }
}
