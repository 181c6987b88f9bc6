#!/bin/bash
# Starts the hosting web services: fastcgi-mono-server4 on 127.0.0.1:9140 behind nginx on
# 127.0.0.1:8040 (http://127.0.0.1:8040/hostingws.asmx, WSDL at ?wsdl). Pids, logs and nginx temp
# files go to .run/ here; stop.sh stops both. Builds the services first when bin/ is empty.
set -e
SITE="$(cd "$(dirname "$0")" && pwd)"
RUN="$SITE/.run"
mkdir -p "$RUN"
if [ ! -f "$SITE/bin/Minonex.WebServices.dll" ]; then
    dotnet build "$SITE/../../040_Minonex/Minonex.WebServices.csproj" -v q -nologo -clp:ErrorsOnly
fi
sed -e "s|@SITE@|$SITE|g" -e "s|@RUN@|$RUN|g" "$SITE/nginx.conf" > "$RUN/nginx.conf"
export MONO_IOMAP=all
nohup fastcgi-mono-server4 --applications=/:"$SITE" --socket=tcp:127.0.0.1:9140 > "$RUN/fastcgi.log" 2>&1 &
echo $! > "$RUN/fastcgi.pid"
nohup nginx -c "$RUN/nginx.conf" -p "$RUN" > "$RUN/nginx.log" 2>&1 &
# Wait until the service description answers (the first request compiles the site).
for i in $(seq 1 60); do
    if curl -sf -o /dev/null -m 60 "http://127.0.0.1:8040/hostingws.asmx?wsdl"; then
        echo "hosting web services at http://127.0.0.1:8040/hostingws.asmx"
        exit 0
    fi
    sleep 1
done
echo "the web services did not answer; see $RUN/fastcgi.log and $RUN/nginx-error.log" >&2
exit 1
