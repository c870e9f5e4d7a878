using System;
using BrilalinComun;
using System.Text;

namespace LanraDor
{
    /// <summary>
    /// Tax business object. It can be read but not saved, because Guardar always throws.
    /// </summary>
    public class TmspBoImpuesto : TmspObjetoDeNegocio
    {
        private String FNombre;
        private Decimal FPctjeImpuesto;
        private TmspBoTipoImpuesto FTipoImpuesto;

        //Propiedades propias 
        public String Nombre {
            get { return FNombre; }
            // These setters mark the object modified and raise the notification even when the
            // value is unchanged.
            set {
                FNombre = value;
                this.EsModificado = true;
                this.FirePropertyChangedNotification( "Nombre" );
            }
        }

        public Decimal PctjeImpuesto {
            get { return FPctjeImpuesto; }
            set {
                FPctjeImpuesto = value;
                this.EsModificado = true;
                this.FirePropertyChangedNotification( "PctjeImpuesto" );
            }
        }

        public TmspBoTipoImpuesto TipoImpuesto {
            get { return FTipoImpuesto; }
            set {
                FTipoImpuesto = value;
                this.EsModificado = true;
                this.FirePropertyChangedNotification( "TipoImpuesto" );
            }
        } //objeto embebido


        #region Constructores 

        /// <summary>
        /// Without a session, the session name "Empresa" is used, the same one
        /// CrearObjetosEmbebidos() uses.
        /// </summary>
        public   TmspBoImpuesto() {
            //Inicializa el persistor seteando el tipo de persistencia a utilizar
            InicializarConstructor( "Empresa" );
        }

        public   TmspBoImpuesto( TmspSesionBD ASesion ) {
            //Inicializa el persistor seteando el tipo de persistencia a utilizar
            InicializarConstructor( ASesion );
        }

        public   TmspBoImpuesto( String ANombreSesion ) {
            //Inicializa el persistor seteando el tipo de persistencia a utilizar
            InicializarConstructor( ANombreSesion );
        }
        
        /// <summary>
        /// The persistor comes first. CrearObjetosEmbebidos must precede Inicializar, which calls
        /// FTipoImpuesto.Inicializar and would fail on a null field.
        /// </summary>
        private void InicializarConstructor( String ANombreSesion ) {
            Persistor = new TmspPersistorImpuesto( this );
            Persistor.SetSesion( ANombreSesion );
            CrearObjetosEmbebidos( ANombreSesion );
            Inicializar();
            FDescripcionSingular = "impuesto";
            FDescripcionPlural = "impuestos";
            FGenero = TmspCommon.TmspNaturalezaType.EsMasculino;
        }
        
        private void InicializarConstructor( TmspSesionBD ASesion ) {
            Persistor = new TmspPersistorImpuesto( this, ASesion );
            CrearObjetosEmbebidos( ASesion );
            Inicializar();
            FDescripcionSingular = "impuesto";
            FDescripcionPlural = "impuestos";
            FGenero = TmspCommon.TmspNaturalezaType.EsMasculino;
        }
        #endregion Constructores 

        #region metodos 
        /// <summary> 
        /// Prepara el objeto de negocio para dar de alta un nuevo registro 
        /// (en realidad se prepara el objeto con valores por default de cada propiedad) 
        /// </summary> 
        public   override void Inicializar() {
            // Fields are set directly so that resetting neither marks the object modified nor
            // raises notifications.
            base.Inicializar();
            FNombre = "";
            FPctjeImpuesto = 0;
            FTipoImpuesto.Inicializar();
        }

        /// <summary> 
        ///Crea los objetos embebidos 
        /// Este metodo hace el trabajo de la factoria de objetos 
        ///Solo tiene efecto en atributos que usen embebidos 
        /// </summary> 
        public   override void CrearObjetosEmbebidos() {
            ConfigurarObjetosEmbebidos( "Empresa" );
        }

        public   void CrearObjetosEmbebidos( TmspSesionBD ASesion ) {
            ConfigurarObjetosEmbebidos( ASesion );
        }

        public   void CrearObjetosEmbebidos( String ANombreSesion ) {
            ConfigurarObjetosEmbebidos( ANombreSesion );
        }
        
        private void ConfigurarObjetosEmbebidos( String ANombreSesion ) {
            FTipoImpuesto = new TmspBoTipoImpuesto( ANombreSesion );
        }

        private void ConfigurarObjetosEmbebidos( TmspSesionBD ASesion ) {
            FTipoImpuesto = new TmspBoTipoImpuesto( ASesion );
        }

        /// <summary> 
        ///  Configura los propiedades que son clases que dependen de otras clases 
        ///  Este metodo hace el trabajo de la factoria de objetos 
        /// </summary> 
        public   override void RecuperarObjetosEmbebidos() {
            FTipoImpuesto.Recuperar( false );
        }


        /// <summary>
        ///  Redacta el error correcto a presentar al usuario
        /// </summary>
        /// <param name="AException">Excepción generada en la transaccion</param>
        /// <param name="AAccion">Acción que se estaba realizando</param>
        protected override void RedactarError( TmspException AException, String AAccion ) {
            //Excepciones de la base de datos
            if ( AException.GetType() == typeof( TmspExceptionBaseDatos ) ) {
                TmspExceptionBaseDatosDescripcion.AsignarMensajeDeExcepcion( AException as TmspExceptionBaseDatos, this, AAccion );
            }
            //Excepciones generadas por Zennerex
            if ( AException.GetType() == typeof( TmspException ) ) {
                StringBuilder lStrErrores = new StringBuilder();
                lStrErrores.Append( "No es posible leer el impuesto" ); //El impuesto no ha sido dado de alta.
                lStrErrores.AppendLine();
                lStrErrores.Append( AException.Message );
                AException.MessageBrilalin = lStrErrores.ToString();
            }
        }
        
        public   override void Guardar() {
            // Always throws; taxes are never saved through this object.
            throw new TmspException("No hay implementacion del Guardar para el impuesto.", 0, "BoImpuesto");
        }
        #endregion
    } // fin de la clase Boimpuesto 
}
