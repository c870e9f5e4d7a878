/*
 * Stand-in del servidor de licencias (ApiBrilalinLicWeb.dll / ApiMspLicWeb.dll).
 * La biblioteca real del fabricante no se puede obtener. Este reemplazo siempre rechaza:
 * no otorga licencias, no da número de serie ni ambiente, y cada función regresa 1 (error).
 * run.sh la compila como libApiBrilalinLicWeb.so y libApiMspLicWeb.so; Mono la carga por DllImport.
 */
#include <string.h>

static const char *SIN_LICENCIA = "No hay licencias registradas en este servidor.";

/* Número de licencias: ninguna */
int GetNumLicencias(char *ANumLicencias)
{
    strcpy(ANumLicencias, "0");
    return 1;
}

/* Número de serie: ninguno */
int GetNumSerie(char *ANumSerie)
{
    ANumSerie[0] = '\0';
    return 1;
}

/* Ambiente de instalación: ninguno */
int GetAmbienteInstalacion(char *AAmbiente)
{
    AAmbiente[0] = '\0';
    return 1;
}

/* Liberar las licencias del usuario: no tiene ninguna */
int Logout(const char *AUsuario, char *AError)
{
    strncpy(AError, SIN_LICENCIA, 249);
    AError[249] = '\0';
    return 1;
}
