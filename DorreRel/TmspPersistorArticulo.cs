/*
 * Loads an article business object from ARTICULOS and its related tables, and lists the tax ids
 * that apply to it. Recuperar reads the main row by the object's Id and, on a hit, calls
 * GetLineaGrupoClaveArt inside the same transaction to add the line, the group and the main key.
 * Recuperar(int) and RecuperarPorClave only set the Id and then delegate to Recuperar. The object
 * passed to the constructor is filled in place, so callers read results from it, and each public
 * method opens a view transaction on FSesionBD and commits it at the end.
 */
using System;
using System.Text;
using BrilalinComun;
using System.Collections.Generic;
using System.Data;

namespace DorreRel
{
    public class TmspPersistorArticulo : TmspPersistor
    {
        #region Atributos privados
        /// <summary>
        /// The article being filled; every query reads its Id, and results are written back into
        /// it.
        /// </summary>
        private readonly TmspBoArticulo FBoArticulo;
        #endregion

        #region Constructores
        /// <summary>
        /// Inicializa una instancia de la clase <see cref="TmspPersistorArticulo"/> con artículo como parámetro.
        /// </summary>
        /// <param name="AArticulo"></param>
        public TmspPersistorArticulo(TmspBoArticulo AArticulo)
        {
            // Rejects a null article up front, since every query reads its Id.
            if (AArticulo == null)
                throw new TmspException("No se indicó Artículo.", 0, "");

            // Takes the shared "Empresa" session from the global variables instance.
            FSesionBD = TmspStrgyVarGlobales.GetInstancia().GetSesion("Empresa");
            this.FBoArticulo = AArticulo;
        }

        public TmspPersistorArticulo(TmspBoArticulo AArticulo, TmspSesionBD ASesion)
        {
            if (AArticulo == null)
                throw new TmspException("No se indicó Artículo.", 0, "");

            // Uses the caller's session instead of the global one.
            FSesionBD = ASesion;
            this.FBoArticulo = AArticulo;
        }

        public TmspPersistorArticulo(TmspSesionBD ASesion)
        {
            // Stores only the session; the article field stays null with this constructor.
            FSesionBD = ASesion;
        }
        #endregion

        public override void Recuperar()
        {
            this.FSesionBD.SetTransactionType(TmspCommon.TmspTransactionType.Vista, false);
            this.FSesionBD.StartTransaction(this);

            var vBuilder = new StringBuilder();

            vBuilder.AppendLine("SELECT A.*");
            vBuilder.AppendLine("FROM ARTICULOS A ");
            vBuilder.AppendLine("WHERE A.ARTICULO_ID = @ARTICULO_ID");
            FSesionBD.SetQuery(vBuilder.ToString());
            FSesionBD.SetQueryParamAsId("ARTICULO_ID", FBoArticulo.Id);

            DataTable vTabla = FSesionBD.EjecutarQueryVista();

            // A null table leaves the article untouched; an empty one resets it through
            // Inicializar, so an unknown Id yields an initialized object.
            if (vTabla != null)
            {
                if (vTabla.Rows.Count == 0)
                    this.FBoArticulo.Inicializar();
                else
                {
                    this.FBoArticulo.Id = TmspOpcion.OpcStrToInt(vTabla.Rows[0]["ARTICULO_ID"].ToString());
                    this.FBoArticulo.Nombre = vTabla.Rows[0]["NOMBRE"].ToString();
                    this.FBoArticulo.UVenta = vTabla.Rows[0]["UNIDAD_VENTA"].ToString();
                    this.FBoArticulo.Seguimiento = vTabla.Rows[0]["SEGUIMIENTO"].ToString();
                    this.FBoArticulo.EsAlmacenable = TmspOpcion.OpcStrToBool(vTabla.Rows[0]["ES_ALMACENABLE"].ToString());
                    this.FBoArticulo.EsJuego = TmspOpcion.OpcStrToBool(vTabla.Rows[0]["ES_JUEGO"].ToString());
                    this.FBoArticulo.Estatus = vTabla.Rows[0]["ESTATUS"].ToString();
                    this.FBoArticulo.CausaSusp = vTabla.Rows[0]["CAUSA_SUSP"].ToString();
                    // Runs two more queries while this transaction is still open.
                    this.GetLineaGrupoClaveArt();

                    // Marks the loaded object as existing and unchanged.
                    this.FBoArticulo.EsNuevo = false;
                    this.FBoArticulo.EsModificado = false;
                }
            }

            this.FSesionBD.CommitTransaction(this);
        }

        /// <summary>
        /// Obtiene La &iacute;nea, grupo y la clave del art&iacute;culo que se recupera.
        /// </summary>
        private void GetLineaGrupoClaveArt()
        {
            StringBuilder vBuilder = new StringBuilder();

            vBuilder.AppendLine("SELECT A.LINEA_ARTICULO_ID, B.GRUPO_LINEA_ID");
            vBuilder.AppendLine("FROM ARTICULOS A");
            // The LEFT JOIN keeps the article row even when it has no line, so the line id is
            // still read.
            vBuilder.AppendLine("LEFT JOIN LINEAS_ARTICULOS B");
            vBuilder.AppendLine("ON B.LINEA_ARTICULO_ID = A.LINEA_ARTICULO_ID");
            vBuilder.AppendLine("WHERE A.ARTICULO_ID = @ARTICULO_ID");

            FSesionBD.SetQuery(vBuilder.ToString());
            FSesionBD.SetQueryParamAsId("ARTICULO_ID", FBoArticulo.Id);

            DataTable vTabla = FSesionBD.EjecutarQueryVista();

            if (vTabla != null && vTabla.Rows.Count > 0)
            {
                FBoArticulo.LineaId = TmspOpcion.OpcStrToInt(vTabla.Rows[0]["LINEA_ARTICULO_ID"].ToString());
                FBoArticulo.GrupoId = TmspOpcion.OpcStrToInt(vTabla.Rows[0]["GRUPO_LINEA_ID"].ToString());
            }

            vBuilder = new StringBuilder();
            vBuilder.AppendLine("SELECT A.CLAVE_ARTICULO");
            vBuilder.AppendLine("FROM CLAVES_ARTICULOS A");
            vBuilder.AppendLine("LEFT JOIN ROLES_CLAVES_ARTICULOS B ");
            vBuilder.AppendLine("  ON (A.ROL_CLAVE_ART_ID = B.ROL_CLAVE_ART_ID) ");
            vBuilder.AppendLine("WHERE A.ARTICULO_ID = @ARTICULO_ID");
            // Because this filter on B sits in WHERE, keys without a role row are dropped, and
            // only keys whose role is marked principal come back; with several, the first row
            // wins.
            vBuilder.AppendLine("AND B.ES_PPAL = 'S'");

            FSesionBD.SetQuery(vBuilder.ToString());
            FSesionBD.SetQueryParamAsId("ARTICULO_ID", FBoArticulo.Id);

            vTabla = FSesionBD.EjecutarQueryVista();

            // If no principal key is found, Clave keeps whatever value it already had.
            if (vTabla != null && vTabla.Rows.Count > 0)
                FBoArticulo.Clave = vTabla.Rows[0]["CLAVE_ARTICULO"].ToString();
        }

        public override void Recuperar(int AElementoId)
        {
            // Sets the Id and delegates; the loaded fields then overwrite the rest of the object.
            FBoArticulo.Id = AElementoId;
            Recuperar();
        }

        public void RecuperarPorClave(string AClave)
        {
            this.FSesionBD.SetTransactionType(TmspCommon.TmspTransactionType.Vista, false);
            this.FSesionBD.StartTransaction(this);

            var vBuilder = new StringBuilder();
            vBuilder.AppendLine("SELECT A.ARTICULO_ID, A.CLAVE_ARTICULO");
            vBuilder.AppendLine("FROM CLAVES_ARTICULOS A ");
            vBuilder.AppendLine("WHERE A.CLAVE_ARTICULO = @CLAVE_ARTICULO");
            FSesionBD.SetQuery(vBuilder.ToString());
            FSesionBD.SetQueryParam("CLAVE_ARTICULO", AClave);

            DataTable vTabla = FSesionBD.EjecutarQueryVista();

            // Reset before the search, so a key with no exact match leaves an initialized article.
            this.FBoArticulo.Inicializar();

            if ((vTabla != null) && (vTabla.Rows.Count > 0))
            {
                foreach (DataRow vRegistro in vTabla.Rows)
                {
                    // String.Equals is exact and case-sensitive, so only a row whose key matches
                    // AClave character for character is used; the first such row wins.
                    if ((vRegistro["CLAVE_ARTICULO"].ToString()).Equals(AClave))
                    {
                        this.FBoArticulo.Id = TmspOpcion.OpcStrToInt(vRegistro["ARTICULO_ID"].ToString());
                        // Recuperar opens and commits its own transaction inside the one started
                        // here.
                        Recuperar();
                        break;
                    }
                }
            }

            this.FSesionBD.CommitTransaction(this);
        }

        public List<int> GetImpuestos()
        {
            this.FSesionBD.SetTransactionType(TmspCommon.TmspTransactionType.Vista, false);
            this.FSesionBD.StartTransaction(this);

            StringBuilder vBuilder = new StringBuilder();
            vBuilder.AppendLine("SELECT A.ARTICULO_ID, B.IMPUESTO_ID");
            vBuilder.AppendLine("FROM ARTICULOS A");
            // The LEFT JOIN returns the article row even when there are no taxes; the function
            // receives the article id and the branch id from the global variables instance.
            vBuilder.AppendLine("LEFT JOIN LISTA_IMPTOS_ART(@ARTICULO_ID, 'S', NULL, NULL, 0, 'N', @SUCURSAL_ID) B ");
            vBuilder.AppendLine("ON A.ARTICULO_ID = B.ARTICULO_ID");
            vBuilder.AppendLine("WHERE A.ARTICULO_ID = @ARTICULO_ID");

            FSesionBD.SetQuery(vBuilder.ToString());
            FSesionBD.SetQueryParamAsId("ARTICULO_ID", FBoArticulo.Id);
            FSesionBD.SetQueryParamAsId("SUCURSAL_ID", TmspStrgyVarGlobales.GetInstancia().SucursalId);

            DataTable vTabla = FSesionBD.EjecutarQueryVista();
            List<int> vLista = new List<int>();

            if (vTabla != null && vTabla.Rows.Count > 0)
            {
                foreach (DataRow vRow in vTabla.Rows)
                {
                    int vId = TmspOpcion.OpcStrToInt(vRow["IMPUESTO_ID"].ToString());
                    // Ids that convert to 0 are not added, duplicates are kept, and an article
                    // with no taxes gives an empty list.
                    if (vId != 0)
                        vLista.Add(vId);
                }
            }

            this.FSesionBD.CommitTransaction(this);

            return vLista;
        }
    }
}
