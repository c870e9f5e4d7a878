using BrilalinComun;

namespace DorreRel
{
    /// <summary>
    /// Loads the inventory company preferences. Only MetodoCosteo comes from storage.
    /// </summary>
    public class TmspPersistorPreferenciasEmpresaInventarios : TmspPersistor
    {
        #region Atributos privados
        private readonly TmspBoPreferenciasEmpresaInventarios FBoPreferenciasEmpresaInventarios;
        #endregion

        #region Constructores

        /// <summary>
        /// Inicializa una instancia de la clase <see cref="TmspPersistorPreferenciasEmpresaInventarios"/> con
        /// las Preferencias de Empresa como par&aacute;metro.
        /// </summary>
        /// <param name="APreferenciasEmpresaInventarios">Objeto con las Preferencias de Empresa.</param>
        public TmspPersistorPreferenciasEmpresaInventarios(TmspBoPreferenciasEmpresaInventarios APreferenciasEmpresaInventarios)
        {
            this.FBoPreferenciasEmpresaInventarios = APreferenciasEmpresaInventarios;
            FSesionBD = TmspStrgyVarGlobales.GetInstancia().GetSesion("Empresa");
        }
        #endregion

        public override void Recuperar()
        {
            // Método de Costeo
            var vOpcion = new TmspOpcion(@"\PreferenciasEmpresa", "METODO_COSTEO");
            new TmspPersistorOpcion(this.FSesionBD).Recuperar(vOpcion);
            // Initialize runs after the option is read and before MetodoCosteo is assigned. Every
            // other field is therefore left at its initial value.
            FBoPreferenciasEmpresaInventarios.Inicializar();
            FBoPreferenciasEmpresaInventarios.MetodoCosteo = vOpcion.ValorString;
        }
    }
}
