namespace BrilalinComun
{
    /// <summary>
    /// Enumeraciones de la aplicación web.
    /// </summary>
    public static class TmspEnumeraciones
    {
        //Página donde se ejecutan las validaciones de sucursales
        public enum TmspPagina
        {
            IndexWeb,
            PageCaptura,
            PageRegistroDeCobro,
            /// <summary>
            /// These names are matched by the page validations.
            /// </summary>
            RW_PEDIDO
        }

        //Tipo de periodo de un visor, con los valores de TmspOpcionPeriodo: todo, o los últimos días (hoy)
        public static class TmspTipoPeriodo
        {
            /// <summary>
            /// These values match TmspOpcionPeriodo.TmspTipoPeriodo: 0 is tppNinguno and 3 is
            /// tppDia.
            /// </summary>
            public const int PerTodos = 0;
            public const int PerHoy = 3;
        }
    }
}
