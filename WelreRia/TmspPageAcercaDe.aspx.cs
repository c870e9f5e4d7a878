/*
 * Page whose only own logic hands its base class the view to work with: the about user control
 * declared on this page.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using JalreVo;
using CyteMex;
using CyteMex.Pages;

namespace WelreRia
{
    public partial class TmspPageAcercaDe : TmspPageAcercaDeBase
    {
        #region Protected Methods

        protected override ImspVistaAcercaDe GetView()
        {
            return usrctrlAcercaDe;
        }


        #endregion
    } //Clase
} //namespace
