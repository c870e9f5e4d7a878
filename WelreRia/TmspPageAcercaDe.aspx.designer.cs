namespace WelreRia
{
    public partial class TmspPageAcercaDe
    {
        protected global::JalreVo.TmspUCAcercaDe usrctrlAcercaDe;
    }
}
