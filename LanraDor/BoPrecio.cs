using BrilalinComun;
using DorreRel;
using System;
using System.Text;

namespace LanraDor
{
    /// <summary>
    /// Price of an article in a given currency for a company price list. Articulo and PrecioEmpresa
    /// are assigned by the caller and are not created here.
    /// </summary>
    public class TmspBoPrecio : BrilalinComun.TmspObjetoDeNegocio
    {
        private TmspBoMoneda FMoneda;
        private Decimal FImporte;
        private TmspBoArticulo FArticulo;
        private TmspBoPrecioEmp FPrecioEmpresa;
        
        #region Propiedades
        public TmspBoMoneda Moneda
        {
            get { return FMoneda; }
            set
            {
                FMoneda = value;
                base.EsModificado = true;
                base.FirePropertyChangedNotification("Moneda");
            }
        }

        public Decimal Importe
        {
            get { return FImporte; }
            set
            {
                FImporte = value;
                base.EsModificado = true;
                base.FirePropertyChangedNotification("Importe");
            }
        }

        public TmspBoArticulo Articulo
        {
            get { return FArticulo; }
            set
            {
                FArticulo = value;
                base.EsModificado = true;
                base.FirePropertyChangedNotification("Articulo");
            }
        }

        public TmspBoPrecioEmp PrecioEmpresa
        {
            get { return FPrecioEmpresa; }
            set
            {
                FPrecioEmpresa = value;
                base.EsModificado = true;
                base.FirePropertyChangedNotification("PrecioEmpresa");
            }
        }

        /// <summary>
        /// Obtiene la propiedad Nombre de precio empresa.
        /// </summary>
        public String PrecioEmpresaStr
        {
            // Throws while PrecioEmpresa is unassigned, because no constructor creates it.
            get { return FPrecioEmpresa.Nombre; }
        }

        /// <summary>
        /// Obtiene el símbolo de la moneda
        /// </summary>
        public String SimboloMonedaStr
        {
            get { return FMoneda.Simbolo; }
        }
        #endregion Propiedades

        #region Constructores
        public TmspBoPrecio()
        {
            //Inicializa el persistor seteando el tipo de persistencia a utilizar
            Persistor = new TmspPersistorPrecio(this);
            CrearObjetosEmbebidos();
            Inicializar();

            //Constantes heredadas de basica
            FDescripcionSingular = "precio";
            FDescripcionPlural = "precios";
            FGenero = TmspCommon.TmspNaturalezaType.EsMasculino;
        }

        /// <summary>
        /// The parameter is a session name, passed both to the persistor and to the embedded
        /// currency.
        /// </summary>
        public TmspBoPrecio(String ASesion)
        {
            //Inicializa el persistor seteando el tipo de persistencia a utilizar
            Persistor = new TmspPersistorPrecio(this, ASesion);
            CrearObjetosEmbebidos(ASesion);
            Inicializar();

            //Constantes heredadas de basica
            FDescripcionSingular = "precio";
            FDescripcionPlural = "precios";
            FGenero = TmspCommon.TmspNaturalezaType.EsMasculino;
        }
        #endregion Constructores

        #region metodos 

        /// <summary>
        /// Prepara el objeto de negocio para dar de alta un nuevo registro
        /// (en realidad se prepara el objeto con valores por default de cada propiedad)
        /// </summary>
        public override void Inicializar()
        {
            // FMoneda must already exist, so constructors call CrearObjetosEmbebidos first.
            // FArticulo and FPrecioEmpresa keep their values.
            base.Inicializar();
            FImporte = 0;
            FMoneda.Inicializar();
        }

        /// <summary>
        ///Crea los objetos embebidos
        /// Este metodo hace el trabajo de la factoria de objetos
        ///Solo tiene efecto en atributos que usen embebidos
        /// </summary>
        public override void CrearObjetosEmbebidos()
        {
            FMoneda = new TmspBoMoneda();
        }
        public void CrearObjetosEmbebidos(String ASesion)
        {
            FMoneda = new TmspBoMoneda(ASesion);
        }

        /// <summary>
        ///Recuperacion del Objeto
        /// Requiere que el precio de empresa y el artículo estén asignados
        /// </summary>
        public override void Recuperar( Boolean ALazyMode)
        {
            // Both keys are checked before any read, so a missing one is reported with its own
            // message instead of failing inside the persistor.
            if (FPrecioEmpresa == null)
            {
                throw new TmspException("Precio de empresa es nulo", 0, "BoPrecio.Recuperar");
            }

            if (FArticulo == null)
            {
                throw new TmspException("Artículo es nulo", 0, "BoPrecio.Recuperar");
            }
            
            base.Recuperar( ALazyMode);
        }

        /// <summary>
        ///Recuperacion del Objeto
        /// </summary>
        /// <param name="AId">Identificador que se cargara al objeto</param>
        public override void Recuperar(Int32 AId, Boolean ALazyMode )
        {
            // This overload skips the PrecioEmpresa and Articulo checks and the base call, and
            // ALazyMode has no effect.
            Id = AId;
            Persistor.Recuperar(AId);
        }

        /// <summary>
        /// Convierte el importe del precio a la moneda destino en la fecha indicada
        /// </summary> 
        /// <param name="AMonedaDestino">La moneda a la que se convierte el importe</param>
        /// <param name="AFecha">La fecha de la conversión</param>
        /// <returns>El valor convertido a la moneda destino</returns>
        public Decimal ConvertirPrecio( TmspBoMoneda AMonedaDestino, DateTime AFecha )
        {
            // A zero amount returns 0 before the currency checks, so a null currency goes
            // unreported in that case.
            if ( FImporte == 0 ) { return 0; }
            if ( FMoneda == null || AMonedaDestino == null ) {
                throw new TmspException( "No se indicó moneda.", 0, "" );
            }
            // An Id of 0 on either currency yields 0 rather than an exception.
            if ( FMoneda.Id == 0 || AMonedaDestino.Id == 0 ) {
                return 0;
            }
            // The conversion uses the rate for AFecha, so the same price can give different
            // results on different dates.
            return TmspConversionCantidadMoneda.ConvierteImporte( FImporte, FMoneda, AFecha, AMonedaDestino );
        }


        /// <summary>
        /// Redacta el error correcto a presentar al usuario
        /// </summary>
        /// <param name="AException">Excepción generada en la transaccion</param>
        protected override void RedactarError( TmspException AException, String AAccion )
        {
            //Excepciones de la base de datos
            if ( AException.GetType() == typeof( TmspExceptionBaseDatos ) )
            {
                TmspExceptionBaseDatosDescripcion.AsignarMensajeDeExcepcion( AException as TmspExceptionBaseDatos, this, AAccion );
            }
            //Excepciones generadas por Zennerex
            if ( AException.GetType() == typeof( TmspException ) )
            {
                StringBuilder lStrErrores = new StringBuilder();
                lStrErrores.AppendLine( "No es posible leer la moneda" ); //La moneda no ha sido dada de alta en la empresa
                lStrErrores.Append( AException.Message );
                AException.MessageBrilalin = lStrErrores.ToString();
            }
        }

        public override void Guardar()
        {
            // Always throws; prices are never saved through this object.
            throw new TmspException("No hay implementacion del Guardar para el precio.", 0, "BoPrecio");
        }
        #endregion
    } // fin de la clase BoPrecio 
}
