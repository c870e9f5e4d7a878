namespace BrilalinComun
{
    /// <summary>
    /// Versiones de los sistemas. Una versión es un entero mayor*10000 + menor*100 + revisión.
    /// </summary>
    public static class TmspVersionesSis
    {
        //Versión de Zennerex en ruta
        private const int VERSION_MR = 71708;

        public static int VersionDelSistema(string ANombreApp)
        {
            return VERSION_MR;
        }

        public static int VersionMR()
        {
            return VERSION_MR;
        }

        public static string VersionToStr(int AVersion)
        {
            // Example: 20503 gives "2.5.3". Parts are not zero-padded, so 20003 gives "2.0.3".
            return (AVersion / 10000) + "." + (AVersion / 100 % 100) + "." + (AVersion % 100);
        }
    }
}
