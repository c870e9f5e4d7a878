using System;
using BrilalinComun;
using System.Data.Common;

namespace ObdeBex
{
    /// <summary>
    /// Clase que representa el resumen de actividades de un cliente
    /// </summary>
    public class TmspBoResumenDeActividadesCliente : TmspBoResumenDeActividades
    {
        /// <summary>
        /// Número total de visitas a cliente
        /// </summary>
        public Int32 NumVisitas { get; set; }

        /// <summary>
        /// Número total de visitas planeadas en base a la frecuencia de visita del cliente
        /// </summary>
        public Int32 NumVisitasPlaneadas { get; set; }

        /// <summary>
        /// Método constructor de la clase
        /// </summary>
        public TmspBoResumenDeActividadesCliente()
            : base()
        {
            // Order matters here: the persistor is created first, then the embedded objects, then
            // Inicializar, which clears the lists those objects created.
            this.Persistor = new TmspPersistorResumenDeActividadesCliente(this);
            this.CrearObjetosEmbebidos();
            this.Inicializar();
        }

        /// <summary>
        /// Método constructor de la clase
        /// </summary>
        public TmspBoResumenDeActividadesCliente(string ASesion)
            : base()
        {
            this.Persistor = new TmspPersistorResumenDeActividadesCliente(this, ASesion);
            // The embedded objects are bound to the same session as the persistor, so balance and
            // credit come from that database.
            this.CrearObjetosEspecSesion(ASesion);
            this.Inicializar();
        }

        /// <summary>
        /// Método constructor de la clase
        /// </summary>
        public TmspBoResumenDeActividadesCliente(TmspSesionBD ASesion)
            : base()
        {
            this.Persistor = new TmspPersistorResumenDeActividadesCliente(this, ASesion);
            this.CrearObjetosEspecSesion(ASesion);
            this.Inicializar();
        }
    }
}
