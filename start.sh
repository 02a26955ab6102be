#!/usr/bin/env bash
# Starts the web-service stand-in on 127.0.0.1:8085 and the app in the Host (the screen, on stdin/stdout).
# Usage: bash start.sh [--tablet] [--data DIR]
set -euo pipefail
cd "$(dirname "$0")"
data=data; args=()
while [ $# -gt 0 ]; do
  case "$1" in
    --data) data="$2"; shift 2 ;;
    *) args+=("$1"); shift ;;
  esac
done
mkdir -p "$data/app"
# The app's saved settings point it at this machine's stand-in (as the settings page would save them), so it never
# falls back to the demo host the code names.
if [ ! -f "$data/app/PropertyStore.forms" ]; then
  cat > "$data/app/PropertyStore.forms" <<'XML'
<ArrayOfKeyValueOfstringanyType xmlns:i="http://www.w3.org/2001/XMLSchema-instance" xmlns="http://schemas.microsoft.com/2003/10/Serialization/Arrays"><KeyValueOfstringanyType><Key>ip</Key><Value xmlns:d3p1="http://www.w3.org/2001/XMLSchema" i:type="d3p1:string">127.0.0.1</Value></KeyValueOfstringanyType><KeyValueOfstringanyType><Key>port</Key><Value xmlns:d3p1="http://www.w3.org/2001/XMLSchema" i:type="d3p1:int">8085</Value></KeyValueOfstringanyType><KeyValueOfstringanyType><Key>isHttps</Key><Value xmlns:d3p1="http://www.w3.org/2001/XMLSchema" i:type="d3p1:string">False</Value></KeyValueOfstringanyType></ArrayOfKeyValueOfstringanyType>
XML
fi
dotnet build -v q -nologo stubs/Service1/Service1.csproj >&2
dotnet build -v q -nologo stubs/Host/Host.csproj >&2
mono stubs/Service1/bin/Debug/net48/Service1.exe 8085 "$data/service1.db" >"$data/service1.log" 2>&1 &
service=$!
trap 'kill -9 $service 2>/dev/null || true' EXIT
for i in $(seq 100); do (exec 3<>/dev/tcp/127.0.0.1/8085) 2>/dev/null && break; sleep 0.2; done
mono stubs/Host/bin/Debug/net48/Host.exe --data "$data/app" "${args[@]}"
