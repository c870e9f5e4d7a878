/*
 * Represents a reason for an ineffective visit, with a name and a flag marking the default reason.
 * Its persistor is created in the constructor, and GetRazonVisInefPredet asks that persistor for
 * the default. Guardar throws, so saving through this class is not possible.
 */
using System.Text;
using BrilalinComun;

namespace ElteVel
{
    public class TmspBoRazonVisInef : TmspObjetoDeNegocio
    {
        #region Atributos
        private string FNombre;
        private bool FEsPredet;
        #endregion

        #region Propiedades
        public string Nombre
        {
            get
            {
                return FNombre;
            }

            // No equality check: every assignment, even of the same value, marks the object
            // modified and notifies.
            set
            {
                FNombre = value;
                EsModificado = true;
                FirePropertyChangedNotification("Nombre");
            }
        }

        public bool EsPredet
        {
            get
            {
                return FEsPredet;
            }

            set
            {
                FEsPredet = value;
                EsModificado = true;
                FirePropertyChangedNotification("EsPredet");
            }
        }

        #endregion

        /// <summary>
        /// Persistor is set before Inicializar, which resets the name to empty and the default flag
        /// to false.
        /// </summary>
        public TmspBoRazonVisInef()
            : base()
        {
            Persistor = new TmspPersistorRazonVisInef(this);
            FDescripcionSingular = "razón de visita inefectiva";
            FDescripcionPlural = "razones de visita inefectiva";
            FGenero = TmspCommon.TmspNaturalezaType.femenino;

            Inicializar();
        }

        public override void Inicializar()
        {
            base.Inicializar();
            FNombre = "";
            FEsPredet = false;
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
            if (AException.GetType() == typeof (TmspExceptionBaseDatos))
            {
                TmspExceptionBaseDatosDescripcion.AsignarMensajeDeExcepcion(AException as TmspExceptionBaseDatos,
                    this, AAccion);
            }

            // AAccion is not used in this branch; the text always refers to reading, followed by a
            // line break and the original message.
            if (AException.GetType() == typeof (TmspException))
            {
                StringBuilder vMensaje = new StringBuilder();
                vMensaje.Append("No es posible leer la razón de visita inefectiva.");
                vMensaje.AppendLine();
                vMensaje.Append(AException.Message);
                AException.MessageMsp = vMensaje.ToString();
            }
        }

        /// <summary>
        /// Relies on Persistor still being the TmspPersistorRazonVisInef set by the constructor;
        /// otherwise the as cast yields null and the call throws a NullReferenceException. Returns
        /// whatever int the persistor reports.
        /// </summary>
        public int GetRazonVisInefPredet()
        {
            TmspPersistorRazonVisInef vRazonInef = Persistor as TmspPersistorRazonVisInef;
            return vRazonInef.GetRazonVisInefPredet();
        }

        public override void Guardar()
        {
            throw new TmspException("No hay implementacion del Guardar para las razones de visita inefectiva.", 0,
                "BoRazonVisInef");
        }
    }
}
