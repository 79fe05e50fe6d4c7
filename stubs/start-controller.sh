#!/bin/bash
# Starts the NS-5000 controller stand-in: builds the LD_PRELOAD library that lets Mono's
# SerialPort open a pseudo-terminal (libptyioctl.so) and the stand-in, links two ptys with socat,
# starts the stand-in on one end and prints the path of the other end, which the driver's
# profile names as PortName. The processes stay in the background; their pids are in
# $NS5000_RUN/pids (NS5000_RUN defaults to /tmp/ns5000).
set -eu
here=$(cd "$(dirname "$0")" && pwd)
run=${NS5000_RUN:-/tmp/ns5000}
mkdir -p "$run"
if [ -f "$run/pids" ]; then kill $(cat "$run/pids") 2>/dev/null || true; fi
gcc -shared -fPIC -O2 -o "$here/libptyioctl.so" "$here/ptyioctl.c" -ldl
dotnet build "$here/NS5000Sim/NS5000Sim.csproj" -nologo -v q "-clp:ErrorsOnly;NoSummary" >&2
socat pty,raw,echo=0,link="$run/ttyDriver" pty,raw,echo=0,link="$run/ttyController" >/dev/null 2>&1 &
echo $! > "$run/pids"
for i in $(seq 50); do [ -e "$run/ttyController" ] && [ -e "$run/ttyDriver" ] && break; sleep 0.1; done
LD_PRELOAD="$here/libptyioctl.so" mono "$here/NS5000Sim/bin/Debug/net48/NS5000Sim.exe" "$run/ttyController" >"$run/controller.log" 2>&1 &
echo $! >> "$run/pids"
for i in $(seq 100); do grep -q answering "$run/controller.log" 2>/dev/null && break; sleep 0.1; done
echo "$run/ttyDriver"
