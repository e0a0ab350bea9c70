#!/bin/sh
# Stands in for the eTools sync utility that SyncUtilityManager.eToolsSyncUtility starts (configuration key
# eToolsUtilPath) with the eToolsUtilEmpNameArg value: it appends its arguments as one line to the file named by
# ETOOLS_SYNC_LOG (default: standard output) and exits 0; without arguments it has nothing to sync and exits 2.
if [ $# -eq 0 ]; then
    echo "etools-sync: no sync job given" >&2
    exit 2
fi
echo "$*" >> "${ETOOLS_SYNC_LOG:-/dev/stdout}"
