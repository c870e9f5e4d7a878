namespace LanraDor
{
    /// <summary>
    /// Plain data holder with no checks. Nombre and Tipo may be null and PctjeDscto may hold any
    /// decimal, so callers must validate values themselves.
    /// </summary>
    public class TmspPoliticaVig
    {
        /// <summary>Gets or sets the id.</summary>
        /// <value>The id.</value>
        public int Id { get; set; }

        /// <summary>Gets or sets the nombre.</summary>
        /// <value>The nombre.</value>
        public string Nombre { get; set; }

        /// <summary>Gets or sets the tipo.</summary>
        /// <value>The tipo.</value>
        public string Tipo { get; set; }

        /// <summary>Gets or sets the PCTJE dscto.</summary>
        /// <value>The PCTJE dscto.</value>
        public decimal PctjeDscto { get; set; }

        /// <summary>Gets or sets a value indicating whether [exclusiva].</summary>
        /// <value>True, if [exclusiva]; otherwise, false.</value>
        public bool Exclusiva { get; set; }
    }

    /// <summary>
    /// No defaults are set, so a new instance has PctjeDscto and Unidades both zero until assigned.
    /// </summary>
    public class TmspPoliticaVigDet
    {
        /// <summary>Gets or sets the PCTJE dscto.</summary>
        /// <value>The PCTJE dscto.</value>
        public decimal PctjeDscto { get; set; }

        /// <summary>Gets or sets the unidades.</summary>
        /// <value>The unidades.</value>
        public decimal Unidades { get; set; }
    }
}
