#!/bin/sh
# Installs the watchdog device stand-in for one run of a command: a registry of its own
# (MONO_REGISTRY_PATH) holding the driver keys that WDT_KEYS names, and the stand-in driver
# libwdtdev.so (built from wdtdev.c when missing or older) loaded with LD_PRELOAD.
# WDT_KEYS: watchdog (the AdvWatchdog service, the default), multilevel, both or none.
here=$(cd "$(dirname "$0")" && pwd)
[ "$here/libwdtdev.so" -nt "$here/wdtdev.c" ] || gcc -shared -fPIC -O2 -o "$here/libwdtdev.so" "$here/wdtdev.c" || exit 1
registry=$(mktemp -d)
case "${WDT_KEYS:-watchdog}" in
  multilevel|both) mkdir -p "$registry/LocalMachine/software/advantech/advmultilevelwatchdog" ;;
esac
case "${WDT_KEYS:-watchdog}" in
  watchdog|both) mkdir -p "$registry/LocalMachine/system/currentcontrolset/services/advwatchdog" ;;
esac
MONO_REGISTRY_PATH=$registry LD_PRELOAD="$here/libwdtdev.so${LD_PRELOAD:+:$LD_PRELOAD}" "$@"
status=$?
rm -rf "$registry"
exit $status
