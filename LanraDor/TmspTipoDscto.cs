namespace LanraDor
{
    /// <summary>
    /// One applied discount as listed in DescuentoTipos: its percentage, its Tipo text and its
    /// Factor.
    /// </summary>
    public class TmspTipoDscto
    {
        #region Propiedades

        /// <summary>
        /// Guarda el porcentaje para la politica
        /// </summary>
        public decimal Descuento { get; set; }

        /// <summary>
        /// Guarda el tipo de descuento si es JERARQUICO o NEGOCIADO
        /// </summary>
        public string Tipo { get; set; }

        /// <summary>
        /// Guarda el tipo de factor de la politica si es POR CANTIDAD o POR IMPORTE
        /// </summary>
        public decimal Factor { get; set; }

        #endregion
    }
}
