#!/usr/bin/env bash
# 在本机启动 MQTT 服务器（Debian 的 mosquitto），旧服务器端口 1883、新服务器端口 9884。
# 程序用环境变量 VANALYSIS_MQTT_HOST=127.0.0.1 连到这里（见 README）。
set -euo pipefail
if ! command -v mosquitto >/dev/null 2>&1; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mosquitto >/dev/null
fi
CONF=/tmp/vanalysis-mosquitto.conf
cat > "$CONF" <<CONF
per_listener_settings false
allow_anonymous true
listener 1883 127.0.0.1
listener 9884 127.0.0.1
CONF
pgrep -f "mosquitto -c $CONF" >/dev/null || mosquitto -c "$CONF" -d
echo "mosquitto ready on 127.0.0.1:1883 and 127.0.0.1:9884"
