#!/usr/bin/env bash
# Runs a command with the stand-in sites (stubs/Sites) up: starts the server on 127.0.0.1, runs the
# command with http_proxy pointing at it and MONO_IOMAP=all, and stops the server afterwards.
set -eu
here=$(cd "$(dirname "$0")" && pwd)
port=${SITES_PORT:-18431}
dotnet msbuild "$here/Sites.csproj" -restore -nologo -v:q
mono "$here/bin/Debug/Sites.exe" "$here" "$port" &
server=$!
trap 'kill $server' EXIT
until (echo > "/dev/tcp/127.0.0.1/$port") 2> /dev/null; do kill -0 $server; sleep 0.2; done
export http_proxy=http://127.0.0.1:$port MONO_IOMAP=all
"$@"
