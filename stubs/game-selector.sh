#!/usr/bin/env bash
# Stand-in for the Game-Selector, the separate program that the messages tell the user to open
# first; it is not part of this project. It writes only what Form1_Load reads from
# HKCU\Software\GTA SA Spiel-Wähler, into Mono's file-backed registry of the current $HOME.
# Usage: stubs/game-selector.sh GXTNAME [LANGUAGE]   (LANGUAGE defaults to english)
set -eu
[ $# -ge 1 ] || { echo "usage: $0 GXTNAME [LANGUAGE]" >&2; exit 2; }
dir="$HOME/.mono/registry/CurrentUser/software/gta sa spiel-wähler"
mkdir -p "$dir"
cat > "$dir/values.xml" <<XML
<values><value name="GXT-Sprachdatei" type="string">$1</value><value name="FirstSelect" type="string">1</value><value name="Sprache" type="string">${2:-english}</value></values>
XML
