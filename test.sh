#!/usr/bin/env bash
# Builds everything and runs every test (the tests start the whole stack through start.sh).
set -e
ROOT=$(cd "$(dirname "$0")" && pwd)
bash "$ROOT/build.sh"
dotnet test "$ROOT/tests" -nologo -v q --logger "console;verbosity=normal"
