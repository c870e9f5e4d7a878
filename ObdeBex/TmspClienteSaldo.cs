/*
 * Computes a customer's receivables balance through a database session. Each constructor picks the
 * session: the one registered as "Empresa", one looked up by name, or one passed in directly. Set
 * ClienteId before calling ObtenerDatos. ObtenerDatos runs a read-uncommitted query, stores the
 * balance it reads, and Monto then returns that stored value.
 */
using System;
using System.Text;
using BrilalinComun;
using System.Data.Common;

namespace ObdeBex
{
    /// <summary>
    /// Clase que calcula el saldo del cliente
    /// </summary>
    public class TmspClienteSaldo
    {
        #region "[ atributos ]"
        //Varios
        protected TmspSesionBD FSesionBD;
        private readonly BrilalinComun.TmspBoPreferenciasEmpresa FBoPrefEmpresa;
        /// <summary>
        /// Starts at 0 and is changed only when ObtenerDatos reads a row, so if no row comes back
        /// it keeps its previous value.
        /// </summary>
        private decimal FMonto;
        #endregion

        #region "[ propiedades ]"
        /// <summary>
        /// Clave del cliente del cual se calculara el saldo
        /// </summary>
        public Int32 ClienteId { get; set; }

        /// <summary>
        /// Monto del saldo
        /// </summary>
        public Decimal Monto
        {
            get { return this.FMonto; }
        }
        #endregion

        #region "[ métodos ]"
        /// <summary>
        /// Constructor de la clase
        /// </summary>
        public TmspClienteSaldo()
            : base()
        {
            FSesionBD = BrilalinComun.TmspStrgyVarGlobales.GetInstancia().GetSesion("Empresa");
            FBoPrefEmpresa = new BrilalinComun.TmspBoPreferenciasEmpresa();
            FBoPrefEmpresa.Recuperar(false);
        }

        /// <summary>
        /// Constructor de la clase
        /// </summary>
        public TmspClienteSaldo(string ASesion)
            : base()
        {
            FSesionBD = BrilalinComun.TmspStrgyVarGlobales.GetInstancia().GetSesion(ASesion);
            FBoPrefEmpresa = new BrilalinComun.TmspBoPreferenciasEmpresa(ASesion);
            FBoPrefEmpresa.Recuperar(false);
        }

        /// <summary>
        /// Constructor de la clase
        /// </summary>
        public TmspClienteSaldo(TmspSesionBD ASesion)
            : base()
        {
            // Uses the given session object as is, with no name lookup.
            this.FSesionBD = ASesion;
            this.FBoPrefEmpresa = new TmspBoPreferenciasEmpresa(ASesion);
        }

        /// <summary>
        /// Obtiene los datos del objeto
        /// </summary>
        public virtual void ObtenerDatos()
        {
            try
            {
                //Obtener las vigentes y las vencidas
                FSesionBD.SetTransactionType(TmspCommon.TmspTransactionType.tmspReadUncommitted, false);
                // Read-uncommitted lets the balance query read rows that other transactions have
                // changed but not yet committed.
                this.FSesionBD.StartTransaction(this);

                StringBuilder strSql = new StringBuilder();
                strSql.Append("SELECT DISTINCT B.SALDO_FIN_CXC AS SALDO_CLIENTE ");
                strSql.Append("FROM CLIENTES A ");
                // The LEFT JOIN keeps the customer row even when the function returns nothing for
                // that customer. The range runs from 01/01/1900 up to the current server date.
                strSql.Append("LEFT JOIN ORSP_CL_AUX_CLI_EX(A.CLIENTE_ID, '01/01/1900', '");
                // The "Empresa" session takes the date from the default server, and any other
                // session takes it from its own named server. Either way the date is written month
                // first, as MM/dd/yyyy.
                strSql.Append(this.FSesionBD.Nombre == "Empresa" ?
                              TmspInfoServerBd.GetFechaHoraServer().ToString("MM/dd/yyyy") :
                              TmspInfoServerBd.GetFechaHoraServerSesion(FSesionBD.Nombre).ToString("MM/dd/yyyy"));
                strSql.Append("','N','N','S') B ");
                strSql.Append(" ON A.CLIENTE_ID = B.CLIENTE_ID ");
                strSql.Append("WHERE A.CLIENTE_ID = @CLIENTE_ID ");

                FSesionBD.SetQuery(strSql.ToString());
                FSesionBD.SetQueryParamAsId("CLIENTE_ID", this.ClienteId);
                DbDataReader drQueryR = FSesionBD.EjecutarQuery();

                // Only the first row is read; DISTINCT folds repeated balance rows into one.
                if (drQueryR.Read())
                {
                    this.FMonto = TmspOpcion.OpcStrToDecimal(drQueryR["SALDO_CLIENTE"].ToString());
                }
                drQueryR.Close();
                this.FSesionBD.CommitTransaction(this);
            }
            catch (System.ApplicationException)
            {
                // Rolls back only on ApplicationException, then rethrows it to the caller.
                this.FSesionBD.RollbackTransaction(this);
                throw;
            }
        }
        #endregion
    }
}
