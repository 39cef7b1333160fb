-- Backs MLGDB up to Backup\MLGDB.bak of the installation before an update changes it.
BACKUP DATABASE [MLGDB] TO DISK = N'$(InstallFolder)\Backup\MLGDB.bak' WITH INIT, NAME = N'MLGDB before update'
GO
