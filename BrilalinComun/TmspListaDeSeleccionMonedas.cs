namespace BrilalinComun
{
    /// <summary>
    /// Lista de selección de monedas.
    /// </summary>
    public class TmspListaDeSeleccionMonedas : TmspListaDeSeleccion
    {
        public TmspListaDeSeleccionMonedas()
        {
            // The column named in FLlavePrimaria must appear in this SELECT, or no primary key is
            // set.
            FQueryBusqueda = "SELECT MONEDA_ID, NOMBRE, SIMBOLO, ES_MONEDA_LOCAL FROM MONEDAS ORDER BY NOMBRE";
            FLlavePrimaria = "MONEDA_ID";
        }
    }

    /// <summary>
    /// Tipos de periodo de los visores: sin periodo.
    /// </summary>
    public static class TmspPeriodosVisor
    {
        public static class TmspTipoPeriodo
        {
            /// <summary>
            /// Matches tppNinguno in TmspOpcionPeriodo.
            /// </summary>
            public const int prdrprtNinguno = 0;
        }
    }
}
