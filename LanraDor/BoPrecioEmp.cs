namespace LanraDor
{
	using BrilalinComun;
	using System;
	using System.Text;

	/// <summary>
	/// Implementacion del objeto de negocio BoPrecioEmp, con los metodos necesarios
	/// para recuperarlo de la base de datos utilizando la clase
	/// TmspPersistorPrecioEmp.
	/// </summary>
	public class TmspBoPrecioEmp : BrilalinComun.TmspObjetoDeNegocio
	{
        #region Atributos
        /// <summary>
        /// Both fields start as empty strings, not null, after Inicializar.
        /// </summary>
        private string FNombre;
		private string FIdInterno;
		#endregion // Atributos

		#region Propiedades

		/// <summary>
		/// Propiedad que proporciona una descripcion del precio.
		/// </summary>
		public string Nombre
		{
			get { return FNombre; }
			set
			{
				// Every setter flags the object as modified and notifies with the property name as
				// a literal. The string must match the property name.
				FNombre = value;
				EsModificado = true;
				FirePropertyChangedNotification("Nombre");
			}
		}

		public string IdInterno
		{
			get { return FIdInterno; }
			set
			{
				FIdInterno = value;
				EsModificado = true;
				FirePropertyChangedNotification("IdInterno");
			}
		}
		#endregion

		#region Constructores

		/// <summary>
		/// Construye e inicializa el objeto, creando en si la instancia del
		/// persistor con el cual llevara a cabo todas las tareas de DML.
		/// </summary>
		public TmspBoPrecioEmp()
		{
			// The persistor receives this instance, so it must exist before the embedded objects
			// are created and the fields initialized.
			Persistor = new TmspPersistorPrecioEmp(this);
			CrearObjetosEmbebidos();
			Inicializar();

			FDescripcionSingular = "precio de empresa";
			FDescripcionPlural = "precios de empresa";
			FGenero = TmspCommon.TmspNaturalezaType.ntMasculino;
		}

		/// <summary>
		/// Construye e inicializa el objeto, creando en si la instancia del
		/// persistor con el cual llevara a cabo todas las tareas de DML.
		/// </summary>
		public TmspBoPrecioEmp(string ASesion)
		{
			Persistor = new TmspPersistorPrecioEmp(this, ASesion);
			CrearObjetosEmbebidos();
			Inicializar();

			// This variant binds the persistor to the named session instead of the default one.
			FDescripcionSingular = "precio de empresa";
			FDescripcionPlural = "precios de empresa";
			FGenero = TmspCommon.TmspNaturalezaType.ntMasculino;
		}
		#endregion // Constructores

		#region Metodos

		/// <summary>
		/// Inicializa los valores necesarios del objeto.
		/// </summary>
		public override void Inicializar()
		{
			base.Inicializar();
			FNombre = "";
			FIdInterno = "";
		}

		public void RecuperarPorIDInterno(string AIdInterno, bool ALazyMode)
		{
			// An empty or null ID skips the lookup. When not lazy, embedded objects are still
			// recovered.
			if (!string.IsNullOrEmpty(AIdInterno))
				((TmspPersistorPrecioEmp)Persistor).RecuperarPorIDInterno(AIdInterno);

			if (!ALazyMode)
				RecuperarObjetosEmbebidos();
		}

		protected override void RedactarError(TmspException AException, string AAccion)
		{
			// Exact type comparison: subclasses of either exception type are not matched and keep
			// their message.
			if (AException.GetType() == typeof(TmspExceptionBaseDatos))
			{
				TmspExceptionBaseDatosDescripcion.AsignarMensajeDeExcepcion(AException as TmspExceptionBaseDatos, this, AAccion);
			}

			if (AException.GetType() == typeof(TmspException))
			{
				// The read-failure text goes first, with the original message on a new line.
				StringBuilder lMensaje = new StringBuilder();
				lMensaje.Append("No es posible leer el precio de empresa.");
				lMensaje.AppendLine();
				lMensaje.Append(AException.Message);
				AException.MessageBrilalin = lMensaje.ToString();
			}
		}

		public override void Guardar()
		{
			// This object is read-only. Any save attempt always throws.
			throw new TmspException("No hay implementacion del Guardar para el precio de empresa.", 0, "BoPrecioEmp");
		}

		#endregion // Metodos

	}

}
