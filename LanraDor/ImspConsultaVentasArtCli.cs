namespace LanraDor
{
    /// <summary>
    /// Query settings for sales by client, by article or for all. ClienteId and ArticuloId are
    /// plain ints whose use depends on TipoConsulta. TipoDatosConsulta chooses units or amount.
    /// </summary>
    public interface ImspConsultaVentasArtCli
    {
        #region Propiedades

        /// <summary>
        /// Tipo de consulta:
        /// tpcnsltCliente: Consultar por cliente
        /// tpcnsltArticulo: Consultar por artículo
        /// tpcnsltTodos: Consultar por todo
        /// </summary>
        TmspTiposComunesVentas.TmspTipoConsultaVentas TipoConsulta { get; set; }

        /// <summary>
        /// Cliente que se desea referenciar en la consulta
        /// </summary>
        int ClienteId { get; set; }

        /// <summary>
        /// Artículo que se desea referenciar en la consulta
        /// </summary>
        int ArticuloId { get; set; }

        /// <summary>
        /// Tipo de datos a consultar: unidades o importe
        /// </summary>
        TmspTiposComunesVentas.TmspTipoDatosConsulta TipoDatosConsulta { get; set; }

        #endregion
    }
}
