#!/bin/bash
# Serves a site folder: fastcgi-mono-server4 on 127.0.0.1:FCGI_PORT behind nginx (the site's own
# nginx.conf, with @SITE@ and @RUN@ filled in), then waits until CHECK_URL answers (the first request
# compiles the site; nginx answers 502 while the FastCGI server is starting).
# Pids, logs and nginx temp files go to SITE/.run/; stop.sh stops both.
# Usage: serve.sh SITE FCGI_PORT CHECK_URL
set -e
SITE="$1"; FCGI_PORT="$2"; CHECK_URL="$3"
RUN="$SITE/.run"
mkdir -p "$RUN"
sed -e "s|@SITE@|$SITE|g" -e "s|@RUN@|$RUN|g" "$SITE/nginx.conf" > "$RUN/nginx.conf"
export MONO_IOMAP=all
nohup fastcgi-mono-server4 --applications=/:"$SITE" --socket=tcp:127.0.0.1:"$FCGI_PORT" > "$RUN/fastcgi.log" 2>&1 &
echo $! > "$RUN/fastcgi.pid"
nohup nginx -c "$RUN/nginx.conf" -p "$RUN" > "$RUN/nginx.log" 2>&1 &
for i in $(seq 1 90); do
    code=$(curl -s -o /dev/null -m 60 -w '%{http_code}' "$CHECK_URL" || true)
    if [ "$code" != "000" ] && [ "$code" != "502" ] && [ "$code" != "504" ]; then
        echo "$(basename "$SITE") at $CHECK_URL"
        exit 0
    fi
    sleep 1
done
echo "$(basename "$SITE") did not answer; see $RUN/fastcgi.log and $RUN/nginx-error.log" >&2
exit 1
