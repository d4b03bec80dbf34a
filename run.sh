#!/usr/bin/env bash
# Starts EthernetTool (./run.sh start) or runs all tests (./run.sh test) on a private LAN of
# network namespaces, so that the program's broadcasts never reach the machine's own interfaces:
#   et-app  198.51.100.10  the program (or the tests)
#   et-dev1 198.51.100.20  device stand-in answering the old binary search
#   et-dev2 198.51.100.21  device stand-in answering the JSON search
#   et-dev3 198.51.100.200 device stand-in in another subnet, 198.51.100.128/25 (JSON search): the
#                          program reaches its web page through a temporary address (AdaptersHelper)
# joined by a bridge in et-lan. Needs root (ip netns), mono, Xvfb and the .NET SDK.
# ET_NS=<prefix> gives the namespaces another prefix than et, so that two LANs can stand side by side.
set -euo pipefail
cd "$(dirname "$0")"
ROOT=$PWD
NS=${ET_NS:-et}
RUN=$ROOT/run/$NS
MODE=${1:-start}
PIDS=()

lan_down() {
    for ns in $NS-app $NS-dev1 $NS-dev2 $NS-dev3 $NS-lan; do
        ip netns del "$ns" 2>/dev/null || true
    done
    rm -rf /etc/netns/$NS-app
}

lan_up() {
    lan_down
    ip netns add $NS-lan
    ip -n $NS-lan link add br0 type bridge
    ip -n $NS-lan link set br0 up
    local i=0 spec ns ip
    for spec in "$NS-app 198.51.100.10/24" "$NS-dev1 198.51.100.20/24" "$NS-dev2 198.51.100.21/24" "$NS-dev3 198.51.100.200/25"; do
        read -r ns ip <<< "$spec"
        i=$((i + 1))
        ip netns add "$ns"
        ip -n $NS-lan link add "b$i" type veth peer name eth0 netns "$ns"
        ip -n $NS-lan link set "b$i" master br0 up
        ip -n "$ns" link set lo up
        ip -n "$ns" addr add "$ip" dev eth0
        ip -n "$ns" link set eth0 up
        ip -n "$ns" route add default dev eth0
    done
    # Dns.GetHostAddresses(Dns.GetHostName()) answers the program's LAN address; the devices' names spare
    # `arp -a` (AdaptersHelper.GetARPResult, at every start) a DNS lookup that this LAN cannot answer
    mkdir -p /etc/netns/$NS-app
    printf '127.0.0.1 localhost\n198.51.100.10 %s\n' "$(hostname)" > /etc/netns/$NS-app/hosts
    # `arp -a` lists the program's own address, as on Windows, so a temporary address never takes it
    ip -n $NS-app neigh replace 198.51.100.10 lladdr 02:00:5e:10:00:10 dev eth0 nud permanent
    # no name server on this LAN: `arp -a` (AdaptersHelper.GetARPResult) fails its reverse lookups at once, not after seconds
    printf 'nameserver 127.0.0.1\n' > /etc/netns/$NS-app/resolv.conf
}

devices_up() {
    local device="dotnet $ROOT/stubs/Device/bin/Debug/net10.0/Device.dll"
    rm -rf "$RUN" && mkdir -p "$RUN"
    ip netns exec $NS-dev1 $device --ip 198.51.100.20 --mac 02:00:5E:10:00:20 --name ETH-OLD --search binary \
        --out "$RUN/dev1" > "$RUN/dev1.log" 2>&1 &
    PIDS+=($!)
    ip netns exec $NS-dev2 $device --ip 198.51.100.21 --mac 02:00:5E:10:00:21 --name ETH-JSON --search json \
        --out "$RUN/dev2" > "$RUN/dev2.log" 2>&1 &
    PIDS+=($!)
    ip netns exec $NS-dev3 $device --ip 198.51.100.200 --mask 255.255.255.128 --gateway 198.51.100.129 --mac 02:00:5E:10:00:22 --name ETH-SUBNET \
        --search json --out "$RUN/dev3" > "$RUN/dev3.log" 2>&1 &
    PIDS+=($!)
    sleep 2
}

display_up() {
    if [ -z "${DISPLAY:-}" ]; then
        export DISPLAY=:99
        Xvfb :99 -screen 0 1400x900x24 > /dev/null 2>&1 &
        PIDS+=($!)
        sleep 1
    fi
}

cleanup() {
    for pid in "${PIDS[@]}"; do
        kill "$pid" 2>/dev/null || true
    done
    lan_down
}
trap cleanup EXIT

case "$MODE" in
    start)
        dotnet build 001_EthernetTool/EthernetTool.csproj
        dotnet build stubs/Device/Device.csproj
        lan_up
        devices_up
        display_up
        cd 001_EthernetTool/bin/Debug/net48
        ip netns exec $NS-app env DISPLAY="$DISPLAY" mono EthernetTool.exe
        ;;
    test)
        dotnet build tests/CyroTo.Common.Tests/CyroTo.Common.Tests.csproj
        dotnet build tests/EthernetTool.Tests/EthernetTool.Tests.csproj
        dotnet build stubs/Device/Device.csproj
        packages=$(dotnet nuget locals global-packages --list | sed 's/^global-packages: //')
        mono "$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
            tests/CyroTo.Common.Tests/bin/Debug/net48/CyroTo.Common.Tests.dll
        lan_up
        devices_up
        display_up
        # the program keeps config/ and language/ in the folder it starts in, and xunit works in the tests' folder:
        # a fresh copy of it for each run; no shadow copy, so that Mono finds libiphlpapi.so beside EthernetTool.exe;
        # ET_RUN tells the tests where the stand-ins put what they received
        tests=$ROOT/tests/EthernetTool.Tests/bin/Debug/net48
        rm -rf "$RUN/work" && mkdir -p "$RUN/work" && cp "$tests"/*.{dll,exe,config,so} "$RUN/work" && cd "$RUN/work"
        ip netns exec $NS-app env DISPLAY="$DISPLAY" ET_RUN="$RUN" mono xunit.console.exe EthernetTool.Tests.dll -noshadow
        ;;
    *)
        echo "usage: $0 start|test" >&2
        exit 2
        ;;
esac
