#!/usr/bin/env bash
# Starts QuadeRo here: builds it and the signage server stand-in, starts the server (address from
# SIGNAGE_ADDRESS, default http://127.0.0.1:5080/; devices in stubs/SignageServer/devices.json),
# points the built QuadeRo.exe.config's SignupUrl and ConfigUrl at it, runs QuadeRo.exe under Mono
# and stops the server when the program ends. Arguments KEY=VALUE set further appSettings of the
# built config for this start, e.g. ShowDevTools=1. Needs a display: xvfb-run -a stubs/start.sh
set -e
cd "$(dirname "$0")/.."
address=${SIGNAGE_ADDRESS:-http://127.0.0.1:5080/}
dotnet build src/QuadeRo.csproj -nologo -v q
dotnet build stubs/SignageServer/SignageServer.csproj -nologo -v q
mono stubs/SignageServer/bin/Debug/net48/SignageServer.exe "$address" stubs/SignageServer/devices.json &
server=$!
trap 'kill $server' EXIT
config=src/bin/Debug/net48/QuadeRo.exe.config
cp src/App.config "$config"
for setting in "SignupUrl=${address}api/screen/devicesignup" "ConfigUrl=${address}api/screen/{0}/DeviceConfig" "$@"; do
  sed -i "s|key=\"${setting%%=*}\" value=\"[^\"]*\"|key=\"${setting%%=*}\" value=\"${setting#*=}\"|" "$config"
done
# Windows always has the autostart key that the Autostart label writes to; Mono's registry lacks it.
mkdir -p ~/.mono/registry/CurrentUser/software/microsoft/windows/currentversion/run
cd src/bin/Debug/net48
mono QuadeRo.exe
