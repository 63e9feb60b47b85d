#!/bin/bash
# Builds both parts, the stand-ins and the tests (NuGet restore included).
set -e
cd "$(dirname "$0")/.."
for p in stubs/SqlServer/SqlServer.csproj stubs/Exchange/Exchange.csproj 001_Book/Book.csproj \
         002_Sylarex/ScanBook.csproj tests/Book.Tests/Book.Tests.csproj tests/ScanBook.Tests/ScanBook.Tests.csproj; do
    dotnet build -nologo -v q "$p"
done
