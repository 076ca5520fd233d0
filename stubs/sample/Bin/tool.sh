#!/bin/sh
# Stand-in for the tools the launch actions start (graphics builder, runtime manager, Explorer.exe
# and the others linked to this script): prints its name, folder and arguments, and appends the
# same line to $STANDIN_TOOL_LOG when that is set.
line="$(basename "$0") in $(pwd): $*"
echo "$line"
if [ -n "$STANDIN_TOOL_LOG" ]; then echo "$line" >> "$STANDIN_TOOL_LOG"; fi
