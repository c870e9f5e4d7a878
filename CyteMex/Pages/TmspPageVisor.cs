/*
 * Base page for list screens built on the TmspUCVisor user control. On every load the derived page
 * fills the protected fields in SetParamsVisor and may register scripts. On the first load those
 * fields configure the control's capture and new pages, its grid, its main filter and its headers.
 * Derived pages have to assign FUCVisor in SetParamsVisor, because CfgControlVisor dereferences
 * it, and add the grid columns in CfgControlVisorColumnasHook.
 */
using BrilalinComun;
using JalreVo;
using JalreVo.Functions.Common;
using System;
using System.Collections.Generic;
using System.Web.UI.WebControls;

namespace CyteMex.Pages
{
    public abstract class TmspPageVisor : TmspPage
    {
        #region Fields
        protected string FPageCapturaNombre;
        protected string FPageNuevoNombre;
        protected TmspUCVisor FUCVisor;
        protected Type FTypeVisor;
        protected string[] FDataKeyNames;
        protected string FDescFiltroPpal;
        protected List<TmspValorDescripcion> FListaFiltroPpal;
        protected string FHeaderVisor;
        protected string FHeaderFiltros;
        #endregion

        #region Abstract Methods
        protected abstract void SetParamsVisor();
        protected abstract void CfgControlVisorColumnasHook();
        #endregion

        protected override void Page_Load_Hook(object sender, System.EventArgs e)
        {
            // Runs before the postback check so the fields are filled on every request, not just
            // the first.
            SetParamsVisor();
            RegistrarScripts();
            if (!Page.IsPostBack)
            {
                CfgControlVisor();
            }
        }
        private void RegistrarScripts()
        {
            RegistrarScriptsHook();
        }
        /// <summary>
        /// Empty by default; override it to register client scripts, and it is called on every
        /// load.
        /// </summary>
        protected virtual void RegistrarScriptsHook()
        {
        }
        private void CfgControlVisor()
        {
            FUCVisor.PageCaptura = FPageCapturaNombre;
            FUCVisor.PageNuevo = FPageNuevoNombre;

            FUCVisor.GridView.Width = Unit.Percentage(100);
            // With automatic columns off, the grid shows only the columns added by
            // CfgControlVisorColumnasHook.
            FUCVisor.GridView.AutoGenerateColumns = false;
            
            // Runs after automatic column generation is turned off and before the data keys are
            // set.
            CfgControlVisorColumnasHook();
            FUCVisor.TypeVisor = FTypeVisor;
            FUCVisor.GridView.DataKeyNames = FDataKeyNames;

            FUCVisor.SetDescripcionFiltroPrincipal(FDescFiltroPpal);
            // FDescFiltroPpal labels the main filter and FListaFiltroPpal supplies its options.
            FUCVisor.LlenarFiltroPrincipal(FListaFiltroPpal);

            FUCVisor.HeaderFiltros = FHeaderFiltros;
            FUCVisor.HeaderVisor = FHeaderVisor;
        }

        /// <summary>
        /// Unlike the company selection page, this page shows the home button and labels the nav
        /// button "Regresar".
        /// </summary>
        protected override void SetParamsMasterPage()
        {
            FTextoBotonNav = "Regresar";
            FMostrarBotonInicio = true;
        }
    }

}
