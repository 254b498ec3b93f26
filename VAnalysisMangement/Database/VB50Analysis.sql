-- 本地数据库 Database\VB50Analysis.db 的建库脚本：文件不存在时由 SqlData 按本文本建库，
-- 之后 App.OnStartup 的补丁(DBAccess.UpdateSoftData_*)建报告类型表、医院信息表、唯一索引，
-- 并从 Database\temp.db 拷贝参考值与临床意义。
-- 用 GetString 读的列存 TEXT，不为 NULL(默认 '')。

-- 系统信息：Type 1 性别，3 样本类型，4 送检者，5 检验者，6 审核者，7 诊断提示，8 检验备注，
-- 9 送检时间(分钟)，11 语言(只在中文表)，13 单位，14 年龄单位(0 年 1 月 2 天)，
-- 15/16 旧版报告显示类型/纸张(补丁 1.4.36_1 读取)。列表按 ProjectDesc(按钮文字)读写。
CREATE TABLE t_Sys_Information (Type INTEGER, ItemName TEXT NOT NULL DEFAULT '', ProjectDesc TEXT NOT NULL DEFAULT '', IsSelected INTEGER DEFAULT 0);
CREATE TABLE t_Sys_Information_En (Type INTEGER, ItemName TEXT NOT NULL DEFAULT '', ProjectDesc TEXT NOT NULL DEFAULT '', IsSelected INTEGER DEFAULT 0);

INSERT INTO t_Sys_Information (Type, ItemName, ProjectDesc, IsSelected) VALUES
 (1, '雄性', '宠物性别', 0), (1, '雌性', '宠物性别', 0), (1, '中性', '宠物性别', 0),
 (3, '全血', '样本类型', 0), (3, '血清', '样本类型', 0), (3, '血浆', '样本类型', 0),
 (4, '医生', '送检者', 0), (5, '检验员', '检验者', 0), (6, '审核员', '审核者', 0),
 (7, '正常', '诊断提示', 0), (8, '无', '检验备注', 0),
 (9, '0', '送检时间', 0),
 (11, '中文', '语言', 1), (11, '英文', '语言', 0),
 (13, '国际单位', '单位', 1), (13, '英制单位', '单位', 0),
 (14, '0', 'AgeUnit', 0), (15, '0', 'ResultShowType', 0), (16, '3', 'PaperSize', 0);

INSERT INTO t_Sys_Information_En (Type, ItemName, ProjectDesc, IsSelected) VALUES
 (1, 'Male', 'Gender', 0), (1, 'Female', 'Gender', 0), (1, 'Neuter', 'Gender', 0),
 (3, 'Whole blood', 'SampleType', 0), (3, 'Serum', 'SampleType', 0), (3, 'Plasma', 'SampleType', 0),
 (4, 'Doctor', 'Submitter', 0), (5, 'Technician', 'Operator', 0), (6, 'Reviewer', 'Reviewer', 0),
 (7, 'Normal', 'Diagnosis', 0), (8, 'None', 'Remarks', 0),
 (9, '0', 'Submittime', 0),
 (13, '国际单位', 'Unit', 1), (13, '英制单位', 'Unit', 0),
 (14, '0', 'AgeUnit', 0), (15, '0', 'ResultShowType', 0), (16, '3', 'PaperSize', 0);

-- 物种(补丁 1.4.38_1 按 DBAccess.DicSpecies 重写)
CREATE TABLE t_pettype (pettypename TEXT NOT NULL DEFAULT '', pettypename_En TEXT NOT NULL DEFAULT '');
INSERT INTO t_pettype (pettypename, pettypename_En) VALUES
 ('狗', 'Dog'), ('猫', 'Cat'), ('兔子', 'Rabbit'), ('老鼠', 'Mouse'), ('猴子', 'Monkey'), ('牛', 'Ox'),
 ('绵羊', 'Sheep'), ('山羊', 'Goat'), ('奶牛', 'Cow'), ('马', 'Horse'), ('猪', 'Pig'), ('大象', 'Elephant'),
 ('骆驼', 'Camel'), ('爱琴鸟', 'Lovebird'), ('松鼠', 'Squirrel'), ('短吻鳄', 'Alligator'), ('雪貂', 'Ferret'),
 ('大熊猫', 'Panda'), ('老鹰', 'Falcon');

-- 记住密码的登录用户
CREATE TABLE t_User (UserName TEXT PRIMARY KEY, Passpwd TEXT NOT NULL DEFAULT '');

-- 检验记录与检验项目，时间列为 yyyyMMddHHmmss 文本；
-- 唯一索引 checkresult_unique(CheckDateTime,MachineId)、checkitems_unique(Resultid,TName,MachineID) 由补丁 1.4.18 建
CREATE TABLE t_CheckResult (CheckDateTime TEXT NOT NULL DEFAULT '', PanelId TEXT DEFAULT '', Panellot TEXT DEFAULT '', PanelIndex TEXT DEFAULT '',
 Errcode TEXT DEFAULT '', VersionSoft TEXT DEFAULT '', DescID TEXT DEFAULT '', Species TEXT DEFAULT '', Name TEXT DEFAULT '', MasterName TEXT DEFAULT '',
 Sex TEXT DEFAULT '', Age TEXT DEFAULT '', SampleType TEXT DEFAULT '', Hardware1Version TEXT DEFAULT '', Hardware2Version TEXT DEFAULT '',
 MachineId TEXT NOT NULL DEFAULT '', Submitter TEXT DEFAULT '', SubmitterTime TEXT DEFAULT '', Operator TEXT DEFAULT '', Reviewer TEXT DEFAULT '',
 Diagnosis TEXT DEFAULT '', Remark TEXT DEFAULT '');
CREATE TABLE t_CheckItems (Resultid TEXT NOT NULL DEFAULT '', TName TEXT NOT NULL DEFAULT '', Result TEXT DEFAULT '', Unit TEXT DEFAULT '',
 Srllimit TEXT DEFAULT '', TResult TEXT DEFAULT '', TResultVal TEXT DEFAULT '', Datetime TEXT DEFAULT '', LLimit TEXT DEFAULT '', ULimit TEXT DEFAULT '',
 UnitType INTEGER DEFAULT 0, OrderID INTEGER DEFAULT 0, MachineID TEXT NOT NULL DEFAULT '');

-- 补丁 1.4.38_1 先删后建 t_project/t_project_En(故须先有)，再新建 t_ProjectClinical(故此处不建)
CREATE TABLE t_project (ProjectName TEXT, ChineseName TEXT, llimit TEXT, ulimit TEXT, unit TEXT, species TEXT, sex TEXT, UnitType TEXT, AgeType TEXT, IsSelected INTEGER DEFAULT 0, G2En TEXT DEFAULT 1, llimitLine TEXT, ulimitLine TEXT);
CREATE TABLE t_project_En (ProjectName TEXT, ChineseName TEXT, llimit TEXT, ulimit TEXT, unit TEXT, species TEXT, sex TEXT, UnitType TEXT, AgeType TEXT, IsSelected INTEGER DEFAULT 0, G2En TEXT DEFAULT 1, llimitLine TEXT, ulimitLine TEXT);
