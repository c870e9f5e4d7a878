using System;

namespace BrilalinComun
{
    /// <summary>
    /// Excepción del marco: mensaje funcional, código de error y referencia (clase u operación de origen).
    /// </summary>
    public class TmspException : ApplicationException
    {
        public int CodigoError { get; set; }
        public string Referencia { get; set; }
        /// <summary>
        /// Can be rewritten after construction; Message follows it, while the base message keeps
        /// the original text.
        /// </summary>
        public string MessageBrilalin { get; set; }

        //Mismo mensaje bajo el nombre anterior del marco
        public string MessageMsp
        {
            get { return MessageBrilalin; }
            set { MessageBrilalin = value; }
        }

        /// <summary>
        /// Overridden so handlers that read Message see any rewording, such as the prefix from
        /// AsignarMensajeDeExcepcion.
        /// </summary>
        public override string Message
        {
            get { return MessageBrilalin; }
        }

        public TmspException(string AMensaje) : this(AMensaje, 0, string.Empty)
        {
        }

        public TmspException(string AMensaje, int ACodigoError) : this(AMensaje, ACodigoError, string.Empty)
        {
        }

        /// <summary>
        /// With only a code, the message is empty.
        /// </summary>
        public TmspException(int ACodigoError, string AReferencia) : this(string.Empty, ACodigoError, AReferencia)
        {
        }

        public TmspException(string AMensaje, int ACodigoError, string AReferencia) : base(AMensaje)
        {
            MessageBrilalin = AMensaje;
            CodigoError = ACodigoError;
            Referencia = AReferencia;
        }
    }

    /// <summary>
    /// Error de la base de datos, levantado por TmspSesionBD.
    /// </summary>
    /// <summary>
    /// Error que regresa el Api Microsip.
    /// </summary>
    public class TmspExceptionApiMsp : TmspException
    {
        public TmspExceptionApiMsp(string AMensaje, int ACodigoError, string AReferencia)
            : base(AMensaje, ACodigoError, AReferencia)
        {
        }
    }

    public class TmspExceptionBaseDatos : TmspException
    {
        public TmspExceptionBaseDatos(string AMensaje, int ACodigoError, string AReferencia)
            : base(AMensaje, ACodigoError, AReferencia)
        {
        }
    }

    /// <summary>
    /// Violación de una regla de negocio; el código es el de la regla.
    /// </summary>
    public class TmspExceptionReglaNegocio : TmspException
    {
        //Reglas de los cobros
        public enum TmspEnumReglasDeNegocios
        {
            /// <summary>
            /// Later members count up from here: rnRegCobroConceptoNoIndicado is 301 and
            /// rnRegErrNoSePuedeCancelarCobroPendiente is 315. Inserting a member renumbers every
            /// code after it.
            /// </summary>
            rnRegCobroClienteNoIndicado = 300,
            rnRegCobroConceptoNoIndicado,
            rnRegCobroFechaNoIndicada,
            rnRegCobroFechaFueraPeriodo,
            rnRegCobroFormaCobroNoIndicada,
            rnRegCobroReferenciaNoIndicada,
            rnRegCobroFechaAplicacionNoIndicada,
            rnRegCobroFechaAplicacionAnterior,
            rnRegCobroTipoCambioNoIndicado,
            rnRegCobroNoHayPartidasPorAcreditar,
            rnRegCobroNoHaySaldoPorAcreditar,
            rnRegCobroConImporteSinAcreditar,
            rnRegCobroCuentaBancariaIndicada,
            rnRegCobrNumCtaBancariaIgual,
            rnRegErrNoSePuedeCancelarCobroCFDI,
            rnRegErrNoSePuedeCancelarCobroPendiente
        }

        /// <summary>
        /// Only the rule code is given, so the message stays empty.
        /// </summary>
        public TmspExceptionReglaNegocio(int ACodigoError, string AReferencia) : base(string.Empty, ACodigoError, AReferencia)
        {
        }

        public TmspExceptionReglaNegocio(string AMensaje, int ACodigoError, string AReferencia) : base(AMensaje, ACodigoError, AReferencia)
        {
        }
    }

    /// <summary>
    /// Redacta el mensaje de un error de base de datos con la descripción del objeto de negocio.
    /// </summary>
    public static class TmspExceptionBaseDatosDescripcion
    {
        /// <summary>
        /// Adds a prefix to the existing message, giving for example "No fue posible guardar el
        /// pedido. &lt;message&gt;". A second call adds the prefix again.
        /// </summary>
        public static void AsignarMensajeDeExcepcion(TmspExceptionBaseDatos AException, TmspObjetoDeNegocio AObjeto, string AOperacion)
        {
            AException.MessageBrilalin = "No fue posible " + AOperacion + " " +
                AObjeto.GetDescripcion(true, TmspCommon.TmspTipoArticuloType.MasculinoS, TmspCommon.TmspCardinalityType.Unaria) +
                ". " + AException.MessageBrilalin;
        }
    }
}
