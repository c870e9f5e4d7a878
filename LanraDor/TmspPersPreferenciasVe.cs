/*
 * Loads company sales preferences into a TmspBoPreferenciasVe from stored option entries, reading
 * them one by one through a TmspPersistorOpcion bound to the chosen session. Booleans are
 * converted with OpcStrToBool, action settings are copied as raw strings, and the day count is
 * parsed as an integer with a fallback to 0. Only loading is supported; recovery by Id, saving and
 * deleting throw.
 */
using System;
using BrilalinComun;

namespace LanraDor
{
    public class TmspPersPreferenciasVe : TmspPersistor
    {
        private readonly TmspBoPreferenciasVe FBOPreferenciasVe;

        /// <summary>
        /// Both constructors reject a null target with ArgumentNullException; this one uses the
        /// "Empresa" session, the next one a session named by the caller.
        /// </summary>
        public TmspPersPreferenciasVe(TmspBoPreferenciasVe APreferenciasVe)
        {
            if (APreferenciasVe == null)
                throw new ArgumentNullException();

            FBOPreferenciasVe = APreferenciasVe;
            FSesionBD = TmspStrgyVarGlobales.GetInstancia().GetSesion("Empresa");
        }

        public TmspPersPreferenciasVe(TmspBoPreferenciasVe APreferenciasVe, string ASesion)
        {
            if (APreferenciasVe == null)
                throw new ArgumentNullException();

            FBOPreferenciasVe = APreferenciasVe;
            FSesionBD = TmspStrgyVarGlobales.GetInstancia().GetSesion(ASesion);
        }

        #region TmspPersistor Members

        public override void Recuperar()
        {
            TmspPersistorOpcion LPersOpcion = new TmspPersistorOpcion(FSesionBD);
            // A single TmspOpcion is reused for every lookup: first the order email body under
            // \CuerposEmails, then each flag under \PreferenciasEmpresa.
            TmspOpcion LOpcionEmp = new TmspOpcion("\\CuerposEmails", "PED");
            LPersOpcion.Recuperar(LOpcionEmp);
            FBOPreferenciasVe.CorreoPedido = LOpcionEmp.ValorBlobString;

            // Changing Llave here applies to every later read, which only change Nombre; an option
            // added after this point that lives under another key must set Llave itself.
            LOpcionEmp.Llave = "\\PreferenciasEmpresa";
            LOpcionEmp.Nombre = "VERIF_SIT_CLIENTE";
            LPersOpcion.Recuperar(LOpcionEmp);
            FBOPreferenciasVe.VerificaSituacionCliente = TmspOpcion.OpcStrToBool(LOpcionEmp.ValorString);
            LOpcionEmp.Nombre = "VERIF_SALDOS_VEN";
            LPersOpcion.Recuperar(LOpcionEmp);
            FBOPreferenciasVe.VerificaSaldosVencidos = TmspOpcion.OpcStrToBool(LOpcionEmp.ValorString);
            LOpcionEmp.Nombre = "VERIF_SALDOS_VEN_ACCION";
            LPersOpcion.Recuperar(LOpcionEmp);
            // The action setting is stored as the raw string, with no conversion or validation.
            FBOPreferenciasVe.VerificaSaldosVencidosAccion = LOpcionEmp.ValorString;
            LOpcionEmp.Nombre = "DIAS_ATRASO_VERIF";
            LPersOpcion.Recuperar(LOpcionEmp);

            // Only the day count is guarded: a TmspException from the conversion sets it to 0
            // instead of aborting the load, while the boolean conversions are not wrapped.
            try
            {
                FBOPreferenciasVe.DiasDeAtrasoSaldosVencidos = TmspOpcion.OpcStrToInt(LOpcionEmp.ValorString);
            }
            catch (TmspException)
            {
                FBOPreferenciasVe.DiasDeAtrasoSaldosVencidos = 0;
            }
            
            LOpcionEmp.Nombre = "VERIF_LIM_CREDITO";
            LPersOpcion.Recuperar(LOpcionEmp);
            FBOPreferenciasVe.VerificarLimiteCredito = TmspOpcion.OpcStrToBool(LOpcionEmp.ValorString);
            LOpcionEmp.Nombre = "VERIF_LIM_CREDITO_ACCION";
            LPersOpcion.Recuperar(LOpcionEmp);
            FBOPreferenciasVe.VerificaLimiteCreditoAccion = LOpcionEmp.ValorString;
        }

        public override void Recuperar(int AElementoId)
        {
            throw new ApplicationException("La recuperación con ID de preferencias de empresa no estáimplementada.");
        }

        public override void Guardar()
        {
            throw new ApplicationException("El guardado de preferencias de empresa no estáimplementado.");
        }

        public override void Eliminar()
        {
            throw new ApplicationException("La eliminación de preferencias de empresa no estáimplementada.");
        }

        #endregion
    }
}
