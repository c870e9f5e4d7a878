#!/bin/bash
# Zennerex en ruta web: prepara el servidor y ejecuta las pruebas, o sirve el sitio.
#   ./run.sh test    bases de datos de prueba nuevas, compilación, sitio en 127.0.0.1:8081 y dotnet test
#   ./run.sh start   bases de datos de demostración (si faltan) y sitio en http://127.0.0.1:8080/
set -e
MODO="${1:-start}"
RAIZ="$(cd "$(dirname "$0")" && pwd)"
WEB="$RAIZ/web"
DATOS_RAIZ=/var/lib/firebird/3.0/data/zennerex
TRABAJO="$RAIZ/.run"
CONTRASENA_DEMO=zennerex
USUARIOS_DEMO="AGENTE1 AGENTE2 NUEVO VENDEDOR"

case "$MODO" in
  test) DATOS="$DATOS_RAIZ/test/"; PUERTO=8081; PUERTO_FCGI=9081 ;;
  start) DATOS="$DATOS_RAIZ/demo/"; PUERTO=8080; PUERTO_FCGI=9080 ;;
  *) echo "uso: $0 test|start"; exit 2 ;;
esac

# Paquetes de Debian que faltan
PAQUETES="mono-runtime mono-devel mono-fastcgi-server4 nginx firebird3.0-server firebird3.0-utils gcc"
FALTAN=""
for p in $PAQUETES; do dpkg -s "$p" >/dev/null 2>&1 || FALTAN="$FALTAN $p"; done
if [ -n "$FALTAN" ]; then
  apt-get update
  DEBIAN_FRONTEND=noninteractive apt-get install -y $FALTAN
fi

# Servidor Firebird
FIREBIRD_INICIADO=""
if ! pgrep -x firebird >/dev/null; then /etc/init.d/firebird3.0 start; sleep 2; FIREBIRD_INICIADO=1; fi
. /etc/firebird/3.0/SYSDBA.password
isql() { isql-fb -q -user SYSDBA -password "$ISC_PASSWORD" "$@"; }

# Usuarios de Firebird de la demostración (la contraseña se restablece en cada arranque)
mkdir -p "$DATOS_RAIZ"; chown firebird:firebird "$DATOS_RAIZ"
if [ ! -f "$DATOS_RAIZ/usuarios.fdb" ]; then
  echo "CREATE DATABASE 'localhost:$DATOS_RAIZ/usuarios.fdb';" | isql
fi
for u in $USUARIOS_DEMO; do
  echo "CREATE OR ALTER USER $u PASSWORD '$CONTRASENA_DEMO';" | isql "localhost:$DATOS_RAIZ/usuarios.fdb"
done

# Bases de datos: Config y Metadatos en System/, una base por empresa
crear_bd() { # archivo esquema datos
  echo "CREATE DATABASE 'localhost:$1' DEFAULT CHARACTER SET UTF8;" | isql
  isql "localhost:$1" -i "$RAIZ/db/$2"
  [ -z "$3" ] || isql "localhost:$1" -i "$RAIZ/db/$3"
}
if [ "$MODO" = test ]; then rm -rf "$DATOS"; fi
if [ ! -f "$DATOS/Demo.fdb" ]; then
  rm -rf "$DATOS"; mkdir -p "$DATOS/System"; chown -R firebird:firebird "$DATOS"
  crear_bd "${DATOS}System/Config.fdb" config.sql demo_config.sql
  crear_bd "${DATOS}System/Metadatos.fdb" metadatos.sql demo_metadatos.sql
  crear_bd "${DATOS}Demo.fdb" empresa.sql demo_empresa.sql
  crear_bd "${DATOS}Vacia.fdb" empresa.sql demo_vacia.sql
fi

# Compilación: la aplicación y el stand-in de licencias
dotnet build "$RAIZ/WelreRia.csproj" -nologo -v q
for l in ApiBrilalinLicWeb ApiMspLicWeb; do
  gcc -shared -fPIC -o "$WEB/bin/lib$l.so" "$RAIZ/stubs/licencias/licencias.c"
done
mkdir -p "$WEB/Errores" "$WEB/Temporal" "$WEB/Correo"
cat > "$WEB/DirDatos.config" <<XML
<appSettings>
  <add key="DirDatos" value="$DATOS" />
</appSettings>
XML
cat > "$WEB/Correo.config" <<XML
<smtp deliveryMethod="SpecifiedPickupDirectory" from="zennerex@localhost">
  <specifiedPickupDirectory pickupDirectoryLocation="$WEB/Correo" />
</smtp>
XML

# Sitio: fastcgi-mono-server4 detrás de nginx
mkdir -p "$TRABAJO/$MODO"
T="$TRABAJO/$MODO"
cat > "$T/nginx.conf" <<CONF
worker_processes 1;
pid $T/nginx.pid;
error_log $T/nginx-error.log;
events { worker_connections 64; }
http {
  include /etc/nginx/mime.types;
  access_log off;
  client_body_temp_path $T/cuerpo;
  fastcgi_temp_path $T/fastcgi;
  proxy_temp_path $T/proxy;
  uwsgi_temp_path $T/uwsgi;
  scgi_temp_path $T/scgi;
  server {
    listen 127.0.0.1:$PUERTO;
    root $WEB;
    index Default.aspx;
    # Archivos estáticos (estilos, scripts, imágenes, tickets) sin pasar por ASP.NET; un favicon que
    # no existe no debe llegar al login, que reiniciaría el proceso de entrada
    location ~* \.(css|js|png|jpg|gif|ico|txt|htm)\$ {
      try_files \$uri =404;
    }
    location / {
      include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO "";
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
      fastcgi_pass 127.0.0.1:$PUERTO_FCGI;
    }
  }
}
CONF

detener() {
  [ -f "$T/nginx.pid" ] && kill "$(cat "$T/nginx.pid")" 2>/dev/null || true
  [ -f "$T/fcgi.pid" ] && kill "$(cat "$T/fcgi.pid")" 2>/dev/null || true
  rm -f "$T/nginx.pid" "$T/fcgi.pid"
}
terminar() {
  detener
  [ -z "$FIREBIRD_INICIADO" ] || /etc/init.d/firebird3.0 stop >/dev/null 2>&1 || true
}
detener
LD_LIBRARY_PATH="$WEB/bin" fastcgi-mono-server4 /applications=/:"$WEB" /socket=tcp:127.0.0.1:$PUERTO_FCGI > "$T/fcgi.log" 2>&1 &
echo $! > "$T/fcgi.pid"
nginx -c "$T/nginx.conf"
trap terminar EXIT

# Espera a que el sitio responda
for i in $(seq 1 60); do
  curl -s -o /dev/null "http://127.0.0.1:$PUERTO/TmspPageLogin.aspx" && break
  sleep 1
done

if [ "$MODO" = test ]; then
  SITIO="http://127.0.0.1:$PUERTO/" DIR_DATOS="$DATOS" dotnet test "$RAIZ/tests/WelreRia.Tests.csproj" -nologo
else
  echo "Zennerex en ruta en http://127.0.0.1:$PUERTO/ (usuario AGENTE1, contraseña $CONTRASENA_DEMO). Ctrl+C para detener."
  wait "$(cat "$T/fcgi.pid")"
fi
