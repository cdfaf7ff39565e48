#!/bin/bash
# Starts the stand-ins and runs the program with them (or the command given, such as the tests):
# the update, firmware and licence server (server.py) on 127.0.0.1, the device emulator
# (device.py) on a pseudo-terminal, and a private mount namespace (unshare -m) in which a hosts
# file sends the server's names to 127.0.0.1 and the pseudo-terminal stands over every serial
# port, so nothing outside this command sees either. Under Xvfb when no display is set.
#
#   stubs/start.sh [--device lite|900] [--state DIR] [COMMAND ...]
set -euo pipefail
ROOT=$(cd "$(dirname "$0")/.." && pwd)
MODEL=lite
STATE=
while [[ $# -gt 0 ]]; do
  case $1 in
    --device) MODEL=$2; shift 2 ;;
    --state) STATE=$2; shift 2 ;;
    *) break ;;
  esac
done
STATE=${STATE:-$(mktemp -d /tmp/zenvora.XXXXXX)}
mkdir -p "$STATE"
STATE=$(cd "$STATE" && pwd)
EXE=$ROOT/src/bin/Debug/net48/ZenvoRa.exe
[[ -f $EXE ]] || dotnet build "$ROOT/src/ZenvoRa.csproj" -nologo -v q
gcc -shared -fPIC -O2 -o "$STATE/ptyshim.so" "$ROOT/stubs/ptyshim.c" -ldl

pids=()
cleanup() { kill "${pids[@]}" 2>/dev/null || true; wait 2>/dev/null || true; }
trap cleanup EXIT
listening() { (exec 3<>"/dev/tcp/127.0.0.1/$1") 2>/dev/null; }

if ! listening 80; then
  /usr/bin/python3 "$ROOT/stubs/server.py" > "$STATE/server.log" 2>&1 &
  pids+=($!)
fi
rm -f "$STATE/tty"
/usr/bin/python3 "$ROOT/stubs/device.py" --model "$MODEL" --state "$STATE" < /dev/null > "$STATE/device.log" 2>&1 &
pids+=($!)
echo $! > "$STATE/device.pid"
for _ in $(seq 100); do
  [[ -s $STATE/tty ]] && listening 80 && listening 21 && break
  sleep 0.1
done
[[ -s $STATE/tty ]] || { echo "start.sh: the device emulator did not start" >&2; exit 1; }
printf '127.0.0.1 localhost\n127.0.0.1 updates.vendor.example updates.example firmware.example\n' > "$STATE/hosts"
echo "start.sh: HCD-$MODEL on $(cat "$STATE/tty"), state in $STATE; restart it: kill -USR1 $(cat "$STATE/device.pid")"

[[ $# -gt 0 ]] || set -- mono "$EXE"
export ZENVORA_STATE=$STATE MONO_IOMAP=all
unshare -m bash -c '
  mount --bind "$ZENVORA_STATE/hosts" /etc/hosts
  for port in /dev/ttyS* /dev/ttyUSB* /dev/ttyACM*; do
    if [[ -e $port ]]; then mount --bind "$(cat "$ZENVORA_STATE/tty")" "$port"; fi
  done
  export LD_PRELOAD=$ZENVORA_STATE/ptyshim.so
  if [[ -z ${DISPLAY:-} ]]; then exec xvfb-run -a -s "-noreset -screen 0 1280x800x24" "$@"; else exec "$@"; fi
' start "$@"
