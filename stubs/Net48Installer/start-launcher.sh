#!/bin/sh
# Starts the Buddy Updater launcher (012_part) here, under Mono and Xvfb. Mono provides the .NET Framework
# 4.8 runtime; the net48.exe stand-in beside this file records its release in Mono's registry first, so
# the launcher's runtime check passes as it does on a Windows PC that has 4.8. Arguments go to the launcher
# (e.g. --simulate).
dir=$(dirname "$0")
sh "$dir/net48.exe" || exit 1
exec xvfb-run -a mono "$dir/../../012_part/bin/Debug/net48/BuddyUpdater.exe" "$@"
