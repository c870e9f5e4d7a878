/*
 * Business object for the receivables preferences: the email texts used for credits and for
 * collections pending deposit, whether bank integration is on, and whether CFDI is issued for
 * collections. Both constructors attach a TmspPersPreferenciasCc persistor (one of them with a
 * session id) before calling Inicializar, then set the descriptive names and gender used by the
 * base class. Saving and loading by id throw, so the object is filled only through the base
 * class's other retrieval calls, such as Recuperar(false).
 */
using System.Linq;
using System.Text;

using BrilalinComun;
using BrilalinComun.Bd;

namespace ObdeBex
{
    public class TmspBoPreferenciasCc : TmspObjetoDeNegocio
    {
        /// <summary>
        /// mtrNoDefinido is the starting value that Inicializar assigns.
        /// </summary>
        public enum TmspEmitirCfdiDeLosCobros
        {
            mtrActivado,
            mtrDesactivado,
            mtrNoDefinido
        }

        public string CorreoCredito { get; set; }
        public bool IntegracionConBancos { get; set; }
        public string CorreoCobroPorDepositar { get; set; }
        public TmspEmitirCfdiDeLosCobros EmitirCfdiCobros { get; set; }

        public TmspBoPreferenciasCc()
        {
            this.Persistor = new TmspPersPreferenciasCc(this);
            Inicializar();

            this.FDescripcionSingular = "preferencia de cuentas por cobrar";
            this.FDescripcionPlural = "preferencias de cuentas por cobrar";
            this.FGenero = TmspCommon.TmspNaturalezaType.mtrFemenino;
        }

        public TmspBoPreferenciasCc(string ASesion)
        {
            this.Persistor = new TmspPersPreferenciasCc(this, ASesion);
            Inicializar();

            this.FDescripcionSingular = "preferencia de cuentas por cobrar";
            this.FDescripcionPlural = "preferencias de cuentas por cobrar";
            this.FGenero = TmspCommon.TmspNaturalezaType.mtrFemenino;
        }

        override public void Inicializar()
        {
            base.Inicializar();
            this.CorreoCredito = string.Empty;
            this.CorreoCobroPorDepositar = string.Empty;
            this.EmitirCfdiCobros = TmspEmitirCfdiDeLosCobros.mtrNoDefinido;
        }

        protected override void RedactarError(TmspException AException, string AAccion)
        {
            // The type tests are exact, so an exception whose runtime type is a subclass of either
            // type matches neither branch and its message is left as it was.
            if (AException.GetType() == typeof(TmspExceptionBaseDatos))
            {
                TmspExceptionBaseDatosDescripcion.AsignarMensajeDeExcepcion(AException as TmspExceptionBaseDatos, this, AAccion);
            }
            if (AException.GetType() == typeof(TmspException))
            {
                StringBuilder vSb = new StringBuilder();
                vSb.Append("No es posible leer las preferencias de cuentas por cobrar.");
                vSb.AppendLine();
                vSb.Append(AException.Message);
                AException.MessageBrilalin = vSb.ToString();
            }
        }

        /// <summary>
        /// Any attempt to save, or to load by id, raises TmspException with code 0.
        /// </summary>
        public override void Guardar()
        {
            throw new TmspException("No hay implementación del Guardar para las preferencias de CxC.", 0, "BoPreferenciasCc");
        }

        public override void Recuperar(int AId, bool ALazyMode)
        {
            throw new TmspException("No hay implementación del Recuperar por id para las preferencias de CxC.", 0, "BoPreferenciasCc");
        }
    }
}
