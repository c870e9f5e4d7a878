namespace ObdeBex
{
    /// <summary>
    /// Emisión de CFDI de los cobros; mismo orden que TmspBoPreferenciasCc.TmspEmitirCfdiDeLosCobros.
    /// </summary>
    public enum TmspTipoEmisionCfdiCobros
    {
        /// <summary>
        /// Implicit values are 0, 1 and 2. Inserting a member shifts the later ones.
        /// </summary>
        TmspEmitirConCfdi,
        TmspEmitirSinCfdi,
        TmspNoDefinido
    }
}
