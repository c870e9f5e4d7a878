/*
 * Loads bank account records from the CUENTAS_BANCARIAS table into TmspBoCuentaBancaria objects
 * through a database session looked up by name. Each instance holds one account object, which
 * Recuperar fills by its Id, while RecuperarCuentasBancariasPorMoneda builds a new list of
 * accounts for a currency. Both queries open and commit their own read transaction only when the
 * session's TranUnica() returns false, and on ApplicationException they roll back and rethrow. Row
 * mapping turns DBNull into 0, empty string, false or DateTime.MinValue, and reads "S" flags as
 * true.
 */
namespace ObdeBex
{

    using System;
    using System.Data;
    using System.Text;
    using System.Data.Common;
    using System.Collections.Generic;

    using BrilalinComun;

	public class TmspPersistorCuentasBancarias : TmspPersistor
	{

		/// <summary>
		/// Account that Recuperar reads its Id from and writes the loaded columns into; it is
		/// replaced by a fresh object when no row matches.
		/// </summary>
		protected TmspBoCuentaBancaria FBoCuentaBancaria;

		/// <summary>
		/// Static, so one reference is shared by every instance; each constructor overwrites it
		/// with a new object.
		/// </summary>
		static object FLocker;

		/// <summary>
		/// Uses the "Empresa" session and an empty account, so an Id must be supplied through
		/// Recuperar(int) before loading.
		/// </summary>
		public TmspPersistorCuentasBancarias()
			: this(null, "Empresa")
		{
		}


		public TmspPersistorCuentasBancarias(string aSesion)
			: this(null, aSesion)
		{
		}

		public TmspPersistorCuentasBancarias(TmspBoCuentaBancaria aCuentaBancaria)
			: this(aCuentaBancaria, "Empresa")
		{
		}


		public TmspPersistorCuentasBancarias(TmspBoCuentaBancaria aCuentaBancaria, 
			string ASesion)
		{

			// A null account is replaced here, so FBoCuentaBancaria is non-null after any
			// constructor.
			if (aCuentaBancaria == null)
			{

				aCuentaBancaria = new TmspBoCuentaBancaria(); ;
			}

			// The session comes from the global singleton by name; every query in this class runs
			// on it.
			FSesionBD = TmspStrgyVarGlobales.GetInstancia().GetSesion(ASesion);

			this.FBoCuentaBancaria = aCuentaBancaria;

			FLocker = new object();

		}

		public override void Recuperar(int aCuentaBanId)
		{

			// The field is protected, so a subclass may have set it to null; recreate it before
			// assigning the Id.
			if (FBoCuentaBancaria == null)
			{
				FBoCuentaBancaria = new TmspBoCuentaBancaria();
			}

			FBoCuentaBancaria.Id = aCuentaBanId;
			Recuperar();

		}

		public override void Recuperar()
		{

			// True means this method owns the transaction and must commit or roll it back itself;
			// otherwise it joins the one already running.
			bool vIniciaTransaccion = !FSesionBD.TranUnica();

			try
			{
				if (vIniciaTransaccion)
				{
					FSesionBD.SetTransactionType(TmspCommon.TmspTransactionType.ttRead, false);
					FSesionBD.StartTransaction(this);
				}

				StringBuilder vSb = new StringBuilder();

				vSb.AppendLine("SELECT * ");
				vSb.AppendLine("FROM CUENTAS_BANCARIAS ");
				vSb.AppendLine("WHERE CUENTA_BAN_ID = @CUENTA_BAN_ID");

				FSesionBD.SetQuery(vSb.ToString());

				// The Id is bound as a parameter rather than concatenated into the SQL text.
				FSesionBD.SetQueryParam("CUENTA_BAN_ID", FBoCuentaBancaria.Id);

				DataTable vTablaDatos = FSesionBD.EjecutarQueryVista();

				// Only the first returned row is mapped.
				if (vTablaDatos != null && vTablaDatos.Rows.Count > 0)
				{

					DataRowToObject(vTablaDatos.Rows[0], FBoCuentaBancaria);

				}
				else
				{

					// No matching row resets the account to a blank object that keeps the
					// requested Id, e.g. Recuperar(42) leaves Id 42 with every other field at its
					// default, so values from an earlier load do not linger.
					Int32 vCuentaBanId = FBoCuentaBancaria.Id;
					FBoCuentaBancaria = new TmspBoCuentaBancaria();
					FBoCuentaBancaria.Id = vCuentaBanId;

				}

				// Commit only a transaction this call started, leaving an outer transaction to its
				// owner.
				if (vIniciaTransaccion) {
					FSesionBD.CommitTransaction(this);
				}
			}
			catch (ApplicationException)
			{
				// Rollback and the rethrow below run only for ApplicationException; the bare throw
				// keeps the original stack trace.
				if (vIniciaTransaccion)
				{
					FSesionBD.RollbackTransaction(this);
				}

				throw;
			}

		}

		/// <summary>
		/// Returns accounts whose MONEDA_ID equals aMonedaId, sorted by NOMBRE; an empty list,
		/// never null, when nothing matches.
		/// </summary>
		public List<TmspBoCuentaBancaria> RecuperarCuentasBancariasPorMoneda(int aMonedaId)
		{

			List<TmspBoCuentaBancaria> vLista = new List<TmspBoCuentaBancaria>();

			bool vIniciaTransaccion = !FSesionBD.TranUnica();

			try
			{
				if (vIniciaTransaccion)
				{
					FSesionBD.SetTransactionType(TmspCommon.TmspTransactionType.ttRead, false);
					FSesionBD.StartTransaction(this);
				}

				StringBuilder vSb = new StringBuilder();

				vSb.AppendLine("SELECT *  ");
				vSb.AppendLine("FROM CUENTAS_BANCARIAS ");
				vSb.AppendLine("WHERE MONEDA_ID = @MONEDA_ID");
				vSb.AppendLine("ORDER BY NOMBRE ");

				FSesionBD.SetQuery(vSb.ToString());

				FSesionBD.SetQueryParam("MONEDA_ID", aMonedaId);

				DataTable vTablaDatos = FSesionBD.EjecutarQueryVista();

				if (vTablaDatos != null && vTablaDatos.Rows.Count > 0)
				{
					TmspBoCuentaBancaria vCuentaBan;

					foreach (DataRow vDataRow in vTablaDatos.Rows)
					{

						// A new object per row keeps the list entries independent of one another
						// and of FBoCuentaBancaria.
						vCuentaBan = new TmspBoCuentaBancaria();
						DataRowToObject(vDataRow, vCuentaBan);
						vLista.Add(vCuentaBan);

					}
				}

				if (vIniciaTransaccion)
				{
					FSesionBD.CommitTransaction(this);
				}

			}
			catch (ApplicationException)
			{
				// As in Recuperar, the rollback happens only if this call opened the transaction.
				if (vIniciaTransaccion)
				{
					FSesionBD.RollbackTransaction(this);
				}

				throw;
			}

			return vLista;
		}

		/// <summary>
		/// Same column-to-property mapping as DataRowToObject, but reading from the current record
		/// of a DbDataReader.
		/// </summary>
		private void DataReaderToObject(DbDataReader aData, TmspBoCuentaBancaria aCuentaBancaria)
		{

			aCuentaBancaria.Id = aData["CUENTA_BAN_ID"] == DBNull.Value ? 0 : Convert.ToInt32(aData["CUENTA_BAN_ID"]);
			aCuentaBancaria.Nombre = aData["NOMBRE"] == DBNull.Value ? string.Empty : Convert.ToString(aData["NOMBRE"]);
			aCuentaBancaria.BancoId = aData["BANCO_ID"] == DBNull.Value ? 0 : Convert.ToInt32(aData["BANCO_ID"]);
			aCuentaBancaria.Sucursal = aData["SUCURSAL"] == DBNull.Value ? string.Empty : Convert.ToString(aData["SUCURSAL"]);
			aCuentaBancaria.NumCuenta = aData["NUM_CUENTA"] == DBNull.Value ? string.Empty : Convert.ToString(aData["NUM_CUENTA"]);
			aCuentaBancaria.Clabe = aData["CLABE"] == DBNull.Value ? string.Empty : Convert.ToString(aData["CLABE"]);
			// Only the exact string "S" gives true; "N", lowercase "s" or any other value gives
			// false.
			aCuentaBancaria.ChequeAutom = aData["CHEQUE_AUTOM"] == DBNull.Value ? false : Convert.ToString(aData["CHEQUE_AUTOM"]) == "S";
			aCuentaBancaria.SigCheque = aData["SIG_CHEQUE"] == DBNull.Value ? string.Empty : Convert.ToString(aData["SIG_CHEQUE"]);
			aCuentaBancaria.TipoCtaBanId = aData["TIPO_CTABAN_ID"] == DBNull.Value ? 0 : Convert.ToInt32(aData["TIPO_CTABAN_ID"]);
			aCuentaBancaria.MonedaId = aData["MONEDA_ID"] == DBNull.Value ? 0 : Convert.ToInt32(aData["MONEDA_ID"]);
			aCuentaBancaria.Conciliar = aData["CONCILIAR"] == DBNull.Value ? false : Convert.ToString(aData["CONCILIAR"]) == "S";
			aCuentaBancaria.DigitosConci = aData["DIGITOS_CONCI"] == DBNull.Value ? 0 : Convert.ToInt32(aData["DIGITOS_CONCI"]);
			// A null date becomes DateTime.MinValue, which callers must treat as "no date".
			aCuentaBancaria.FechaIniConci = aData["FECHA_INI_CONCI"] == DBNull.Value ? DateTime.MinValue : Convert.ToDateTime(aData["FECHA_INI_CONCI"]);
			aCuentaBancaria.FechaUltConci = aData["FECHA_ULT_CONCI"] == DBNull.Value ? DateTime.MinValue : Convert.ToDateTime(aData["FECHA_ULT_CONCI"]);
			aCuentaBancaria.CuentaContable = aData["CUENTA_CONTABLE"] == DBNull.Value ? string.Empty : Convert.ToString(aData["CUENTA_CONTABLE"]);
			aCuentaBancaria.EsPredet = aData["ES_PREDET"] == DBNull.Value ? false : Convert.ToString(aData["ES_PREDET"]) == "S";
			aCuentaBancaria.UsuarioCreador = aData["USUARIO_CREADOR"] == DBNull.Value ? string.Empty : Convert.ToString(aData["USUARIO_CREADOR"]);
			aCuentaBancaria.FechaHoraCreacion = aData["FECHA_HORA_CREACION"] == DBNull.Value ? DateTime.MinValue : Convert.ToDateTime(aData["FECHA_HORA_CREACION"]);
			aCuentaBancaria.UsuarioAutCreacion = aData["USUARIO_AUT_CREACION"] == DBNull.Value ? string.Empty : Convert.ToString(aData["USUARIO_AUT_CREACION"]);
			aCuentaBancaria.UsuarioUltModif = aData["USUARIO_ULT_MODIF"] == DBNull.Value ? string.Empty : Convert.ToString(aData["USUARIO_ULT_MODIF"]);
			aCuentaBancaria.FechaHoraUltModif = aData["FECHA_HORA_ULT_MODIF"] == DBNull.Value ? DateTime.MinValue : Convert.ToDateTime(aData["FECHA_HORA_ULT_MODIF"]);
			aCuentaBancaria.UsuarioAutModif = aData["USUARIO_AUT_MODIF"] == DBNull.Value ? string.Empty : Convert.ToString(aData["USUARIO_AUT_MODIF"]);

		}

		/// <summary>
		/// Fills every property of aCuentaBancaria from one row; a missing column makes the DataRow
		/// indexer throw ArgumentException, and a non-numeric value in an Id column makes
		/// Convert.ToInt32 throw FormatException.
		/// </summary>
		private void DataRowToObject(DataRow aDataRow, TmspBoCuentaBancaria aCuentaBancaria)
		{

			// A null Id maps to 0, so a row with a null key yields an account with Id 0.
			aCuentaBancaria.Id = aDataRow["CUENTA_BAN_ID"] == DBNull.Value ? 0 : Convert.ToInt32(aDataRow["CUENTA_BAN_ID"]);
			aCuentaBancaria.Nombre = aDataRow["NOMBRE"] == DBNull.Value ? string.Empty : Convert.ToString(aDataRow["NOMBRE"]);
			aCuentaBancaria.BancoId = aDataRow["BANCO_ID"] == DBNull.Value ? 0 : Convert.ToInt32(aDataRow["BANCO_ID"]);
			aCuentaBancaria.Sucursal = aDataRow["SUCURSAL"] == DBNull.Value ? string.Empty : Convert.ToString(aDataRow["SUCURSAL"]);
			aCuentaBancaria.NumCuenta = aDataRow["NUM_CUENTA"] == DBNull.Value ? string.Empty : Convert.ToString(aDataRow["NUM_CUENTA"]);
			aCuentaBancaria.Clabe = aDataRow["CLABE"] == DBNull.Value ? string.Empty : Convert.ToString(aDataRow["CLABE"]);
			aCuentaBancaria.ChequeAutom = aDataRow["CHEQUE_AUTOM"] == DBNull.Value ? false : Convert.ToString(aDataRow["CHEQUE_AUTOM"]) == "S";
			aCuentaBancaria.SigCheque = aDataRow["SIG_CHEQUE"] == DBNull.Value ? string.Empty : Convert.ToString(aDataRow["SIG_CHEQUE"]);
			aCuentaBancaria.TipoCtaBanId = aDataRow["TIPO_CTABAN_ID"] == DBNull.Value ? 0 : Convert.ToInt32(aDataRow["TIPO_CTABAN_ID"]);
			aCuentaBancaria.MonedaId = aDataRow["MONEDA_ID"] == DBNull.Value ? 0 : Convert.ToInt32(aDataRow["MONEDA_ID"]);
			// Flag columns use the same "S" test as CHEQUE_AUTOM, so any value other than "S"
			// means false.
			aCuentaBancaria.Conciliar = aDataRow["CONCILIAR"] == DBNull.Value ? false : Convert.ToString(aDataRow["CONCILIAR"]) == "S";
			aCuentaBancaria.DigitosConci = aDataRow["DIGITOS_CONCI"] == DBNull.Value ? 0 : Convert.ToInt32(aDataRow["DIGITOS_CONCI"]);
			aCuentaBancaria.FechaIniConci = aDataRow["FECHA_INI_CONCI"] == DBNull.Value ? DateTime.MinValue : Convert.ToDateTime(aDataRow["FECHA_INI_CONCI"]);
			aCuentaBancaria.FechaUltConci = aDataRow["FECHA_ULT_CONCI"] == DBNull.Value ? DateTime.MinValue : Convert.ToDateTime(aDataRow["FECHA_ULT_CONCI"]);
			aCuentaBancaria.CuentaContable = aDataRow["CUENTA_CONTABLE"] == DBNull.Value ? string.Empty : Convert.ToString(aDataRow["CUENTA_CONTABLE"]);
			aCuentaBancaria.EsPredet = aDataRow["ES_PREDET"] == DBNull.Value ? false : Convert.ToString(aDataRow["ES_PREDET"]) == "S";
			aCuentaBancaria.UsuarioCreador = aDataRow["USUARIO_CREADOR"] == DBNull.Value ? string.Empty : Convert.ToString(aDataRow["USUARIO_CREADOR"]);
			// Audit timestamps follow the same DateTime.MinValue rule for nulls as the
			// reconciliation dates.
			aCuentaBancaria.FechaHoraCreacion = aDataRow["FECHA_HORA_CREACION"] == DBNull.Value ? DateTime.MinValue : Convert.ToDateTime(aDataRow["FECHA_HORA_CREACION"]);
			aCuentaBancaria.UsuarioAutCreacion = aDataRow["USUARIO_AUT_CREACION"] == DBNull.Value ? string.Empty : Convert.ToString(aDataRow["USUARIO_AUT_CREACION"]);
			aCuentaBancaria.UsuarioUltModif = aDataRow["USUARIO_ULT_MODIF"] == DBNull.Value ? string.Empty : Convert.ToString(aDataRow["USUARIO_ULT_MODIF"]);
			aCuentaBancaria.FechaHoraUltModif = aDataRow["FECHA_HORA_ULT_MODIF"] == DBNull.Value ? DateTime.MinValue : Convert.ToDateTime(aDataRow["FECHA_HORA_ULT_MODIF"]);
			aCuentaBancaria.UsuarioAutModif = aDataRow["USUARIO_AUT_MODIF"] == DBNull.Value ? string.Empty : Convert.ToString(aDataRow["USUARIO_AUT_MODIF"]);

		}
	}
}
