#!/bin/bash
# Starts the file manager site (FMWeb): fastcgi-mono-server4 on 127.0.0.1:9186 behind nginx on 127.0.0.1:8086.
# The panel's file manager plug-in opens it as
#   http://127.0.0.1:8086/FileManager.aspx?SID=<session>&FSTRoot=<site folder>&ADPath=&w3svc=0&ftp=0&FileManagerAction=FOLDEROP
# (from a panel page: it needs a Referer). Pids, logs and nginx temp files go to .run/ here; stop.sh stops both.
# Builds the site's code (082, with 069 and 086) first when bin/ is empty.
set -e
SITE="$(cd "$(dirname "$0")" && pwd)"
RUN="$SITE/.run"
mkdir -p "$RUN"
if [ ! -f "$SITE/bin/Minonex.Services.FileManager.dll" ]; then
    dotnet build "$SITE/../../082_MinonexServicesFileManager/Minonex.Services.FileManager.csproj" -v q -nologo -clp:ErrorsOnly
fi
sed -e "s|@SITE@|$SITE|g" -e "s|@RUN@|$RUN|g" "$SITE/nginx.conf" > "$RUN/nginx.conf"
export MONO_IOMAP=all
nohup fastcgi-mono-server4 --applications=/:"$SITE" --socket=tcp:127.0.0.1:9186 > "$RUN/fastcgi.log" 2>&1 &
echo $! > "$RUN/fastcgi.pid"
nohup nginx -c "$RUN/nginx.conf" -p "$RUN" > "$RUN/nginx.log" 2>&1 &
for i in $(seq 1 60); do
    if curl -s -o /dev/null -m 60 "http://127.0.0.1:8086/timeout.aspx"; then
        echo "file manager site at http://127.0.0.1:8086/FileManager.aspx"
        exit 0
    fi
    sleep 1
done
echo "the site did not answer; see $RUN/fastcgi.log and $RUN/nginx-error.log" >&2
exit 1
