#!/bin/bash
# The hosting web services: fastcgi-mono-server4 on 127.0.0.1:9140 behind nginx on http://127.0.0.1:8040/hostingws.asmx (WSDL at ?wsdl).
# Builds the site's code first when bin/ is empty; web/serve.sh serves it, stop.sh stops it.
set -e
SITE="$(cd "$(dirname "$0")" && pwd)"
if [ ! -f "$SITE/bin/Minonex.WebServices.dll" ]; then
    dotnet build "$SITE/../../040_Minonex/Minonex.WebServices.csproj" -v q -nologo -clp:ErrorsOnly
fi
exec "$SITE/../serve.sh" "$SITE" 9140 "http://127.0.0.1:8040/hostingws.asmx?wsdl"
