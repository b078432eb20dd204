#!/usr/bin/env bash
# Starts the whole program on 127.0.0.1: builds when needed, then memcached, the stand-ins
# (stubs/server.py), fastcgi-mono-server4 serving src/, and nginx in front of it.
# Stays in the foreground; Ctrl-C / TERM stops everything it started.
#
# Settings (environment): PORT=8080 FASTCGI_PORT=9001 MEMCACHED_PORT=11211 STUB_PORT=8090
#   STUB_STATE=stubs/state  RUN_DIR=<temp dir> (nginx conf, pid and logs)  DATA_DIR=<unset>
#   START_NO_BUILD=1 skips the build step.
set -uo pipefail
cd "$(dirname "${BASH_SOURCE[0]}")" || exit 1
ROOT=$PWD

PORT=${PORT:-8080}
FASTCGI_PORT=${FASTCGI_PORT:-9001}
MEMCACHED_PORT=${MEMCACHED_PORT:-11211}
STUB_PORT=${STUB_PORT:-8090}
STUB_STATE=${STUB_STATE:-stubs/state}
if [ -z "${RUN_DIR:-}" ]; then
  RUN_DIR=$(mktemp -d "${TMPDIR:-/tmp}/ixralia-run.XXXXXX") || exit 1
  RUN_DIR_MADE=1
else
  mkdir -p "$RUN_DIR" || exit 1
  RUN_DIR=$(cd "$RUN_DIR" && pwd)
  RUN_DIR_MADE=0
fi

say() { echo "start.sh: $*" >&2; }

# ---- build when needed ----
DLL=src/bin/Ixralia.Api.dll
if [ "${START_NO_BUILD:-0}" != 1 ]; then
  if [ ! -f "$DLL" ] || [ -n "$(find src \( -path src/bin -o -path src/obj -o -path '*/obj' -o -path '*/bin' \) -prune -o \
        \( -name '*.cs' -o -name '*.csproj' -o -name '*.cshtml' \) -newer "$DLL" -print -quit)" ]; then
    say "building"
    dotnet build src/Ixralia.Api.csproj -c Release -nologo || { say "build failed"; exit 1; }
  fi
fi
[ -f "$DLL" ] || { say "$DLL is missing (build first)"; exit 1; }

# ---- settings for the app (it reads IXRALIA_<setting> before Web.config appSettings) ----
STUB_URL=http://127.0.0.1:$STUB_PORT
export MONO_IOMAP=all
export IXRALIA_MemcachedServer=127.0.0.1:$MEMCACHED_PORT
export IXRALIA_IAMUrl=$STUB_URL/iam
export IXRALIA_CloudFileUrl=$STUB_URL/file
export IXRALIA_AlfrescoUrl=$STUB_URL/alfresco
export IXRALIA_IGCPUrl=$STUB_URL/igcp
export IXRALIA_GtrialUrl=$STUB_URL/gtrial
export IXRALIA_Port=$PORT
if [ -n "${DATA_DIR:-}" ]; then
  mkdir -p "$DATA_DIR" && export IXRALIA_DataDirectory=$(cd "$DATA_DIR" && pwd)
fi

# ---- children: each in its own process group (setsid), stopped on exit ----
PIDS=()
NAMES=()
stop_all() {
  trap - EXIT INT TERM
  local i pid
  for pid in "${PIDS[@]}"; do kill -TERM -- "-$pid" 2>/dev/null; done
  for i in $(seq 50); do
    local alive=0
    for pid in "${PIDS[@]}"; do kill -0 -- "-$pid" 2>/dev/null && alive=1; done
    [ $alive = 0 ] && break
    sleep 0.1
  done
  for pid in "${PIDS[@]}"; do kill -KILL -- "-$pid" 2>/dev/null; done
  wait 2>/dev/null
  [ "$RUN_DIR_MADE" = 1 ] && rm -rf "$RUN_DIR"
}
trap 'stop_all' EXIT
trap 'say "stopping"; exit 0' INT TERM

fail() {
  say "$*"
  local f
  for f in "$RUN_DIR"/*.log; do [ -s "$f" ] && { echo "--- $f (last lines)" >&2; tail -n 20 "$f" >&2; }; done
  exit 1
}

in_use() { (exec 3<>"/dev/tcp/127.0.0.1/$1") 2>/dev/null; }

run() { # name, command...
  local name=$1; shift
  setsid "$@" >"$RUN_DIR/$name.log" 2>&1 </dev/null &
  PIDS+=($!)
  NAMES+=("$name")
}

for p in "$PORT" "$FASTCGI_PORT" "$MEMCACHED_PORT" "$STUB_PORT"; do
  in_use "$p" && fail "port $p on 127.0.0.1 is already in use"
done

MEMCACHED_USER=()
[ "$(id -u)" = 0 ] && MEMCACHED_USER=(-u root)
run memcached memcached -l 127.0.0.1 -p "$MEMCACHED_PORT" -U 0 "${MEMCACHED_USER[@]}"
run stub python3 stubs/server.py --port "$STUB_PORT" --state "$STUB_STATE"
cd src  # the host runs from the web root
run fastcgi fastcgi-mono-server4 "/applications=/:$ROOT/src" "/socket=tcp:127.0.0.1:$FASTCGI_PORT"
cd "$ROOT"

NGINX_USER=
[ "$(id -u)" = 0 ] && NGINX_USER="user root;"
cat >"$RUN_DIR/nginx.conf" <<EOF
daemon off;
$NGINX_USER
pid $RUN_DIR/nginx.pid;
error_log $RUN_DIR/error.log;
events {}
http {
  access_log off;
  client_max_body_size 200m;
  client_body_temp_path $RUN_DIR/body;
  fastcgi_temp_path $RUN_DIR/fastcgi;
  proxy_temp_path $RUN_DIR/proxy;
  scgi_temp_path $RUN_DIR/scgi;
  uwsgi_temp_path $RUN_DIR/uwsgi;
  server {
    listen 127.0.0.1:$PORT;
    location / {
      fastcgi_pass 127.0.0.1:$FASTCGI_PORT;
      fastcgi_read_timeout 300s;
      include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO "";
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
    }
  }
}
EOF
run nginx nginx -e "$RUN_DIR/error.log" -p "$RUN_DIR" -c "$RUN_DIR/nginx.conf"

# ---- wait until the app answers ----
URL=http://127.0.0.1:$PORT/Home/Running
deadline=$((SECONDS + 90))
until curl -s -m 30 "$URL" 2>/dev/null | grep -qi true; do
  for i in "${!PIDS[@]}"; do
    kill -0 "${PIDS[$i]}" 2>/dev/null || fail "${NAMES[$i]} exited during start (logs in $RUN_DIR)"
  done
  [ $SECONDS -ge $deadline ] && fail "no answer from $URL after 90 s"
  sleep 1
done
echo "ready on http://127.0.0.1:$PORT"
say "logs in $RUN_DIR"

# ---- stay in the foreground; when one child ends, stop the rest ----
while :; do
  for i in "${!PIDS[@]}"; do
    kill -0 "${PIDS[$i]}" 2>/dev/null || { say "${NAMES[$i]} exited; stopping"; exit 1; }
  done
  wait -n 2>/dev/null || sleep 1
done
