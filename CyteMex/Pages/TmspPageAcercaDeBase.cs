/*
 * Builds an "About" page that shows the system version, license count and plan, serial number and
 * installation type. TmspPage.Page_Load calls Page_Load_Hook before ConfigurarMasterPage. Here
 * Page_Load_Hook first binds the subclass's view. Then, on the first load only, it fills the
 * labels from three native calls that each write into a StringBuilder. ConfigurarMasterPage then
 * calls SetParamsMasterPage, which hides the start button, labels the nav button "Regresar", hides
 * the logo and footer, and sets the location, user and title.
 */
using System;
using System.Web.UI;
using BrilalinComun;
using System.Text;
using System.Runtime.InteropServices;
using System.Configuration;
using System.Web;

namespace CyteMex.Pages
{
	public abstract class TmspPageAcercaDeBase : TmspPage
	{
        protected ImspVistaAcercaDe FVistaAcercaDe;

        /// <summary>
        /// Each subclass supplies the controls to fill; AttachView stores them in FVistaAcercaDe.
        /// </summary>
        protected abstract ImspVistaAcercaDe GetView();

#region METODOS EXTERNOS

		/// <summary>
		/// Each export writes its answer as text into the caller's StringBuilder; the int results
		/// are not read by the code below.
		/// </summary>
		[DllImport("ApiBrilalinLicWeb.dll", SetLastError = true)]
		public static extern int GetNumLicencias(StringBuilder ANumLicencias);
		
		[DllImport("ApiBrilalinLicWeb.dll", SetLastError = true)]
		public static extern int GetNumSerie(StringBuilder ANumSerie);
		
		[DllImport("ApiBrilalinLicWeb.dll", SetLastError = true)]
		public static extern int GetAmbienteInstalacion(StringBuilder ANumSerie);

#endregion

		protected override void Page_Load_Hook(object sender, EventArgs e)
		{
            // Runs on postbacks too, so FVistaAcercaDe is set on every request before anything
            // reads it.
            AttachView();

            if (!this.Page.IsPostBack)
            {
                StringBuilder lNumLic = new StringBuilder();
                StringBuilder lNumSer = new StringBuilder();
                StringBuilder lTipo = new StringBuilder();
                string lTipoAmbiente;
                string lStrLicencia;
                string lNombreApp = ConfigurationManager.AppSettings["NombreApp"];

                GetAmbienteInstalacion(lTipo);
                // Any text other than the two exact PDA values shows "Físico".
                switch (lTipo.ToString())
                {
                    case "(PDA cloud)":
                        lTipoAmbiente = "Cloud";
                        break;
                    case "(PDA local)":
                        lTipoAmbiente = "Local";
                        break;
                    default:
                        lTipoAmbiente = "Físico";
                        break;
                }

                GetNumLicencias(lNumLic);
                // "3" and "4" both map to "Red Pro", and any text outside "0" to "5", such as "7",
                // shows "Red Corporativo".
                switch (lNumLic.ToString())
                {
                    case "0":
                        lStrLicencia = string.Empty;
                        break;
                    case "1":
                        lStrLicencia = "Básico";
                        break;
                    case "2":
                        lStrLicencia = "Red Ligero";
                        break;
                    case "3":
                        lStrLicencia = "Red Pro";
                        break;
                    case "4":
                        lStrLicencia = "Red Pro";
                        break;
                    case "5":
                        lStrLicencia = "Red Premium";
                        break;
                    default:
                        lStrLicencia = "Red Corporativo";
                        break;
                }

                GetNumSerie(lNumSer);

                FVistaAcercaDe.LabelVersion.Text = TmspVersionesSis.VersionToStr(TmspVersionesSis.VersionDelSistema(lNombreApp));
                // For example, a count of "2" displays "2 (Red Ligero)", and "0" displays "0 ()".
                FVistaAcercaDe.LabelLicencias.Text = lNumLic + " (" + lStrLicencia + ")";
                FVistaAcercaDe.LabelSerie.Text = lNumSer.ToString();
                FVistaAcercaDe.LabelTipo.Text = lTipoAmbiente.ToString();
            }
		}

        private void AttachView()
        {
            FVistaAcercaDe = GetView();
        }

		protected override void SetParamsMasterPage()
		{
			//Ocultar botón de inicio
			FMostrarBotonInicio = false;
			//Cambiar texto de botón a Regresar
			FTextoBotonNav = "Regresar";

			//Parámetros a Master Page
			TextoPathUbicacion = "Acerca de";
			// Names longer than 9 characters are cut. For example, a 12-character name shows its
			// first 9 characters followed by "...".
			if (TmspStrgyVarGlobales.GetInstancia().Usuario.Nombre.Length > 9)
			{
				TextoUsuarioConectado = TmspStrgyVarGlobales.GetInstancia().Usuario.Nombre.Substring(0, 9) + "...";
			}
			else
			{
				TextoUsuarioConectado = TmspStrgyVarGlobales.GetInstancia().Usuario.Nombre;
			}
			// ConfigurarMasterPage copies this into Master.Page.Title right after this method
			// returns.
			FTituloPagina = TmspStrgyVarGlobales.GetInstancia().Sistema + " - " + TmspStrgyVarGlobales.GetInstancia().Empresa;
			FMostrarLogo = false;
			FMostrarLinkArriba = false;
		}
	}
}
