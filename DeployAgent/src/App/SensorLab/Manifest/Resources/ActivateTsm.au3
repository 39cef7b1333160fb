; Opens a TwinCAT 2 System Manager configuration from C:\MLG\PLC\Tsm, activates it and restarts TwinCAT in
; run mode. Run as: AutoIt3.exe ActivateTsm.au3 <file.tsm>. Exit code 0 when done, else the step that failed.
If $CmdLine[0] < 1 Then Exit 1
Local $tsm = "C:\MLG\PLC\Tsm\" & $CmdLine[1]
If Not FileExists($tsm) Then Exit 2

Local $pid = Run("C:\TwinCAT\Io\TCatSysManager.exe" " & $tsm & ")
If $pid = 0 Then Exit 3
Local $main = WinWaitActive("[REGEXPTITLE:(?i)" & StringReplace($CmdLine[1], ".", "\.") & "]", "", 120)
If $main = 0 Then Exit 4

; Actions > Activate Configuration, confirm; then confirm the restart in run mode
Send("^+{F4}")
If WinWaitActive("TCatSysManager", "", 30) = 0 Then Exit 5
Send("{ENTER}")
If WinWaitActive("TCatSysManager", "", 60) = 0 Then Exit 6
Send("{ENTER}")
Sleep(10000)

; save the configuration and close the System Manager
WinActivate($main)
Send("^s")
Sleep(2000)
WinClose($main)
If ProcessWaitClose($pid, 60) = 0 Then Exit 7
Exit 0
