/*
 * Reads branch data on a session chosen by name: the branch name, the catalog elements assigned to
 * it, and its order series, stored under document type 'P'. Each method sets its own query on the
 * shared session, so calls run one at a time.
 */
using System.Collections.Generic;
using System.Data;

namespace BrilalinComun
{
    /// <summary>
    /// Consultas de sucursales: nombre y series de pedidos (SERIES_SUCURSALES, TIPO_DOCTO 'P').
    /// </summary>
    public class TmspPersistorSucursal : TmspPersistor
    {
        public TmspPersistorSucursal(string ANombreSesion)
        {
            SetSesion(ANombreSesion);
        }

        public string RecuperarNombreDeSucursal(int ASucursalId)
        {
            FSesionBD.SetQuery("SELECT NOMBRE FROM SUCURSALES WHERE SUCURSAL_ID = @SUCURSAL_ID");
            FSesionBD.SetQueryParamAsId("SUCURSAL_ID", ASucursalId);
            DataTable lTabla = FSesionBD.EjecutarQueryVista();
            // An unknown id returns an empty string, not null.
            return lTabla.Rows.Count > 0 ? lTabla.Rows[0][0].ToString() : string.Empty;
        }

        //Elementos del catálogo (p. ej. PRECIOS_EMPRESA) asignados a la sucursal: columna ELEM_CAT_ID
        public DataTable RecuperarElementosDeUnCatalogoALosQueTieneAccesoUnaSucursal(int ASucursalId, string ACatalogo)
        {
            // The ELEM_CAT_ID alias gives callers the same column name whatever catalog is asked
            // for.
            FSesionBD.SetQuery("SELECT ELEMENTO_ID AS ELEM_CAT_ID FROM ELEMENTOS_SUCURSALES WHERE NOMBRE_CATALOGO = @CATALOGO AND SUCURSAL_ID = @SUCURSAL_ID");
            FSesionBD.SetQueryParam("CATALOGO", ACatalogo);
            FSesionBD.SetQueryParamAsId("SUCURSAL_ID", ASucursalId);
            return FSesionBD.EjecutarQueryVista();
        }

        public List<string> RecuperarListaSeriesPedidosSucursal(int ASucursalId)
        {
            FSesionBD.SetQuery("SELECT SERIE FROM SERIES_SUCURSALES WHERE SUCURSAL_ID = @SUCURSAL_ID AND TIPO_DOCTO = 'P' ORDER BY SERIE");
            FSesionBD.SetQueryParamAsId("SUCURSAL_ID", ASucursalId);
            List<string> lLista = new List<string>();
            foreach (DataRow lRow in FSesionBD.EjecutarQueryVista().Rows)
                lLista.Add(lRow[0].ToString().Trim());
            return lLista;
        }

        public bool SeriePedidosEstaAsignadaASucursal(string ASerie, int ASucursalId)
        {
            // ASerie is bound as given, with no trimming or case change.
            FSesionBD.SetQuery("SELECT COUNT(*) FROM SERIES_SUCURSALES WHERE SUCURSAL_ID = @SUCURSAL_ID AND TIPO_DOCTO = 'P' AND SERIE = @SERIE");
            FSesionBD.SetQueryParamAsId("SUCURSAL_ID", ASucursalId);
            FSesionBD.SetQueryParam("SERIE", ASerie);
            return System.Convert.ToInt32(FSesionBD.EjecutarQueryVista().Rows[0][0]) > 0;
        }
    }
}
