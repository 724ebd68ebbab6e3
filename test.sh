#!/usr/bin/env bash
# Builds the solution and runs every test under Mono (Windows Forms under Xvfb).
set -e
cd "$(dirname "$0")"
dotnet build PassoloAddIns.slnx -c Release -nologo -v q
runner="$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe"
xvfb-run -a mono "$runner" tests/bin/Release/net48/Tests.dll -noshadow -parallel none "$@"
