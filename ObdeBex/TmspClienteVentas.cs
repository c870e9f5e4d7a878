using System;

namespace ObdeBex
{
    /// <summary>
    /// Informacion del monto total de ventas entre un rango de fechas de un un cliente dado
    /// </summary>
    public class TmspClienteVentas
    {
        /// <summary>
        /// Importe total de ventas de un cliente entre un rango de fechas dado
        /// </summary>
        public Decimal ImporteVentas { get; set; }
        /// <summary>
        /// Id del cliente seleccionado.
        /// </summary>
        public int ClienteId { get; set; }
        /// <summary>
        /// Fecha inicial del rango de fechas, si se requiere el total de ventas por una expecifica fecha, solo se debe de asignar este campo
        /// </summary>
        public DateTime FechaInicial { get; set; }
        /// <summary>
        /// Fecha final del rango de fechas, si se requiere el total de ventas por una expecifica fecha, este campo se debe igualar con la fecha inicial
        /// </summary>
        public DateTime FechaFinal { get; set; }
        /// <summary>
        /// Tipo de venta, bruta o neta, recibe el parametro de la enumeracion
        /// </summary>
        public TmspTipoVenta TipoVenta { get; set; }

        public TmspClienteVentas()
        {
            this.Inicializar();
        }

        /// <summary>
        /// Constructor por cliente
        /// </summary>
        /// <param name="AClienteId">Id del cliente que se requiere las ventas netas</param>
        public TmspClienteVentas(int AClienteId)
        {
            // ClienteId is assigned after Inicializar. Inicializar never touches it, so the given
            // id is kept.
            this.Inicializar();
            ClienteId = AClienteId;
        }


        /// <summary>
        /// Inicializa la clase con sus valores default
        /// </summary>
        public void Inicializar()
        {           
            ImporteVentas = 0;                                              //Importe se inicializa en 0
            TipoVenta = TmspTipoVenta.tpvntNeta;                            //Se ponen por default las ventas netas
            // Setting the start to 1900-01-01 makes the default range reach back over all recorded
            // sales.
            FechaInicial = new DateTime(1900, 01, 01);                      //Se inicializa a una fecha anormal
            // The end defaults to the value from TmspInfoServerBd rather than the local
            // DateTime.Now.
            FechaFinal = BrilalinComun.TmspInfoServerBd.GetFechaHoraServer();    //Se inicializa a la fecha del sistema
        }

        /// <summary>
        /// Enumeracion de los tipos de venta
        /// </summary>
        public enum TmspTipoVenta
        {
            /// <summary>
            /// The explicit values are 0 and 1. Inicializar uses tpvntNeta as the default.
            /// </summary>
            tpvntNeta = 0,
            tpvntBruta = 1
        }
    }
}
