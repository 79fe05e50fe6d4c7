#!/bin/bash
# Starts the example host under Xvfb against the controller stand-in:
#   bash example/run.sh [RA Dec [setup|about]]
# The profile, in $NS5000_RUN/config/Aries/NS5000Z.ini, points the driver at the stand-in's port
# (site 35N 135E, the telescope starting west of the meridian). Without RA and Dec the target is two
# hours of hour angle west of the meridian at Dec 30, where the slew raises no question.
set -eu
cd "$(dirname "$0")/.."
run=${NS5000_RUN:-/tmp/ns5000}
dotnet build example/Example.csproj -nologo -v q "-clp:ErrorsOnly;NoSummary" >&2
port=$(bash stubs/start-controller.sh)
trap 'kill $(cat "$run/pids") 2>/dev/null' EXIT
export XDG_CONFIG_HOME=$run/config
mkdir -p "$XDG_CONFIG_HOME/Aries"
cat > "$XDG_CONFIG_HOME/Aries/NS5000Z.ini" <<INI
<?xml version="1.0"?>
<MyProfile><PortName>$port</PortName><SiteLatitude>35</SiteLatitude><SiteLongitude>-135</SiteLongitude><ParkAzi>45</ParkAzi><ParkAlt>45</ParkAlt></MyProfile>
INI
if [ -z "${DISPLAY:-}" ]; then
    Xvfb :99 >/dev/null 2>&1 &
    export DISPLAY=:99
    sleep 1
fi
if [ $# -lt 2 ]; then
    ra=$(python3 -c 'import time; print(round((18.697374558 + 24.06570982441908 * (time.time() / 86400 - 10957.5) + 9 - 2) % 24, 4))')
    set -- "$ra" 30 "$@"
fi
LD_PRELOAD="$PWD/stubs/libptyioctl.so" mono example/bin/Debug/net48/Example.exe "$@"
