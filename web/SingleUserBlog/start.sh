#!/bin/bash
# Starts the single-user blog: fastcgi-mono-server4 on 127.0.0.1:9191 behind nginx on
# 127.0.0.1:8091 (http://127.0.0.1:8091/). Pids, logs and nginx temp files go to .run/ here;
# stop.sh stops both. Builds the blog first when bin/ is empty.
set -e
SITE="$(cd "$(dirname "$0")" && pwd)"
RUN="$SITE/.run"
mkdir -p "$RUN"
if [ ! -f "$SITE/bin/TelleMex.SingleUserBlog.dll" ]; then
    dotnet build "$SITE/../../091_TelleMexSingleUserBlog/TelleMex.SingleUserBlog.csproj" -v q -nologo -clp:ErrorsOnly
fi
sed -e "s|@SITE@|$SITE|g" -e "s|@RUN@|$RUN|g" "$SITE/nginx.conf" > "$RUN/nginx.conf"
export MONO_IOMAP=all
nohup fastcgi-mono-server4 --applications=/:"$SITE" --socket=tcp:127.0.0.1:9191 > "$RUN/fastcgi.log" 2>&1 &
echo $! > "$RUN/fastcgi.pid"
nohup nginx -c "$RUN/nginx.conf" -p "$RUN" > "$RUN/nginx.log" 2>&1 &
# Wait until the front page answers (the first request compiles the pages).
for i in $(seq 1 60); do
    if curl -sf -o /dev/null -m 60 http://127.0.0.1:8091/Default.aspx; then
        echo "single-user blog at http://127.0.0.1:8091/"
        exit 0
    fi
    sleep 1
done
echo "the blog did not answer; see $RUN/fastcgi.log and $RUN/nginx-error.log" >&2
exit 1
