#!/bin/bash
# The file manager site (FMWeb): fastcgi-mono-server4 on 127.0.0.1:9186 behind nginx on 127.0.0.1:8086. The panel's plug-in opens
# http://127.0.0.1:8086/FileManager.aspx?SID=<session>&FSTRoot=<site folder>&ADPath=&w3svc=0&ftp=0&FileManagerAction=FOLDEROP (with a Referer).
# Builds the site's code first when bin/ is empty; web/serve.sh serves it, stop.sh stops it.
set -e
SITE="$(cd "$(dirname "$0")" && pwd)"
if [ ! -f "$SITE/bin/Minonex.Services.FileManager.dll" ]; then
    dotnet build "$SITE/../../082_MinonexServicesFileManager/Minonex.Services.FileManager.csproj" -v q -nologo -clp:ErrorsOnly
fi
exec "$SITE/../serve.sh" "$SITE" 9186 "http://127.0.0.1:8086/timeout.aspx"
