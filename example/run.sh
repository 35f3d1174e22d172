#!/usr/bin/env bash
# Builds the example, starts the Dropbox stand-in of stubs/ on a free port of 127.0.0.1, runs the
# example against it under mono and stops the stand-in.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build Example.csproj -c Release -nologo -v q
exec 3< <(python3 ../stubs/dropbox_stub.py)
stub=$!
trap 'kill $stub' EXIT
read -r port <&3
mono bin/Release/net48/Example.exe "$port"
