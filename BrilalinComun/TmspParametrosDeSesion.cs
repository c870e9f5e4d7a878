namespace BrilalinComun
{
    /// <summary>
    /// Parámetros de conexión de una sesión de base de datos, capturados en el login.
    /// </summary>
    public class TmspParametrosDeSesion
    {
        public string Conexion { get; set; }
        public string Servidor { get; set; }
        public string DatabasePath { get; set; }
        public string NombreBD { get; set; }
        public string Usuario { get; set; }
        public string Password { get; set; }
        public string RoleName { get; set; }

        /// <summary>
        /// The copy is shallow, but every member is an immutable string, so changing the copy never
        /// changes the original.
        /// </summary>
        public TmspParametrosDeSesion Copiar()
        {
            return (TmspParametrosDeSesion)MemberwiseClone();
        }
    }
}
