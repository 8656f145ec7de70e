#!/usr/bin/env bash
# Builds the stand-ins in stubs/ into place: the SQL Server stand-in (a .NET program) and the
# DevExpress and sign-in stand-ins (libraries in the site's src/bin).
set -e
ROOT=$(cd "$(dirname "$0")" && pwd)
mkdir -p "$ROOT/src/bin"
dotnet build "$ROOT/stubs/SqlServer" -c Release -v q -nologo
dotnet build "$ROOT/stubs/DevExpress" -c Release -v q -nologo
mcs -target:library -r:System.Web.dll -out:"$ROOT/src/bin/SignIn.dll" "$ROOT/stubs/SignIn/SignInHandler.cs"
