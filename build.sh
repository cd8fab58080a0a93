#!/usr/bin/env bash
# Builds every part into out/: the Windows-call stand-in (gcc), then all projects (dotnet).
set -euo pipefail
cd "$(dirname "$0")"
mkdir -p out
gcc -shared -fPIC -O2 -o out/libwinapi.so stubs/native/winapi.c
dotnet build tests/Tests.csproj -c Release -nologo -v q "$@"
