using BrilalinComun;

namespace DorreRel
{
	public class TmspListaDeSeleccionGruposLineas : TmspListaDeSeleccion
	{
		public TmspListaDeSeleccionGruposLineas()
		{
            // Rows come sorted by name and keyed by GRUPO_LINEA_ID.
            FQueryBusqueda = "SELECT GRUPO_LINEA_ID, NOMBRE FROM GRUPOS_LINEAS ORDER BY NOMBRE";
            FLlavePrimaria = "GRUPO_LINEA_ID";
        }
    }
}
