namespace ElteVel
{
    /// <summary>
    /// Reglas de los datos del cliente nuevo; el código es el que la página de la visita traduce.
    /// </summary>
    public enum ReglaDatosClienteNuevo
    {
        /// <summary>
        /// These numbers are the codes the visit page translates, so changing one changes the
        /// message it shows.
        /// </summary>
        NombreRequerido = 3,
        CalleRequerida = 4,
        CiudadRequerida = 5,
        TelefonoRequerido = 6,
        RFCRequerido = 7
    }
}
