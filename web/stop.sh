#!/bin/bash
# Stops what serve.sh started for a site folder, by the pids it kept in SITE/.run/.
# Usage: stop.sh SITE
RUN="$1/.run"
for f in "$RUN/nginx.pid" "$RUN/fastcgi.pid"; do
    if [ -f "$f" ]; then
        kill "$(cat "$f")" 2>/dev/null || true
        rm -f "$f"
    fi
done
