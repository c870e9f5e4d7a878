/*
 * Holds mail-sending preferences: the sender name and address plus OAuth2 fields required by
 * ImspRemitenteCorreo, a flag for sending visit documents and a selected mail account id. The
 * constructor installs its persistor, and Inicializar resets the sender and the flag. Saving,
 * deleting and loading by id are overridden to throw a TmspException with code 0, so these
 * preferences are not written back through this class.
 */
using System;
using System.Text;
using BrilalinComun;

namespace ElteVel
{
    public class TmspBoPreferenciasCorreoMER : TmspObjetoDeNegocio, ImspRemitenteCorreo
    {
        #region Atributo de interface ImspCorreo
        public string SMTPNombreRemitente { get; set; }
        public string SMTPCorreoRemitente { get; set; }

		//campos OAuth2
		public String RefreshToken { get; set; }
		public bool UsaOAuth2 { get; set; }
		public char ProveedorAutenticacion { get; set; }

        #endregion

        public bool EnviarCorreoDocsVisita { get; set; }

        /// <summary>
        /// Atributo que indica la cuenta seleccionada dentro de Mail
        /// </summary>
        public int IdCuentaCorreo { get; set; }

        /// <summary>
        /// Unlike the other business objects here, the descriptions and gender are set after
        /// Inicializar runs.
        /// </summary>
        public TmspBoPreferenciasCorreoMER()
            : base()
        {
            Persistor = new TmspPersPreferenciasCorreoMER (this);
            Inicializar();

            FDescripcionSingular = "preferencia de correo de MER";
            FDescripcionPlural = "preferencias de correo de MER";
            FGenero = TmspCommon.TmspNaturalezaType.femenino;
        }

        /// <summary>
        /// Only the sender name, sender address and document flag are reset; RefreshToken,
        /// UsaOAuth2, ProveedorAutenticacion and IdCuentaCorreo keep whatever they held.
        /// </summary>
        public override void Inicializar()
        {
            base.Inicializar();

            SMTPCorreoRemitente = string.Empty;
            SMTPNombreRemitente = string.Empty;
            EnviarCorreoDocsVisita = false;
        }

        /// <summary>
        /// Anexa al mensaje de la excepción un fragmento específico en el idioma del usuario
        /// indicando la causa de la misma.
        /// </summary>
        /// <param name="AException">
        /// TmspException.
        /// </param>
        /// <param name="AAccion">
        /// Cadena a insertar en el mensaje de la excepción indicando la acción que se intenta
        /// realizar.
        /// </param>
        protected override void RedactarError(TmspException AException, string AAccion)
        {
            if (AException.GetType() == typeof(TmspExceptionBaseDatos))
            {
                TmspExceptionBaseDatosDescripcion.AsignarMensajeDeExcepcion(AException as TmspExceptionBaseDatos,
                    this, AAccion);
            }

            // The message always speaks of reading, whatever action AAccion names, followed by a
            // line break and the original message.
            if (AException.GetType() == typeof(TmspException))
            {
                StringBuilder vMensaje = new StringBuilder();
                vMensaje.Append("No es posible leer las preferencias de correo de Zennerex en ruta.");
                vMensaje.AppendLine();
                vMensaje.Append(AException.Message);
                AException.MessageMsp = vMensaje.ToString();
            }
        }

        public override void Guardar()
        {
            throw new TmspException("No hay implementación del Guardar para las preferencias de correo de MER.", 0,
                "BoPreferenciasCorreoMER");
        }

        /// <summary>
        /// Loading by id throws; the lazy-mode overload without an id is not overridden here.
        /// </summary>
        public override void Recuperar(int AId, bool ALazyMode)
        {
            throw new TmspException("No hay implementación del Recuperar por id para las preferencias de correo de MER.",
                0, "BoPreferenciasCorreoMER");
        }

        public override void Eliminar()
        {
            throw new TmspException("No hay implementación del Eliminar para las preferencias de correo de MER.", 0,
                "BoPreferenciasCorreoMER");
        }
    }
}
