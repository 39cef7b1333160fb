; Sets the TwinCAT system properties of an instrument, without touching the PLC run-times (ActivatePlc sets
; their boot projects later): TwinCAT starts in run mode (ADS state 5) when Windows boots.
; Run as AutoIt3.exe <this file>; exit code 0 when done.
#RequireAdmin
If RegWrite("HKEY_LOCAL_MACHINE\SOFTWARE\Beckhoff\TwinCAT\System", "SysStartupState", "REG_DWORD", 5) = 0 Then Exit 1
Exit 0
