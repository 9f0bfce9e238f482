#!/bin/sh
# Starts the board stand-in (stubs/Board) and then the program against it, both in the folder
# run/, which keeps the stand-in's SPI flash, console chip and display files between runs.
set -e
top=$(cd "$(dirname "$0")/.." && pwd)
dotnet build "$top/stubs/Board" -nologo -v q >/dev/null
dotnet build "$top/src" -nologo -v q >/dev/null
exe=$top/src/bin/Debug/net48
board=$top/stubs/Board/bin/Debug/net48
mkdir -p "$top/run"
cd "$top/run"
[ -f chip.bin ] || mono "$board/Board.exe" --make-images . "$exe"
mono "$board/Board.exe" flash.bin chip.bin display.pbm &
trap 'kill $!' EXIT
sleep 2
LD_PRELOAD=$board/libptyserial.so MONO_IOMAP=all mono "$exe/Lzard_TBX_NET40.exe"
