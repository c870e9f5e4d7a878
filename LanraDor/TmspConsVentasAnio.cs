/*
 * Carries the parameters and results of the yearly sales query. The parameters are the year,
 * customer and article, an optional filter by line group, article line, customer type, zone or
 * warehouse, net or gross sales, and whether to compare against the previous year. The class is
 * serializable and its parameters go to XML, while the two result tables are excluded and are
 * filled only at run time. The year defaults to the server's current year.
 */
using System;
using System.Xml.Serialization;
using System.Data;
using BrilalinComun;

namespace LanraDor
{
    [Serializable]
    public class TmspConsVentasAnio : ImspConsulta, ImspConsultaVentasArtCli
    {
        public enum TmspFiltroConsulta
        {
            fltrcnsltGrupoDeLineas,
            fltrcnsltLineaDeArticulos,
            fltrcnsltTipoDeCliente,
            fltrcnsltZonaDeCliente,
            fltrcnsltAlmacen
        }
        public enum TmspTipoVenta
        {
            tpvntNeta,
            tpvntBruta
        }

        #region "Propiedades implementadas por la interfas ImspReporte"
        public int ClienteId { get; set; }
        public int ArticuloId { get; set; }
        public int Anio { get; set; }
        /// <summary>
        /// Computed on every read from the server clock. For the server's current year it is the
        /// server's present date and time. For any other year it is December 31 of Anio at
        /// midnight. Example: when the server is in March of Anio, the result falls in March, and
        /// the persistor then keeps only January to March in the monthly breakdown.
        /// </summary>
        public DateTime FechaFinalPeriodoActual
        {
            get
            {
                DateTime lFecha = TmspInfoServerBd.GetFechaHoraServer();
                DateTime lFechaFinal;

                if (Anio == lFecha.Year)
                {
                    lFechaFinal = lFecha;
                }
                else
                {
                    lFechaFinal = new DateTime(Anio, 12, 31);
                }
                return lFechaFinal;
            }
        }
        public TmspTiposComunesVentas.TmspTipoConsultaVentas TipoConsulta { get; set; }
        public TmspTiposComunesVentas.TmspTipoDatosConsulta TipoDatosConsulta { get; set; }


        #endregion
        #region "Propiedades de la consulta"
        public Guid Id { get; set; }
        public bool FiltrarConsulta { get; set; }
        public string NombreFiltro { get; set; }
        public int IdFiltro { get; set; }
        public bool CompararAnioAnterior { get; set; }
        public TmspFiltroConsulta TipoFiltro { get; set; }
        public TmspTipoVenta TipoVenta { get; set; }
        public string NombreConsultaFavorita { get; set; }
        public bool IncluirDatosPdV { get; set; }

        #endregion
        #region "Propiedades de apoyo para poder llenar el reporte y ser devueltas al escritorio"
        /// <summary>
        /// Both tables are skipped by XmlSerializer, so serializing the query stores only its
        /// parameters, never the result data.
        /// </summary>
        [XmlIgnore]
        public DataTable TblTotales { get; set; }
        [XmlIgnore]
        public DataTable TblDesglose { get; set; }
        #endregion


        public TmspConsVentasAnio()
        {
            Inicializar();
        }
        /// <summary>
        /// Restores the defaults: no filter, no previous-year comparison, net sales, point-of-sale
        /// data included, consult type tpcnsltTodos, data type tpdtscnsltImporte, and the server's
        /// current year. ClienteId and ArticuloId are not reset here and keep whatever value they
        /// already had.
        /// </summary>
        public void Inicializar()
        {
            CompararAnioAnterior = false;
            TipoVenta = TmspTipoVenta.tpvntNeta;

            IncluirDatosPdV = true;
            NombreConsultaFavorita = string.Empty;

            FiltrarConsulta = false;
            NombreFiltro = string.Empty;
            IdFiltro = 0;
            TipoFiltro = TmspFiltroConsulta.fltrcnsltGrupoDeLineas;
            Id = new Guid();


            TipoConsulta = TmspTiposComunesVentas.TmspTipoConsultaVentas.tpcnsltTodos;
            TipoDatosConsulta = TmspTiposComunesVentas.TmspTipoDatosConsulta.tpdtscnsltImporte;
            Anio = TmspInfoServerBd.GetFechaHoraServer().Year;
        }
    }
}
