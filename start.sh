#!/usr/bin/env bash
# Starts the app as a phone would: an S3 stand-in (moto_server) on a free loopback port with the
# app's bucket, a device data folder of its own (HOME), then the launcher reading text commands.
# Usage: bash start.sh [DEVICE_FOLDER]   (default .device; the S3 stand-in keeps running between
# starts of the same device folder, so a restart finds the saved user again)
set -euo pipefail
cd "$(dirname "$0")"
device=$(mkdir -p "${1:-.device}" && cd "${1:-.device}" && pwd)
mkdir -p "$device/home"
dotnet build stubs/Launcher/Launcher.csproj -v q -nologo -clp:NoSummary >&2
port=$(cat "$device/s3.port" 2>/dev/null || true)
if [ -z "$port" ] || ! curl -s -o /dev/null "http://127.0.0.1:$port/"; then
  port=$(python3 -c 'import socket; s=socket.socket(); s.bind(("127.0.0.1", 0)); print(s.getsockname()[1])')
  nohup moto_server -H 127.0.0.1 -p "$port" >"$device/s3.log" 2>&1 &
  for _ in $(seq 50); do curl -s -o /dev/null "http://127.0.0.1:$port/" && break; sleep 0.2; done
  curl -s -X PUT "http://127.0.0.1:$port/mybjjnotes" >/dev/null
  echo "$port" >"$device/s3.port"
fi
# .NET reads the Personal folder from XDG_DOCUMENTS_DIR on Linux: the app keeps its files in $HOME.
export RENTAZO_S3_URL="http://127.0.0.1:$port" HOME="$device/home" XDG_DOCUMENTS_DIR="$device/home"
exec dotnet stubs/Launcher/bin/Debug/net10.0/Launcher.dll
