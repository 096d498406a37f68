#!/bin/sh
# Starts the service stand-in, then the app on the stand-in phone; the service stops when the app
# ends. Usage: run.sh MellaVio.exe MellaVioService.exe (make run passes both).
app=$(realpath "$1")
service=$(realpath "$2")
# The stand-in phone's identity; set any of these beforehand to start another phone.
export MELLAVIO_PHONE="${MELLAVIO_PHONE:-/tmp/mellavio-phone}"
export MELLAVIO_IMEI="${MELLAVIO_IMEI:-351234567890123}"
export MELLAVIO_IMSI="${MELLAVIO_IMSI:-250991234567890}"
export MELLAVIO_OPERATOR="${MELLAVIO_OPERATOR:-Stand-in GSM}"
export MELLAVIO_OPERATOR_NUMBER="${MELLAVIO_OPERATOR_NUMBER:-25099}"
export MELLAVIO_NUMBER="${MELLAVIO_NUMBER:-+79161234567}"
export MELLAVIO_ROAMING="${MELLAVIO_ROAMING:-0}"
export MELLAVIO_UILANG="${MELLAVIO_UILANG:-1033}"
export MELLAVIO_SERVICE_HOST="${MELLAVIO_SERVICE_HOST:-127.0.0.1}"
mkdir -p "$MELLAVIO_PHONE"
mono "$service" >> "$MELLAVIO_PHONE/service.out" 2>&1 &
service_pid=$!
trap 'kill $service_pid 2>/dev/null' EXIT INT TERM
# The app writes its log (\BelvoniaLog) into the folder it runs in.
cd "$MELLAVIO_PHONE" && mono "$app"
