/*
 * Fills the TmspBoAgente it was built with, looking it up either by Id or by login name, and
 * writes back only its order series. Both reads go through LeerAgente, which resets the object
 * before copying the first matching row.
 */
using System;
using System.Data;

namespace BrilalinComun
{
    /// <summary>
    /// Persistor de agentes (tabla AGENTES de la empresa).
    /// </summary>
    public class TmspPersistorAgente : TmspPersistor
    {
        private readonly TmspBoAgente FBoAgente;

        public TmspPersistorAgente(TmspBoAgente AAgente)
        {
            FBoAgente = AAgente;
            SetSesion("Empresa");
        }

        //Si el usuario no es agente, el Id queda en 0
        public void RecuperarPorUsuarioBrilalin(string ANombreUsuario)
        {
            // Both sides are upper-cased, so case is ignored in the stored login as well.
            FSesionBD.SetQuery("SELECT * FROM AGENTES WHERE UPPER(USUARIO) = UPPER(@USUARIO)");
            FSesionBD.SetQueryParam("USUARIO", ANombreUsuario);
            LeerAgente(FSesionBD.EjecutarQueryVista());
        }

        public override void Recuperar()
        {
            FSesionBD.SetQuery("SELECT * FROM AGENTES WHERE AGENTE_ID = @AGENTE_ID");
            FSesionBD.SetQueryParamAsId("AGENTE_ID", FBoAgente.Id);
            LeerAgente(FSesionBD.EjecutarQueryVista());
        }

        private void LeerAgente(DataTable lTabla)
        {
            // The reset comes before the empty check, so on a miss the object is left as
            // Inicializar leaves it, not holding a previous agent's data.
            FBoAgente.Inicializar();
            if (lTabla.Rows.Count == 0)
                return;
            DataRow lRow = lTabla.Rows[0];
            FBoAgente.Id = Convert.ToInt32(lRow["AGENTE_ID"]);
            FBoAgente.Nombre = lRow["NOMBRE"].ToString();
            FBoAgente.Usuario = lRow["USUARIO"].ToString();
            // A DB null turns into an empty string under ToString, and OpcStrToInt receives that
            // text.
            FBoAgente.AlmacenId = TmspOpcion.OpcStrToInt(lRow["ALMACEN_ID"].ToString());
            FBoAgente.VendedorId = TmspOpcion.OpcStrToInt(lRow["VENDEDOR_ID"].ToString());
            FBoAgente.CobradorId = TmspOpcion.OpcStrToInt(lRow["COBRADOR_ID"].ToString());
            FBoAgente.ConceptoId = TmspOpcion.OpcStrToInt(lRow["CONCEPTO_CC_ID"].ToString());
            FBoAgente.SucursalId = TmspOpcion.OpcStrToInt(lRow["SUCURSAL_ID"].ToString());
            FBoAgente.SeriePedidos = lRow["SERIE_PEDIDOS"].ToString().Trim();
            FBoAgente.RegistraPedidos = TmspOpcion.OpcStrToBool(lRow["REGISTRA_PEDIDOS"].ToString());
            FBoAgente.RegistraCobros = TmspOpcion.OpcStrToBool(lRow["REGISTRA_COBROS"].ToString());
            FBoAgente.EsNuevo = false;
        }

        //Guarda la serie de pedidos del agente
        public override void Guardar()
        {
            // Only SERIE_PEDIDOS is written. An Id that matches no row updates nothing and raises
            // no error.
            FSesionBD.SetQuery("UPDATE AGENTES SET SERIE_PEDIDOS = @SERIE_PEDIDOS WHERE AGENTE_ID = @AGENTE_ID");
            FSesionBD.SetQueryParam("SERIE_PEDIDOS", FBoAgente.SeriePedidos);
            FSesionBD.SetQueryParamAsId("AGENTE_ID", FBoAgente.Id);
            FSesionBD.EjecutarQueryUpdate();
        }
    }
}
