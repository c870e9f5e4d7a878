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
            RW_PEDIDO
        }
    }
}
