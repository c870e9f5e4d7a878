/*
 * Business object for an article. Each constructor binds it to a TmspPersistorArticulo, optionally
 * on a given database session, and sets the singular, plural and gender used in messages. It then
 * creates the embedded objects and resets the fields. Most setters mark the object as modified and
 * raise a change notification. Loading goes through the persistor, either by key or through the
 * inherited paths. Saving is blocked: Guardar always throws, so the object is effectively
 * read-only.
 */
using System;
using System.Text;
using System.Collections.Generic;
using BrilalinComun;

namespace DorreRel
{
    /// <summary>
    /// The backing fields are used only by the notifying properties. Inicializar writes these
    /// fields directly, so a reset neither marks the object modified nor raises notifications.
    /// </summary>
    public class TmspBoArticulo : TmspObjetoDeNegocio
    {
        //recordatorio. El campo GENERO se inicializa como TBrilalinNaturalezaType
        private string FNombre;
        private int FLineaId;
        private int FGrupoId;
        private string FClave;
        private string FUVenta;
        private string FSeguimiento;

        //propiedades 
        public string Nombre
        {
            get
            {
                return FNombre;
            }
            set
            {
                FNombre = value;
                // Each notifying setter follows the same two steps: flag the object as modified,
                // then announce the change by property name. It does this even when the new value
                // equals the old one.
                this.EsModificado = true;
                this.FirePropertyChangedNotification("Nombre");
            }
        }

        public int LineaId
        {
            get
            {
                return FLineaId;
            }
            set
            {
                FLineaId = value;
                EsModificado = true;
					  FirePropertyChangedNotification("LineaId");
            }
        }

        public int GrupoId
        {
            get
            {
                return FGrupoId;
            }
            set
            {
                FGrupoId = value;
                this.EsModificado = true;
 					  FirePropertyChangedNotification("GrupoId");
           }
        }

        public string Clave
        {
            get
            {
                return FClave;
            }
            set
            {
                FClave = value;
                this.EsModificado = true;
 					  FirePropertyChangedNotification("Clave");
           }
        }

        public string UVenta
        {
            get
            {
                return FUVenta;
            }
            set
            {
                FUVenta = value;
                this.EsModificado = true;
 					  FirePropertyChangedNotification("UVenta");
           }
        }

        public string Seguimiento
        {
            get
            {
                return FSeguimiento;
            }
            set
            {
                FSeguimiento = value;
                this.EsModificado = true;
 					  FirePropertyChangedNotification("Seguimiento");
           }
        }

        /// <summary>
        /// These auto-properties skip both the modified flag and the notification. Changing them is
        /// not reported to listeners.
        /// </summary>
        public bool EsAlmacenable { get; set; }
        public bool EsJuego { get; set; }
        public string Estatus { get; set; }
        public string CausaSusp { get; set; }
        public bool Suspendido 
        {
            get
            {
                // Only the status codes "S", "V" and "C" count as suspended. The default "A" set
                // by Inicializar, a null Estatus or any other code gives false.
                return (Estatus == "S" || Estatus == "V" || Estatus == "C") ? true : false; 
            }
        }
        public string ClaveListaPrecios { get; set; }

        public TmspBoArticulo()
        {
            // The persistor is created before CrearObjetosEmbebidos and Inicializar run, and it
            // keeps a reference to this object.
            Persistor = new TmspPersistorArticulo(this);
            FDescripcionSingular = "artículo";
            FDescripcionPlural = "artículos";
            FGenero = TmspCommon.TmspNaturalezaType.tntMasc;
            CrearObjetosEmbebidos();
            Inicializar();
        }

        public TmspBoArticulo(TmspSesionBD ASesion)
        {
            // Same as the parameterless constructor, except the persistor works on the session
            // passed in.
            Persistor = new TmspPersistorArticulo(this, ASesion);
            FDescripcionSingular = "artículo";
            FDescripcionPlural = "artículos";
            FGenero = TmspCommon.TmspNaturalezaType.tntMasc;
            CrearObjetosEmbebidos();
            Inicializar();
        }

        //metodos publicos
        public override void Inicializar()
        {
            // The base reset runs first, then the article's own defaults. A fresh article is
            // storable, not a kit, and has status "A".
            base.Inicializar();
            FNombre = "";
            FLineaId = 0;
            FGrupoId = 0;
            FClave = ""; 
            FUVenta = ""; 
            EsJuego = false;
            EsAlmacenable = true;
            Estatus = "A";
        }

        public void RecuperarPorClave(string AClave, bool ALazyMode)
        {
            // A null or empty key skips the lookup altogether, and no error is raised.
            if (!String.IsNullOrEmpty(AClave))
            {
                ((TmspPersistorArticulo)this.Persistor).RecuperarPorClave(AClave);
            }
            // Embedded objects are loaded whenever ALazyMode is false. This happens even when the
            // key was empty and nothing was looked up.
            if (!ALazyMode)
            {
                RecuperarObjetosEmbebidos();
            }
        }
      
        public List<int> GetImpuestosIds()
        {
            // The tax ids come straight from the persistor, based on whatever article it currently
            // holds.
            return ((TmspPersistorArticulo)this.Persistor).GetImpuestos();
        }

        /// <summary>
        /// The type checks are exact matches, so a subclass of either exception type gets neither
        /// message. A database exception gets its text from the shared descriptor. A plain
        /// TmspException gets "No es posible &lt;action&gt; el artículo." followed by its own
        /// message.
        /// </summary>
        protected override void RedactarError(TmspException AException, String AAccion)
        {
            if (AException.GetType() == typeof(TmspExceptionBaseDatos))
            {
                TmspExceptionBaseDatosDescripcion.AsignarMensajeDeExcepcion(AException as TmspExceptionBaseDatos, this, AAccion);
            }
            if (AException.GetType() == typeof(TmspException))
            {
                StringBuilder MensajeError = new StringBuilder();
                MensajeError.Append("No es posible "+AAccion+" el artículo.");
                MensajeError.AppendLine();
                MensajeError.Append(AException.Message);
                AException.MessageBrilalin = MensajeError.ToString();                
            }
        }

        //Este método se implementa aquí para evitar la actualización de artículos.
        public override void Guardar()
        {
            // Always throws, so callers cannot persist changes to an article through this object.
            throw new TmspException("Actualmente no hay actualización de artículos.", 0, "TmspBoArticulo.Guardar");
        }

	}//fin clase
} 
