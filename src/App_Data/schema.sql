-- Schema of the CTMS database (SQLite stand-in for SQL Server), with the demo data.
-- One table per entity VO (ModuleVO -> Module), string GUID ids.

CREATE TABLE Study (Id TEXT PRIMARY KEY, Name TEXT);
CREATE TABLE Hospital (Id TEXT PRIMARY KEY, StudyId TEXT, SiteId TEXT, Name TEXT);
CREATE TABLE Role (Id TEXT PRIMARY KEY, Name TEXT);
CREATE TABLE RoleUser (Id TEXT PRIMARY KEY, UserId TEXT, StudyId TEXT, RoleId TEXT);

CREATE TABLE QualityConfig (Id TEXT PRIMARY KEY, StudyId TEXT, IsEnabled INTEGER, CheckCycle INTEGER, Remark TEXT);
CREATE TABLE QualityTask (Id TEXT PRIMARY KEY, StudyId TEXT, Name TEXT, HospitalId TEXT, PlanDate DATETIME, Status INTEGER, Remark TEXT);
CREATE TABLE QualityMonitor (Id TEXT PRIMARY KEY, StudyId TEXT, QualityTaskId TEXT, Name TEXT, Content TEXT, Status INTEGER);
CREATE TABLE GCPSubjectVisit (Id TEXT PRIMARY KEY, StudyId TEXT, SubjectId TEXT, VisitId TEXT, VisitName TEXT, VisitDate DATETIME, Status INTEGER, Remark TEXT);
CREATE TABLE RemindConfig (Id TEXT PRIMARY KEY, Flag TEXT, Name TEXT, Title TEXT, Content TEXT, IsEnabled INTEGER);

-- Demo data: two studies; the IAM stand-in's users admin (...5e01) and cra (...5e02)
INSERT INTO Study VALUES ('5a1c0000-0000-4000-8000-000000000001', 'Demo Study A');
INSERT INTO Study VALUES ('5a1c0000-0000-4000-8000-000000000002', 'Demo Study B');
INSERT INTO Hospital VALUES ('40500000-0000-4000-8000-000000000001', '5a1c0000-0000-4000-8000-000000000001', 'site-a1', 'Demo Hospital A1');
INSERT INTO Hospital VALUES ('40500000-0000-4000-8000-000000000002', '5a1c0000-0000-4000-8000-000000000001', 'site-a2', 'Demo Hospital A2');
INSERT INTO Hospital VALUES ('40500000-0000-4000-8000-000000000003', '5a1c0000-0000-4000-8000-000000000002', 'site-b1', 'Demo Hospital B1');
INSERT INTO Role VALUES ('20100000-0000-4000-8000-000000000001', 'PM');
INSERT INTO Role VALUES ('20100000-0000-4000-8000-000000000002', 'CRA');
INSERT INTO RoleUser VALUES ('20200000-0000-4000-8000-000000000001', '0b8f2a8e-4d2c-4f57-9c3e-1a2b3c4d5e01', '5a1c0000-0000-4000-8000-000000000001', '20100000-0000-4000-8000-000000000001');
INSERT INTO RoleUser VALUES ('20200000-0000-4000-8000-000000000002', '0b8f2a8e-4d2c-4f57-9c3e-1a2b3c4d5e01', '5a1c0000-0000-4000-8000-000000000002', '20100000-0000-4000-8000-000000000002');
INSERT INTO RoleUser VALUES ('20200000-0000-4000-8000-000000000003', '0b8f2a8e-4d2c-4f57-9c3e-1a2b3c4d5e02', '5a1c0000-0000-4000-8000-000000000001', '20100000-0000-4000-8000-000000000002');

-- The reminder configs the code names by Flag
INSERT INTO RemindConfig VALUES ('7e300000-0000-4000-8000-000000000001', 'SendEthicsResearcherEmail', '伦理审查通知研究者', '伦理审查结果通知', '您好，项目的伦理审查已有结果，请登录系统查看。', 1);
INSERT INTO RemindConfig VALUES ('7e300000-0000-4000-8000-000000000002', 'SendEthicsClerkEmail', '伦理审查通知秘书', '伦理审查待处理', '您好，有新的伦理审查申请待处理，请登录系统查看。', 1);

CREATE TABLE ImHistory (Id TEXT PRIMARY KEY, FromUserId TEXT, ToUserId TEXT, Content TEXT, MessageType INTEGER, CreateTime DATETIME);

-- Form designer and translations
CREATE TABLE Module (Id TEXT PRIMARY KEY, ParentId TEXT, Name TEXT, Text TEXT, Flag TEXT, SortIndex INTEGER, ReportType INTEGER);
CREATE TABLE ModuleVersion (Id TEXT PRIMARY KEY, ModuleId TEXT, Name TEXT, Remark TEXT, SortIndex INTEGER);
CREATE TABLE FormNav (Id TEXT PRIMARY KEY, VersionId TEXT, ModuleFlag TEXT, ParentId TEXT, Flag TEXT, Name TEXT, TableName TEXT, Level INTEGER, SortIndex INTEGER, IsRepeat INTEGER, IsShowName INTEGER, Prefix TEXT, CreateUserId TEXT);
CREATE TABLE FormItem (Id TEXT PRIMARY KEY, NavId TEXT, Name TEXT, Flag TEXT, TypeId TEXT, DictionaryId TEXT, SortIndex INTEGER);
CREATE TABLE FormItemType (Id TEXT PRIMARY KEY, Name TEXT, Flag TEXT, SortIndex INTEGER);
CREATE TABLE FormItemSystem (Id TEXT PRIMARY KEY, Name TEXT, Flag TEXT, SortIndex INTEGER);
CREATE TABLE FormSearch (Id TEXT PRIMARY KEY, NavId TEXT, Name TEXT, SortIndex INTEGER);
CREATE TABLE FormSearchItem (Id TEXT PRIMARY KEY, SearchId TEXT, ItemId TEXT, Name TEXT, Operator TEXT, SortIndex INTEGER);
CREATE TABLE FormSearchItemCondition (Id TEXT PRIMARY KEY, SearchItemId TEXT, Text TEXT, Value TEXT, SortIndex INTEGER);
CREATE TABLE FormFilter (Id TEXT PRIMARY KEY, NavId TEXT, Name TEXT, SortIndex INTEGER, CreateUserId TEXT);
CREATE TABLE FormFilterCondition (Id TEXT PRIMARY KEY, FilterId TEXT, ItemId TEXT, Operator TEXT, Value TEXT, SortIndex INTEGER);
CREATE TABLE FormSort (Id TEXT PRIMARY KEY, NavId TEXT, Name TEXT, SortIndex INTEGER);
CREATE TABLE FormSortItem (Id TEXT PRIMARY KEY, SortId TEXT, ItemId TEXT, Name TEXT, IsDesc INTEGER, SortIndex INTEGER);
CREATE TABLE FormLayout (Id TEXT PRIMARY KEY, NavId TEXT, Name TEXT, Flag TEXT, SortIndex INTEGER);
CREATE TABLE FormLayoutItem (Id TEXT PRIMARY KEY, LayoutId TEXT, ItemId TEXT, Name TEXT, Width INTEGER, LayoutIndex INTEGER);
CREATE TABLE FormPage (Id TEXT PRIMARY KEY, Name TEXT, Flag TEXT, SortIndex INTEGER);
CREATE TABLE FormPageItem (Id TEXT PRIMARY KEY, PageId TEXT, NavId TEXT, Name TEXT, PageIndex INTEGER);
CREATE TABLE FormView (Id TEXT PRIMARY KEY, Name TEXT, Flag TEXT, SortIndex INTEGER);
CREATE TABLE FormViewItem (Id TEXT PRIMARY KEY, ViewId TEXT, NavId TEXT, Name TEXT, ViewIndex INTEGER);
CREATE TABLE FormDataSet (Id TEXT PRIMARY KEY, NavId TEXT, Name TEXT, SortIndex INTEGER);
CREATE TABLE FormDataSetFilter (Id TEXT PRIMARY KEY, DataSetId TEXT, ItemId TEXT, Operator TEXT, Value TEXT);
CREATE TABLE FormGrid (Id TEXT PRIMARY KEY, NavId TEXT, Name TEXT, Flag TEXT, SortIndex INTEGER, CreateUserId TEXT);
CREATE TABLE FormGridItem (Id TEXT PRIMARY KEY, GridId TEXT, ItemId TEXT, Name TEXT, Width INTEGER, SortIndex INTEGER);
CREATE TABLE FormGridItemButton (Id TEXT PRIMARY KEY, GridItemId TEXT, ButtonId TEXT, Name TEXT, SortIndex INTEGER);
CREATE TABLE FormGridItemButtonMap (Id TEXT PRIMARY KEY, ItemButtonId TEXT, Name TEXT, FromItemId TEXT, ToItemId TEXT);
CREATE TABLE Button (Id TEXT PRIMARY KEY, Name TEXT, Flag TEXT, Icon TEXT, SortIndex INTEGER);
CREATE TABLE ItemDictionary (Id TEXT PRIMARY KEY, Name TEXT, Flag TEXT);
CREATE TABLE ItemDictionaryEntry (Id TEXT PRIMARY KEY, DictionaryId TEXT, Name TEXT, Value TEXT, SortIndex INTEGER);
CREATE TABLE Autocode (Id TEXT PRIMARY KEY, Name TEXT, Flag TEXT, Prefix TEXT, Digits INTEGER, CurrentValue INTEGER);
CREATE TABLE Translate (Id TEXT PRIMARY KEY, ObjectId TEXT, Language TEXT, Name TEXT, UNIQUE (ObjectId, Language));
-- The system fields every form has (GetFormOrSystemField lists them after the form's own)
INSERT INTO FormItemSystem VALUES ('f5150000-0000-4000-8000-000000000001', '创建人', 'CreateUserId', 1);
INSERT INTO FormItemSystem VALUES ('f5150000-0000-4000-8000-000000000002', '创建时间', 'CreateTime', 2);
INSERT INTO FormItemSystem VALUES ('f5150000-0000-4000-8000-000000000003', '修改人', 'UpdateUserId', 3);
INSERT INTO FormItemSystem VALUES ('f5150000-0000-4000-8000-000000000004', '修改时间', 'UpdateTime', 4);
INSERT INTO FormItemSystem VALUES ('f5150000-0000-4000-8000-000000000005', '研究中心', 'HospitalId', 5);

-- progress, milestones, tasks, study history
ALTER TABLE Study ADD COLUMN Code TEXT;
ALTER TABLE Study ADD COLUMN Department TEXT;
ALTER TABLE Study ADD COLUMN Status INTEGER DEFAULT 0;
ALTER TABLE Study ADD COLUMN Stage INTEGER DEFAULT 0;
CREATE TABLE ProgressTemplate (Id TEXT PRIMARY KEY, Name TEXT, Stage INTEGER, Remark TEXT, CreateUserId TEXT);
CREATE TABLE Progress (Id TEXT PRIMARY KEY, StudyId TEXT, ProgressTemplateId TEXT, ParentId TEXT, MainId TEXT, Name TEXT, Stage INTEGER, Flag TEXT, Days INTEGER, IsDynamic INTEGER, SortIndex INTEGER, NodeType TEXT, ChildId TEXT, X REAL, Y REAL, Width REAL, Height REAL);
CREATE TABLE FlowChart (Id TEXT PRIMARY KEY, StudyId TEXT, Stage INTEGER, ProgressId TEXT, Name TEXT, Step INTEGER, SortIndex INTEGER, PrevIds TEXT, NextIds TEXT);
CREATE TABLE ProgressRunning (Id TEXT PRIMARY KEY, StudyId TEXT, Status INTEGER, StartTime DATETIME, DueDate DATETIME, FinishTime DATETIME);
CREATE TABLE ProgressRunningHistory (Id TEXT PRIMARY KEY, StudyId TEXT, ProgressId TEXT, Action TEXT, FromStatus INTEGER, ToStatus INTEGER, UserId TEXT, UserName TEXT, Remark TEXT, CreateTime DATETIME);
CREATE TABLE ProgressRecord (Id TEXT PRIMARY KEY, StudyId TEXT, ProgressId TEXT, Content TEXT, UserId TEXT, UserName TEXT, CreateTime DATETIME);
CREATE TABLE ProgressRole (Id TEXT PRIMARY KEY, StudyId TEXT, RoleId TEXT, ProgressIds TEXT);
CREATE TABLE ProgressEvent (Id TEXT PRIMARY KEY, StudyId TEXT, ProgressId TEXT, Name TEXT, EventDate DATETIME, Remark TEXT);
CREATE TABLE ProgressRemind (Id TEXT PRIMARY KEY, StudyId TEXT, ProgressTemplateId TEXT, Stage INTEGER, ProgressId TEXT, Name TEXT, Days INTEGER, Content TEXT);
CREATE TABLE ProgressConfig (Id TEXT PRIMARY KEY, StudyId TEXT, ProgressId TEXT, Flag TEXT, Value TEXT);
CREATE TABLE ProgressSwitch (Id TEXT PRIMARY KEY, StudyId TEXT, IsDebug INTEGER, IsRemind INTEGER, IsTask INTEGER);
CREATE TABLE ProgressDebugLog (Id TEXT PRIMARY KEY, StudyId TEXT, ProgressId TEXT, ProgressName TEXT, UserId TEXT, UserName TEXT, Content TEXT, ItemIds TEXT, CreateTime DATETIME);
CREATE TABLE ProgressDebugLogItem (Id TEXT PRIMARY KEY, StudyId TEXT, Name TEXT, Value TEXT);
CREATE TABLE DynamicProgress (Id TEXT PRIMARY KEY, StudyId TEXT, DynamicId TEXT, DataId TEXT, Name TEXT, CreateTime DATETIME);
CREATE TABLE StudyStatusLog (Id TEXT PRIMARY KEY, StudyId TEXT, Status INTEGER, Remark TEXT, UserId TEXT, CreateTime DATETIME);
CREATE TABLE StudyFileCategory (Id TEXT PRIMARY KEY, StudyId TEXT, ProgressId TEXT, Name TEXT, NodeId TEXT);
CREATE TABLE MilepostEvent (Id TEXT PRIMARY KEY, StudyId TEXT, Name TEXT, EventDate DATETIME, Status INTEGER, Remark TEXT);
CREATE TABLE Task (Id TEXT PRIMARY KEY, StudyId TEXT, ProgressId TEXT, RoleId TEXT, Name TEXT, DueDate DATETIME, Status INTEGER, AdmitUserId TEXT, AdmitTime DATETIME, CreateTime DATETIME, IsDeleted INTEGER);
CREATE TABLE TaskRemind (Id TEXT PRIMARY KEY, RemindId TEXT, StudyId TEXT, ProgressId TEXT, UserId TEXT, Title TEXT, Content TEXT, IsRead INTEGER, CreateTime DATETIME, IsDeleted INTEGER);
CREATE TABLE StudyHistory (Id TEXT PRIMARY KEY, StudyId TEXT, Code TEXT, Name TEXT, Department TEXT, Status INTEGER, Stage INTEGER, UserName TEXT, UserId TEXT, RoleId TEXT, StartDate DATETIME);
UPDATE Study SET Code = 'DSA-001', Department = 'Oncology', Status = 1, Stage = 20 WHERE Id = '5a1c0000-0000-4000-8000-000000000001';
UPDATE Study SET Code = 'DSB-002', Department = 'Cardiology', Status = 0, Stage = 10 WHERE Id = '5a1c0000-0000-4000-8000-000000000002';
INSERT INTO StudyHistory VALUES ('57d00000-0000-4000-8000-000000000001', '', 'HIS-101', 'History Study 101', 'Oncology', 3, 30, 'admin', '0b8f2a8e-4d2c-4f57-9c3e-1a2b3c4d5e01', '20100000-0000-4000-8000-000000000001', '2019-03-01');
INSERT INTO StudyHistory VALUES ('57d00000-0000-4000-8000-000000000002', '', 'HIS-102', 'History Study 102', 'Neurology', 1, 20, 'cra', '0b8f2a8e-4d2c-4f57-9c3e-1a2b3c4d5e02', '20100000-0000-4000-8000-000000000002', '2020-06-15');
INSERT INTO StudyHistory VALUES ('57d00000-0000-4000-8000-000000000003', '', 'HIS-102', 'History Study 102', '', 1, 20, 'pi', '', '', '2020-06-15');

-- Flows, roles and powers
CREATE TABLE FlowRemind (Id TEXT PRIMARY KEY, StudyId TEXT, CategoryId TEXT, IsRemind INTEGER, RemindDays INTEGER, Content TEXT);
CREATE TABLE FlowCategory (Id TEXT PRIMARY KEY, StudyId TEXT, Name TEXT, SortIndex INTEGER, IsDeleted INTEGER);
CREATE TABLE FlowConfig (Id TEXT PRIMARY KEY, StudyId TEXT, CategoryId TEXT, Name TEXT, IsAuto INTEGER, FlowDivide INTEGER, Remark TEXT);
CREATE TABLE FlowConfigNode (Id TEXT PRIMARY KEY, TemplateId TEXT, Name TEXT, SortIndex INTEGER, CreateUserId TEXT);
CREATE TABLE FlowConfigNodeUser (Id TEXT PRIMARY KEY, NodeId TEXT, UserId TEXT, UserName TEXT, SortIndex INTEGER);
CREATE TABLE Flow (Id TEXT PRIMARY KEY, StudyId TEXT, ReportId TEXT, TemplateId TEXT, CategoryId TEXT, Name TEXT, Status INTEGER, CurrentNodeId TEXT, CreateUserId TEXT, CreateUserName TEXT, CreateTime DATETIME);
CREATE TABLE FlowNode (Id TEXT PRIMARY KEY, FlowId TEXT, Name TEXT, SortIndex INTEGER, Status INTEGER);
CREATE TABLE FlowNodeUser (Id TEXT PRIMARY KEY, FlowId TEXT, NodeId TEXT, UserId TEXT, UserName TEXT, Status INTEGER, Describe TEXT, File TEXT, UpdateTime DATETIME);
CREATE TABLE FlowLog (Id TEXT PRIMARY KEY, FlowId TEXT, ReportId TEXT, NodeId TEXT, UserId TEXT, UserName TEXT, Action TEXT, Describe TEXT, File TEXT, CreateTime DATETIME);
ALTER TABLE Role ADD COLUMN StudyId TEXT;
ALTER TABLE Role ADD COLUMN TenantId TEXT;
ALTER TABLE Role ADD COLUMN Remark TEXT;
CREATE TABLE RolePower (Id TEXT PRIMARY KEY, RoleId TEXT, PowerId TEXT);
CREATE TABLE RoleFileCatalog (Id TEXT PRIMARY KEY, RoleId TEXT, FileCatalogId TEXT);
CREATE TABLE PowerNode (Id TEXT PRIMARY KEY, ParentId TEXT, Name TEXT, Url TEXT, Icon TEXT, SortIndex INTEGER, IsMenu INTEGER);
CREATE TABLE ActionHistory (Id TEXT PRIMARY KEY, StudyId TEXT, UserId TEXT, UserName TEXT, Name TEXT, Url TEXT, Parameter TEXT, CreateTime DATETIME);

-- ethics review, meetings, appointments, customizations
CREATE TABLE EthicConfig (Id TEXT PRIMARY KEY, Name TEXT, IsOpen INTEGER, Remark TEXT, CreateTime DATETIME);
CREATE TABLE EthicConfigNode (Id TEXT PRIMARY KEY, EthicConfigId TEXT, Name TEXT, SortIndex INTEGER, IsMeeting INTEGER, Remark TEXT);
CREATE TABLE EthicConfigOperate (Id TEXT PRIMARY KEY, EthicConfigNodeId TEXT, Name TEXT, NextNodeId TEXT, SortIndex INTEGER);
CREATE TABLE EthicFlow (Id TEXT PRIMARY KEY, StudyId TEXT, EthicConfigId TEXT, Name TEXT, Status INTEGER, CreateUserId TEXT, CreateTime DATETIME);
CREATE TABLE EthicFlowNode (Id TEXT PRIMARY KEY, EthicFlowId TEXT, EthicConfigNodeId TEXT, Name TEXT, Status INTEGER, PrevNodeId TEXT, Remark TEXT, UserId TEXT, CreateTime DATETIME, FinishTime DATETIME);
CREATE TABLE EthicProgress (Id TEXT PRIMARY KEY, StudyId TEXT, EthicFlowId TEXT, EthicConfigId TEXT, Name TEXT, StartDate DATETIME, PassDate DATETIME, SuperviseDate DATETIME, Remark TEXT);
CREATE TABLE EthicMeetingInfo (Id TEXT PRIMARY KEY, EthicFlowNodeId TEXT, StudyId TEXT, MeetingType TEXT, Content TEXT, UserId TEXT, CreateTime DATETIME);
CREATE TABLE EthicFinish (Id TEXT PRIMARY KEY, EthicProgressId TEXT, EthicFlowNodeId TEXT, Decision TEXT, Opinion TEXT, UserId TEXT, CreateTime DATETIME);
CREATE TABLE Meeting (Id TEXT PRIMARY KEY, Name TEXT, MeetingTime DATETIME, Address TEXT, Status INTEGER, Remark TEXT, CreateUserId TEXT, CreateTime DATETIME);
CREATE TABLE MeetingUser (Id TEXT PRIMARY KEY, MeetingId TEXT, UserId TEXT, IsHost INTEGER, IsSignin INTEGER, SigninTime DATETIME);
CREATE TABLE MeetingEthic (Id TEXT PRIMARY KEY, MeetingId TEXT, EthicId TEXT, EthicFlowNodeId TEXT, Mode INTEGER, Presiding TEXT, Consultant TEXT, VoteCode TEXT, Answers TEXT, Discuss TEXT, Report TEXT, ReviewDecisions TEXT, Voting TEXT, ReporterName TEXT);
CREATE TABLE EthicMeetingVote (Id TEXT PRIMARY KEY, MeetingId TEXT, EthicId TEXT, UserId TEXT, Result INTEGER, Comment TEXT, CreateTime DATETIME);
INSERT INTO RemindConfig (Id, Flag, Name, Title, Content, IsEnabled) VALUES ('7e300000-0000-4000-8000-000000000101', 'SendMeetingRemindEmail', '伦理会提醒', '伦理会提醒：{MeetingName}', '您好，伦理会 {MeetingName} 将于 {MeetingTime} 在 {Address} 召开，请准时参加。', 1);
INSERT INTO RemindConfig (Id, Flag, Name, Title, Content, IsEnabled) VALUES ('7e300000-0000-4000-8000-000000000102', 'SendAppointmentRemindEmail', '预约提醒', '预约提醒：{AppointDate}', '您好，您预约了 {AppointDate} {PointTime} 的医师门诊，请按时前往。', 1);
CREATE TABLE AppointmentConfig (Id TEXT PRIMARY KEY, RoleId TEXT, Name TEXT, LimitNum INTEGER, Weekdays TEXT, DaysAhead INTEGER, Remark TEXT);
CREATE TABLE AppointmentMain (Id TEXT PRIMARY KEY, AppointmentConfigId TEXT, Year INTEGER, Month INTEGER, Day INTEGER, AppointDate DATETIME, PointTime INTEGER, LimitNum INTEGER);
CREATE TABLE AppointmentItem (Id TEXT PRIMARY KEY, AppointmentMainId TEXT, UserId TEXT, StudyId TEXT, NodeId TEXT, Status INTEGER, Remark TEXT, CreateTime DATETIME, RemindTime DATETIME);
CREATE TABLE StudyReferee (Id TEXT PRIMARY KEY, StudyId TEXT, NodeId TEXT, UserIds TEXT, Title TEXT, Content TEXT, SendTime DATETIME);
CREATE TABLE StudyFileMap (Id TEXT PRIMARY KEY, StudyId TEXT, Name TEXT, MapJson TEXT);
CREATE TABLE StudySignConfig (Id TEXT PRIMARY KEY, Name TEXT);
INSERT INTO StudySignConfig VALUES ('EthicApproval', 'Ethics approval');
INSERT INTO StudySignConfig VALUES ('MeetingRecord', 'Meeting record');
INSERT INTO Role (Id, Name) VALUES ('20100000-0000-4000-8000-000000000101', 'Referee');
INSERT INTO RoleUser (Id, UserId, StudyId, RoleId) VALUES ('20200000-0000-4000-8000-000000000101', '0b8f2a8e-4d2c-4f57-9c3e-1a2b3c4d5e01', NULL, '20100000-0000-4000-8000-000000000101');
INSERT INTO RoleUser (Id, UserId, StudyId, RoleId) VALUES ('20200000-0000-4000-8000-000000000102', '0b8f2a8e-4d2c-4f57-9c3e-1a2b3c4d5e02', NULL, '20100000-0000-4000-8000-000000000101');
INSERT INTO RoleUser (Id, UserId, StudyId, RoleId) VALUES ('20200000-0000-4000-8000-000000000103', '0b8f2a8e-4d2c-4f57-9c3e-1a2b3c4d5e03', NULL, '20100000-0000-4000-8000-000000000101');
INSERT INTO RemindConfig (Id, Flag, Name, Title, Content, IsEnabled) VALUES ('7e300000-0000-4000-8000-000000000103', 'SendEthicsEmail', '伦理审查通知', '{StudyName}：{EthicName}', '{EthicName} 当前节点 {NodeName}，审查决定 {Decision}。', 1);
INSERT INTO RemindConfig (Id, Flag, Name, Title, Content, IsEnabled) VALUES ('7e300000-0000-4000-8000-000000000104', 'SendEthicsStartingEmail', '启动会通知', '{StudyName} 启动会', '{UserName}：{StudyName} 启动会将于 {MeetingTime} 在 {Address} 召开。', 1);
INSERT INTO RemindConfig (Id, Flag, Name, Title, Content, IsEnabled) VALUES ('7e300000-0000-4000-8000-000000000105', 'SendEthicsClosingEmail', '关闭会通知', '{StudyName} 关闭会', '{UserName}：{StudyName} 关闭会将于 {MeetingTime} 在 {Address} 召开。', 1);
INSERT INTO RemindConfig (Id, Flag, Name, Title, Content, IsEnabled) VALUES ('7e300000-0000-4000-8000-000000000106', 'SendStudyEmail', '项目流程通知', '{StudyName}：{FlowName}', '您发起的 {FlowName} 已到节点 {NodeName}。', 1);
INSERT INTO RemindConfig (Id, Flag, Name, Title, Content, IsEnabled) VALUES ('7e300000-0000-4000-8000-000000000107', 'SendStudyRefereeEmail', '评审邀请', '{StudyName} 评审邀请', '您被选为 {StudyName} 的评审员，请登录系统评审。', 1);

-- Running forms: triggers, directory templates, reports, exports, synced accounts
CREATE TABLE FormTrigger (Id TEXT PRIMARY KEY, StudyId TEXT, NavId TEXT, Name TEXT, IsEnabled INTEGER, Remark TEXT);
CREATE TABLE FormTriggerStep (Id TEXT PRIMARY KEY, TriggerId TEXT, ItemId TEXT, Operator TEXT, Value TEXT, Logic TEXT, SortIndex INTEGER);
CREATE TABLE FormTriggerAction (Id TEXT PRIMARY KEY, TriggerId TEXT, Name TEXT, ActionType TEXT, TargetItemId TEXT, SortIndex INTEGER);
CREATE TABLE FormTriggerActionParam (Id TEXT PRIMARY KEY, ActionId TEXT, Name TEXT, Value TEXT, SortIndex INTEGER);
CREATE TABLE DirTemplate (Id TEXT PRIMARY KEY, Name TEXT, Remark TEXT, IsDeleted INTEGER);
CREATE TABLE DirTemplateEntry (Id TEXT PRIMARY KEY, TplId TEXT, ParentId TEXT, Name TEXT, SortIndex INTEGER, IsDeleted INTEGER);
CREATE TABLE DirTemplateEntryRule (Id TEXT PRIMARY KEY, EntryId TEXT, Name TEXT, FileType TEXT, IsRequired INTEGER, IsDeleted INTEGER);
CREATE TABLE DirTemplateRef (Id TEXT PRIMARY KEY, TplId TEXT, RefTplId TEXT, Name TEXT, IsDeleted INTEGER);
CREATE TABLE ReportRemark (Id TEXT PRIMARY KEY, StudyId TEXT, ReportId TEXT, NavId TEXT, ItemId TEXT, Content TEXT, IsQuery INTEGER, CreateUserId TEXT, CreateUserName TEXT, CreateTime DATETIME);
CREATE TABLE ReportDownloadProgress (Id TEXT PRIMARY KEY, StudyId TEXT, Name TEXT, Api TEXT, State TEXT, FileName TEXT, FilePath TEXT, CreateTime DATETIME);
CREATE TABLE ReportDownloadTemplate (Id TEXT PRIMARY KEY, Name TEXT, Flag TEXT, ModuleId TEXT, FileType TEXT);
CREATE TABLE AccountUser (Id TEXT PRIMARY KEY, UserName TEXT, Name TEXT, Email TEXT, Phone TEXT, SiteId TEXT, SyncTime DATETIME);

-- drop-down lists, system callbacks, IGCP
CREATE TABLE SystemConfig (Id TEXT PRIMARY KEY, Name TEXT, SystemName TEXT, Logo TEXT, Copyright TEXT, IsEnabled INTEGER);
INSERT INTO SystemConfig (Id, Name, SystemName, Logo, Copyright, IsEnabled) VALUES ('1', 'Default', 'Ixralia CTMS', '/Content/logo.png', 'Ixralia', 1), ('2', 'Demo', 'Ixralia CTMS Demo', '/Content/logo-demo.png', 'Ixralia', 0);
ALTER TABLE Study ADD COLUMN IsDeleted INTEGER DEFAULT 0;
INSERT INTO Study (Id, Name) VALUES ('5a1c0000-0000-4000-8000-000000000003', 'Demo Study C');
CREATE TABLE VisitVersion (Id TEXT PRIMARY KEY, StudyId TEXT, Name TEXT, SortIndex INTEGER);
CREATE TABLE Area (Id TEXT PRIMARY KEY, ParentId TEXT, Name TEXT, SortIndex INTEGER);
CREATE TABLE StepType (Id TEXT PRIMARY KEY, Name TEXT, FType INTEGER, SortIndex INTEGER);
CREATE TABLE ValueType (Id TEXT PRIMARY KEY, Name TEXT, SortIndex INTEGER);
CREATE TABLE [Function] (Id TEXT PRIMARY KEY, Name TEXT, IsAction INTEGER, SortIndex INTEGER);
CREATE TABLE CustomFunction (Id TEXT PRIMARY KEY, Name TEXT, SortIndex INTEGER);
INSERT INTO VisitVersion (Id, StudyId, Name, SortIndex) VALUES ('vv-a1', '5a1c0000-0000-4000-8000-000000000001', 'Protocol v1.0', 1), ('vv-a2', '5a1c0000-0000-4000-8000-000000000001', 'Protocol v2.0', 2);
INSERT INTO Area (Id, ParentId, Name, SortIndex) VALUES ('area-bj', '', '北京', 1), ('area-bj-hd', 'area-bj', '海淀区', 1), ('area-sh', '', '上海', 2), ('area-sh-pd', 'area-sh', '浦东新区', 1);
INSERT INTO StepType (Id, Name, FType, SortIndex) VALUES ('st-screen', '筛选', 1, 1), ('st-visit', '随访', 1, 2), ('st-end', '结束', 2, 1);
INSERT INTO ValueType (Id, Name, SortIndex) VALUES ('vt-text', '文本', 1), ('vt-number', '数值', 2), ('vt-date', '日期', 3);
INSERT INTO [Function] (Id, Name, IsAction, SortIndex) VALUES ('fn-range', 'Range', 0, 1), ('fn-required', 'Required', 0, 2), ('fn-alert', 'SendAlert', 1, 1);
INSERT INTO CustomFunction (Id, Name, SortIndex) VALUES ('cf-bmi', 'BMI', 1), ('cf-age', 'AgeAtVisit', 2);
