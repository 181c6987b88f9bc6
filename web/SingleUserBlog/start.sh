#!/bin/bash
# The single-user blog: fastcgi-mono-server4 on 127.0.0.1:9191 behind nginx on http://127.0.0.1:8091/.
# Builds the site's code first when bin/ is empty; web/serve.sh serves it, stop.sh stops it.
set -e
SITE="$(cd "$(dirname "$0")" && pwd)"
if [ ! -f "$SITE/bin/TelleMex.SingleUserBlog.dll" ]; then
    dotnet build "$SITE/../../091_TelleMexSingleUserBlog/TelleMex.SingleUserBlog.csproj" -v q -nologo -clp:ErrorsOnly
fi
exec "$SITE/../serve.sh" "$SITE" 9191 "http://127.0.0.1:8091/Default.aspx"
