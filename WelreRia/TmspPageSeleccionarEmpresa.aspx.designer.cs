namespace WelreRia
{
    public partial class TmspPageSeleccionarEmpresa
    {
        protected global::JalreVo.TmspUCSeleccionarEmpresa usrctrlSeleccionarEmpresa;
    }
}
