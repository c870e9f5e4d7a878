/*
 * Builds and runs the customer-list query for a TmspVisorClientes and stores the resulting table
 * in its DataTableVisor. The Principal filter picks the source: customers of the logged user's
 * salespeople ('A'), customers on the user's active routes ('R'), or customers visited under a
 * plan that covers today ('P'). Company preferences may add the designated new-customer record
 * through a UNION. Each variant opens a derived table that is closed after the optional UNION,
 * then filtered by name and ordered by NOMBRE.
 */
using System;
using System.Data;
using System.Text;
using BrilalinComun;

namespace ObdeBex
{
    /// <summary>
    /// Implementa el mecanismo de recuperación de clientes.
    /// </summary>
    public class TmspPersistorVisorClientes : TmspPersistorVisor
    {
        /// <summary>
        /// The viewer supplies the filters and the active user, and receives the result table.
        /// </summary>
        private readonly TmspVisorClientes FVisorClientes;
        /// <summary>
        /// Crea una instancia de la clase TmspPersistorVisorClientes.
        /// </summary>
        /// <param name="AVisorClientes">El visor de clientes a usar en el persistor.</param>
        public TmspPersistorVisorClientes(TmspVisorClientes AVisorClientes)
        {
            if (AVisorClientes == null)
                throw new TmspException("El visor de clientes es nulo");

            FVisorClientes = AVisorClientes;
        }

        /// <summary>
        /// Realiza la consulta de datosen la BD y regresa los datos en un DataTable.
        /// </summary>
        public override void Recuperar( )
        {
            base.Recuperar();

            StringBuilder SqlPrincipal = new StringBuilder();
            StringBuilder SqlOrden = new StringBuilder();

            // Cleared before the query is built, so a failed query leaves no stale rows in the
            // viewer.
            FVisorClientes.DataTableVisor = null;

            string LDesc;

            TmspBoPreferenciasEmpresa BoPref = new TmspBoPreferenciasEmpresa();
            BoPref.Recuperar(false);


            // Upper-cased to match UPPER(NOMBRE) in the LIKE condition.
            LDesc = FVisorClientes.FiltroDescripcion.ValorString.ToUpper();

            SqlOrden.AppendLine("ORDER BY NOMBRE");

            // Each case opens "FROM (" with an inner SELECT, and the matching ")" is appended
            // after the switch. A value other than A, R or P adds no SELECT text.
            switch (FVisorClientes.FiltroPrincipal.ValorString)
            {
                case "A": //Todos los vendedores del usuario logueado
                    SqlPrincipal.AppendLine("SELECT DISTINCT CLIENTE_ID, NOMBRE ");
                    SqlPrincipal.Append("FROM (");
                    SqlPrincipal.AppendLine("SELECT DISTINCT A.CLIENTE_ID CLIENTE_ID, A.NOMBRE NOMBRE ");
                    SqlPrincipal.AppendLine("FROM CLIENTES A");
                    SqlPrincipal.AppendLine("JOIN AGENTES B ON B.VENDEDOR_ID = A.VENDEDOR_ID");
                    SqlPrincipal.Append("WHERE B.USUARIO = @USUARIO");
                    // Customers with status 'B' are excluded in each of the three branches.
                    SqlPrincipal.AppendLine(" AND A.ESTATUS <> 'B' ");
                    break;
                case "R"://Ruta del  día
                    SqlPrincipal.AppendLine("SELECT DISTINCT CLIENTE_ID, NOMBRE ");
                    SqlPrincipal.Append("FROM (");
                    SqlPrincipal.AppendLine("SELECT DISTINCT A.CLIENTE_ID CLIENTE_ID, A.NOMBRE NOMBRE ");
                    SqlPrincipal.AppendLine("FROM RUTAS C");
                    SqlPrincipal.AppendLine("JOIN RUTAS_DET B ON C.RUTA_ID = B.RUTA_ID");
                    SqlPrincipal.AppendLine("JOIN CLIENTES A ON B.CLIENTE_ID = A.CLIENTE_ID");
                    SqlPrincipal.AppendLine("JOIN AGENTES D ON D.AGENTE_ID = C.AGENTE_ID");
                    // Only routes with status 'A' whose agent belongs to the current user are
                    // used.
                    SqlPrincipal.Append(" WHERE D.USUARIO = @USUARIO");
                    SqlPrincipal.AppendLine(" AND C.ESTATUS = 'A'");
                    SqlPrincipal.AppendLine("AND A.ESTATUS <>'B'");
                    break;
                case "P":
                    SqlPrincipal.AppendLine("SELECT DISTINCT CLIENTE_ID, NOMBRE ");
                    SqlPrincipal.Append("FROM (");
                    SqlPrincipal.AppendLine("SELECT DISTINCT A.CLIENTE_ID CLIENTE_ID, A.NOMBRE NOMBRE ");
                    SqlPrincipal.AppendLine("FROM PLANES_VISITAS E");
                    SqlPrincipal.AppendLine("JOIN PLANES_VISITAS_DET C ON E.PLAN_VISITAS_ID = C.PLAN_VISITAS_ID");
                    SqlPrincipal.AppendLine("JOIN VISITAS D ON C.VISITA_ID = D.VISITA_ID");
                    SqlPrincipal.AppendLine("JOIN CLIENTES A ON D.CLIENTE_ID = A.CLIENTE_ID");
                    SqlPrincipal.AppendLine("JOIN AGENTES F ON F.AGENTE_ID = E.AGENTE_ID");
                    SqlPrincipal.Append(" WHERE F.USUARIO = @USUARIO");
                    // @FECHA_ACTUAL appears only in this branch, which is why the date parameter
                    // is bound only when Principal is 'P'.
                    SqlPrincipal.Append(" AND @FECHA_ACTUAL ");
                    SqlPrincipal.AppendLine(" BETWEEN E.FECHA_INICIAL AND E.FECHA_FINAL");
                    SqlPrincipal.AppendLine("AND A.ESTATUS <> 'B'");
                    break;
            }

            // Si el cliente nuevo está activado, lo agrega al resultado final
            if (BoPref.PermitirVenderAClientesNuevos)
            {
                // The new-customer id is appended as a literal. Because the UNION sits inside the
                // derived table, the name filter and ordering apply to that row as well.
                SqlPrincipal.AppendLine("UNION SELECT A.CLIENTE_ID, A.NOMBRE ");
                SqlPrincipal.AppendLine("FROM CLIENTES A WHERE A.CLIENTE_ID = ");
                SqlPrincipal.Append(BoPref.ClienteNuevoId);
            }

            // Closes the derived table opened in the switch.
            SqlPrincipal.AppendLine(" )");

            // A blank description adds no name filter, and the DESCRIPCION parameter is then not
            // bound either.
            if (LDesc.Trim() != "")
            {
                SqlPrincipal.AppendLine(" WHERE UPPER(NOMBRE) LIKE @DESCRIPCION");
            }

            FSesionBD.SetTransactionType(TmspCommon.TmspTransactionType.ttLocal, false);
            FSesionBD.StartTransaction(this);

            // Server date with the time dropped, so a plan whose final date is today still matches
            // the BETWEEN.
            DateTime FechaActual = TmspInfoServerBd.GetFechaHoraServer().Date;

            FSesionBD.SetQuery(SqlPrincipal + SqlOrden.ToString());

            FSesionBD.SetQueryParam("USUARIO", FVisorClientes.FUsuarioActivo);

            if (FVisorClientes.FiltroPrincipal.ValorString == "P")
            {
                FSesionBD.SetQueryParam("FECHA_ACTUAL", FechaActual);
            }

            if (LDesc.Trim() != "")
            {
                // Wrapping in % gives a contains match. For example, 'ana' becomes '%ANA%'.
                FSesionBD.SetQueryParam("DESCRIPCION", "%" + LDesc + "%");
            }

            FVisorClientes.DataTableVisor = FSesionBD.EjecutarQueryVista();          

            FSesionBD.CommitTransaction(this);
        }
    }
}
