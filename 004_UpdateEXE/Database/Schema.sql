-- The four tables frmUpdateExe.FilesUpdate reads and writes.
CREATE TABLE PCMaster (
    PCId int IDENTITY(1,1) PRIMARY KEY,
    PCName nvarchar(256) NOT NULL,
    InstallDate datetime NOT NULL,
    ExeVersion nvarchar(50) NULL
)
GO
CREATE TABLE VersionMaster (
    Version nvarchar(50) NOT NULL,
    SourcePath nvarchar(500) NOT NULL,
    [Date] datetime NOT NULL
)
GO
CREATE TABLE UpdateMaster (
    UpdateId int IDENTITY(1,1) PRIMARY KEY,
    FileName nvarchar(260) NOT NULL,
    UpdateDate datetime NOT NULL
)
GO
CREATE TABLE UpdateStatus (
    PCId int NOT NULL REFERENCES PCMaster (PCId),
    UpdateId int NOT NULL REFERENCES UpdateMaster (UpdateId),
    UpdateStatusDate datetime NOT NULL
)
GO
