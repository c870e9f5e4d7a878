/*
 * Loads a company price list from PRECIOS_EMPRESA into a TmspBoPrecioEmp, either by its Id or by
 * its internal code. It also resolves a price-list key from CLAVES_CAT_SEC to an element Id. Each
 * query runs in its own automatic transaction on the chosen session, with no catch or rollback.
 * When no row matches, the object is reset with Inicializar; when one does, it is filled and
 * flagged as neither new nor modified.
 */
using System.Text;
using System.Data.Common;
using BrilalinComun;

namespace LanraDor
{
    public class TmspPersistorPrecioEmp : TmspPersistor
    {
        private readonly TmspBoPrecioEmp FBoPrecioEmp;

        public TmspPersistorPrecioEmp(TmspBoPrecioEmp APrecio)
        {
            if (APrecio == null)
            {
                // A null target is rejected with TmspException in both constructors, before any
                // session is taken.
                throw new TmspException("No se indicó Precio.");
            }

            FSesionBD = TmspStrgyVarGlobales.GetInstancia().GetSesion("Empresa");
            FBoPrecioEmp = APrecio;
        }

        public TmspPersistorPrecioEmp(TmspBoPrecioEmp APrecio, string ASesion)
        {
            if (APrecio == null)
            {
                throw new TmspException("No se indicó Precio.");
            }

            FSesionBD = TmspStrgyVarGlobales.GetInstancia().GetSesion(ASesion);
            FBoPrecioEmp = APrecio;
        }

        #region TmspPersistor Members

        public override void Recuperar()
        {
            FSesionBD.SetTransactionType(TmspCommon.TmspTransactionType.tpAutomatic);
            FSesionBD.StartTransaction(this);
            StringBuilder LSb = new StringBuilder();
            LSb.AppendLine("SELECT *");
            LSb.AppendLine("FROM PRECIOS_EMPRESA");
            LSb.AppendLine("WHERE PRECIO_EMPRESA_ID = @PRECIO_EMPRESA_ID");
            FSesionBD.SetQuery(LSb.ToString());
            // The lookup is keyed on FBoPrecioEmp.Id; only the first row read is used.
            FSesionBD.SetQueryParamAsId("PRECIO_EMPRESA_ID", FBoPrecioEmp.Id);
            DbDataReader LCuenta = FSesionBD.EjecutarQuery();

            if (!LCuenta.Read())
            {
                FBoPrecioEmp.Inicializar();
            }
            else
            {
                FBoPrecioEmp.Id = TmspOpcion.OpcStrToInt(LCuenta["PRECIO_EMPRESA_ID"].ToString());
                FBoPrecioEmp.Nombre = LCuenta["NOMBRE"].ToString();
                FBoPrecioEmp.IdInterno = LCuenta["ID_INTERNO"].ToString();             
                // Clearing both flags marks the object as matching the stored row, so it is not
                // treated as new or as changed.
                FBoPrecioEmp.EsNuevo = false;
                FBoPrecioEmp.EsModificado = false;
            }
            LCuenta.Close();
            FSesionBD.CommitTransaction(this);
        }

        public override void Recuperar(int AElementoId)
        {
            // Overwrites the object's Id with the argument and reuses the Id-based load; on no
            // match, Inicializar runs after this assignment.
            FBoPrecioEmp.Id = AElementoId;
            Recuperar();
        }

        #endregion

        #region Métodos Públicos

        /// <summary>
        /// Uses the same mapping as Recuperar but is keyed on ID_INTERNO; if several rows share the
        /// code, the first one returned is the one loaded.
        /// </summary>
        public void RecuperarPorIDInterno(string AIdInterno)
        {
            FSesionBD.SetTransactionType(TmspCommon.TmspTransactionType.tpAutomatic);
            FSesionBD.StartTransaction(this);
            StringBuilder LSb = new StringBuilder();
            LSb.AppendLine("SELECT *");
            LSb.AppendLine("FROM PRECIOS_EMPRESA");
            LSb.AppendLine("WHERE ID_INTERNO = @ID_INTERNO");
            FSesionBD.SetQuery(LSb.ToString());
            FSesionBD.SetQueryParam("ID_INTERNO", AIdInterno);

            DbDataReader LCuenta = FSesionBD.EjecutarQuery();

            if (!LCuenta.Read())
            {
                FBoPrecioEmp.Inicializar();
            }
            else
            {
                FBoPrecioEmp.Id = TmspOpcion.OpcStrToInt(LCuenta["PRECIO_EMPRESA_ID"].ToString());
                FBoPrecioEmp.Nombre = LCuenta["NOMBRE"].ToString();
                FBoPrecioEmp.IdInterno = LCuenta["ID_INTERNO"].ToString();
                FBoPrecioEmp.EsNuevo = false;
                FBoPrecioEmp.EsModificado = false;
            }
            LCuenta.Close();
            FSesionBD.CommitTransaction(this);
        }

        /// <summary>
        /// Returns the ELEM_ID of the first CLAVES_CAT_SEC row whose CLAVE equals the argument; it
        /// does not load or change FBoPrecioEmp.
        /// </summary>
        public int RecuperarIdClave(string AClaveListaPrecios)
        {
            FSesionBD.SetTransactionType(TmspCommon.TmspTransactionType.tpAutomatic);
            FSesionBD.StartTransaction(this);
            StringBuilder LSb = new StringBuilder();
            LSb.AppendLine("SELECT ELEM_ID ");
            LSb.AppendLine("FROM CLAVES_CAT_SEC "); 
            LSb.AppendLine("WHERE CLAVE = @CLAVE ");
            FSesionBD.SetQuery(LSb.ToString());
            FSesionBD.SetQueryParam("CLAVE", AClaveListaPrecios);

            DbDataReader LCuenta = FSesionBD.EjecutarQuery();

            // 0 means no row matched, and it is also the result when ELEM_ID itself converts to 0.
            int LPrecioEmpresaId = 0;
            if (LCuenta.Read())
            {
                LPrecioEmpresaId = TmspOpcion.OpcStrToInt(LCuenta["ELEM_ID"].ToString());               
            }
            LCuenta.Close();
            FSesionBD.CommitTransaction(this);

            return LPrecioEmpresaId;
        }

        #endregion
    }
}
