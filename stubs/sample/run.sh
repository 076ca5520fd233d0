#!/usr/bin/env bash
# Starts the host example on the sample installation: run.sh [ACTION [ARG...]]
set -euo pipefail
sample="$(cd "$(dirname "$0")" && pwd)"
root="$sample/../.."
ini="$(mktemp --suffix=.ini)"
trap 'rm -f "$ini"' EXIT
sed "s|@SAMPLE@|$sample|g" "$sample/sample.ini" > "$ini"
export PATH="$sample/Bin:$PATH"
dotnet build "$root/example/ConfigHost.csproj" -nologo -v q >/dev/null
mono "$root/example/bin/Debug/net48/ConfigHost.exe" "$ini" "$@"
