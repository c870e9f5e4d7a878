/*
 * Wraps one Firebird connection, one current command and at most one transaction for a named
 * session. Callers call SetQuery, then SetQueryParam, then one Ejecutar method. SetQuery opens the
 * connection on demand, and each Ejecutar attaches whatever transaction is current at that moment.
 * A transaction remembers the object that started it, and only that same reference can commit or
 * roll it back, so inner callers join the outer transaction. Provider errors are rethrown as
 * TmspExceptionBaseDatos carrying the Firebird error code.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using FirebirdSql.Data.FirebirdClient;
using BrilalinComun.TmspCommon;

namespace BrilalinComun
{
    /// <summary>
    /// Sesión con nombre ("Config", "Metadatos", "Empresa") sobre una base de datos Firebird.
    /// Las consultas llevan parámetros @NOMBRE; las transacciones pertenecen al objeto que las inicia.
    /// </summary>
    public class TmspSesionBD
    {
        private FbConnection FConexion;
        private FbTransaction FTransaccion;
        /// <summary>
        /// Compared with ReferenceEquals in Commit and Rollback; null whenever no transaction is
        /// open.
        /// </summary>
        private object FDuenoTransaccion;
        /// <summary>
        /// Affects only the wait mode of the next transaction started; it is reset to tpAutomatic
        /// after each commit or rollback.
        /// </summary>
        private TmspTransactionType FTipoTransaccion = TmspTransactionType.tpAutomatic;
        /// <summary>
        /// Replaced by every SetQuery and used by SetQueryParam and the Ejecutar methods, so
        /// SetQuery must come first.
        /// </summary>
        private FbCommand FComando;
        /// <summary>
        /// Holds the outputs of the last EjecutarQueryProcedure, keyed by result column name; each
        /// SetQuery clears it.
        /// </summary>
        private Dictionary<string, object> FValoresRetorno = new Dictionary<string, object>();

        public string Nombre { get; set; }
        public TmspParametrosDeSesion ParametrosDeSesion { get; set; }

        public TmspSesionBD(string ANombre, TmspParametrosDeSesion AParametros)
        {
            Nombre = ANombre;
            ParametrosDeSesion = AParametros;
        }

        //Archivo de la base de datos: directorio + nombre + .fdb
        public string ArchivoBD
        {
            // Plain concatenation, so DatabasePath must end with a separator: "C:\Datos\" plus
            // "EMPRESA1" gives "C:\Datos\EMPRESA1.fdb".
            get { return ParametrosDeSesion.DatabasePath + ParametrosDeSesion.NombreBD + ".fdb"; }
        }

        public static string CadenaConexion(TmspParametrosDeSesion AParametros, string AArchivo)
        {
            FbConnectionStringBuilder lCsb = new FbConnectionStringBuilder();
            // An empty server falls back to localhost, and the role is set only when one is given.
            lCsb.DataSource = string.IsNullOrEmpty(AParametros.Servidor) ? "localhost" : AParametros.Servidor;
            lCsb.Database = AArchivo;
            lCsb.UserID = AParametros.Usuario;
            lCsb.Password = AParametros.Password;
            if (!string.IsNullOrEmpty(AParametros.RoleName))
                lCsb.Role = AParametros.RoleName;
            lCsb.Charset = "UTF8";
            // With pooling off, Close ends the physical connection.
            lCsb.Pooling = false;
            return lCsb.ToString();
        }

        public void Conectar()
        {
            // An open connection is reused; in any other state a new one is created.
            if (FConexion != null && FConexion.State == ConnectionState.Open)
                return;
            try
            {
                FConexion = new FbConnection(CadenaConexion(ParametrosDeSesion, ArchivoBD));
                FConexion.Open();
            }
            catch (FbException ex)
            {
                // The failed connection is dropped so the next call starts from scratch.
                FConexion = null;
                throw new TmspExceptionBaseDatos(DescribirError(ex), ex.ErrorCode, "TmspSesionBD.Conectar " + Nombre);
            }
        }

        public void Desconectar()
        {
            // Disconnecting rolls back an open transaction rather than committing it, whoever owns
            // it.
            if (FTransaccion != null)
            {
                FTransaccion.Rollback();
                FTransaccion = null;
                FDuenoTransaccion = null;
            }
            if (FConexion != null)
            {
                FConexion.Close();
                FConexion = null;
            }
        }

        //Transacciones------------------------------
        public void SetTransactionType(TmspTransactionType ATipo)
        {
            FTipoTransaccion = ATipo;
        }

        public void SetTransactionType(TmspTransactionType ATipo, bool AValor)
        {
            FTipoTransaccion = ATipo;
        }

        //Indica si ya hay una transacción abierta por otro objeto
        public bool TranUnica()
        {
            // True whenever any transaction is open; the owner is not checked.
            return FTransaccion != null;
        }

        public void StartTransaction(object AOwner)
        {
            // A second start while a transaction is open is ignored and keeps the first owner. An
            // inner caller's commit then does nothing, and the outer owner commits all the work.
            if (FTransaccion != null)
                return;
            Conectar();
            FbTransactionOptions lOpciones = new FbTransactionOptions();
            //ttRead no impide escribir (el código actualiza dentro de transacciones ttRead); solo no espera bloqueos
            lOpciones.TransactionBehavior = FbTransactionBehavior.Write | FbTransactionBehavior.ReadCommitted | FbTransactionBehavior.RecVersion |
                (FTipoTransaccion == TmspTransactionType.ttRead ? FbTransactionBehavior.NoWait : FbTransactionBehavior.Wait);
            FTransaccion = FConexion.BeginTransaction(lOpciones);
            FDuenoTransaccion = AOwner;
        }

        public void CommitTransaction(object AOwner)
        {
            // With nothing open, or a different owner, the call returns quietly instead of
            // failing.
            if (FTransaccion == null || !ReferenceEquals(FDuenoTransaccion, AOwner))
                return;
            try
            {
                FTransaccion.Commit();
            }
            catch (FbException ex)
            {
                throw new TmspExceptionBaseDatos(DescribirError(ex), ex.ErrorCode, "TmspSesionBD.CommitTransaction");
            }
            finally
            {
                // The finally block clears the transaction even when Commit throws, so a failed
                // commit leaves none attached.
                FTransaccion = null;
                FDuenoTransaccion = null;
                FTipoTransaccion = TmspTransactionType.tpAutomatic;
            }
        }

        public void RollbackTransaction(object AOwner)
        {
            if (FTransaccion == null || !ReferenceEquals(FDuenoTransaccion, AOwner))
                return;
            try
            {
                // Same reset as commit: after a failed rollback the session still holds no
                // transaction.
                FTransaccion.Rollback();
            }
            finally
            {
                FTransaccion = null;
                FDuenoTransaccion = null;
                FTipoTransaccion = TmspTransactionType.tpAutomatic;
            }
        }

        //Consultas------------------------------
        //La misma consulta otra vez conserva los parámetros ya dados (las consultas por semestre solo cambian las fechas)
        public void SetQuery(string ASql)
        {
            Conectar();
            // The previous command is kept only to copy its parameters. Running the same SQL again
            // starts with its old @FECHA_INI and @FECHA_FIN values, and SetQueryParam then
            // overwrites only the ones given.
            FbCommand lAnterior = FComando;
            FComando = new FbCommand(ASql, FConexion, FTransaccion);
            if (lAnterior != null && lAnterior.CommandText == ASql)
                foreach (FbParameter lParametro in lAnterior.Parameters)
                    FComando.Parameters.AddWithValue(lParametro.ParameterName, lParametro.Value);
            FValoresRetorno.Clear();
        }

        //Si el parámetro ya tiene valor, lo reemplaza
        public void SetQueryParam(string AParam, object AValor)
        {
            // Callers pass names without the @; "CATALOGO" binds @CATALOGO.
            string lNombre = "@" + AParam;
            // A C# null is stored as DBNull.Value so it reaches the database as SQL NULL.
            if (FComando.Parameters.Contains(lNombre))
                FComando.Parameters[lNombre].Value = AValor ?? DBNull.Value;
            else
                FComando.Parameters.AddWithValue(lNombre, AValor ?? DBNull.Value);
        }

        public void SetQueryParamAsId(string AParam, int AId)
        {
            SetQueryParam(AParam, AId);
        }

        public void SetQueryParamToNull(string AParam)
        {
            SetQueryParam(AParam, DBNull.Value);
        }

        public void SetQueryParamAsBoolean(string AParam, bool AValor)
        {
            // Booleans go in as 'S' or 'N' text, which matches reads such as REINICIAR_CONTRASENA
            // == "S".
            SetQueryParam(AParam, AValor ? "S" : "N");
        }

        //Los valores de retorno de un EXECUTE PROCEDURE se leen por nombre de columna
        public void SetQueryParamReturn(string AParam)
        {
            // A registered name returns null, rather than throwing, when the procedure yields no
            // row. SetQuery clears the dictionary, so register after it.
            FValoresRetorno[AParam] = null;
        }

        public object GetQueryParamReturn(string AParam)
        {
            // A name that was neither registered nor returned throws KeyNotFoundException.
            return FValoresRetorno[AParam];
        }

        //La consulta pudo fijarse antes de iniciar la transacción
        private FbCommand Comando()
        {
            FComando.Transaction = FTransaccion;
            return FComando;
        }

        public DataTable EjecutarQueryVista()
        {
            DataTable lTabla = new DataTable();
            try
            {
                using (FbDataAdapter lAdapter = new FbDataAdapter(Comando()))
                {
                    // An empty result gives a table with columns but no rows, so callers check
                    // Rows.Count.
                    lAdapter.Fill(lTabla);
                }
            }
            catch (FbException ex)
            {
                throw new TmspExceptionBaseDatos(DescribirError(ex), ex.ErrorCode, "TmspSesionBD.EjecutarQueryVista");
            }
            return lTabla;
        }

        public DbDataReader EjecutarQuery()
        {
            try
            {
                // The reader is returned open, and the caller must dispose it, as
                // TmspPersistorUsuario does with using.
                return Comando().ExecuteReader();
            }
            catch (FbException ex)
            {
                throw new TmspExceptionBaseDatos(DescribirError(ex), ex.ErrorCode, "TmspSesionBD.EjecutarQuery");
            }
        }

        public void EjecutarQueryUpdate()
        {
            try
            {
                Comando().ExecuteNonQuery();
            }
            catch (FbException ex)
            {
                throw new TmspExceptionBaseDatos(DescribirError(ex), ex.ErrorCode, "TmspSesionBD.EjecutarQueryUpdate");
            }
        }

        public void EjecutarQueryProcedure()
        {
            try
            {
                using (FbDataReader lReader = Comando().ExecuteReader())
                {
                    // Only the first row is read. With no row, registered names stay null.
                    if (lReader.Read())
                    {
                        for (int i = 0; i < lReader.FieldCount; i++)
                            FValoresRetorno[lReader.GetName(i)] = lReader.GetValue(i);
                    }
                }
            }
            catch (FbException ex)
            {
                throw new TmspExceptionBaseDatos(DescribirError(ex), ex.ErrorCode, "TmspSesionBD.EjecutarQueryProcedure");
            }
        }

        //Siguiente valor de un generador
        public int GenId(string AGenerador)
        {
            // Asks Firebird for the generator advanced by one: a generator at 41 returns 42.
            return Convert.ToInt32(EjecutarEscalar("SELECT GEN_ID(" + AGenerador + ", 1) FROM RDB$DATABASE"));
        }

        //Consulta de un valor que no reemplaza la consulta en curso de la sesión
        internal object EjecutarEscalar(string ASql)
        {
            Conectar();
            try
            {
                // A separate command leaves FComando and its parameters untouched, so GenId can
                // run between SetQuery and an Ejecutar call.
                using (FbCommand lComando = new FbCommand(ASql, FConexion, FTransaccion))
                    return lComando.ExecuteScalar();
            }
            catch (FbException ex)
            {
                throw new TmspExceptionBaseDatos(DescribirError(ex), ex.ErrorCode, "TmspSesionBD.EjecutarEscalar");
            }
        }

        private static string DescribirError(FbException AEx)
        {
            // Checks every error in the exception; if none has the known code, the provider's
            // message is used as it is.
            foreach (FbError lError in AEx.Errors)
            {
                //335544472: usuario o contraseña incorrectos
                if (lError.Number == 335544472)
                    return "El usuario o la contraseña no son correctos.";
            }
            return AEx.Message;
        }
    }
}
