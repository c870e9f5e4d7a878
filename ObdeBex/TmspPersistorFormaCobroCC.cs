/*
 * Loads payment-method records from FORMAS_COBRO_CC into a bound object, and finds a currency's
 * default payment method. Each read opens its own read transaction on the session, which defaults
 * to "Empresa". That transaction is committed after the reader closes, or rolled back on
 * ApplicationException before the exception is rethrown.
 */
namespace ObdeBex
{
    using System;
    using System.Text;
    using System.Data.Common;

    using BrilalinComun;

	public class TmspPersistorFormaCobroCC : TmspPersistor
	{

		private readonly TmspBoFormaCobroCC FBOFormaCobroCC;


		public TmspPersistorFormaCobroCC(TmspBoFormaCobroCC AFormaCobro)
		{

			if (AFormaCobro == null)
			{

				throw new TmspException("No se indicó forma de cobro.", 0, "");

			}

			FSesionBD = TmspStrgyVarGlobales.GetInstancia().GetSesion("Empresa");

			this.FBOFormaCobroCC = AFormaCobro;

		}


		public TmspPersistorFormaCobroCC(TmspBoFormaCobroCC AFormaCobro, string ASesion)
		{

			if (AFormaCobro == null)
			{

				throw new TmspException("No se indicó forma de cobro.", 0, "");

			}

			FSesionBD = TmspStrgyVarGlobales.GetInstancia().GetSesion(ASesion);

			this.FBOFormaCobroCC = AFormaCobro;

		}



		public override void Recuperar()
		{

			try
			{

				FSesionBD.SetTransactionType(TmspCommon.TmspTransactionType.ttRead, false);
				FSesionBD.StartTransaction(this);

				StringBuilder vSb = new StringBuilder();

				vSb.Append("SELECT A.* ");
				vSb.Append("FROM FORMAS_COBRO_CC A ");
				vSb.Append("WHERE A.FORMA_COBRO_CC_ID = @FORMA_COBRO_CC_ID ");

				FSesionBD.SetQuery(vSb.ToString());

				FSesionBD.SetQueryParamAsId("FORMA_COBRO_CC_ID", FBOFormaCobroCC.Id);

				DbDataReader vDataReader = FSesionBD.EjecutarQuery();

				// A missing row resets the object through Inicializar, so an unknown Id yields a
				// blank payment method rather than an error.
				if (!vDataReader.Read())
				{

					FBOFormaCobroCC.Inicializar();

				}
				else
				{

					FBOFormaCobroCC.Id = TmspOpcion.OpcStrToInt(vDataReader["FORMA_COBRO_CC_ID"].ToString());
					FBOFormaCobroCC.Nombre = vDataReader["NOMBRE"].ToString();
					FBOFormaCobroCC.DiasTransito = TmspOpcion.OpcStrToInt(vDataReader["DIAS_TRANSITO"].ToString());
					FBOFormaCobroCC.EsPredet = TmspOpcion.OpcStrToBool(vDataReader["ES_PREDET"].ToString());
					FBOFormaCobroCC.ManejoRefer = TmspOpcion.OpcStrToBool(vDataReader["MANEJO_REFER"].ToString());
					// Only the Id of the nested Moneda object is set; its other fields are not
					// loaded here.
					FBOFormaCobroCC.Moneda.Id = TmspOpcion.OpcStrToInt(vDataReader["MONEDA_ID"].ToString());
					FBOFormaCobroCC.ReferObligatoria = TmspOpcion.OpcStrToBool(vDataReader["REFER_OBLIGATORIA"].ToString());
					FBOFormaCobroCC.RegistrarInfoBancaria = TmspOpcion.OpcStrToBool(vDataReader["REGISTRA_INFO_BAN"].ToString());
					// Marked neither new nor modified, since the object now mirrors the stored
					// row.
					FBOFormaCobroCC.EsNuevo = false;
					FBOFormaCobroCC.EsModificado = false;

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

			FBOFormaCobroCC.Id = AElementoId;
			this.Recuperar();

		}


		/// <summary>
		/// Returns the id of the first row for the currency whose ES_PREDET converts to true, or 0
		/// when none does. The query has no ORDER BY, so if several rows are flagged, whichever the
		/// database returns first wins.
		/// </summary>
		public int GetFormaCobroPredet(int AMonedaId)
		{

			Int32 vFormaCobroPredetId = 0;

			try
			{

				FSesionBD.SetTransactionType(TmspCommon.TmspTransactionType.ttRead, false);
				FSesionBD.StartTransaction(this);

				StringBuilder vSb = new StringBuilder();

				vSb.AppendLine("SELECT A.FORMA_COBRO_CC_ID, A.ES_PREDET FROM FORMAS_COBRO_CC A ");
				vSb.AppendLine("WHERE A.MONEDA_ID = @MONEDA_ID");

				FSesionBD.SetQuery(vSb.ToString());
				FSesionBD.SetQueryParamAsId("MONEDA_ID", AMonedaId);
				DbDataReader vDataReader = FSesionBD.EjecutarQuery();

				while (vDataReader.Read())
				{

					if (TmspOpcion.OpcStrToBool(vDataReader["ES_PREDET"].ToString()))
					{
						// This is a direct cast, so FORMA_COBRO_CC_ID must come back from the
						// reader as a 32-bit integer.
						vFormaCobroPredetId = (Int32)vDataReader["FORMA_COBRO_CC_ID"];
						break;
					}

				}

				vDataReader.Close();
				FSesionBD.CommitTransaction(this);

				return vFormaCobroPredetId;

			}

			catch (ApplicationException)
			{

				FSesionBD.RollbackTransaction(this);
				throw;
			}
		}
	}
}
