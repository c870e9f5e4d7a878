using System;

namespace BrilalinComun
{
    /// <summary>
    /// Usuario conectado, registrado en la tabla USUARIOS de la base de datos Config.
    /// </summary>
    [Serializable]
    public class TmspBoUsuario : TmspObjetoDeNegocio
    {
        public string Nombre { get; set; }
        public bool ReiniciarContrasena { get; set; }

        public TmspBoUsuario()
        {
            FDescripcionSingular = "usuario";
            FDescripcionPlural = "usuarios";
            Persistor = new TmspPersistorUsuario(this);
        }

        public void Recuperar(string ANombreUsuario)
        {
            // Nombre is assigned before the base load runs with true.
            Nombre = ANombreUsuario;
            Recuperar(true);
        }
    }
}
