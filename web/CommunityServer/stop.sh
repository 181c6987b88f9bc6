#!/bin/bash
# Stops what start.sh started, by the pids it kept in .run/.
RUN="$(cd "$(dirname "$0")" && pwd)/.run"
for f in "$RUN/nginx.pid" "$RUN/fastcgi.pid"; do
    if [ -f "$f" ]; then
        kill "$(cat "$f")" 2>/dev/null || true
        rm -f "$f"
    fi
done
