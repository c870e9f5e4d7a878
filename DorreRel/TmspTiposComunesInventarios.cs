/*
 * Nested enums shared by inventory queries: query scope, net or gross purchases and sales, value
 * or units, and valuation method. Members take implicit values from 0 in declaration order, so
 * reordering them changes their numbers.
 */
namespace DorreRel
    {
    public class TmspTiposComunesInventarios
       {

        public enum TmspTipoConsultaInventarios
            {
            tpcnsltArticulo,
            tpcnsltTodos
            }


        public enum TmspTipoCompra
            {
            tpcmprNeta,
            tpcmprBruta
            }

        public enum TmspTipoVenta
         {
           tpvntNeta,
           tpvntBruta
         }

        public enum TmspTipoDatosConsulta
         {
            tpdtscnsltValor,
            tpdtscnsltUnidades
         }


        public enum TmspTipoValuacion
         {
            tpvlcnUEPS,
            tpvlcnPEPS,
            tpvlcnPromedio,
            tpvlcnUtimoCosto
         }

        }
    }
