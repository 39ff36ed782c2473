CREATE TABLE InitScripts (
  Id integer primary key autoincrement not null,
  ScriptName varchar(100),
  TimeStamp datetime
);
CREATE TABLE DbParameters (
  Id integer primary key autoincrement not null,
  Name varchar(100),
  Value varchar(2048)
);
CREATE INDEX DbParameters_Name ON DbParameters (Name);
CREATE TABLE PdeSync (
  Id integer primary key autoincrement not null,
  Uuid varchar,
  OpMode varchar,
  StartTime datetime,
  StopTime datetime,
  DownloadTime datetime,
  MasterId varchar(100),
  Liuid varchar(200),
  FileName varchar(100),
  IsSyncWithCloud integer,
  IsDeletedOnClient integer,
  IsDeletedOnMaster integer,
  IsMasterDeletionRequested integer,
  PacketSize bigint
);
CREATE INDEX PdeSync_Uuid ON PdeSync (Uuid);
CREATE TABLE BlackboxSync (
  Id integer primary key autoincrement not null,
  Uuid varchar,
  OpMode varchar,
  StartTime datetime,
  StopTime datetime,
  DownloadTime datetime,
  MasterId varchar(100),
  Liuid varchar(200),
  FileName varchar(100),
  IsSyncWithCloud integer,
  IsDeletedOnClient integer,
  IsDeletedOnMaster integer,
  IsMasterDeletionRequested integer,
  PacketSize bigint
);
CREATE INDEX BlackboxSync_Uuid ON BlackboxSync (Uuid);
CREATE TABLE SampleSync (
  Id integer primary key autoincrement not null,
  MasterId varchar(100),
  DownloadTime datetime,
  Liuid varchar(200),
  FileName varchar(100),
  IsSyncWithCloud integer,
  PacketSize bigint
);
CREATE INDEX SampleSync_MasterId ON SampleSync (MasterId);
CREATE TABLE SampleConfigSync (
  Id integer primary key autoincrement not null,
  MasterId varchar(100),
  DownloadTime datetime,
  Liuid varchar(200),
  FileName varchar(100),
  IsSyncWithCloud integer,
  PacketSize bigint
);
CREATE INDEX SampleConfigSync_MasterId ON SampleConfigSync (MasterId);
CREATE TABLE MddbSync (
  Id integer primary key autoincrement not null,
  MasterId varchar(100),
  DownloadTime datetime,
  Liuid varchar(200),
  FileName varchar(100),
  IsSyncWithCloud integer,
  PacketSize bigint
);
CREATE INDEX MddbSync_MasterId ON MddbSync (MasterId);
CREATE TABLE MdeSync (
  Id integer primary key autoincrement not null,
  MasterId varchar(100),
  DownloadTime datetime,
  Liuid varchar(200),
  FileName varchar(100),
  IsSyncWithCloud integer,
  PacketSize bigint
);
CREATE INDEX MdeSync_MasterId ON MdeSync (MasterId);
CREATE TABLE MsbSync (
  Id integer primary key autoincrement not null,
  MsbName varchar(300),
  ExternalFileName varchar(300),
  Regexp varchar(200),
  MsbId varchar,
  MsbType integer,
  TimeStamp datetime,
  Creator varchar(100),
  Version varchar(100)
);
CREATE INDEX MsbSync_MsbName ON MsbSync (MsbName);
CREATE TABLE MsbOperation (
  Id integer primary key autoincrement not null,
  MasterId varchar(100),
  OperationId varchar(100),
  OperationType integer,
  MsbLocalPath varchar(100),
  OperationLocalPath varchar(100),
  Step integer,
  CloudCloudOperationStatus integer
);
CREATE INDEX MsbOperation_MasterId ON MsbOperation (MasterId);
CREATE INDEX MsbOperation_OperationId ON MsbOperation (OperationId);
CREATE TABLE LogSync (
  Id integer primary key autoincrement not null,
  Date datetime,
  OperationId varchar(100),
  LogFileName varchar(300),
  Liuid varchar(100),
  Type integer
);
