using System;
using System.Data;

namespace BrilalinComun
{
    /// <summary>
    /// Consultas varias de la empresa.
    /// </summary>
    public class TmspPersistorMisc : TmspPersistor
    {
        public TmspPersistorMisc()
        {
            SetSesion("Empresa");
        }

        public int GetMonedaLocalId()
        {
            FSesionBD.SetQuery("SELECT FIRST 1 MONEDA_ID FROM MONEDAS WHERE ES_MONEDA_LOCAL = 'S'");
            DataTable lTabla = FSesionBD.EjecutarQueryVista();
            if (lTabla.Rows.Count == 0)
                throw new TmspException("No está definida la moneda local.", 0, "TmspPersistorMisc.GetMonedaLocalId");
            return Convert.ToInt32(lTabla.Rows[0][0]);
        }
    }
}
