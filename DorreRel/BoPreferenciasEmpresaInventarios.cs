/*
 * Business object for the company's inventory preferences; only MetodoCosteo is exposed. It is
 * tied to TmspPersistorPreferenciasEmpresaInventarios. Saving and loading by id both throw, so
 * data can only arrive through other inherited retrieval paths.
 */
using System;
using System.Text;
using BrilalinComun;

namespace DorreRel
{
	public class TmspBoPreferenciasEmpresaInventarios : TmspObjetoDeNegocio
	{
		public string MetodoCosteo { get; set; }

		public TmspBoPreferenciasEmpresaInventarios() 
        {
            Persistor = new TmspPersistorPreferenciasEmpresaInventarios(this);
            // Inicializar runs before the descriptions and gender are set. Those fields are
            // assigned afterwards and are not reset by it.
            Inicializar();
            FDescripcionSingular = "preferencia de empresa de inventarios";
            FDescripcionPlural = "preferencias de empresa de inventarios";
            FGenero = TmspCommon.TmspNaturalezaType.tntFem;
        }

        public override void Inicializar()
        {
            base.Inicializar();
            // The costing method starts as an empty string until data is loaded.
            MetodoCosteo = String.Empty;
        }

        protected override void RedactarError(TmspException AException, String AAccion)
        {
            if (AException.GetType() == typeof(TmspExceptionBaseDatos))
            {
                TmspExceptionBaseDatosDescripcion.AsignarMensajeDeExcepcion(AException as TmspExceptionBaseDatos, this, AAccion);
            }
            // The message always says the preferences could not be read, whatever the action
            // passed in. Subclasses of TmspException match neither branch.
            if (AException.GetType() == typeof(TmspException))
            {
                StringBuilder MensajeError = new StringBuilder();
                MensajeError.Append("No es posible leer las preferencias de empresa de inventarios.");
                MensajeError.AppendLine();
                MensajeError.Append(AException.Message);
                AException.MessageBrilalin = MensajeError.ToString();                
            }
        }

		public override void Guardar()
		{
            // Always throws; the preferences cannot be stored through this object.
            throw new TmspException("No hay implementacion del Guardar para las preferencias de empresa de inventarios.", 0, "BoPreferenciasEmpresaInventarios");
		}

        public override void Recuperar(int AId, bool ALazyMode)
        {
            // Always throws, for any id and lazy mode.
            throw new TmspException("No hay implementacion del Recuperar por id para las preferencias de empresa de inventarios.", 0, "BoPreferenciasEmpresaInventarios");
        }
	}
}
