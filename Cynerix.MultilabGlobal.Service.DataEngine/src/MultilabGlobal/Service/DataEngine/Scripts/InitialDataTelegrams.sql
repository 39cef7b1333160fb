-- The telegram and register sets of the first settings version, with one telegram: the heat
-- number as 8 ASCII characters (the default format of HeatNumberBlock).
USE [MLGDB]
GO
INSERT INTO TelegramSet (CreateDt) VALUES (GETDATE())
INSERT INTO RegisterSet (CreateDt) VALUES (GETDATE())
INSERT INTO Telegram (TelegramSetId, Name, TelegramString)
VALUES (1, N'Heat number', N'<Telegram><Name>Heat number</Name><Blocks><HeatNumberBlock /></Blocks></Telegram>')
GO
