#!/bin/bash
# Stops what start.sh started.
exec "$(dirname "$0")/../stop.sh" "$(cd "$(dirname "$0")" && pwd)"
