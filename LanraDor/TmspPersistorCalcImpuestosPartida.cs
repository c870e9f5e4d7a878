/*
 * Loads the IDs of every row in the company's IMPUESTOS table as integers through a database
 * session. The session is either passed in or taken from the global store; GetImpuestosEmpresa
 * opens a read transaction on it, runs the query, reads and converts each row, closes the reader,
 * then commits.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Text;
using BrilalinComun;
using DorreRel;

namespace LanraDor
{
    public class TmspPersistorCalcImpuestosPartida
    {

        BrilalinComun.TmspSesionBD FSesionBD;
        public BrilalinComun.TmspSesionBD SesionBD
        {
            set { FSesionBD = value; }
            get { return FSesionBD; }
        }
        public TmspPersistorCalcImpuestosPartida()
        {
            // The default session is the one the global store holds under "Empresa".
            FSesionBD = BrilalinComun.TmspStrgyVarGlobales.GetInstancia().GetSesion("Empresa");
        }

        public TmspPersistorCalcImpuestosPartida(TmspSesionBD ASesion)
        {
            FSesionBD = ASesion;
        }

        //CARGAR TABLA DE IMPUESTOS DE LA EMPRESA
        public List<int> GetImpuestosEmpresa()
        {

            try
            {
                // The transaction type is set before StartTransaction, so the transaction opens as
                // a read.
                FSesionBD.SetTransactionType(BrilalinComun.TmspCommon.TmspTransactionType.tsRead, false);
                FSesionBD.StartTransaction(this);

                StringBuilder VStrQuery = new StringBuilder();
                VStrQuery.AppendLine("SELECT IMPUESTO_ID FROM IMPUESTOS");
                FSesionBD.SetQuery(VStrQuery.ToString());
                DbDataReader VdrReader = FSesionBD.EjecutarQuery();
                List<int> ImptosEmpr = new List<int>();
                while (VdrReader.Read())
                {
                    // Each ID goes through its string form before TmspOpcion.OpcStrToInt turns it
                    // into an int.
                    ImptosEmpr.Add(TmspOpcion.OpcStrToInt(VdrReader["IMPUESTO_ID"].ToString()));
                }
                // The reader is closed before the commit, so the transaction ends with no open
                // reader.
                VdrReader.Close();
                FSesionBD.CommitTransaction(this);

                return ImptosEmpr;
            }
            catch (ApplicationException)
            {
                // Only an ApplicationException rolls the transaction back here, and it is rethrown
                // so callers still see it.
                FSesionBD.RollbackTransaction(this);
                throw;
            }
        }
    }
}
