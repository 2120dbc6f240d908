#!/usr/bin/env bash
# Starts the Model 914 card stand-in (CardConsole) as a serial port: a pseudo-terminal made by socat,
# linked at the path given. Usage: stubs/CardConsole/start-card.sh /tmp/model914-card
set -e
dir=$(cd "$(dirname "$0")" && pwd)
dll="$dir/bin/out/CardConsole.dll"
if [ ! -f "$dll" ] || [ -n "$(find "$dir" -maxdepth 1 -newer "$dll" -name 'CardConsole.cs*')" ]; then
    dotnet build "$dir/CardConsole.csproj" -o "$dir/bin/out" --nologo -v q >&2
fi
exec socat PTY,link="$1",raw,echo=0 EXEC:"dotnet $dll"
