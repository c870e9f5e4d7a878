/*
 * Loads the mobile-administrator mail preferences from company options into the business object
 * passed to the constructor. Recuperar reads two options under the same key path through an option
 * persistor on the "Empresa" session. It copies each option into that object only when the
 * option's string value is not null, so an absent option leaves the object's current value
 * untouched.
 */
using System;
using BrilalinComun;

namespace ElteVel
{
    /// <summary>
    /// La persistencia de las preferencias de correo para el administrador móvil
    /// </summary>

    public class TmspPersPreferenciasCorreoMER : TmspPersistor
    {
        private readonly TmspBoPreferenciasCorreoMER FBOPreferenciasCorreoMER;
        public TmspPersPreferenciasCorreoMER(TmspBoPreferenciasCorreoMER APreferenciasCorreoMER)
        {
            // A null object is rejected up front because Recuperar writes into it without any
            // further checks.
            if (APreferenciasCorreoMER == null)
            {
                throw new ArgumentNullException();
            }
            FBOPreferenciasCorreoMER = APreferenciasCorreoMER;
            FSesionBD = TmspStrgyVarGlobales.GetInstancia().GetSesion("Empresa");
        }

        public override void Recuperar()
        {
            //Recupera las preferencias de correo para el administrador con entorno WEB
            TmspPersistorOpcion lPersistorOpcion = new TmspPersistorOpcion(TmspStrgyVarGlobales.GetInstancia().GetSesion("Empresa"));
            TmspOpcion lOpcion = new TmspOpcion("\\PreferenciasEmpresa\\Administrador móvil", "SMTP_MER_CUENTA_CORREO_ID");
            lPersistorOpcion.Recuperar(lOpcion);
            if (lOpcion.ValorString != null)
            {
                try
                {
                    FBOPreferenciasCorreoMER.IdCuentaCorreo = (TmspOpcion.OpcStrToInt(lOpcion.ValorString));
                }
                catch
                {
                    // If converting the stored account id throws, the id falls back to 0 rather
                    // than aborting the whole load.
                    FBOPreferenciasCorreoMER.IdCuentaCorreo = 0;
                }
            }
            lOpcion = new TmspOpcion("\\PreferenciasEmpresa\\Administrador móvil", "ENVIAR_CORREO_DOCS_VISITA");
            lPersistorOpcion.Recuperar(lOpcion);
            if (lOpcion.ValorString != null)
            {
                FBOPreferenciasCorreoMER.EnviarCorreoDocsVisita = TmspOpcion.OpcStrToBool(lOpcion.ValorString);
            }
        }
    }
}
