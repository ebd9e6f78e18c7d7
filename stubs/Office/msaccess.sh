#!/bin/sh
# Stands in for the MS Access executable: runs the Office stand-in in Stubs.exe beside this file.
exec mono "$(dirname "$0")/Stubs.exe" office "MS Access" "$@"
