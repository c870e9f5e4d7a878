/*
 * Holds the parameters of a sales-by-period query and the two result tables filled for it. The
 * constructor calls Inicializar, which sets every parameter except ClienteId and ArticuloId to a
 * fixed default. The result tables are marked XmlIgnore, so XML serialization writes only the
 * parameters.
 */
namespace LanraDor
{
    using System;
    using System.Data;
    using System.Xml.Serialization;

    using BrilalinComun;

    [Serializable]
    public class TmspConsVentasPorPeriodo : ImspConsulta, ImspConsultaVentasArtCli
    {
        /// <summary>TIPOS Y ENUMERADORES</summary>
        public enum TmspPeriodoReporte
        {
            /// <summary>
            /// Only this member has an explicit value. The others take 1 to 4 in declaration order,
            /// so prdrprtSemana is 4, and inserting a member would change the number of every
            /// member after it.
            /// </summary>
            prdrprtDia = 0,
            prdrprtOtro,
            prdrprtMes,
            prdrprtAnio,
            prdrprtSemana
        }

        public enum TmspDesgloseReporte
        {
            dsglsrprtGrupoDeLineas,
            dsglsrprtLineaDeArticulos,
            dsglsrprtTipoDeCliente,
            dsglsrprtZonaDeCliente,
            dsglsrprtAlmacen
        }

        public enum TmspTipoVenta
        {
            tpvntNeta,
            tpvntBruta
        }
        
        /// <summary>Propiedades Públicas</summary>
        public Guid Id { get; set; }
        public int ClienteId { get; set; }
        public int ArticuloId { get; set; }
        public TmspTiposComunesVentas.TmspTipoConsultaVentas TipoConsulta { get; set; }
        public TmspTiposComunesVentas.TmspTipoDatosConsulta TipoDatosConsulta { get; set; }
        public DateTime FechaInicial { get; set; }
        public DateTime FechaFinal { get; set; }
        public TmspPeriodoReporte TipoFiltroPeriodo { get; set; }
        public bool CompararAnioAnterior { get; set; }
        public bool DesglosarResultados { get; set; }
        public TmspDesgloseReporte TipoDesglose { get; set; }
        public TmspTipoVenta TipoVenta { get; set; }
        public string NombreConsultaFavorita { get; set; }
        public bool IncluirDatosPdV { get; set; }

        /// <summary>
        /// XmlSerializer skips both DataTables, so a deserialized query comes back with its
        /// parameters and null result tables.
        /// </summary>
        [XmlIgnore]
        public DataTable TblTotales { get; set; }

        [XmlIgnore]
        public DataTable TblDesglose { get; set; }

        public TmspConsVentasPorPeriodo()
            : base()
        {
            Inicializar();
        }

        /// <summary>
        /// Public, so it can also reset a query in place. It never touches ClienteId, ArticuloId,
        /// TblTotales or TblDesglose, which keep whatever they held; after construction the ids are
        /// the int default of 0.
        /// </summary>
        public void Inicializar()
        {
            // Both dates start at DateTime.MinValue, not at any real date; nothing here picks a
            // range.
            FechaInicial = DateTime.MinValue;
            FechaFinal = DateTime.MinValue;
            TipoFiltroPeriodo = TmspPeriodoReporte.prdrprtDia;
            TipoVenta = TmspTipoVenta.tpvntBruta;
            TipoDesglose = TmspDesgloseReporte.dsglsrprtLineaDeArticulos;
            CompararAnioAnterior = false;
            DesglosarResultados = false;
            NombreConsultaFavorita = String.Empty;
            IncluirDatosPdV = true;

            Id = new Guid();
            TipoConsulta = TmspTiposComunesVentas.TmspTipoConsultaVentas.tpcnsltTodos;
            TipoDatosConsulta = TmspTiposComunesVentas.TmspTipoDatosConsulta.tpdtscnsltImporte;
        }
    }
}
