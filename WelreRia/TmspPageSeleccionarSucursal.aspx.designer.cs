namespace WelreRia
{
    public partial class TmspPageSeleccionarSucursal
    {
        protected global::JalreVo.TmspUCSeleccionarSucursal usrctrlSeleccionarSucursal;
    }
}
