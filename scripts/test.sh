#!/usr/bin/env bash
# 一条命令：准备本机服务，构建整个解决方案并运行全部测试
set -euo pipefail
cd "$(dirname "$0")/.."
bash scripts/mariadb-up.sh
# 串口测试用 socat 造一对伪终端代替分析仪
command -v socat >/dev/null || { apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq socat >/dev/null; }
dotnet build VAnalysisMangement.sln
dotnet test tests/VAnalysisMangement.Tests/VAnalysisMangement.Tests.csproj --no-build
