/*
 * Searches articles by key or by name for the buscador object and stores the hits in its
 * DtblBusqueda table, with columns ID, NOMBRE, CLAVE and CONTENIDO. The search first tries an
 * exact match. Only when that returns no rows does it run a second, ordered LIKE search with a
 * prefix or contains pattern. Both passes share the SELECT and WHERE column built in vBuilder,
 * differ only in the comparison tail, and skip articles whose ESTATUS is 'B'. Unless
 * CoincidirMayMin is set, case is ignored by uppercasing both sides after a cast under the ES_ES
 * collation.
 */
using System;
using System.Text;
using System.Data;
using BrilalinComun;

namespace DorreRel
{
    public class TmspPersistorBuscadorArticulos : TmspPersistor
    {
        #region Atributos privados
        /// <summary>
        /// Holds the search settings and receives the result table.
        /// </summary>
        readonly TmspBuscadorArticulos FBuscador;
        #endregion

        #region Constructores

        /// <summary>
        /// Inicializa una instancia de la clase <see cref="TmspPersistorBuscadorArticulos"/> con como parámetro el Buscador de art&iacute;culos.
        /// </summary>
        /// <param name="ABuscador">Instancia de la clase <see cref="TmspBuscadorArticulos" />.</param>
        public TmspPersistorBuscadorArticulos(TmspBuscadorArticulos ABuscador)
        {
            if (ABuscador == null)
                throw new TmspException("No se indicó el Buscador de artículos.", 8,
                                        "Constructor de la clase TmspPersistorBuscadorArticulos");

            // Always uses the global "Empresa" session.
            FSesionBD = TmspStrgyVarGlobales.GetInstancia().GetSesion("Empresa");
            this.FBuscador = ABuscador;
        }
        #endregion

        public override void Recuperar()
        {
            StringBuilder vBuilder = new StringBuilder();

            try
            {
                this.FSesionBD.SetTransactionType(TmspCommon.TmspTransactionType.Vista, false);
                this.FSesionBD.StartTransaction(this);

                // A null search string is sent as an empty string.
                string vStrBusqueda = this.FBuscador.StringBusqueda ?? string.Empty;

                vBuilder.AppendLine("SELECT A.ARTICULO_ID AS ID, A.NOMBRE, B.CLAVE_ARTICULO AS CLAVE ");

                string vAutoCompletado;
                // Key search starts from CLAVES_ARTICULOS and takes CONTENIDO from the key row;
                // name search starts from ARTICULOS and takes the key from GET_CLAVE_ART.
                // vAutoCompletado is the compared column and, in the second pass, the sort column.
                if (this.FBuscador.EsBusquedaXClave)
                {
                    vBuilder.Append(", B.CONTENIDO_EMPAQUE AS CONTENIDO FROM CLAVES_ARTICULOS B ");
                    vBuilder.Append("LEFT JOIN ARTICULOS A ");
                    vBuilder.Append("  ON (B.ARTICULO_ID = A.ARTICULO_ID)");
                    vAutoCompletado = "B.CLAVE_ARTICULO";
                }
                else
                {
                    vBuilder.Append("FROM ARTICULOS A ");
                    vBuilder.Append("LEFT JOIN GET_CLAVE_ART(A.ARTICULO_ID, TRUE) B ");
                    vBuilder.Append("ON (A.ARTICULO_ID = B.ARTICULO_ID) ");
                    vAutoCompletado = "A.NOMBRE";
                }

                if (this.FBuscador.CoincidirMayMin)
                {
                    vBuilder.Append(" WHERE ");
                    vBuilder.Append(vAutoCompletado);
                }
                else
                {
                    // On the case-insensitive path, the column is cast to a 200-character
                    // ISO8859_1 string under ES_ES collation and uppercased, and the parameter
                    // gets the same treatment below.
                    vBuilder.Append(" WHERE UPPER(CAST(");
                    vBuilder.Append(vAutoCompletado);
                    vBuilder.Append(" AS VARCHAR(200) CHARACTER SET ISO8859_1");
                    vBuilder.Append(") COLLATE ES_ES) ");
                }

                StringBuilder vBuilderAux2 = new StringBuilder();
                if (this.FBuscador.CoincidirMayMin)
                {
                    vBuilderAux2.AppendLine(" = @BUSQUEDA");
                }
                else
                {
                    vBuilderAux2.AppendLine(" = UPPER(CAST(@BUSQUEDA AS VARCHAR(200) CHARACTER SET ISO8859_1) COLLATE ES_ES)");
                }

                vBuilderAux2.Append(" AND A.ESTATUS <> 'B' ");

                // Cleared before each query so a failed query doesn't leave the old result in
                // place.
                this.FBuscador.DtblBusqueda = null;
                this.FSesionBD.SetQuery(vBuilder.ToString() + vBuilderAux2.ToString());
                this.FSesionBD.SetQueryParam("BUSQUEDA", vStrBusqueda);
                this.FBuscador.DtblBusqueda = FSesionBD.EjecutarQueryVista();


                // Any exact hit commits and ends the search here; the LIKE pass runs only when the
                // exact pass found nothing.
                if (this.FBuscador.DtblBusqueda.Rows.Count > 0)
                {
                    if (!this.FBuscador.EsBusquedaXClave)
                    {
                        //Se agrega la columna contenido a la tabla.
                        //Para la busqueda por nombre de articulo, el contenido del empaque es 1
                        var vColumna = new DataColumn("CONTENIDO", typeof(double));
                        // Adding a column with a default value to a table that already has rows
                        // fills those rows with 1, so name results have the same columns as key
                        // results.
                        vColumna.DefaultValue = 1d;
                        this.FBuscador.DtblBusqueda.Columns.Add(vColumna);
                    }
                    this.FSesionBD.CommitTransaction(this);
                    return;
                }

                StringBuilder vBuilderAux = new StringBuilder();
                string vPatron;
                // Example: the term "tor" gives "%tor%" when CualquierPosicion is set, matching
                // anywhere, and "tor%" otherwise, matching only at the start.
                if (this.FBuscador.CualquierPosicion)
                    vPatron = "%" + vStrBusqueda + "%";
                else
                    vPatron = vStrBusqueda + "%";

                if (this.FBuscador.CoincidirMayMin)
                {
                    vBuilderAux.Append(" LIKE @BUSQUEDA");
                }
                else
                {
                    // The length of 202 fits a 200-character term plus the two % wildcards.
                    vBuilderAux.AppendLine(" LIKE UPPER(CAST(@BUSQUEDA AS VARCHAR(202) CHARACTER SET ISO8859_1) COLLATE ES_ES)");
                }

                vBuilderAux.Append(" AND A.ESTATUS <> 'B' ORDER BY ");
                vBuilderAux.Append(vAutoCompletado);

                this.FBuscador.DtblBusqueda = null;
                this.FSesionBD.SetQuery(vBuilder.ToString() + vBuilderAux.ToString());
                this.FSesionBD.SetQueryParam("BUSQUEDA", vPatron);
                this.FBuscador.DtblBusqueda = FSesionBD.EjecutarQueryVista();


                // Unlike in the exact pass, the column is added even when the LIKE pass returns no
                // rows.
                if (!this.FBuscador.EsBusquedaXClave)
                {
                    //Se agrega la columna contenido a la tabla.
                    //Para la busqueda por nombre de articulo, el contenido del empaque es 1
                    var vColumna = new DataColumn("CONTENIDO", typeof(double));
                    vColumna.DefaultValue = 1d;
                    this.FBuscador.DtblBusqueda.Columns.Add(vColumna);
                }


                this.FSesionBD.CommitTransaction(this);
            }
            catch (TmspException)
            {
                // Only a TmspException triggers the rollback before it is rethrown.
                FSesionBD.RollbackTransaction(this);
                throw;
            }
        }
    }
}
