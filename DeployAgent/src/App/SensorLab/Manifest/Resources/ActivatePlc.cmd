; TwinCAT PLC Control command file, run as TCatPlcCtrl.exe <project.pro> /show hide /out <log> /cmd <this file>.
; Rebuilds the opened project and makes it the boot project of its run-time system, then starts it.
; %RUNTIME% is replaced by <AmsNetId>:<port> (801 or 811) before the run.
onerror break
query off ok
replace yesall
echo Activating PLC project on run-time %RUNTIME%
project rebuild
online login
online bootproject
online run
online logout
file save
file close
file quit
