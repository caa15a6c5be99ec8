#!/usr/bin/env bash
# Builds the launcher, then runs a copy of it in a fresh folder, which is also HOME, with mono.
cd "$(dirname "$0")" && dotnet build -nologo -v q >/dev/null || exit 1
stubs=$PWD/stubs passed=0 failed=0
key=$(grep -o 'OpenSubKey("[^"]*' src/launcher.cs | cut -d'"' -f2 | sed 's/\\\\/\//g' | tr A-Z a-z)
fresh() { export HOME=$(mktemp -d); cp bin/Debug/net48/launcher.exe "$HOME"; echo "$1" > "$HOME/application.txt"; }
registry() {
  mkdir -p "$HOME/.mono/registry/CurrentUser/$key"
  echo "<values><value name=\"Executable\" type=\"string\">$1</value></values>" > "$HOME/.mono/registry/CurrentUser/$key/values.xml"
}
check() { if [ "$2" = "$3" ]; then passed=$((passed+1)); else failed=$((failed+1)); echo "FAIL $1: $2"; fi; }

fresh "$stubs/application"
check forwarding "$(mono "$HOME/launcher.exe" "$HOME/a.pdf" b.pdf "$HOME/c.txt" "$HOME/d e.JSON" "$HOME/f.alfred")" "$stubs
$HOME/a.pdf
$HOME/d e.JSON
$HOME/f.alfred"

fresh "$stubs/application"; registry /bin/echo
check "registry first" "$(mono "$HOME/launcher.exe" "$HOME/a.pdf")" "$HOME/a.pdf"

fresh "$stubs/application"; registry "$HOME/missing"
check "registry naming no file" "$(mono "$HOME/launcher.exe" "$HOME/a.pdf")" "$stubs
$HOME/a.pdf"

fresh "$stubs/missing"
mono "$HOME/launcher.exe" "$HOME/a.pdf" > "$HOME/out" &
for second in $(seq 30); do xwininfo -root -tree | grep -q '"OK"' && break; sleep 1; done
box=$(xwininfo -root -tree | grep -c '"OK"')
kill $!
check "broken link" "$box$(cat "$HOME/out")" 1

echo "$passed passed, $failed failed"
[ $failed = 0 ]
