using BrilalinComun;

namespace LanraDor
{
    /// <summary>
    /// Turns a TmspException into the message text returned to callers.
    /// </summary>
    public interface ImspStrgyDoctoRedaccionErrores
    {
        /// <summary>
        /// Método que permite redactar un error
        /// </summary>
        string RedactarError(TmspException AException);
    }
}
