/*
 * Builds a sales invoice on top of the shared sales-document base class. Each constructor passes
 * the session to the base, which creates the totals calculator. It then installs the invoice
 * validation and error-wording strategies, creates and resets the embedded objects, and finally
 * applies the invoice defaults. Both constructors follow the same order of calls.
 */
using BrilalinComun;
using System;
using System.Configuration;

namespace LanraDor
{
    /// <summary>
    /// Objeto representa una Factura. :TmspBoDoctoVe
    /// </summary>
    public class TmspBoFactura : TmspBoDoctoVe
    {   
        public Boolean UsarPctjeComisionVendedor {
            get;
            set;
        }

        public Double PctjeComisionVendedor {
            get;
            set;
        }

        public Boolean UsarCondPagoCliente {
            get;
            set;
        }

        public Int32 CondPagoClienteId {
            get;
            set;
        }

        public Int32 FormaCobroId {
            get;
            set;
        }

        public String NumCtaPago {
            get;
            set;
        }

        public String ClaveUsoCFDI {
            get;
            set;
        }

        public String NombreArchivo {
            get;
            set;
        }
        
        public String CandadoId {
            get;
            set;
        }

        public Int32 DireccionFacturacionId {
            get;
            set;
        }

        public Boolean CambiarDireccionDeFacturacion {
            get;
            set;
        }

        #region Constructores
        public   TmspBoFactura( String ANombreSesion ) : base( ANombreSesion ) {
            //Inicializa los objetos polimorficos 
            this.FValidaciones = new TmspStrgyValidacionesFactura( TmspStrgyVarGlobales.GetInstancia().GetSesion( ANombreSesion ) );
            // The base class never assigns these two strategies, so without them ValidarDatos and
            // RedactarError would fail with a NullReferenceException.
            this.FRedaccionesErrores = new TmspStrgyRedaccionErroresFactura();

            // This must run before Inicializar. That reset calls Inicializar on the client,
            // currency and tax objects and clears the line list, all of which are still null on a
            // fresh instance.
            CrearObjetosEmbebidos( ANombreSesion );
            Inicializar( ANombreSesion );
            InicializarFactura();
		}

        public   TmspBoFactura( TmspSesionBD ASesion ) : base( ASesion ) {
            //Inicializa los objetos polimorficos 
            this.FValidaciones = new TmspStrgyValidacionesFactura( ASesion );
            this.FRedaccionesErrores = new TmspStrgyRedaccionErroresFactura();

            CrearObjetosEmbebidos( ASesion );
            Inicializar( ASesion );
            InicializarFactura();
        }
                
        #endregion Constructores
        #region Metodos
        /// <summary>
        /// Inicializa los valores propios de la factura
        /// </summary>
        public   void InicializarFactura() {
            this.DescripcionPlural = "facturas";
            this.DescripcionSingular = "factura";
            Genero = TmspCommon.TmspNaturalezaType.EsFemenino;
            // Both flags start as true, while CondPagoClienteId and PctjeComisionVendedor keep
            // their default of zero.
            this.UsarCondPagoCliente = true;
            this.UsarPctjeComisionVendedor = true;
            // The application configuration must define ClaveUsoCFDI. If the key is absent, the
            // indexer yields null, the ToString call throws, and construction of the invoice
            // fails.
            ClaveUsoCFDI = ConfigurationManager.AppSettings["ClaveUsoCFDI"].ToString();
        }
        #endregion
    } // fin de la clase BoFactura
}
