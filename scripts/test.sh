#!/usr/bin/env bash
# Builds and runs the tests: starts the test server (and Xvfb when no display is set) first.
set -eu
cd "$(dirname "$0")/.."
bash scripts/start-server.sh
if [ -z "${DISPLAY:-}" ]; then
    Xvfb :99 -screen 0 1280x1024x24 >/dev/null 2>&1 &
    export DISPLAY=:99
fi
dotnet test tests "$@"
