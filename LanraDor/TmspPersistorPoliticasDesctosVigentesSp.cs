/*
 * Reads the discount policies in force for the article, date and branch held in a
 * TmspPoliticasDesctosVigentesSp. It selects from database table functions on the "Empresa"
 * session. A one-letter code picks volume, client or promotion policies, each mapped to a list of
 * TmspPoliticaVig. Volume policies can then be expanded into their unit and discount tiers by
 * policy Id. Each query runs in its own automatic transaction that is committed after the reader
 * is closed; this class has no catch or rollback path. It does not derive from TmspPersistor and
 * keeps its own session field.
 */
using BrilalinComun;
using System.Collections.Generic;
using System.Text;

namespace LanraDor
{
    public class TmspPersistorPoliticasDesctosVigentesSp
    {
        private readonly TmspSesionBD FSesionBD;
        /// <summary>
        /// Supplies the Articulo, Cliente, Fecha and IdDeSucursal parameters; it is read at query
        /// time, so changes between calls take effect on the next query.
        /// </summary>
        private readonly TmspPoliticasDesctosVigentesSp FPoliticasVigentes;

        public TmspPersistorPoliticasDesctosVigentesSp(TmspPoliticasDesctosVigentesSp APoliticas)
        {
            FSesionBD = TmspStrgyVarGlobales.GetInstancia().GetSesion("Empresa");
            FPoliticasVigentes = APoliticas;
        }

        #region Métodos Públicos

        /// <summary>
        /// Obtiene las políticas vigentes según el tipo.
        /// ATipo: V - por volumen; C - por cliente; P - por periodo
        /// </summary>
        /// <param name="ATipo"></param>
        /// <returns></returns>
        public List<TmspPoliticaVig> ObtenerPoliticasVigentes(string ATipo)
        {
            // Matching is exact and case-sensitive: "v" or any code other than V, C or P returns
            // null rather than an empty list, so callers must check for null.
            if (ATipo == "V")
                return ObtenerPoliticasVigentesVol();

            if (ATipo == "C")
                return ObtenerPoliticasVigentesCte();

            if (ATipo == "P")
                return ObtenerPoliticasVigentesPromo();

            return null;
        }

        #endregion

        #region Métodos Privados

        private List<TmspPoliticaVig> ObtenerPoliticasVigentesVol()
        {
            StringBuilder LSb;
            FSesionBD.SetTransactionType(TmspCommon.TmspTransactionType.tpAutomatic);
            FSesionBD.StartTransaction(this);
            LSb = new StringBuilder();
            LSb.AppendLine("SELECT A.POLITICA_ID, A.NOMBRE_POLITICA, A.DESCUENTO, A.ES_EXCLUSIVO ");
            // The third argument is a fixed literal passed as-is; only the article, sale date and
            // branch come from the policy holder.
            LSb.AppendLine("FROM GET_POLS_DSCTO_VOL(@ARTICULO_ID, @FECHA_VENTA, 999999999, @SUCURSAL_ID) A ");

            FSesionBD.SetQuery(LSb.ToString());
            FSesionBD.SetQueryParamAsId("ARTICULO_ID", FPoliticasVigentes.Articulo.Id);
            FSesionBD.SetQueryParam("FECHA_VENTA", FPoliticasVigentes.Fecha);
            FSesionBD.SetQueryParam("SUCURSAL_ID", FPoliticasVigentes.IdDeSucursal);
            System.Data.Common.DbDataReader LReader = FSesionBD.EjecutarQuery();

            List<TmspPoliticaVig> LpoliticaLts = new List<TmspPoliticaVig>();

            while (LReader.Read())
            {
                TmspPoliticaVig LpoliticaVig = new TmspPoliticaVig();
                // Volume policies carry their POLITICA_ID, which is the key
                // ObtenerPoliticasVigentesVolumenDet expects.
                LpoliticaVig.Id = TmspOpcion.OpcStrToInt(LReader["POLITICA_ID"].ToString());
                LpoliticaVig.Nombre = LReader["NOMBRE_POLITICA"].ToString();
                LpoliticaVig.PctjeDscto = TmspOpcion.OpcStrToDecimal(LReader["DESCUENTO"].ToString());
                // ES_EXCLUSIVO is read as a string and converted with OpcStrToBool, the same way
                // in all three policy kinds.
                LpoliticaVig.Exclusiva = TmspOpcion.OpcStrToBool(LReader["ES_EXCLUSIVO"].ToString());

                LpoliticaLts.Add(LpoliticaVig);
            }
            LReader.Close();
            FSesionBD.CommitTransaction(this);
            return LpoliticaLts;
        }

        /// <summary>
        /// Recupera los detalles de una política del tipo volumen o mínimos
        /// </summary>
        /// <param name="APoliticaId"></param>
        /// <returns></returns>
        public List<TmspPoliticaVigDet> ObtenerPoliticasVigentesVolumenDet(int APoliticaId)
        {
            FSesionBD.SetTransactionType(TmspCommon.TmspTransactionType.tpAutomatic);
            FSesionBD.StartTransaction(this);
            StringBuilder LSb = new StringBuilder();
            LSb.AppendLine("SELECT A.UNIDADES, A.DESCUENTO ");
            LSb.AppendLine("FROM GET_DSCTOS_POL_VOL(@POLITICA_ID, @ARTICULO_ID) A ");
            LSb.AppendLine("ORDER BY A.UNIDADES ");

            FSesionBD.SetQuery(LSb.ToString());
            FSesionBD.SetQueryParamAsId("POLITICA_ID", APoliticaId);
            // The article Id is taken from the policy holder, so the tiers are scoped to the same
            // article that produced the policy list.
            FSesionBD.SetQueryParamAsId("ARTICULO_ID", FPoliticasVigentes.Articulo.Id);
            System.Data.Common.DbDataReader LReader = FSesionBD.EjecutarQuery();

            List<TmspPoliticaVigDet> LpoliticaDetLts = new List<TmspPoliticaVigDet>();

            while (LReader.Read())
            {
                TmspPoliticaVigDet LpoliticaDetVig = new TmspPoliticaVigDet();
                LpoliticaDetVig.Unidades = TmspOpcion.OpcStrToDecimal(LReader["UNIDADES"].ToString());
                LpoliticaDetVig.PctjeDscto = TmspOpcion.OpcStrToDecimal(LReader["DESCUENTO"].ToString());

                LpoliticaDetLts.Add(LpoliticaDetVig);
            }
            LReader.Close();
            FSesionBD.CommitTransaction(this);
            return LpoliticaDetLts;
        }

        private List<TmspPoliticaVig> ObtenerPoliticasVigentesCte()
        {
            StringBuilder LSb;
            FSesionBD.SetTransactionType(TmspCommon.TmspTransactionType.tpAutomatic);
            FSesionBD.StartTransaction(this);
            LSb = new StringBuilder();
            LSb.AppendLine("SELECT A.NOMBRE_POLITICA, A.DESCUENTO, A.ES_EXCLUSIVO ");
            // Client policies also need FPoliticasVigentes.Cliente, whose Id is passed alongside
            // the article, date and branch.
            LSb.AppendLine("FROM GET_POLS_DSCTO_ARTCLI(@CLIENTE_ID, @ARTICULO_ID, @FECHA_VENTA, @SUCURSAL_ID) A ");

            FSesionBD.SetQuery(LSb.ToString());
            FSesionBD.SetQueryParamAsId("CLIENTE_ID", FPoliticasVigentes.Cliente.Id);
            FSesionBD.SetQueryParamAsId("ARTICULO_ID", FPoliticasVigentes.Articulo.Id);
            FSesionBD.SetQueryParam("FECHA_VENTA", FPoliticasVigentes.Fecha);
            FSesionBD.SetQueryParam("SUCURSAL_ID", FPoliticasVigentes.IdDeSucursal);
            System.Data.Common.DbDataReader LReader = FSesionBD.EjecutarQuery();

            List<TmspPoliticaVig> LpoliticaLts = new List<TmspPoliticaVig>();

            while (LReader.Read())
            {
                TmspPoliticaVig LpoliticaVig = new TmspPoliticaVig();
                // The client query selects no policy Id, so Id is set to 0; these entries cannot
                // be passed to the detail method.
                LpoliticaVig.Id = 0;
                LpoliticaVig.Nombre = LReader["NOMBRE_POLITICA"].ToString();
                LpoliticaVig.PctjeDscto = TmspOpcion.OpcStrToDecimal(LReader["DESCUENTO"].ToString());
                LpoliticaVig.Exclusiva = TmspOpcion.OpcStrToBool(LReader["ES_EXCLUSIVO"].ToString());

                LpoliticaLts.Add(LpoliticaVig);
            }
            LReader.Close();
            FSesionBD.CommitTransaction(this);
            return LpoliticaLts;
        }

        private List<TmspPoliticaVig> ObtenerPoliticasVigentesPromo()
        {
            StringBuilder LSb;
            FSesionBD.SetTransactionType(TmspCommon.TmspTransactionType.tpAutomatic);
            FSesionBD.StartTransaction(this);
            LSb = new StringBuilder();
            LSb.AppendLine("SELECT A.NOMBRE_POLITICA, A.DESCUENTO, A.ES_EXCLUSIVO ");
            LSb.AppendLine("FROM GET_POLS_DSCTO_PROMO(@ARTICULO_ID, @FECHA_VENTA, @HORA_VENTA, @SUCURSAL_ID) A ");

            FSesionBD.SetQuery(LSb.ToString());
            FSesionBD.SetQueryParamAsId("ARTICULO_ID", FPoliticasVigentes.Articulo.Id);
            FSesionBD.SetQueryParam("FECHA_VENTA", FPoliticasVigentes.Fecha);
            // Both the date and the time parameters receive the same Fecha value, so the time
            // component of Fecha is what HORA_VENTA carries.
            FSesionBD.SetQueryParam("HORA_VENTA", FPoliticasVigentes.Fecha);
            FSesionBD.SetQueryParam("SUCURSAL_ID", FPoliticasVigentes.IdDeSucursal);
            System.Data.Common.DbDataReader LReader = FSesionBD.EjecutarQuery();

            List<TmspPoliticaVig> LpoliticaLts = new List<TmspPoliticaVig>();

            while (LReader.Read())
            {
                TmspPoliticaVig LpoliticaVig = new TmspPoliticaVig();
                // As with client policies, no Id is selected, so promotion entries also carry Id
                // 0.
                LpoliticaVig.Id = 0;
                LpoliticaVig.Nombre = LReader["NOMBRE_POLITICA"].ToString();
                LpoliticaVig.PctjeDscto = TmspOpcion.OpcStrToDecimal(LReader["DESCUENTO"].ToString());
                LpoliticaVig.Exclusiva = TmspOpcion.OpcStrToBool(LReader["ES_EXCLUSIVO"].ToString());

                LpoliticaLts.Add(LpoliticaVig);
            }
            LReader.Close();
            FSesionBD.CommitTransaction(this);
            return LpoliticaLts;
        }
        #endregion
    }
}
