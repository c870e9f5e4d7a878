/*
 * Builds and runs the SQL query that fills the visit viewer's data table. Each visit is joined
 * with its client, optional plan detail and agent. The filters come from options of the
 * TmspVisorVisitas given to the constructor: status, current user, client and period. The result
 * is written back to that viewer's DataTableVisor inside a read-only transaction on the session
 * inherited from the base persistor.
 */
using BrilalinComun;
using System;
using System.Text;

namespace ElteVel
{
    /// <summary>
    /// Descripción breve de TmspPersistorVisorVisitasMer.
    /// Es la clase que se encarga de obtener los datos de las visitas para ser mostradas en el visor.
    /// </summary>

    public class TmspPersistorVisorVisitas : TmspPersistorVisor
    {

        private readonly TmspVisorVisitas FVisorVisitas;

        public TmspPersistorVisorVisitas(TmspVisorVisitas AVisorVisitas)
        {
            if (AVisorVisitas == null)
            {
                throw new TmspException("El visor de visitas es nulo");
            }
            FVisorVisitas = AVisorVisitas;
        }

        /// <summary>
        /// Doubles single quotes so a text value can sit inside a quoted SQL literal; a null value
        /// stays null.
        /// </summary>
        private static string EscaparCadena(string AValor)
        {
            return AValor == null ? null : AValor.Replace("'", "''");
        }

        public override void Recuperar()
        {
            StringBuilder lCadenaBase;
            base.Recuperar();
            StringBuilder lCondiciones;


            // Cleared before the query is built, so if anything after this point throws, the
            // viewer holds no rows rather than the previous result.
            FVisorVisitas.DataTableVisor = null;

            lCadenaBase = new StringBuilder();
            lCadenaBase.Append("SELECT A.VISITA_ID, B.NOMBRE, A.FECHA_HORA_REAL_INI, A.ESTATUS ");
            lCadenaBase.Append("FROM VISITAS A ");
            lCadenaBase.Append("JOIN CLIENTES B ");
            lCadenaBase.Append("ON (B.CLIENTE_ID = A.CLIENTE_ID ");

            // The status filter sits inside the client join condition, and the value "T" adds no
            // condition. For example, "T" keeps visits of every status, while any other code keeps
            // only visits whose ESTATUS equals that code.
            if (FVisorVisitas.FiltroPrincipal.ValorString != "T")
            {
                lCadenaBase.Append(" AND A.ESTATUS = '" + EscaparCadena(FVisorVisitas.FiltroPrincipal.ValorString) + "' ");
            }
            lCadenaBase.Append(") ");

            lCadenaBase.Append("LEFT JOIN PLANES_VISITAS_DET C ");
            lCadenaBase.AppendLine("ON (A.VISITA_ID = C.VISITA_ID) ");

            lCadenaBase.AppendLine("JOIN AGENTES D ON D.AGENTE_ID = A.AGENTE_ID ");

            lCondiciones = new StringBuilder();

            // Each later filter searches the built conditions for WHERE to choose between WHERE
            // and AND. With the user filter off and a client id of 5, the text becomes WHERE
            // A.CLIENTE_ID = 5.
            if (FVisorVisitas.FiltroUsuarioActivo.ValorString == "1")
            {
                lCondiciones.Append("WHERE UPPER(D.USUARIO) = '");
                lCondiciones.Append(EscaparCadena(FVisorVisitas.FUsuarioActivo.ToUpper()));
                lCondiciones.AppendLine("' ");
            }

            // A client id of 0 or less adds no client condition, which is how the viewer's default
            // of -1 means every client.
            if (TmspOpcion.OpcStrToInt(FVisorVisitas.FiltroCliente.ValorString) > 0)
            {
                if (lCondiciones.ToString().IndexOf("WHERE", StringComparison.CurrentCulture) >= 0)
                {
                    lCondiciones.AppendLine("AND ");
                }
                else
                {
                    lCondiciones.AppendLine("WHERE ");
                }
                lCondiciones.Append("A.CLIENTE_ID = ");
                lCondiciones.Append(TmspOpcion.OpcStrToInt(FVisorVisitas.FiltroCliente.ValorString));
            }

            if (FVisorVisitas.FiltroPeriodo.TipoPeriodo != TmspEnumeraciones.TmspTipoPeriodo.PerTodos)
            {
                if (lCondiciones.ToString().IndexOf("WHERE", StringComparison.CurrentCulture) >= 0)
                {
                    lCondiciones.AppendLine(" AND ");
                }
                else
                {
                    lCondiciones.AppendLine(" WHERE ");
                }
                lCondiciones.AppendLine(GetCondicionPeriodo(
                    FVisorVisitas.FiltroPeriodo, "FECHA_HORA_REAL_INI", "VISITAS", "A", FVisorVisitas));
            }

            StringBuilder lOrdenamiento = new StringBuilder();
            // Within the same start time, rows follow the plan's execution order; a visit without
            // plan detail gets a null ORDEN_EJECUCION from the left join.
            lOrdenamiento.AppendLine(" ORDER BY A.FECHA_HORA_REAL_INI, C.ORDEN_EJECUCION ");
            FSesionBD.SetTransactionType(TmspCommon.TmspTransactionType.ReadOnly, false);
            FSesionBD.StartTransaction(this);
            FSesionBD.SetQuery(lCadenaBase + lCondiciones.ToString() + lOrdenamiento);
            FVisorVisitas.DataTableVisor = FSesionBD.EjecutarQueryVista();
            FSesionBD.CommitTransaction(this);
        }
    }
}
