using System;
using System.Data;

using BrilalinComun;
using BrilalinComun.Bd;

namespace ObdeBex
{
    /// <summary>
    /// Marked Serializable. XmlSerializer skips both DataTables, so after an XML round trip only
    /// the parameters come back and TblTotales and TblDesglose are null.
    /// </summary>
    [Serializable]
    public class TmspConsCxCCartera : ImspConsulta
    {
        /// <summary>
        /// Tipos de filtros que utiliza el objeto
        /// </summary>
        public enum TmspFiltroConsulta
        {
            fltrcnsltTipoDeCliente,
            fltrcnsltZonaDeCliente
        }

        /// <summary>
        /// Id del objeto.
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Fecha final de la consulta de cartera, fecha de corte.
        /// </summary>
        public DateTime FechaFinal { get; set; }

        /// <summary>
        /// Días del período por vencer que afectan el comportamiento de la consulta, valor por default 30.
        /// </summary>
        public int DiasPeriodoPorVencer{ get; set; }

        /// <summary>
        /// Días del período vencido de la cartera que afecatan el comportamiento de la consulta, valor por default 30.
        /// </summary>
        public int DiasPeriodoVencido { get; set; }

        /// <summary>
        /// Indica si la consulta se filtrará de acuerdo a un parámetro específico de la empresa.
        /// </summary>
        public bool FiltrarConsulta { get; set; }

        /// <summary>
        /// Indica si la consulta filtra los movimientos con o sin cobros por depositar.
        /// </summary>
        public bool IncluirCobrosPorDepositar { get; set; }

        /// <summary>
        /// Nombre del filtro en caso de haber seleccionado alguno.
        /// </summary>
        public string NombreFiltro { get; set; }

        /// <summary>
        /// El Id del filtro que ayuda a identificarlo, es  un id de acuerdo al tipo de filtro
        /// 0 Sin filtro
        /// Si es filtro tipo cerrado el Id corresponde al id del tipo de cliente
        /// Si es filtro tipo zona es el id de la zona por cobrar
        /// </summary>
        public int IdFiltro { get; set; }

        /// <summary>
        /// Si la consulta se define por moneda del sistema el valor es 0, de lo contrario es 1.
        /// </summary>
        public int MonedaId { get; set; }

        /// <summary>
        /// Tipo de filtro que se está utilizando.
        /// </summary>
        public TmspFiltroConsulta TipoFiltro { get; set; }
        
        /// <summary>
        /// Nombre de la consulta favorita en caso de haber traído una al ejecutarla.
        /// </summary>
        public string NombreConsultaFavorita { get; set; }
        
        /// <summary>
        /// Tabla con los totales de la cartera de acuerdo a los parámetros de fechas de vencimiento y filtros activos.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore()]
        public DataTable TblTotales { get; set; }

        /// <summary>
        /// Tabla con el detalle de la cartera de acuerdo a los parámetros de fechas de venciemiento y filtros activos.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore()]
        public DataTable TblDesglose { get; set; }

       /// <summary>
       /// Applies the defaults set in Inicializar.
       /// </summary>
       public TmspConsCxCCartera()
        {
            this.Inicializar();
        }

       public void Inicializar()
       {
           // Both period lengths start at 30 days, as documented on their properties.
           this.DiasPeriodoPorVencer = 30;
           this.DiasPeriodoVencido = 30;
           this.FiltrarConsulta = false;
           this.IdFiltro = 0;
           // Cobros por depositar are included unless a caller turns them off.
           this.IncluirCobrosPorDepositar = true;
           this.NombreConsultaFavorita = string.Empty;
           this.NombreFiltro = string.Empty;
           this.TipoFiltro = TmspFiltroConsulta.fltrcnsltTipoDeCliente;
           this.Id = new Guid();
           // FechaFinal stays at DateTime.MinValue until a caller assigns the cut-off date.
           this.FechaFinal = DateTime.MinValue;
           // 0 selects the system currency, following the MonedaId rule.
           this.MonedaId = 0;
       }
    }
}
