using System.Web;

namespace LanraDor
{
    /// <summary>
    /// Holds the sales enums shared by the query classes. The members have no explicit values, so
    /// they number 0, 1, 2 in declaration order. Reordering them changes any stored or compared
    /// numeric value.
    /// </summary>
    public class TmspTiposComunesVentas
    {
        public TmspTiposComunesVentas() { }

        /// <summary>
        /// Indica el tipo de datos a consultar
        /// </summary>
        public enum TmspTipoDatosConsulta
        {
            /// <summary>
            /// Tipo de datos importe
            /// </summary>
            tpdtscnsltImporte,

            /// <summary>
            /// Tipo de datos unidades
            /// </summary>
            tpdtscnsltUnidades
        }

        /// <summary>
        /// Indica el tipo de cosnulta
        /// </summary>
        public enum TmspTipoConsultaVentas
        {
            /// <summary>
            /// Tipo de consulta CLIENTE
            /// </summary>
            tpcnsltCliente,

            /// <summary>
            /// Tipo de consulta ARTICULO
            /// </summary>
            tpcnsltArticulo,

            /// <summary>
            /// tipo de consulta de TODOS los almacenes
            /// </summary>
            tpcnsltTodos
        }
    }
}
