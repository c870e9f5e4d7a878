using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using BrilalinComun;
using CyteMex;


namespace JalreVo
{
	public class TmspUCCalendario : UserControl
	{
		protected TextBox txtbxFecha;
		protected Button btnFecha;
		protected HtmlGenericControl dvCalendario;
		protected Calendar clndrFecha;

		#region Propiedades

		public String DescripcionFecha
		{
			set
			{
				this.ViewState[this.UniqueID + "DescripcionFecha"] = value;
			}
			// Returns an empty string when the entry was never set. Calling ToString on the
			// missing entry throws, and the catch handles it.
			get
			{
				try
				{
					return this.ViewState[this.UniqueID + "DescripcionFecha"].ToString();
				}
				catch (Exception)
				{
					return String.Empty;
				}
			}
		}

		public TmspCommon.TmspNaturalezaType NaturalezaFecha
		{
			set
			{
				this.ViewState[this.UniqueID + "NaturalezaFecha"] = value;
			}
			get
			{
				try
				{
					// If the entry is unset, the cast of null to the enum throws, and the getter
					// falls back to Comun.
					return (TmspCommon.TmspNaturalezaType)this.ViewState[this.UniqueID + "NaturalezaFecha"];
				}
				catch (Exception)
				{
					return TmspCommon.TmspNaturalezaType.Comun;
				}
			}
		}

		/// <summary>
		/// Excepción para que no se deshabilite el botón del control hermano en caso de que sea la fecha final,
		/// habrá que indicar cuál control debe deshabilitar este Uc, si no se indica nada entonces deshabilitará al control hermano,
		/// en caso de tener los 2 UC fechas en el mismo control padre.
		/// </summary>
		public String IdExcepcionDeshabilitarBehind
		{
			set
			{
				this.ViewState[this.UniqueID + "IdExcepcionDeshabilitarBehind"] = value;
			}
			get
			{
				try
				{
					return this.ViewState[this.UniqueID + "IdExcepcionDeshabilitarBehind"].ToString();
				}
				catch (Exception)
				{
					return String.Empty;
				}
			}
		}

		public bool Enabled
		{
			get { return txtbxFecha.Enabled; }
			set
			{
				txtbxFecha.Enabled = value;
				clndrFecha.Enabled = value;
				btnFecha.Enabled = value;
			}
		}

		public DateTime Fecha
		{
			// Validates first, so invalid text raises from ValidaFecha before ParseExact is
			// reached. The text is day, month, four-digit year.
			get
			{
				ValidaFecha();
				return DateTime.ParseExact(txtbxFecha.Text, "dd/MM/yyyy", null);
			}
			set
			{ txtbxFecha.Text = value.ToString("dd/MM/yyyy"); }
		}
		#endregion

		#region Metodos

		public void ValidaFecha()
		{
			// The hosting page must implement ImspErrorNotifierPage. Validation errors are written
			// to its label.
			Label lblError = ((ImspErrorNotifierPage)Page).GetLabelError();
			TmspValidaTextBox ValidaTxtbxFecha = new TmspValidaTextBox(txtbxFecha, lblError, DescripcionFecha.ToLower(),
				NaturalezaFecha, TmspCommon.TmspCardinalityType.Comun);
			ValidaTxtbxFecha.ValidaFecha();
		}

		protected void btnFecha_Click(object sender, EventArgs e)
		{
			MostrarCalendario();
		}

		private void MostrarCalendario()
		{
			DateTime Date;
			// An empty box is filled with the server's date at midnight, so the calendar opens on
			// today's date.
			if (txtbxFecha.Text.Trim().Length == 0)
			{
				DateTime FechaHoraServer = TmspInfoServerBd.GetFechaHoraServer();
				DateTime LoadDate = new DateTime(FechaHoraServer.Year, FechaHoraServer.Month, FechaHoraServer.Day);
				txtbxFecha.Text = LoadDate.ToString("dd/MM/yyyy");
			}
			try
			{
				ValidaFecha();
			}
			catch (TmspException)
			{
				TmspFocoControl.EstablecerFocoControl(txtbxFecha, Page);
				return;
			}
			Date = TmspStrings.StrToDateTimeddMMyyyy(txtbxFecha.Text);
			clndrFecha.SelectedDate = Date;
			clndrFecha.VisibleDate = Date;
			// The class attribute records whether the calendar is open. Any value other than
			// BloqueOcultar is treated as open and closes it.
			if (dvCalendario.Attributes["class"] == "BloqueOcultar")
			{
				dvCalendario.Attributes["class"] = "BloqueMostrar";
				clndrFecha.Visible = true;
				DeshabilitarControles();
				return;
			}
			dvCalendario.Attributes["class"] = "BloqueOcultar";
			clndrFecha.Visible = false;
			HabilitarControles();
			TmspFocoControl.EstablecerFocoControl(txtbxFecha, Page);
		}

		/// <summary>
		/// Este método asume que el otro UC calendario está incluido en el mismo control padre que éste UC y habilita o
		/// deshabilitaya los hermanos de éste UC para evitar movimientos no deseados mientras este UC calendario está
		/// desplegado.
		/// </summary>
		private void DeshabilitarControles()
		{
			// The hosting page must implement ImspPageCalendario. This control's own ID is passed
			// unless an override ID has been given.
			if (String.IsNullOrEmpty(IdExcepcionDeshabilitarBehind)==true)
			{
				((ImspPageCalendario)Page).DeshabilitarControlesDetrasCal(this.ID);
			}
			else
			{
				((ImspPageCalendario)Page).DeshabilitarControlesDetrasCal(IdExcepcionDeshabilitarBehind);
			}
		}

		private void HabilitarControles()
		{
			((ImspPageCalendario)Page).HabilitarControlesDetrasCal();
		}

		protected void clndrFecha_SelectionChanged(object sender, EventArgs e)
		{
			FechaSelected();
		}

		/// <summary>
		/// Actualiza el valor del TextBox y oculta el calendario
		/// </summary>
		private void FechaSelected()
		{
			txtbxFecha.Text = clndrFecha.SelectedDate.ToString("dd/MM/yyyy");
			dvCalendario.Attributes["class"] = "BloqueOcultar";
			clndrFecha.Visible = false;
			HabilitarControles();
			TmspFocoControl.EstablecerFocoControl(txtbxFecha, Page);
		}

		public void SetFocus()
		{
			TmspFocoControl.EstablecerFocoControl(txtbxFecha, Page);
		}

		#endregion Métodos
	}
}
