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
INSERT INTO RemindConfig VALUES ('7e300000-0000-4000-8000-000000000101', 'SendMeetingRemindEmail', '伦理会提醒', '伦理会提醒：{MeetingName}', '您好，伦理会 {MeetingName} 将于 {MeetingTime} 在 {Address} 召开，请准时参加。', 1);
INSERT INTO RemindConfig VALUES ('7e300000-0000-4000-8000-000000000102', 'SendAppointmentRemindEmail', '预约提醒', '预约提醒：{AppointDate}', '您好，您预约了 {AppointDate} {PointTime} 的医师门诊，请按时前往。', 1);
CREATE TABLE AppointmentConfig (Id TEXT PRIMARY KEY, RoleId TEXT, Name TEXT, LimitNum INTEGER, Weekdays TEXT, DaysAhead INTEGER, Remark TEXT);
CREATE TABLE AppointmentMain (Id TEXT PRIMARY KEY, AppointmentConfigId TEXT, Year INTEGER, Month INTEGER, Day INTEGER, AppointDate DATETIME, PointTime INTEGER, LimitNum INTEGER);
CREATE TABLE AppointmentItem (Id TEXT PRIMARY KEY, AppointmentMainId TEXT, UserId TEXT, StudyId TEXT, NodeId TEXT, Status INTEGER, Remark TEXT, CreateTime DATETIME, RemindTime DATETIME);
CREATE TABLE StudyReferee (Id TEXT PRIMARY KEY, StudyId TEXT, NodeId TEXT, UserIds TEXT, Title TEXT, Content TEXT, SendTime DATETIME);
CREATE TABLE StudyFileMap (Id TEXT PRIMARY KEY, StudyId TEXT, Name TEXT, MapJson TEXT);
CREATE TABLE StudySignConfig (Id TEXT PRIMARY KEY, Name TEXT);
INSERT INTO StudySignConfig VALUES ('EthicApproval', 'Ethics approval');
INSERT INTO StudySignConfig VALUES ('MeetingRecord', 'Meeting record');
INSERT INTO Role VALUES ('20100000-0000-4000-8000-000000000101', 'Referee');
INSERT INTO RoleUser VALUES ('20200000-0000-4000-8000-000000000101', '0b8f2a8e-4d2c-4f57-9c3e-1a2b3c4d5e01', NULL, '20100000-0000-4000-8000-000000000101');
INSERT INTO RoleUser VALUES ('20200000-0000-4000-8000-000000000102', '0b8f2a8e-4d2c-4f57-9c3e-1a2b3c4d5e02', NULL, '20100000-0000-4000-8000-000000000101');
INSERT INTO RoleUser VALUES ('20200000-0000-4000-8000-000000000103', '0b8f2a8e-4d2c-4f57-9c3e-1a2b3c4d5e03', NULL, '20100000-0000-4000-8000-000000000101');
INSERT INTO RemindConfig VALUES ('7e300000-0000-4000-8000-000000000103', 'SendEthicsEmail', '伦理审查通知', '{StudyName}：{EthicName}', '{EthicName} 当前节点 {NodeName}，审查决定 {Decision}。', 1);
INSERT INTO RemindConfig VALUES ('7e300000-0000-4000-8000-000000000104', 'SendEthicsStartingEmail', '启动会通知', '{StudyName} 启动会', '{UserName}：{StudyName} 启动会将于 {MeetingTime} 在 {Address} 召开。', 1);
INSERT INTO RemindConfig VALUES ('7e300000-0000-4000-8000-000000000105', 'SendEthicsClosingEmail', '关闭会通知', '{StudyName} 关闭会', '{UserName}：{StudyName} 关闭会将于 {MeetingTime} 在 {Address} 召开。', 1);
INSERT INTO RemindConfig VALUES ('7e300000-0000-4000-8000-000000000106', 'SendStudyEmail', '项目流程通知', '{StudyName}：{FlowName}', '您发起的 {FlowName} 已到节点 {NodeName}。', 1);
INSERT INTO RemindConfig VALUES ('7e300000-0000-4000-8000-000000000107', 'SendStudyRefereeEmail', '评审邀请', '{StudyName} 评审邀请', '您被选为 {StudyName} 的评审员，请登录系统评审。', 1);
