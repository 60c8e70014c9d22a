CREATE TABLE Archive (ID int IDENTITY(1,1) PRIMARY KEY, ArchPath nvarchar(255) NOT NULL)
GO
CREATE TABLE Email (ID nvarchar(32) NOT NULL PRIMARY KEY, ArchID int, ArchIDSrv int, ArchFile nvarchar(255),
    SCL int, SCLNew int, SCLOpr int, SCLChg int, EMLAction int, EMLActionRpt nvarchar(255), JobsDone int,
    JobsFailed int, JobTime datetime, IPType int, IP nvarchar(255), EHLO nvarchar(255), Sender nvarchar(255),
    SubjectHdr nvarchar(255), FromHdr nvarchar(255), ToHdr nvarchar(255), CCHdr nvarchar(255), BCCHdr nvarchar(255),
    Body ntext, Whitelisted bit, Authenticated bit, FinalDecision int, LogPath nvarchar(255), KRptPath nvarchar(255),
    ARplyRpt nvarchar(255))
GO
CREATE TABLE Attachment (ID nvarchar(32) NOT NULL PRIMARY KEY, AttachName nvarchar(255), MediaType nvarchar(255),
    Size int, EmailID nvarchar(32))
GO
CREATE TABLE Recipient (ID nvarchar(32) NOT NULL PRIMARY KEY, RecipAddr nvarchar(255), EmailID nvarchar(32))
GO
CREATE TABLE EmlSender (ID nvarchar(32) NOT NULL PRIMARY KEY, SenderAddr nvarchar(255), EmailID nvarchar(32))
GO
CREATE TABLE Header (ID nvarchar(32) NOT NULL PRIMARY KEY, HdrName nvarchar(255), HdrValue nvarchar(255),
    EmailID nvarchar(32))
GO
CREATE TABLE KRule (ID nvarchar(32) NOT NULL PRIMARY KEY, RuleName nvarchar(255), SCLOpr int, SCLChg int,
    EmailID nvarchar(32))
GO
CREATE TABLE KMatch (ID nvarchar(32) NOT NULL PRIMARY KEY, HdrName nvarchar(255), Expression nvarchar(255),
    Source nvarchar(255), RuleID nvarchar(32))
GO
