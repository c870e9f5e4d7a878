/*
 * Answers branch questions against the company session: whether branches are in use, whether a
 * catalog element or warehouse belongs to a branch, and which branches a user can reach. Every
 * yes/no check goes through Contar, which runs a COUNT(*) on the one shared session. Each query
 * replaces the session's current command, so these calls must run one after another on a given
 * instance.
 */
using System;
using System.Data;

namespace BrilalinComun
{
    /// <summary>
    /// Reglas del esquema de sucursales de la empresa: SUCURSALES, los elementos de catálogo
    /// asignados a cada sucursal (ELEMENTOS_SUCURSALES) y los usuarios con acceso (SUCURSALES_USUARIOS).
    /// </summary>
    public class TmspOperacionesSucursales
    {
        /// <summary>
        /// Company session taken once at construction; every query in this class runs on it.
        /// </summary>
        private readonly TmspSesionBD FSesionBD;

        public TmspOperacionesSucursales()
        {
            FSesionBD = TmspStrgyVarGlobales.GetInstancia().GetSesion("Empresa");
        }

        /// <summary>
        /// AParametros holds name/value pairs, so its length must be even. Names go without the @,
        /// for example ("CATALOGO", "ALMACENES", "ELEMENTO_ID", 7). The result is the first column
        /// of the first row, so the SQL must return exactly one row, as COUNT(*) does.
        /// </summary>
        private int Contar(string ASql, params object[] AParametros)
        {
            FSesionBD.SetQuery(ASql);
            for (int i = 0; i < AParametros.Length; i += 2)
                FSesionBD.SetQueryParam((string)AParametros[i], AParametros[i + 1]);
            return Convert.ToInt32(FSesionBD.EjecutarQueryVista().Rows[0][0]);
        }

        //La empresa trabaja con sucursales cuando tiene más de una
        public bool VerificarSiSeEstaTrabajandoBajoElEsquemaDeSucursales()
        {
            // One branch returns false, and so does zero; two or more return true.
            return Contar("SELECT COUNT(*) FROM SUCURSALES") > 1;
        }

        public bool VerificarSiUnElementoEstaAsignadoASucursal(int AElementoId, string ACatalogo)
        {
            return Contar("SELECT COUNT(*) FROM ELEMENTOS_SUCURSALES WHERE NOMBRE_CATALOGO = @CATALOGO AND ELEMENTO_ID = @ELEMENTO_ID",
                "CATALOGO", ACatalogo, "ELEMENTO_ID", AElementoId) > 0;
        }

        public bool VerificarSiUsuarioTieneAccesoASucursal(int ASucursalId, string AUsuario)
        {
            // Only the parameter is upper-cased, so the stored NOMBRE_USUARIO must already be in
            // upper case to match.
            return Contar("SELECT COUNT(*) FROM SUCURSALES_USUARIOS WHERE SUCURSAL_ID = @SUCURSAL_ID AND NOMBRE_USUARIO = UPPER(@USUARIO)",
                "SUCURSAL_ID", ASucursalId, "USUARIO", AUsuario) > 0;
        }

        public bool VerificarSiUsuarioTieneAccesoASucursalDeElemento(int AElementoId, string AUsuario, string ACatalogo)
        {
            // An element assigned to several branches needs only one of them to be shared with the
            // user.
            return Contar("SELECT COUNT(*) FROM ELEMENTOS_SUCURSALES E JOIN SUCURSALES_USUARIOS U ON U.SUCURSAL_ID = E.SUCURSAL_ID " +
                "WHERE E.NOMBRE_CATALOGO = @CATALOGO AND E.ELEMENTO_ID = @ELEMENTO_ID AND U.NOMBRE_USUARIO = UPPER(@USUARIO)",
                "CATALOGO", ACatalogo, "ELEMENTO_ID", AElementoId, "USUARIO", AUsuario) > 0;
        }

        public string RecuperarNombreDeSucursalAlaQuePerteneceUnElemento(string ACatalogo, int AElementoId)
        {
            // FIRST 1 keeps a single name when the element sits in several branches; the query
            // gives no order among them.
            FSesionBD.SetQuery("SELECT FIRST 1 S.NOMBRE FROM ELEMENTOS_SUCURSALES E JOIN SUCURSALES S ON S.SUCURSAL_ID = E.SUCURSAL_ID " +
                "WHERE E.NOMBRE_CATALOGO = @CATALOGO AND E.ELEMENTO_ID = @ELEMENTO_ID");
            FSesionBD.SetQueryParam("CATALOGO", ACatalogo);
            FSesionBD.SetQueryParam("ELEMENTO_ID", AElementoId);
            DataTable lTabla = FSesionBD.EjecutarQueryVista();
            return lTabla.Rows.Count > 0 ? lTabla.Rows[0][0].ToString() : string.Empty;
        }

        //Deja los almacenes (columna ALMACEN_ID) de la sucursal dada o de sucursales a las que el usuario tiene acceso
        public DataTable FiltrarAlmacenesAsignadosAUnaSucursalYALasSucursalesALasQueTieneAcceso(int ASucursalId, DataTable AAlmacenes)
        {
            string lUsuario = TmspStrgyVarGlobales.GetInstancia().Usuario.Nombre;
            // Clone copies only the columns. Kept rows are added with ImportRow, and AAlmacenes is
            // left unchanged.
            DataTable lFiltrados = AAlmacenes.Clone();
            foreach (DataRow lRow in AAlmacenes.Rows)
            {
                int lAlmacenId = Convert.ToInt32(lRow["ALMACEN_ID"]);
                int lEnSucursal = Contar("SELECT COUNT(*) FROM ELEMENTOS_SUCURSALES WHERE NOMBRE_CATALOGO = 'ALMACENES' AND ELEMENTO_ID = @ELEMENTO_ID AND SUCURSAL_ID = @SUCURSAL_ID",
                    "ELEMENTO_ID", lAlmacenId, "SUCURSAL_ID", ASucursalId);
                // A warehouse is kept if it belongs to ASucursalId, if the user is SYSDBA in any
                // casing, or if it sits in any branch the user reaches. For example, warehouse 5
                // in another branch the user can access stays. The count query runs for every row,
                // even for SYSDBA.
                if (lEnSucursal > 0 || lUsuario.ToUpper() == "SYSDBA" || VerificarSiUsuarioTieneAccesoASucursalDeElemento(lAlmacenId, lUsuario, "ALMACENES"))
                    lFiltrados.ImportRow(lRow);
            }
            return lFiltrados;
        }

        //Sucursales a las que el usuario tiene acceso; SYSDBA tiene acceso a todas
        public DataTable RecuperarSucursalesDependiendoDelAccesoYPermisosDelAgente(string AUsuario)
        {
            // SYSDBA in any casing gets every branch and binds no parameter. Both queries return
            // SUCURSAL_ID and NOMBRE_SUCURSAL, ordered by name.
            if (AUsuario.ToUpper() == "SYSDBA")
            {
                FSesionBD.SetQuery("SELECT SUCURSAL_ID, NOMBRE AS NOMBRE_SUCURSAL FROM SUCURSALES ORDER BY NOMBRE");
            }
            else
            {
                FSesionBD.SetQuery("SELECT S.SUCURSAL_ID, S.NOMBRE AS NOMBRE_SUCURSAL FROM SUCURSALES S " +
                    "JOIN SUCURSALES_USUARIOS U ON U.SUCURSAL_ID = S.SUCURSAL_ID WHERE U.NOMBRE_USUARIO = UPPER(@USUARIO) ORDER BY S.NOMBRE");
                FSesionBD.SetQueryParam("USUARIO", AUsuario);
            }
            DataTable lTabla = FSesionBD.EjecutarQueryVista();
            // An empty result throws instead of returning an empty table, even for SYSDBA when
            // SUCURSALES has no rows.
            if (lTabla.Rows.Count == 0)
                throw new TmspException("El usuario no está autorizado para operar en alguna sucursal.", 0, "TmspOperacionesSucursales");
            return lTabla;
        }
    }
}
