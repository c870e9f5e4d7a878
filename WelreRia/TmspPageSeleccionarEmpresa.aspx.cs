/*
 * Gives the inherited company-selection page its user control as the view it works with.
 */
using CyteMex.Pages;
using JalreVo;

namespace WelreRia
{
    public partial class TmspPageSeleccionarEmpresa : TmspPageSeleccionarEmpresaBase
    {
        protected override CyteMex.ImspVistaSeleccionarEmpresa GetView()
        {
            return usrctrlSeleccionarEmpresa;
        }
    }
}
