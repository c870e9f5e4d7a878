/*
 * Stand-in del Api Microsip (ApiMspBasicaExt): la biblioteca nativa del fabricante no se puede
 * obtener. Este reemplazo hace el trabajo real con FirebirdClient: maneja las bases de datos y
 * transacciones por número (handle) y las listas de parámetros. Como el Api nativo, su estado es
 * uno solo para todo el proceso; los persistores lo usan dentro de un lock.
 */
using System;
using System.Collections.Generic;
using System.Text;
using FirebirdSql.Data.FirebirdClient;

namespace ApisMicrosip
{
    public static class ApiMspBasicaExt
    {
        private static readonly List<FbConnection> FBasesDatos = new List<FbConnection> { null };
        private static readonly List<int> FTrnBaseDatos = new List<int> { 0 };
        private static readonly List<FbTransaction> FTransacciones = new List<FbTransaction> { null };
        private static readonly List<Dictionary<string, string>> FListasParametros = new List<Dictionary<string, string>>();
        private static string FUltimoError = string.Empty;

        internal static int Error(string AMensaje)
        {
            FUltimoError = AMensaje;
            return 1;
        }

        internal static FbConnection Conexion(int ADbHandle)
        {
            return ADbHandle >= 0 && ADbHandle < FBasesDatos.Count ? FBasesDatos[ADbHandle] : null;
        }

        //Transacción abierta de la base de datos (la primera de sus transacciones que esté iniciada)
        internal static FbTransaction Transaccion(int ADbHandle)
        {
            for (int i = 0; i < FTransacciones.Count; i++)
                if (FTrnBaseDatos[i] == ADbHandle && FTransacciones[i] != null)
                    return FTransacciones[i];
            return null;
        }

        //Comando en la transacción abierta de la base de datos; los parámetros van en pares nombre, valor
        internal static FbCommand Comando(int ADbHandle, string ASql, params object[] AParametros)
        {
            FbCommand lComando = new FbCommand(ASql, Conexion(ADbHandle), Transaccion(ADbHandle));
            for (int i = 0; i < AParametros.Length; i += 2)
                lComando.Parameters.AddWithValue((string)AParametros[i], AParametros[i + 1] ?? DBNull.Value);
            return lComando;
        }

        internal static object Valor(int ADbHandle, string ASql, params object[] AParametros)
        {
            using (FbCommand lComando = Comando(ADbHandle, ASql, AParametros))
                return lComando.ExecuteScalar();
        }

        internal static void TerminarTransaccion(int ADbHandle, bool AConfirmar)
        {
            for (int i = 0; i < FTransacciones.Count; i++)
            {
                if (FTrnBaseDatos[i] == ADbHandle && FTransacciones[i] != null)
                {
                    if (AConfirmar)
                        FTransacciones[i].Commit();
                    else
                        FTransacciones[i].Rollback();
                    FTransacciones[i] = null;
                }
            }
        }

        internal static Dictionary<string, string> ListaParametros(int APLHandle)
        {
            return APLHandle >= 0 && APLHandle < FListasParametros.Count ? FListasParametros[APLHandle] : null;
        }

        public static int SetErrorHandling(int AMostrarErrores, int AFlags)
        {
            return 0;
        }

        public static int NewDB()
        {
            FBasesDatos.Add(null);
            return FBasesDatos.Count - 1;
        }

        public static int DBCount()
        {
            return FBasesDatos.Count;
        }

        public static int NewTrn(int ADbHandle, int ATipo)
        {
            FTrnBaseDatos.Add(ADbHandle);
            FTransacciones.Add(null);
            return FTransacciones.Count - 1;
        }

        //ABaseDatos: "servidor:ruta del archivo .fdb"
        public static int DBConnect(int ADbHandle, string ABaseDatos, string AUsuario, string APassword)
        {
            if (ADbHandle < 0 || ADbHandle >= FBasesDatos.Count)
                return Error("Base de datos inexistente");
            int lSeparador = ABaseDatos.IndexOf(':');
            FbConnectionStringBuilder lCsb = new FbConnectionStringBuilder
            {
                DataSource = lSeparador > 0 ? ABaseDatos.Substring(0, lSeparador) : "localhost",
                Database = lSeparador > 0 ? ABaseDatos.Substring(lSeparador + 1) : ABaseDatos,
                UserID = AUsuario,
                Password = APassword,
                Role = "USUARIO_ZENNEREX",
                Charset = "UTF8",
                Pooling = false
            };
            try
            {
                FbConnection lConexion = new FbConnection(lCsb.ToString());
                lConexion.Open();
                FBasesDatos[ADbHandle] = lConexion;
                return 0;
            }
            catch (FbException ex)
            {
                return Error("No se pudo conectar a la base de datos " + ABaseDatos + ": " + ex.Message);
            }
        }

        public static int DBConnected(int ADbHandle)
        {
            FbConnection lConexion = Conexion(ADbHandle);
            return lConexion != null && lConexion.State == System.Data.ConnectionState.Open ? 1 : 0;
        }

        //-1 desconecta todas; lo que no se confirmó se deshace
        public static int DBDisconnect(int ADbHandle)
        {
            for (int i = 0; i < FBasesDatos.Count; i++)
            {
                if ((ADbHandle == -1 || ADbHandle == i) && FBasesDatos[i] != null)
                {
                    TerminarTransaccion(i, false);
                    FBasesDatos[i].Close();
                    FBasesDatos[i] = null;
                }
            }
            return 0;
        }

        public static int TrnStart(int ATrnHandle)
        {
            if (ATrnHandle < 0 || ATrnHandle >= FTransacciones.Count)
                return Error("Transacción inexistente");
            FbConnection lConexion = Conexion(FTrnBaseDatos[ATrnHandle]);
            if (lConexion == null)
                return Error("La base de datos de la transacción no está conectada");
            if (FTransacciones[ATrnHandle] == null)
                FTransacciones[ATrnHandle] = lConexion.BeginTransaction();
            return 0;
        }

        public static int TrnInTransaction(int ATrnHandle)
        {
            return ATrnHandle >= 0 && ATrnHandle < FTransacciones.Count && FTransacciones[ATrnHandle] != null ? 1 : 0;
        }

        public static int NewPL()
        {
            FListasParametros.Add(new Dictionary<string, string>());
            return FListasParametros.Count - 1;
        }

        public static int PLSetParamValue(int APLHandle, string ANombre, string AValor)
        {
            Dictionary<string, string> lLista = ListaParametros(APLHandle);
            if (lLista == null)
                return Error("Handle de la lista de parámetros inexistente");
            lLista[ANombre] = AValor ?? string.Empty;
            return 0;
        }

        public static int GetLastErrorMessage(StringBuilder AMensaje)
        {
            AMensaje.Clear().Append(FUltimoError);
            return 0;
        }
    }
}
