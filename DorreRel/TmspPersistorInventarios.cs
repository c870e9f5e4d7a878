/*
 * Reads single inventory figures for an article and a warehouse from stored procedures: maximum
 * assemblies, available stock, units pending receipt and units pending dispatch. The first two
 * methods take the ids as arguments, while the last two read the public properties, which must be
 * set before the call. Each method configures and starts its own transaction, reads one row
 * through a data reader, closes the reader and commits, and returns 0 when no row comes back. An
 * ApplicationException rolls back the transaction and is rethrown.
 */
using System;
using System.Text;
using BrilalinComun;

namespace DorreRel
{
    public class TmspPersistorInventarios : TmspPersistor
    {
        /// <summary>
        /// Inputs for GetUnidadesPorRecibir and GetUnidadesPorSurtir only; the other two methods
        /// ignore these properties.
        /// </summary>
        public int IdDeArticulo { get; set; }
        public int IdDeAlmacen { get; set; }
        /// <summary>
        /// Upper date bound sent as FECHA; if it is never set, it is DateTime.MinValue.
        /// </summary>
        public DateTime LimiteSuperiorParaFechaDeEntrega { get; set; }
        /// <summary>
        /// Only GetUnidadesPorSurtir sends this value.
        /// </summary>
        public int IdDeSucursal { get; set; }

        #region Constructores
        public TmspPersistorInventarios()
            : base()
        {
            // Uses the shared "Empresa" session from the global variables instance.
            FSesionBD = TmspStrgyVarGlobales.GetInstancia().GetSesion("Empresa");
        }
        #endregion

        public double GetEnsamblesMaximos(int AArtId, int AAlmId)
        {
            try
            {
                //Inicializa la transaccion
                this.ConfigTransaction();
                // The transaction is configured and then started through the base class; every
                // method here repeats this pattern.
                base.StartTransaction(this);


                string vConsulta = "SELECT * FROM CALC_ENSAMMAX_ARTALM_S (@ARTICULO_ID, @ALMACEN_ID)";


                this.FSesionBD.SetQuery(vConsulta);
                this.FSesionBD.SetQueryParamAsId("ARTICULO_ID", AArtId);
                this.FSesionBD.SetQueryParamAsId("ALMACEN_ID", AAlmId);

                System.Data.Common.DbDataReader vRecordSet = this.FSesionBD.EjecutarQuery();
                double vResultado;


                if (vRecordSet.Read())
                {
                    // The column's text is parsed with Double.Parse under the current culture.
                    vResultado = Double.Parse(vRecordSet["MAX_ENSAMBLES"].ToString());

                    // A result of exactly 9999999999 is returned as 0, the same value as when no
                    // row comes back.
                    if (vResultado == 9999999999)
                        vResultado = 0;
                }
                else
                    vResultado = 0;

                vRecordSet.Close();
                base.CommitTransaction(this);
                return vResultado;

            }
            catch (ApplicationException)
            {
                this.FSesionBD.RollbackTransaction(this);
                throw;
            }
        }

        public double GetExistenciaDisponible(int AArtId, int AAlmId)
        {
            try
            {
                //Inicializa la transaccion
                this.ConfigTransaction();
                base.StartTransaction(this);

                // The third argument is always 0 here.
                string vConsulta = "SELECT * FROM CALC_DISP_ARTALM_S (@ARTICULO_ID, @ALMACEN_ID, 0)";


                this.FSesionBD.SetQuery(vConsulta);
                this.FSesionBD.SetQueryParamAsId("ARTICULO_ID", AArtId);
                this.FSesionBD.SetQueryParamAsId("ALMACEN_ID", AAlmId);

                System.Data.Common.DbDataReader vRecordSet = this.FSesionBD.EjecutarQuery();
                double vResultado;


                if (vRecordSet.Read())
                    vResultado = Double.Parse(vRecordSet["EXIS_DISP"].ToString());
                else
                    vResultado = 0;

                vRecordSet.Close();
                base.CommitTransaction(this);
                return vResultado;

            }
            catch (ApplicationException)
            {
                this.FSesionBD.RollbackTransaction(this);
                throw;
            }
        }

        public double GetUnidadesPorRecibir()
        {
            double vResultado;
            StringBuilder vBuilder = new StringBuilder();

            try
            {
                //Inicializa la transaccion
                this.ConfigTransaction();
                base.StartTransaction(this);

                // COALESCE turns a sum over no pending rows into 0, so the query still returns one
                // row.
                vBuilder.AppendLine("SELECT COALESCE(SUM(UNID_POR_RECIBIR),0) AS UNID_POR_RECIBIR");
                vBuilder.AppendLine("FROM PENDIENTES_REC(0, @ARTICULO_ID, @ALMACEN_ID, @FECHA)");

                this.FSesionBD.SetQuery(vBuilder.ToString());
                this.FSesionBD.SetQueryParamAsId("ARTICULO_ID", this.IdDeArticulo);
                this.FSesionBD.SetQueryParamAsId("ALMACEN_ID", this.IdDeAlmacen);
                this.FSesionBD.SetQueryParam("FECHA", this.LimiteSuperiorParaFechaDeEntrega);

                System.Data.Common.DbDataReader vRecordSet = this.FSesionBD.EjecutarQuery();

                if (vRecordSet.Read())
                    vResultado = Double.Parse(vRecordSet["UNID_POR_RECIBIR"].ToString());
                else
                    vResultado = 0;

                vRecordSet.Close();
                base.CommitTransaction(this);
                return vResultado;

            }
            catch (ApplicationException)
            {
                this.FSesionBD.RollbackTransaction(this);
                throw;
            }
        }

        public double GetUnidadesPorSurtir()
        {
            double vResultado;
            StringBuilder vBuilder = new StringBuilder();

            try
            {
                //Inicializa la transaccion
                this.ConfigTransaction();
                base.StartTransaction(this);

                vBuilder.AppendLine("SELECT COALESCE(SUM(UNID_POR_SURTIR),0) AS UNID_POR_SURTIR");
                // Same shape as the receipt query, plus the branch; SUCURSAL_ID is sent with
                // SetQueryParam rather than as an id parameter.
                vBuilder.AppendLine("FROM PENDIENTES_SURT(0, @ARTICULO_ID, @ALMACEN_ID, @FECHA, @SUCURSAL_ID)");

                this.FSesionBD.SetQuery(vBuilder.ToString());
                this.FSesionBD.SetQueryParamAsId("ARTICULO_ID", this.IdDeArticulo);
                this.FSesionBD.SetQueryParamAsId("ALMACEN_ID", this.IdDeAlmacen);
                this.FSesionBD.SetQueryParam("FECHA", this.LimiteSuperiorParaFechaDeEntrega);
                this.FSesionBD.SetQueryParam("SUCURSAL_ID", this.IdDeSucursal);

                System.Data.Common.DbDataReader vRecordSet = this.FSesionBD.EjecutarQuery();

                if (vRecordSet.Read())
                    vResultado = Double.Parse(vRecordSet["UNID_POR_SURTIR"].ToString());
                else
                    vResultado = 0;

                vRecordSet.Close();
                base.CommitTransaction(this);
                return vResultado;

            }
            catch (ApplicationException)
            {
                this.FSesionBD.RollbackTransaction(this);
                throw;
            }
        }
    }
}
