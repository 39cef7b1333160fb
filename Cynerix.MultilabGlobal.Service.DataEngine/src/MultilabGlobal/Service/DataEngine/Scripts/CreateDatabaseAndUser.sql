-- Creates the MLGDB database with its files in the Data folder of the installation, and the
-- login and user the service connects with (DataManager: mlgdb_user).
USE [master]
GO
IF DB_ID(N'MLGDB') IS NULL
    CREATE DATABASE [MLGDB]
    ON PRIMARY (NAME = N'MLGDB', FILENAME = N'$(InstallFolder)\Data\MLGDB.mdf')
    LOG ON (NAME = N'MLGDB_log', FILENAME = N'$(InstallFolder)\Data\MLGDB_log.ldf')
GO
IF SUSER_ID(N'mlgdb_user') IS NULL
    CREATE LOGIN [mlgdb_user] WITH PASSWORD = N'<DEFAULT_DB_PASSWORD>', DEFAULT_DATABASE = [MLGDB], CHECK_POLICY = OFF
GO
USE [MLGDB]
GO
IF USER_ID(N'mlgdb_user') IS NULL
    CREATE USER [mlgdb_user] FOR LOGIN [mlgdb_user]
GO
ALTER ROLE [db_owner] ADD MEMBER [mlgdb_user]
GO
