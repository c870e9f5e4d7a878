/*
 * Reads accounts-receivable concepts from the CONCEPTOS_CC table into a bound concept object, and
 * tells whether a concept has automatic folios at a branch. Each query runs inside its own read
 * transaction on the session. That transaction is committed after the reader closes, or rolled
 * back on ApplicationException before the exception is rethrown. Recuperar looks a concept up by
 * its numeric Id when that is nonzero, and otherwise by its internal key. The overloads set one of
 * those keys and then delegate to Recuperar.
 */
namespace ObdeBex
{
    using System;
    using System.Text;
    using System.Data.Common;

    using BrilalinComun;

	public class TmspPersistorConceptoCc : TmspPersistor
	{

		private readonly TmspBoConceptoCc FBoConcepto;

		public TmspPersistorConceptoCc(TmspBoConceptoCc AConcepto)
		{

			if (AConcepto == null)
			{

				throw new TmspException("No se indicó concepto.", 0, "");

			}

			FSesionBD = TmspStrgyVarGlobales.GetInstancia().GetSesion("Empresa");

			this.FBoConcepto = AConcepto;

		}


		public TmspPersistorConceptoCc(TmspBoConceptoCc AConcepto, string ASesion)
		{

			if (AConcepto == null)
			{

				throw new TmspException("No se indicó concepto.", 0, "");

			}

			FSesionBD = TmspStrgyVarGlobales.GetInstancia().GetSesion(ASesion);

			this.FBoConcepto = AConcepto;

		}


		/// <summary>
		/// Leaves the concept unbound, so this instance suits TieneFolioAutomaticoEnSucursal, which
		/// takes its keys as arguments.
		/// </summary>
		public TmspPersistorConceptoCc()
		{

			FSesionBD = TmspStrgyVarGlobales.GetInstancia().GetSesion("Empresa");

		}


		public override void Recuperar()
		{

			try
			{

				FSesionBD.SetTransactionType(TmspCommon.TmspTransactionType.ttRead, false);
				FSesionBD.StartTransaction(this);

				StringBuilder vSb;

				// An Id of 0 means the concept is not known by number, so the lookup falls back to
				// ID_INTERNO.
				if (FBoConcepto.Id != 0)
				{
					vSb = new StringBuilder();
					vSb.AppendLine("SELECT A.* ");
					vSb.AppendLine("FROM CONCEPTOS_CC A");
					vSb.AppendLine("WHERE A.CONCEPTO_CC_ID = @CONCEPTO_CC_ID");

					FSesionBD.SetQuery(vSb.ToString());

					FSesionBD.SetQueryParamAsId("CONCEPTO_CC_ID", FBoConcepto.Id);
				}
				else
				{
					vSb = new StringBuilder();
					vSb.AppendLine("SELECT A.* ");
					vSb.AppendLine("FROM CONCEPTOS_CC A");
					vSb.AppendLine("WHERE A.ID_INTERNO = @ID_INTERNO");

					FSesionBD.SetQuery(vSb.ToString());

					FSesionBD.SetQueryParam("ID_INTERNO", FBoConcepto.IdInterno);
				}

				DbDataReader vDataReader = FSesionBD.EjecutarQuery();

				// A missing row resets the concept through Inicializar instead of raising an
				// error.
				if (!vDataReader.Read())
				{
					FBoConcepto.Inicializar();
				}
				else
				{
					// Values are read through their string form, and the TmspOpcion helpers
					// convert the Id and the flags. The object is then marked neither new nor
					// modified, since it now matches storage.
					FBoConcepto.Id = TmspOpcion.OpcStrToInt(vDataReader["CONCEPTO_CC_ID"].ToString());
					FBoConcepto.AplicaDsctoxPPago = TmspOpcion.OpcStrToBool(vDataReader["APLICAR_DSCTO_PPAG"].ToString());
					FBoConcepto.AplicaImpuestos = TmspOpcion.OpcStrToBool(vDataReader["APLICAR_IMPUESTO"].ToString());
					FBoConcepto.IdInterno = vDataReader["ID_INTERNO"].ToString();
					FBoConcepto.Naturaleza = vDataReader["NATURALEZA"].ToString();
					FBoConcepto.Nombre = vDataReader["NOMBRE"].ToString();
					FBoConcepto.NombreAbrev = vDataReader["NOMBRE_ABREV"].ToString();
					FBoConcepto.RetieneImpuestos = TmspOpcion.OpcStrToBool(vDataReader["RETENER_ISR"].ToString());
					FBoConcepto.RetieneIva = TmspOpcion.OpcStrToBool(vDataReader["RETENER_IVA"].ToString());
					FBoConcepto.EsModificado = false;
					FBoConcepto.EsNuevo = false;
					FBoConcepto.Tipo = vDataReader["TIPO"].ToString();
				}

				vDataReader.Close();
				FSesionBD.CommitTransaction(this);

			}
			catch (ApplicationException)
			{

				FSesionBD.RollbackTransaction(this);
				throw;
			}

		}


		public override void Recuperar(int AElementoId)
		{

			FBoConcepto.Id = AElementoId;
			this.Recuperar();

		}

		/// <summary>
		/// Because Recuperar checks Id first, this lookup by internal key only takes effect when
		/// the concept's Id is 0.
		/// </summary>
		public void Recuperar(string AIdInterno)
		{

			FBoConcepto.IdInterno = AIdInterno;
			this.Recuperar();

		}


		public bool TieneFolioAutomaticoEnSucursal(int AConceptoId, int ASucursalId)
		{

			Int32 vNumeroConceptos = 0;

			try
			{

				FSesionBD.SetTransactionType(TmspCommon.TmspTransactionType.ttRead, false);
				FSesionBD.StartTransaction(this);

				StringBuilder vSb = new StringBuilder();

				// Counts folio rows for the concept at the branch, limited to concepts with
				// NATURALEZA 'R' and TIPO 'P'. LIKE with no wildcard acts as equality.
				vSb.AppendLine("SELECT COUNT(A.CONCEPTO_CC_ID) AS NUM_CONCEPTOS ");
				vSb.AppendLine("FROM CONCEPTOS_CC A ");
				vSb.AppendLine("JOIN FOLIOS_CONCEPTOS B ON A.CONCEPTO_CC_ID = B.CONCEPTO_ID ");
				vSb.AppendLine("WHERE A.NATURALEZA LIKE 'R' ");
				vSb.AppendLine("AND A.TIPO LIKE 'P' ");
				vSb.AppendLine("AND A.CONCEPTO_CC_ID = @CONCEPTO_CC_ID ");
				vSb.AppendLine("AND B.SUCURSAL_ID = @SUCURSAL_ID ");

				FSesionBD.SetQuery(vSb.ToString());

				FSesionBD.SetQueryParamAsId("CONCEPTO_CC_ID", AConceptoId);
				FSesionBD.SetQueryParamAsId("SUCURSAL_ID", ASucursalId);

				DbDataReader vReader = FSesionBD.EjecutarQuery();

				if (vReader.Read())
				{

					vNumeroConceptos = TmspOpcion.OpcStrToInt(vReader["NUM_CONCEPTOS"].ToString());

				}

				vReader.Close();

				FSesionBD.CommitTransaction(this);

				// Any count above zero yields true; for example, 2 folio rows give true, while no
				// row or a count of 0 gives false.
				if (vNumeroConceptos > 0)
				{

					return true;

				}
				else
				{

					return false;

				}

			}
			catch (ApplicationException e)
			{

				FSesionBD.RollbackTransaction(this);
				throw e;

			}

		}

	}
}
