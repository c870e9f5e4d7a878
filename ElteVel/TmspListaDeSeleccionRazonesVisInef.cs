using BrilalinComun;

namespace ElteVel
{

    /// <summary>
    /// Lista de selección de razones de visita inefectiva.
    /// </summary>
    public class TmspListaDeSeleccionRazonesVisInef : TmspListaDeSeleccion
    {
        public TmspListaDeSeleccionRazonesVisInef()
            : base()
        {
            // The query must select the primary-key column named below. Entries are listed by
            // NOMBRE.
            FQueryBusqueda = "SELECT RAZON_VIS_INEF_ID, NOMBRE, ES_PREDET FROM RAZONES_VIS_INEF ORDER BY NOMBRE";
            FLlavePrimaria = "RAZON_VIS_INEF_ID";
        }
    }
}
