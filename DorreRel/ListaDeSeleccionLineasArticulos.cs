/*
 * Selection list of article lines ordered by name, with LINEA_ARTICULO_ID as the key for chosen
 * rows.
 */
using BrilalinComun;

namespace DorreRel
{
	public class TmspListaDeSeleccionLineasArticulos : TmspListaDeSeleccion
	{
		public TmspListaDeSeleccionLineasArticulos()
		{
            FQueryBusqueda = "SELECT LINEA_ARTICULO_ID, NOMBRE FROM LINEAS_ARTICULOS ORDER BY NOMBRE";
            FLlavePrimaria = "LINEA_ARTICULO_ID";
        }
    }
}
