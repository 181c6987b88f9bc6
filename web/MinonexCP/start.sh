#!/bin/bash
# The hosting control panel: fastcgi-mono-server4 on 127.0.0.1:9136 behind nginx on http://127.0.0.1:8036/ (login: /login/Login.aspx).
# Builds the site's code first when bin/ is empty; web/serve.sh serves it, stop.sh stops it.
set -e
SITE="$(cd "$(dirname "$0")" && pwd)"
if [ ! -f "$SITE/bin/Minonex.CP.dll" ]; then
    dotnet build "$SITE/../../035_MinonexCP/Minonex.CP.csproj" -v q -nologo -clp:ErrorsOnly
fi
exec "$SITE/../serve.sh" "$SITE" 9136 "http://127.0.0.1:8036/login/Login.aspx"
