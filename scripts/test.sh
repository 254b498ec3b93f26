#!/usr/bin/env bash
# 一条命令：准备本机服务，构建整个解决方案并运行全部测试
set -euo pipefail
cd "$(dirname "$0")/.."
bash scripts/mariadb-up.sh
dotnet build VAnalysisMangement.sln
dotnet test tests/VAnalysisMangement.Tests/VAnalysisMangement.Tests.csproj --no-build
