/*
 * Selection list of warehouses, ordered by name and keyed by ALMACEN_ID, including the two flag
 * columns that the existence setup removes.
 */
using BrilalinComun;

namespace DorreRel
{
	public class TmspListaDeSeleccionAlmacenes : TmspListaDeSeleccion
	{
		public TmspListaDeSeleccionAlmacenes()
		{
            FQueryBusqueda = "SELECT ALMACEN_ID, NOMBRE, ES_PPAL, ES_PREDET FROM ALMACENES ORDER BY NOMBRE";
            FLlavePrimaria = "ALMACEN_ID";
        }
	}
}
