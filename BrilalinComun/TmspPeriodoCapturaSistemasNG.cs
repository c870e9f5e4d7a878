using System;
using System.Data;

namespace BrilalinComun
{
    /// <summary>
    /// Sistemas de la empresa con periodo de captura.
    /// </summary>
    public enum TmspSistemasBrilalinNG
    {
        Ventas,
        CuentasPorCobrar
    }

    /// <summary>
    /// Periodo abierto a la captura de un sistema (tabla PERIODOS_CAPTURA). Sin registro, el
    /// periodo no tiene límites.
    /// </summary>
    public class TmspPeriodoCapturaSistemasNG
    {
        public DateTime FechaInicial { get; set; }
        public DateTime FechaFinal { get; set; }

        public void ObtenerDatos(TmspSistemasBrilalinNG ASistema)
        {
            TmspSesionBD lSesion = TmspStrgyVarGlobales.GetInstancia().GetSesion("Empresa");
            lSesion.SetQuery("SELECT FECHA_INICIAL, FECHA_FINAL FROM PERIODOS_CAPTURA WHERE CLAVE_SISTEMA = @CLAVE_SISTEMA");
            // Every value other than Ventas maps to "CC", so a new enum member would read the
            // CuentasPorCobrar period.
            lSesion.SetQueryParam("CLAVE_SISTEMA", ASistema == TmspSistemasBrilalinNG.Ventas ? "VE" : "CC");
            DataTable lTabla = lSesion.EjecutarQueryVista();
            // With no row the period runs from MinValue to MaxValue, so every date is inside it.
            // Only the first row is read.
            FechaInicial = lTabla.Rows.Count > 0 ? Convert.ToDateTime(lTabla.Rows[0]["FECHA_INICIAL"]) : DateTime.MinValue;
            FechaFinal = lTabla.Rows.Count > 0 ? Convert.ToDateTime(lTabla.Rows[0]["FECHA_FINAL"]) : DateTime.MaxValue;
        }
    }
}
