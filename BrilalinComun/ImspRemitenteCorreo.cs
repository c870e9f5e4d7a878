namespace BrilalinComun
{
    /// <summary>
    /// Remitente de los correos: nombre y dirección.
    /// </summary>
    public interface ImspRemitenteCorreo
    {
        /// <summary>
        /// TmspPersDatosRemitentePageCorreo saves the name and the address as two separate options.
        /// </summary>
        string SMTPNombreRemitente { get; set; }
        string SMTPCorreoRemitente { get; set; }
    }
}
