#!/bin/sh
# Starts the example host: builds it, then runs it under Mono with the commands read from standard input.
# Mono's default (preemptive) thread suspension can crash when the grid cache thread is aborted: hybrid cannot.
here="$(dirname "$0")"
dotnet build "$here/SudokuHost.csproj" -nologo -v quiet >&2 || exit 1
MONO_THREADS_SUSPEND=hybrid exec mono "$here/bin/Debug/net48/SudokuHost.exe"
