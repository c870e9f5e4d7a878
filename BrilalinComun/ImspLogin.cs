namespace BrilalinComun
{
    /// <summary>
    /// Validación del login: levanta TmspException si el usuario no puede entrar.
    /// </summary>
    public interface ImspLogin
    {
        /// <summary>
        /// Rejection is signalled only by throwing TmspException; a normal return lets the user in.
        /// </summary>
        void EjecutarValidacion(TmspParametrosDeSesion AParametros);
    }

    /// <summary>
    /// Validaciones propias de la aplicación, al final del proceso de entrada.
    /// </summary>
    public interface ImspValLogin
    {
        void EjecutarValidacion();
    }
}
