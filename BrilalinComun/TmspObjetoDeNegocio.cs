/*
 * Base of the business objects: it holds the id and state flags and forwards Recuperar, Guardar,
 * Eliminar and Cancelar to the assigned Persistor, running the matching validation hook first.
 * Each operation catches TmspException, lets the subclass reword it through RedactarError and
 * rethrows the same instance. A new instance starts as EsNuevo; a successful recover or save
 * clears both flags, and any property notification sets EsModificado. GetDescripcion builds the
 * noun phrase for messages from the descriptions and gender a subclass assigns.
 */
using System;
using BrilalinComun.TmspCommon;

namespace BrilalinComun
{
    /// <summary>
    /// Base de los objetos de negocio: identificador, estado (nuevo, modificado) y las operaciones
    /// que se delegan al persistor.
    /// </summary>
    [Serializable]
    public abstract class TmspObjetoDeNegocio
    {
        protected string FDescripcionSingular;
        protected string FDescripcionPlural;
        protected TmspNaturalezaType FGenero;

        public int Id { get; set; }
        public bool EsNuevo { get; set; }
        public bool EsModificado { get; set; }
        /// <summary>
        /// Must be set before any of the four operations, since each one dereferences it.
        /// </summary>
        public TmspPersistor Persistor { get; set; }
        public string AGENTE { get; set; }

        protected TmspObjetoDeNegocio()
        {
            EsNuevo = true;
        }

        protected void FirePropertyChangedNotification(string APropiedad)
        {
            // The property name is not recorded; any change just marks the whole object as
            // modified.
            EsModificado = true;
        }

        public virtual void CrearObjetosEmbebidos()
        {
        }

        public virtual void RecuperarObjetosEmbebidos()
        {
        }

        public virtual void Inicializar()
        {
            Id = 0;
            EsNuevo = true;
            EsModificado = false;
        }

        public virtual void Recuperar()
        {
            Recuperar(false);
        }

        public virtual void Recuperar(bool ALazyMode)
        {
            try
            {
                //Sin Id, el persistor recupera con los demás datos del objeto
                if (Id == 0)
                    Persistor.Recuperar();
                else
                    Persistor.Recuperar(Id);
                // Lazy mode loads only the object's own data; embedded objects are fetched only
                // when ALazyMode is false.
                if (!ALazyMode)
                    RecuperarObjetosEmbebidos();
                // The flags are cleared only after the persistor and the embedded retrieval both
                // succeed; on an exception they keep their previous values.
                EsNuevo = false;
                EsModificado = false;
            }
            catch (TmspException ex)
            {
                RedactarError(ex, "recuperar");
                // Rethrowing with throw; keeps the original stack trace, and because it is the
                // same instance, any wording set by RedactarError reaches the caller. Exceptions
                // other than TmspException pass through untouched.
                throw;
            }
        }

        public virtual void Recuperar(int AId, bool ALazyMode)
        {
            Id = AId;
            Recuperar(ALazyMode);
        }

        public virtual void Guardar()
        {
            try
            {
                // Validation runs before persistence, so a failing ValidarDatos stops the write
                // and its exception is also routed through RedactarError.
                ValidarDatos();
                Persistor.Guardar();
                EsNuevo = false;
                EsModificado = false;
            }
            catch (TmspException ex)
            {
                RedactarError(ex, "guardar");
                throw;
            }
        }

        public virtual void Eliminar()
        {
            try
            {
                ValidarEliminacion();
                // Unlike Guardar, Eliminar and Cancelar leave EsNuevo and EsModificado as they
                // were.
                Persistor.Eliminar();
            }
            catch (TmspException ex)
            {
                RedactarError(ex, "eliminar");
                throw;
            }
        }

        public virtual void Cancelar()
        {
            try
            {
                ValidarCancelacion();
                Persistor.Cancelar();
            }
            catch (TmspException ex)
            {
                RedactarError(ex, "cancelar");
                throw;
            }
        }

        public virtual void ValidarDatos()
        {
        }

        public virtual void ValidarEdicion()
        {
        }

        public virtual void ValidarEliminacion()
        {
        }

        public virtual void ValidarCancelacion()
        {
        }

        public virtual void InicializarEstado()
        {
        }

        public virtual void GuardarEstado()
        {
        }

        public virtual void RecuperarEstado()
        {
        }

        //Frase para mensajes: "la visita", "el pedido", "las visitas", ...
        public string GetDescripcion(bool AConArticulo, TmspTipoArticuloType ATipoArticulo, TmspCardinalityType ACardinalidad)
        {
            bool lPlural = ACardinalidad == TmspCardinalityType.Multivaluado;
            string lDescripcion = lPlural ? FDescripcionPlural : FDescripcionSingular;
            if (!AConArticulo)
                return lDescripcion;
            bool lFemenino = FGenero == TmspNaturalezaType.Femenino;
            // ATipoArticulo is not read, so only gender and cardinality pick the article: feminine
            // singular "visita" gives "la visita", masculine plural "pedidos" gives "los pedidos".
            string lArticulo = lPlural ? (lFemenino ? "las" : "los") : (lFemenino ? "la" : "el");
            return lArticulo + " " + lDescripcion;
        }

        /// <summary>
        /// Empty in the base, so by default the exception reaches the caller with its message
        /// unchanged. An override could call
        /// TmspExceptionBaseDatosDescripcion.AsignarMensajeDeExcepcion, which with "guardar"
        /// prefixes "No fue posible guardar el pedido. ".
        /// </summary>
        protected virtual void RedactarError(TmspException AException, string AOperacion)
        {
        }
    }
}
