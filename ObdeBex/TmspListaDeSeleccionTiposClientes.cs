/*
 * Selection list of customer types, giving id and name from TIPOS_CLIENTES ordered by name and
 * keyed by TIPO_CLIENTE_ID.
 */
using BrilalinComun;
using BrilalinComun.TmspCommon;
using ObdeBex;

namespace ObdeBex
{
    public
        class TmspListaDeSeleccionTiposClientes: TmspListaDeSeleccion
    {
        public
            TmspListaDeSeleccionTiposClientes() : base()
        {
            FQueryBusqueda = "SELECT TIPO_CLIENTE_ID, NOMBRE " +
                "FROM TIPOS_CLIENTES ORDER BY NOMBRE";
            FLlavePrimaria = "TIPO_CLIENTE_ID";
        }
    }
}
