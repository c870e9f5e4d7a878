/*
 * Lists a client's pending collections for the caller to release, with date, application date,
 * payment method name, reference and total amount. The query runs in one read transaction on the
 * "Empresa" session, and its result replaces the caller's DataTable.
 */
namespace ObdeBex
{
    using System.Data;
    using System.Text;

    using BrilalinComun;

	public class TmspPersistorListaCobrosXLiberar : TmspPersistor
	{

		public TmspPersistorListaCobrosXLiberar()
		{

			FSesionBD = TmspStrgyVarGlobales.GetInstancia().GetSesion("Empresa");


		}



		public void ObtenerCobrosXLiberar(TmspBoCliente ACliente, ref DataTable ACobrosXLiberar)
		{

			// A new client has no stored documents, so the caller's table is left as it was.
			if (ACliente.EsClienteNuevo) {
				return;
			}

			FSesionBD.SetTransactionType(TmspCommon.TmspTransactionType.ttRead, false);
			FSesionBD.StartTransaction(this);

			StringBuilder vSb = new StringBuilder();

			vSb.AppendLine("SELECT B.FECHA, B.FECHA_APLICACION, C.NOMBRE, D.REFERENCIA, B.DOCTO_CC_ID, ");
			// Each document's amount sums IMPORTE plus IMPUESTO over its rows of TIPO_IMPTE 'R' or
			// 'A'; for example, rows of 100 plus 16 and 50 plus 8 give 174.
			vSb.AppendLine("SUM(A.IMPORTE + A.IMPUESTO) IMPORTE");
			vSb.AppendLine("FROM IMPORTES_DOCTOS_CC A ");
			vSb.AppendLine("JOIN DOCTOS_CC B ");
			vSb.AppendLine("ON (A.DOCTO_CC_ID = B.DOCTO_CC_ID)");
			vSb.AppendLine("LEFT JOIN FORMAS_COBRO_DOCTOS D ");
			vSb.AppendLine("ON B.DOCTO_CC_ID = D.DOCTO_ID ");
			vSb.AppendLine("AND D.CLAVE_SIS_FORMA_COB = 'CC' ");
			vSb.AppendLine("AND D.NOM_TABLA_DOCTOS = 'DOCTOS_CC' ");
			vSb.AppendLine("JOIN FORMAS_COBRO_CC C ");
			vSb.AppendLine("ON (D.FORMA_COBRO_ID = C.FORMA_COBRO_CC_ID) ");
			// Append is used here rather than AppendLine, because the next fragment starts with a
			// space and so continues the same WHERE clause.
			vSb.Append("WHERE B.CLIENTE_ID = @CLIENTE_ID");
			vSb.AppendLine(" AND B.ESTATUS = 'P' AND ");
			vSb.AppendLine("(A.TIPO_IMPTE = 'R' OR A.TIPO_IMPTE = 'A')");
			vSb.AppendLine("GROUP BY B.FECHA, B.FECHA_APLICACION, C.NOMBRE, D.REFERENCIA, B.DOCTO_CC_ID ");
			vSb.AppendLine("ORDER BY B.FECHA_APLICACION");

			FSesionBD.SetQuery(vSb.ToString());

			FSesionBD.SetQueryParamAsId("CLIENTE_ID", ACliente.Id);

			ACobrosXLiberar = FSesionBD.EjecutarQueryVista();

			FSesionBD.CommitTransaction(this);
		}
	}
}
