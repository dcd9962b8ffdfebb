#!/bin/sh
# Installs what is missing, then runs the tests.
set -e
cd "$(dirname "$0")"
need=""
command -v mono >/dev/null 2>&1 || need="$need mono-complete"
command -v soffice >/dev/null 2>&1 || need="$need libreoffice-writer-nogui libreoffice-calc-nogui libreoffice-impress-nogui"
command -v pdftoppm >/dev/null 2>&1 || need="$need poppler-utils"
if [ -n "$need" ]; then
  apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $need >/dev/null
fi
./db.sh
export MONO_IOMAP=all
dotnet test tests/Lanrotec.Tests "$@"
