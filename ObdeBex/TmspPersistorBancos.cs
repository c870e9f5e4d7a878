/*
 * Loads bank records from the BANCOS table into TmspBoBanco objects, either one bank by id or the
 * full list sorted by name. Each read starts its own serializable transaction only when the
 * session is not already inside a single transaction. It then commits or rolls back only the
 * transaction it started. Constructors fall back to the "Empresa" session and to an empty bank
 * object when none is given.
 */
using BrilalinComun;
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;

namespace ObdeBex
{
    public class TmspPersistorBancos : TmspPersistor
    {
        protected TmspBoBanco FBoBanco;
        static object FLocker;

        public TmspPersistorBancos()
            : this(null, "Empresa")
        {
        }

        public TmspPersistorBancos(string aSesion)
            : this(null, aSesion)
        {
        }

        public TmspPersistorBancos(TmspBoBanco aBanco)
            : this(aBanco, "Empresa")
        {
        }

        /// <summary>
        /// The other three constructors chain here, passing a null bank and/or the "Empresa"
        /// session name.
        /// </summary>
        public TmspPersistorBancos(TmspBoBanco aBanco, string ASesion)
        {
            if (aBanco == null)
            {
                aBanco = new TmspBoBanco();
            }
            // The database session is looked up by name from the global instance.
            FSesionBD = TmspStrgyVarGlobales.GetInstancia().GetSesion(ASesion);
            FBoBanco = aBanco;
            FLocker = new object();
        }

        /// <summary>
        /// Sets the id on the held bank, creating one first if needed, then loads it through
        /// Recuperar().
        /// </summary>
        public override void Recuperar(int aBancoId)
        {
            if (FBoBanco == null)
            {
                FBoBanco = new TmspBoBanco();
            }
            FBoBanco.Id = aBancoId;
            Recuperar();
        }

        public override void Recuperar()
        {
            // lTranPropia is true when no outer single transaction is active. Only then does this
            // method start, commit or roll back, so a caller's transaction is left for the caller
            // to finish.
            var lTranPropia = !FSesionBD.TranUnica();
            try
            {
                if (lTranPropia)
                {
                    FSesionBD.SetTransactionType(TmspCommon.TmspTransactionType.Serializable, false);
                    FSesionBD.StartTransaction(this);
                }

                var lStrSQL = new StringBuilder();
                lStrSQL.AppendLine("SELECT * ");
                lStrSQL.AppendLine("FROM BANCOS ");
                lStrSQL.AppendLine("WHERE BANCO_ID = @BANCO_ID");

                FSesionBD.SetQuery(lStrSQL.ToString());
                FSesionBD.SetQueryParam("BANCO_ID", FBoBanco.Id);
                var lTablaDatos = FSesionBD.EjecutarQueryVista();

                // Each NULL column maps to 0, an empty string or false. EsPredet is true only when
                // ES_PREDET is exactly "S".
                if (lTablaDatos != null && lTablaDatos.Rows.Count > 0)
                {
                    FBoBanco.Id = (lTablaDatos.Rows[0]["BANCO_ID"] == DBNull.Value ? 0 : Convert.ToInt32(lTablaDatos.Rows[0]["BANCO_ID"]));
                    FBoBanco.Nombre = (lTablaDatos.Rows[0]["NOMBRE"] == DBNull.Value ? string.Empty : Convert.ToString(lTablaDatos.Rows[0]["NOMBRE"]));
                    FBoBanco.RFC = (lTablaDatos.Rows[0]["RFC"] == DBNull.Value ? string.Empty : Convert.ToString(lTablaDatos.Rows[0]["RFC"]));
                    FBoBanco.ClaveFiscal = (lTablaDatos.Rows[0]["CLAVE_FISCAL"] == DBNull.Value ? string.Empty : Convert.ToString(lTablaDatos.Rows[0]["CLAVE_FISCAL"]));
                    FBoBanco.EsPredet = (lTablaDatos.Rows[0]["ES_PREDET"] != DBNull.Value && Convert.ToString(lTablaDatos.Rows[0]["ES_PREDET"]) == "S");
                }
                else
                {
                    // When no row matches, FBoBanco is replaced by a new object that keeps only
                    // the requested Id, so no earlier field values remain. A bank instance passed
                    // to the constructor is then no longer the one held here.
                    int lBancoId = FBoBanco.Id;
                    FBoBanco = new TmspBoBanco();
                    FBoBanco.Id = lBancoId;
                }

                if (lTranPropia)
                {
                    FSesionBD.CommitTransaction(this);
                }
            }
            catch (ApplicationException)
            {
                if (lTranPropia)
                {
                    FSesionBD.RollbackTransaction(this);
                }
                throw;
            }
        }

        /// <summary>
        /// Returns every bank ordered by NOMBRE, or an empty list when the table has no rows.
        /// </summary>
        public List<TmspBoBanco> RecuperarListaBancos()
        {
            var lTranPropia = !FSesionBD.TranUnica();
            var lLista = new List<TmspBoBanco>();
            try
            {
                if (lTranPropia)
                {
                    FSesionBD.SetTransactionType(TmspCommon.TmspTransactionType.Serializable, false);
                    FSesionBD.StartTransaction(this);
                }

                var lStrSQL = new StringBuilder();
                lStrSQL.AppendLine("SELECT * ");
                lStrSQL.AppendLine("FROM BANCOS ");
                lStrSQL.AppendLine("ORDER BY NOMBRE ");

                FSesionBD.SetQuery(lStrSQL.ToString());
                var lTablaDatos = FSesionBD.EjecutarQueryVista();

                if (lTablaDatos != null && lTablaDatos.Rows.Count > 0)
                {
                    foreach (DataRow lRow in lTablaDatos.Rows)
                    {
                        var lBanco = new TmspBoBanco();

                        if (lRow["BANCO_ID"] != DBNull.Value)
                        {
                            lBanco.Id = Convert.ToInt32(lRow["BANCO_ID"]);
                        }
                        else
                        {
                            lBanco.Id = 0;
                        }

                        if (lRow["NOMBRE"] != DBNull.Value)
                        {
                            lBanco.Nombre = lRow["NOMBRE"].ToString();
                        }
                        else
                        {
                            lBanco.Nombre = "";
                        }

                        if (lRow["RFC"] != DBNull.Value)
                        {
                            lBanco.RFC = lRow["RFC"].ToString();
                        }
                        else
                        {
                            lBanco.RFC = "";
                        }

                        if (lRow["CLAVE_FISCAL"] != DBNull.Value)
                        {
                            lBanco.ClaveFiscal = lRow["CLAVE_FISCAL"].ToString();
                        }
                        else
                        {
                            lBanco.ClaveFiscal = "";
                        }

                        // A NULL value or "N" gives false, and "S" gives true. Any other value
                        // leaves EsPredet as a new TmspBoBanco sets it.
                        if (lRow["ES_PREDET"] == DBNull.Value)
                        {
                            lBanco.EsPredet = false;
                        }
                        else if (lRow["ES_PREDET"].ToString() == "S")
                        {
                            lBanco.EsPredet = true;
                        }
                        else if (lRow["ES_PREDET"].ToString() == "N")
                        {
                            lBanco.EsPredet = false;
                        }

                        lLista.Add(lBanco);
                    }
                }

                if (lTranPropia)
                {
                    FSesionBD.CommitTransaction(this);
                }
            }
            catch (ApplicationException)
            {
                if (lTranPropia)
                {
                    FSesionBD.RollbackTransaction(this);
                }
                throw;
            }

            return lLista;
        }
    }
}
