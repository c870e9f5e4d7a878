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
            // If several currencies are marked local, one of them is taken.
            FSesionBD.SetQuery("SELECT FIRST 1 MONEDA_ID FROM MONEDAS WHERE ES_MONEDA_LOCAL = 'S'");
            DataTable lTabla = FSesionBD.EjecutarQueryVista();
            // Throws instead of returning 0, so callers never get an invalid currency id.
            if (lTabla.Rows.Count == 0)
                throw new TmspException("No está definida la moneda local.", 0, "TmspPersistorMisc.GetMonedaLocalId");
            return Convert.ToInt32(lTabla.Rows[0][0]);
        }

        //Visita planeada (L) de hoy o antes para el cliente, del agente del usuario; 0 si no hay
        public int GetVisitaPlaneada(int AClienteId, string AUsuario)
        {
            // The cast drops the time, so a visit planned for any hour today counts. The ascending
            // order returns the oldest pending visit.
            FSesionBD.SetQuery("SELECT FIRST 1 V.VISITA_ID FROM VISITAS V JOIN AGENTES A ON A.AGENTE_ID = V.AGENTE_ID " +
                "WHERE V.CLIENTE_ID = @CLIENTE_ID AND UPPER(A.USUARIO) = UPPER(@USUARIO) AND V.ESTATUS = 'L' " +
                "AND CAST(V.FECHA_PLANEADA AS DATE) <= CURRENT_DATE ORDER BY V.FECHA_PLANEADA");
            FSesionBD.SetQueryParamAsId("CLIENTE_ID", AClienteId);
            FSesionBD.SetQueryParam("USUARIO", AUsuario);
            DataTable lTabla = FSesionBD.EjecutarQueryVista();
            return lTabla.Rows.Count == 0 ? 0 : Convert.ToInt32(lTabla.Rows[0][0]);
        }

        //Descuento máximo del artículo (ARTICULOS.PCTJE_DSCTO_MAX); sin máximo es 100
        public decimal GetDsctoMaxArt(int AArticuloId, DateTime AFecha, int ASucursalId)
        {
            FSesionBD.SetQuery("SELECT PCTJE_DSCTO_MAX FROM ARTICULOS WHERE ARTICULO_ID = @ARTICULO_ID");
            FSesionBD.SetQueryParamAsId("ARTICULO_ID", AArticuloId);
            DataTable lTabla = FSesionBD.EjecutarQueryVista();
            // No article, or a NULL maximum, gives 100, which means no limit.
            if (lTabla.Rows.Count == 0 || lTabla.Rows[0][0] == DBNull.Value)
                return 100;
            return Convert.ToDecimal(lTabla.Rows[0][0]);
        }
    }
}
