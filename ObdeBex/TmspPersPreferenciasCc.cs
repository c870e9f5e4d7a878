/*
 * Loads accounts-receivable preferences from stored options into a preferences object supplied at
 * construction. Either constructor binds that object and a database session, named by the caller
 * or defaulting to "Empresa". Recuperar then reads two email bodies as blob text and two company
 * options, and maps their one-letter codes onto the object's properties.
 */
namespace ObdeBex
{

	using System;

	using BrilalinComun;

	public class TmspPersPreferenciasCc : TmspPersistor
	{
		readonly TmspBoPreferenciasCc FBOPreferenciasCc;


		public TmspPersPreferenciasCc(TmspBoPreferenciasCc APreferenciasCc)
		{
			// A null preferences object is rejected with ArgumentNullException before any session
			// is fetched.
			if (APreferenciasCc != null)
			{
				FBOPreferenciasCc = APreferenciasCc;
				FSesionBD = TmspStrgyVarGlobales.GetInstancia().GetSesion("Empresa");
			}
			else {
				throw new ArgumentNullException();
			}
		}

		public TmspPersPreferenciasCc(TmspBoPreferenciasCc APreferenciasCc,
										string ASesion)
		{
			if (APreferenciasCc != null)
			{
				FBOPreferenciasCc = APreferenciasCc;
				FSesionBD = TmspStrgyVarGlobales.GetInstancia().GetSesion(ASesion);
			}
			else {
				throw new ArgumentNullException();
			}
		}

		public override void Recuperar()
		{

			TmspPersistorOpcion vPersistor = new TmspPersistorOpcion(FSesionBD);

			TmspOpcion vOpcion = new TmspOpcion("\\CuerposEmails", "CC_R");
			vPersistor.Recuperar(vOpcion);
			FBOPreferenciasCc.CorreoCredito = vOpcion.ValorBlobString;
			vOpcion = new TmspOpcion("\\CuerposEmails", "CC_P");
			vPersistor.Recuperar(vOpcion);
			FBOPreferenciasCc.CorreoCobroPorDepositar = vOpcion.ValorBlobString;

			vOpcion = new TmspOpcion("\\PreferenciasEmpresa", "INTEG_BA_CC");
			vPersistor.Recuperar(vOpcion);
			// Only "S" turns bank integration on; "N", an empty value or any other code leaves it
			// off.
			switch (vOpcion.ValorString) {
				case "S":
					FBOPreferenciasCc.IntegracionConBancos = true;
					break;
				case "N":
					FBOPreferenciasCc.IntegracionConBancos = false;
					break;
				default:
					FBOPreferenciasCc.IntegracionConBancos = false;
					break;
			}

			vOpcion = new TmspOpcion("\\PreferenciasEmpresa", "EMITIR_COMP_FIS_COB");
			vPersistor.Recuperar(vOpcion);
			// Any code other than "A" or "D", including an unset option, maps to mtrNoDefinido
			// rather than to on or off.
			switch (vOpcion.ValorString)
			{
				case "A":
					FBOPreferenciasCc.EmitirCfdiCobros = TmspBoPreferenciasCc.TmspEmitirCfdiDeLosCobros.mtrActivado;
					break;
				case "D":
					FBOPreferenciasCc.EmitirCfdiCobros = TmspBoPreferenciasCc.TmspEmitirCfdiDeLosCobros.mtrDesactivado;
					break;
				default:
					FBOPreferenciasCc.EmitirCfdiCobros = TmspBoPreferenciasCc.TmspEmitirCfdiDeLosCobros.mtrNoDefinido;
					break;
			}

		}
	}
}
