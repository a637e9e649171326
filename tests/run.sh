#!/bin/bash
# Builds the program, its stand-ins and the tests, then runs the tests under Mono and Xvfb.
# Extra arguments go to the xunit console runner (for example: -class PlantBatch.Tests.StartTests).
set -e
cd "$(dirname "$0")/.."
dotnet build tests/PlantBatch.Tests/PlantBatch.Tests.csproj -nologo -v q
# The batch watchdog's fixed folder C:\PT-Batch, as Mono maps it in the tests' working folder.
mkdir -p "tests/PlantBatch.Tests/bin/Debug/C:/PT-Batch"
export PATH="$PWD/stubs/Windows:$PATH" MONO_IOMAP=all
packages=$(dotnet nuget locals global-packages -l | sed "s/^global-packages: //")
export TMP="${TMPDIR:-/tmp}"
# The runner gets a home of its own, so the user's settings, workspace and recent projects stay as they are.
home=$(mktemp -d)
trap 'rm -rf "$home"' EXIT
# Mono's file dialog starts in the desktop folder and complains when there is none.
mkdir -p "$home/Desktop"
HOME="$home" xvfb-run -a -s "-screen 0 1920x1200x24" mono "$packages/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe" \
  tests/PlantBatch.Tests/bin/Debug/PlantBatch.Tests.dll -parallel none -noshadow "$@"
