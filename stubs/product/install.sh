#!/bin/sh
# Stand-in for the installed CAD product: registers one installed version in Mono's registry
# (HKLM, under $MONO_REGISTRY_PATH when set, else /etc/mono/registry), as its installer would.
# Usage: install.sh PRODUCT VERSION EXECPATH [EID [AID [LOCATION]]]
#   PRODUCT  Spirit (the key ConnectEMS scans) or MDrafLT (the key EntitlementCreation scans)
#   EXECPATH the version's folder; it is created
set -e
[ $# -ge 3 ] || { echo "usage: $0 PRODUCT VERSION EXECPATH [EID [AID [LOCATION]]]" >&2; exit 2; }
product=$(echo "$1" | tr 'A-Z' 'a-z')
key="${MONO_REGISTRY_PATH:-/etc/mono/registry}/LocalMachine/software/sybelix/$product/$2/general"
mkdir -p "$key" "$3"
execpath=$(cd "$3" && pwd)
{
    echo "<values>"
    echo "<value name=\"ExecPath\" type=\"string\">$execpath</value>"
    [ $# -ge 4 ] && echo "<value name=\"EID\" type=\"string\">$4</value>"
    [ $# -ge 5 ] && echo "<value name=\"AID\" type=\"string\">$5</value>"
    [ $# -ge 6 ] && echo "<value name=\"Location\" type=\"string\">$6</value>"
    echo "</values>"
} > "$key/values.xml"
