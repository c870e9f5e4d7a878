using System.Web;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using JalreVo;
using BrilalinComun;
using ObdeBex; 

namespace WelreRia
{
    /// <summary>
    /// Definición del visor de clientes.
    /// </summary>
    public class TmspPageVisorClientes : CyteMex.Pages.TmspPageVisor
    {

        #region Poner en el ASPX
        // Estos son los elementos que están en el ASPX y se declararon aquí para evitar error de compilación.
        protected System.Web.UI.WebControls.Label lblMensajes;
        protected TmspUCVisor usrctrlVisor;
        #endregion

        /// <overloads>
        /// Inicializar y configurar los parámetros de los controles del visor.
        /// </overloads>
        /// <summary>
        /// Inicializa y configura los parámetros de los controles del visor de clientes.
        /// </summary>
        /// <remarks>
        /// En los hooks de este grupo solo deben configurarse los controles del visor, 
        /// en las clases descendientes se debe implementar el código específico a un 
        /// tipo de visor, el grueso del procesamiento debe mantenerse en la clase 
        /// TmspPageVisor.
        /// </remarks>
        protected override void SetParamsVisor()
        {
            // CfgControlVisorColumnasHook reaches the grid through FUCVisor, so it must point to
            // the visor control declared in the ASPX.
            base.FUCVisor = this.usrctrlVisor;
            base.FPageCapturaNombre = "TmspPageCliente.aspx";
            base.FPageNuevoNombre = string.Empty;
            base.FTypeVisor = typeof(TmspVisorClientes);
            
            // Key column names must exist in the rows bound to the grid.
            base.FDataKeyNames = new string[] { "CLIENTE_ID" };
            
            base.FDescFiltroPpal = "Grupo:";
            base.FHeaderFiltros = "Ver clientes";
            base.FHeaderVisor = "Clientes";

            // The codes "A", "R" and "P" are the main filter values. The descriptions are only
            // what the user sees.
            base.FListaFiltroPpal = new List<TmspValorDescripcion>() 
                {   new TmspValorDescripcion("A", "Del agente"),
                    new TmspValorDescripcion("R", "De las rutas"),
                    new TmspValorDescripcion("P","Del plan de visitas") };
        }

        /// <summary>
        /// Implementa la creación de las columnas especiales del visor.
        /// </summary>
        /// <remarks>
        /// Los elementos del visor que se indican aquí son agregados a lo indicado 
        /// en el aspx.
        /// </remarks>
        protected override void CfgControlVisorColumnasHook()
        {
            ButtonField colCampo = new ButtonField();
            colCampo.DataTextField = "NOMBRE";
            colCampo.CommandName = "VER_ELEMENTO";
            colCampo.HeaderText = "Nombre";
            this.FUCVisor.GridView.Columns.Add(colCampo);
            // Index 0 is the first column in the whole collection. That is the column added above
            // only when the ASPX declares no columns of its own.
            this.FUCVisor.GridView.Columns[0].ItemStyle.Width = Unit.Percentage(100); 
        }

        /// <summary>
        /// Asigna a los controles de la página maestra los parámetros
        /// correspondientes a la página actual.
        /// </summary>
        protected override void SetParamsMasterPage()
        {
            // The base runs first, so the values assigned below take precedence over any it sets.
            base.SetParamsMasterPage();
            if (!this.Page.IsPostBack)
                base.TextoPathUbicacion = "Clientes";
            // Names longer than 9 characters are cut. A 12-character name shows its first 9
            // characters plus "...", 12 characters in total. A name of exactly 9 characters is
            // shown whole.
            if (TmspStrgyVarGlobales.GetInstancia().Usuario.Nombre.Length > 9)
                base.TextoUsuarioConectado =
                    TmspStrgyVarGlobales.GetInstancia().Usuario.Nombre.Substring(0, 9)
                    + "...";
            else
                base.TextoUsuarioConectado = TmspStrgyVarGlobales.GetInstancia().Usuario.Nombre;
            // The title reads as Sistema, then " - ", then Empresa.
            base.FTituloPagina = TmspStrgyVarGlobales.GetInstancia().Sistema 
                + " - " 
                + TmspStrgyVarGlobales.GetInstancia().Empresa;
        }
    }
}
