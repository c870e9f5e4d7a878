/*
 * Runs a customer search for a TmspBuscadorClientes and stores the resulting table back on it.
 * Recuperar searches by customer key or by name, first for an exact match. Only if that finds
 * nothing does it search again with LIKE, as a prefix or anywhere match. Both queries run in one
 * local transaction on the "Empresa" session and skip customers whose ESTATUS is 'B'.
 */
using System;
using System.Text;
using ApiBrilalinDotNetExt;
using BrilalinComun;
using BrilalinComun.TmspCommon;
using ObdeBex;


namespace ObdeBex
{
    public
        class TmspPersBuscadorClientes : TmspPersistor
    {
        /// <summary>
        /// Search object that supplies the criteria and receives the result in DtblBusqueda.
        /// </summary>
        readonly TmspBuscadorClientes FBuscador;

        public TmspPersBuscadorClientes(
            TmspBuscadorClientes ABuscador
            ) : base()
        {
            FSesionBD = TmspStrgyVarGlobales.GetInstancia().GetSesion("Empresa");
            FBuscador = ABuscador;
        }

        public override
            void Recuperar()
        {
            StringBuilder vSentSql = new StringBuilder();

            try
            {
                FSesionBD.SetTransactionType(TmspTransactionType.ttpTransaccionLocal, false);
                FSesionBD.StartTransaction(this);

                // Se busca el cliente que coincida con el valor directo
                string vStrCampo = (FBuscador.StringBusqueda ?? "").Replace("'", "''");

                // Selected columns are aliased ID, NOMBRE and CLAVE in both search modes; the FROM
                // and WHERE head built next is reused by both queries.
                vSentSql.AppendLine("SELECT A.CLIENTE_ID AS ID, A.NOMBRE, B.CLAVE_CLIENTE AS CLAVE ");
                string vStrCampoComp;
                // Key search starts from CLAVES_CLIENTES, giving one row per matching key. Name
                // search starts from CLIENTES and left-joins GET_CLAVE_CLI, so customers without a
                // key still appear with a null CLAVE.
                if (FBuscador.EsBusquedaXClave)
                {
                    vSentSql.Append("FROM CLAVES_CLIENTES B ");
                    vSentSql.Append("LEFT JOIN CLIENTES A ");
                    vSentSql.Append("  ON (B.CLIENTE_ID = A.CLIENTE_ID)");
                    vStrCampoComp = "B.CLAVE_CLIENTE";
                }
                else
                {
                    vSentSql.Append("FROM CLIENTES A ");
                    vSentSql.Append("LEFT JOIN GET_CLAVE_CLI(A.CLIENTE_ID) B ");
                    vSentSql.Append("ON (A.CLIENTE_ID = B.CLIENTE_ID) ");
                    vStrCampoComp = "A.NOMBRE";
                }

                // Case-insensitive mode uppercases both sides with ISO8859_1 text and ES_ES
                // collation. A name search for O'Neil gives WHERE UPPER(CAST(A.NOMBRE AS
                // VARCHAR(200) CHARACTER SET ISO8859_1) COLLATE ES_ES) = UPPER(_ISO8859_1
                // 'O''Neil' COLLATE ES_ES).
                if (FBuscador.CoincidirMayMin)
                {
                    vSentSql.Append(" WHERE ");
                    vSentSql.Append(vStrCampoComp);
                }
                else
                {
                    vSentSql.Append(" WHERE UPPER(CAST(");
                    vSentSql.Append(vStrCampoComp);
                    vSentSql.Append(@" AS VARCHAR(200) CHARACTER SET ISO8859_1");
                    vSentSql.Append(@") COLLATE ES_ES) ");
                }

                StringBuilder vSentSqlCoin = new StringBuilder();
                if (FBuscador.CoincidirMayMin)
                {
                    vSentSqlCoin.Append(" = '");
                    vSentSqlCoin.Append(vStrCampo);
                    vSentSqlCoin.AppendLine(@"'");
                }
                else
                {
                    vSentSqlCoin.Append(@" = UPPER(_ISO8859_1 '");
                    vSentSqlCoin.Append(vStrCampo);
                    vSentSqlCoin.AppendLine(@"' COLLATE ES_ES)");
                }
                vSentSqlCoin.Append(" AND A.ESTATUS <> 'B' ");

                // DtblBusqueda is cleared before each query, so a failed query leaves it null
                // rather than holding an earlier result.
                FBuscador.DtblBusqueda = null;
                FSesionBD.SetQuery(vSentSql + vSentSqlCoin.ToString());
                FBuscador.DtblBusqueda = FSesionBD.EjecutarQueryVista();

                // Se encontró el cliente por valor directo
                if (FBuscador.DtblBusqueda.Rows.Count > 0)
                {
                    // An exact hit ends the search and the LIKE pass does not run.
                    FSesionBD.CommitTransaction(this);
                    return;
                }

                // No se encontró, entonces se busca de acuerdo a las configuraciones de búsqueda
                StringBuilder vSentSqlCom = new StringBuilder();

                // For search text ab, CualquierPosicion yields LIKE '%ab%' and otherwise the
                // prefix form LIKE 'ab%'; the fallback results are ordered by the compared field.
                if (FBuscador.CualquierPosicion)
                {
                    if (FBuscador.CoincidirMayMin)
                    {
                        vSentSqlCom.Append(" LIKE '%");
                        vSentSqlCom.Append(vStrCampo);
                        vSentSqlCom.Append(@"%'");
                    }
                    else
                    {
                        vSentSqlCom.Append(@" LIKE UPPER(_ISO8859_1 '%");
                        vSentSqlCom.Append(vStrCampo);
                        vSentSqlCom.AppendLine(@"%' COLLATE ES_ES)");
                    }
                }
                else
                {
                    if (FBuscador.CoincidirMayMin)
                    {
                        vSentSqlCom.Append(" LIKE '");
                        vSentSqlCom.Append(vStrCampo);
                        vSentSqlCom.Append(@"%'");
                    }
                    else
                    {
                        vSentSqlCom.Append(@" LIKE UPPER(_ISO8859_1 '");
                        vSentSqlCom.Append(vStrCampo);
                        vSentSqlCom.AppendLine(@"%' COLLATE ES_ES)");
                    }
                }
                vSentSqlCom.Append(" AND A.ESTATUS <> 'B' ORDER BY ");
                vSentSqlCom.Append(vStrCampoComp);

                FBuscador.DtblBusqueda = null;
                FSesionBD.SetQuery(vSentSql + vSentSqlCom.ToString());
                FBuscador.DtblBusqueda = FSesionBD.EjecutarQueryVista();
                FSesionBD.CommitTransaction(this);
            }
            catch (TmspException)
            {
                // Only TmspException is caught here; the transaction is rolled back and the
                // exception rethrown unchanged.
                FSesionBD.RollbackTransaction(this);
                throw;
            }
        } // public void Recuperar()
    } // class TmspPersBuscadorClientes
} // namespace ObdeBex
