#!/usr/bin/env bash
# Starts the program here against the sample archive with the stand-ins' settings. It first writes
# what an installer would have: the DbLogin service's name and port (stubs/DbLogin/DbLogin.xml)
# under HKLM, and the data folder of each environment's archive server for the DbArchive stand-in
# (a copy of stubs/DbArchive/sample, kept between runs). Arguments are passed to the program.
# Without a DISPLAY it runs under Xvfb.
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build DbArchiveIndexMgr.Presentation/DbArchiveIndexMgr.Presentation.csproj -nologo -v q >/dev/null
data="${DBARCHIVE_DATA:-$HOME/.local/share/DbArchiveSample}"
for env in production test; do
  [ -d "$data/$env" ] || { mkdir -p "$data"; cp -r stubs/DbArchive/sample "$data/$env"; }
done
csharp -e "
Microsoft.Win32.Registry.SetValue(@\"HKEY_LOCAL_MACHINE\\Software\\Version One\\DbLogin\", \"ServerName\", \"localhost\");
Microsoft.Win32.Registry.SetValue(@\"HKEY_LOCAL_MACHINE\\Software\\Version One\\DbLogin\", \"ServerPort\", \"1500\");
Microsoft.Win32.Registry.SetValue(@\"HKEY_CURRENT_USER\\Software\\DbArchive\\Servers\", \"localhost:1543\", \"$data/production\");
Microsoft.Win32.Registry.SetValue(@\"HKEY_CURRENT_USER\\Software\\DbArchive\\Servers\", \"localhost:1544\", \"$data/test\");"
exe=DbArchiveIndexMgr.Presentation/bin/Debug/net48/DbArchiveIndexMgr.Presentation.exe
export MONO_IOMAP=all
if [ -n "${DISPLAY:-}" ]; then
  exec mono "$exe" "$@"
else
  exec xvfb-run -a -s "-screen 0 1280x1024x24" mono "$exe" "$@"
fi
