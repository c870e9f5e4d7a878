/*
 * Selection list of customer zones, giving id and name from ZONAS_CLIENTES ordered by name and
 * keyed by ZONA_CLIENTE_ID.
 */
using BrilalinComun;
using BrilalinComun.TmspCommon;
using ObdeBex;

namespace ObdeBex
{
    public
        class TmspListaDeSeleccionZonasClientes : TmspListaDeSeleccion
    {
        public
            TmspListaDeSeleccionZonasClientes() : base()
        {
            FQueryBusqueda = "SELECT ZONA_CLIENTE_ID, NOMBRE " +
                "FROM ZONAS_CLIENTES ORDER BY NOMBRE";
            FLlavePrimaria = "ZONA_CLIENTE_ID";
        }
    }
}
