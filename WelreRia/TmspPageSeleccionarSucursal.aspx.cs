/*
 * Gives the inherited branch-selection page its user control, returned from GetView, as the view
 * it works with.
 */
using System.Web.Security;
using System.Web.UI;
using CyteMex.Pages;
using JalreVo;

namespace WelreRia
{
    public partial class TmspPageSeleccionarSucursal : TmspPageSeleccionarSucursalBase
    {
        protected override CyteMex.ImspVistaSeleccionarSucursal GetView()           
        {
            return usrctrlSeleccionarSucursal;
        }
    }
}
