namespace BrilalinComun
{
    /// <summary>
    /// Ayudantes de cadenas.
    /// </summary>
    public static class TmspStrings
    {
        //Una ruta que empieza con "/" es de un servidor Unix
        public static bool EsRutaUnix(string ARuta)
        {
            return !string.IsNullOrEmpty(ARuta) && ARuta.Trim().StartsWith("/");
        }
    }
}
