#!/usr/bin/env bash
# Builds the library and the tests, then runs every test under mono (in the runner's own domain:
# an AppDomain unload at the end could hang mono).
set -euo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
dotnet build tests/QuariBex.Tests.csproj -c Release -nologo -v q
runner=$(ls ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
timeout 1800 xvfb-run -a mono "$runner" tests/bin/Release/net48/QuariBex.Tests.dll -parallel none -noappdomain
