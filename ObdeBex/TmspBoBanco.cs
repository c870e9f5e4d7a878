using BrilalinComun;
using BrilalinComun.Bd;

namespace ObdeBex
{
    /// <summary>
    /// Es el objeto de negocio del banco.
    /// </summary>
    public class TmspBoBanco : TmspObjetoDeNegocio
    {
        /// <summary>
        /// Plain property bag. Unlike TmspBoPreferenciasCc, it assigns no persistor of its own.
        /// </summary>
        public string Nombre { get; set; }
        public string RFC { get; set; }
        public string ClaveFiscal { get; set; }
        public bool EsPredet { get; set; }
    }
}
