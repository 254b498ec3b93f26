-- 远程 MySQL 数据库结构（MediInfoSysDal 与 VAnalysisMangement.DBAccess 所用的表与列）
-- 时间列 CheckDateTime/SubmitterTime/Resultid 为 yyyyMMddHHmmss 文本

-- 网络用户（UserDal）
CREATE TABLE IF NOT EXISTS `User` (
  `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  `UserName` VARCHAR(64) NOT NULL UNIQUE,
  `UserPwd` VARCHAR(64) NOT NULL DEFAULT '',
  `Email` VARCHAR(128) NOT NULL DEFAULT ''
) DEFAULT CHARSET=utf8mb4;

-- 检测记录（PanelChkResultDal），重复插入报 1062
CREATE TABLE IF NOT EXISTS `t_checkresult` (
  `CheckDateTime` VARCHAR(14) NOT NULL,
  `Species` VARCHAR(64) NOT NULL DEFAULT '',
  `VersionSoft` VARCHAR(64) NOT NULL DEFAULT '',
  `DescID` VARCHAR(64) NOT NULL DEFAULT '',
  `Name` VARCHAR(128) NOT NULL DEFAULT '',
  `MasterName` VARCHAR(128) NOT NULL DEFAULT '',
  `Sex` VARCHAR(16) NOT NULL DEFAULT '',
  `Age` INT NOT NULL DEFAULT 0,
  `Hardware1Version` VARCHAR(64) NOT NULL DEFAULT '',
  `Hardware2Version` VARCHAR(64) NOT NULL DEFAULT '',
  `SubmitterTime` VARCHAR(14) NOT NULL DEFAULT '',
  `SampleType` VARCHAR(64) NOT NULL DEFAULT '',
  `MachineId` VARCHAR(64) NOT NULL DEFAULT '',
  `Errcode` VARCHAR(255) NOT NULL DEFAULT '',
  `PanelId` VARCHAR(64) NOT NULL DEFAULT '',
  `panellot` VARCHAR(64) NOT NULL DEFAULT '',
  `PanelIndex` VARCHAR(64) NOT NULL DEFAULT '',
  UNIQUE KEY `uk_checkresult` (`CheckDateTime`, `MachineId`)
) DEFAULT CHARSET=utf8mb4;

-- 检测项目结果（PanelChkResultDal / TestresultsDal）
CREATE TABLE IF NOT EXISTS `t_checkitems` (
  `Resultid` VARCHAR(14) NOT NULL,
  `TName` VARCHAR(64) NOT NULL,
  `Result` VARCHAR(64) NOT NULL DEFAULT '',
  `Unit` VARCHAR(64) NOT NULL DEFAULT '',
  `OrderID` INT NOT NULL DEFAULT 0,
  `UnitType` INT NOT NULL DEFAULT 0,
  `Srllimit` VARCHAR(64) NOT NULL DEFAULT '',
  `TResult` VARCHAR(64) NOT NULL DEFAULT '',
  `TResultVal` VARCHAR(64) NOT NULL DEFAULT '',
  `LLimit` VARCHAR(64) NOT NULL DEFAULT '',
  `ULimit` VARCHAR(64) NOT NULL DEFAULT '',
  `MachineID` VARCHAR(64) NULL,
  UNIQUE KEY `uk_checkitems` (`Resultid`, `TName`, `UnitType`, `MachineID`)
) DEFAULT CHARSET=utf8mb4;

-- 检测结果（TestresultsDal / CheckResultsDal）
CREATE TABLE IF NOT EXISTS `testresults` (
  `chkdatetime` DATETIME NOT NULL,
  `tname` VARCHAR(64) NOT NULL,
  `chinesename` VARCHAR(64) NOT NULL DEFAULT '',
  `result` VARCHAR(64) NOT NULL DEFAULT '',
  `unit` VARCHAR(64) NOT NULL DEFAULT '',
  `srllimit` VARCHAR(64) NOT NULL DEFAULT '',
  `tresult` VARCHAR(64) NOT NULL DEFAULT '',
  `tresultVal` VARCHAR(64) NOT NULL DEFAULT '',
  `datetime` DATETIME NULL,
  `llimit` VARCHAR(64) NOT NULL DEFAULT '',
  `ulimit` VARCHAR(64) NOT NULL DEFAULT '',
  `idorder` INT NOT NULL DEFAULT 0,
  -- TestresultsDal 写入 idorder，select * 按成员名 orderid 读回
  `orderid` INT AS (`idorder`) VIRTUAL
) DEFAULT CHARSET=utf8mb4;

-- 用户检测记录（CheckResultsDal.GetChkResultByIDCard）
CREATE TABLE IF NOT EXISTS `t_User_CheckResult` (
  `id` VARCHAR(64) NOT NULL,
  `chinesename` VARCHAR(64) NOT NULL DEFAULT '',
  `ResultName` VARCHAR(128) NOT NULL DEFAULT '',
  `ResultSex` VARCHAR(16) NOT NULL DEFAULT '',
  `ResultSampleType` VARCHAR(64) NOT NULL DEFAULT ''
) DEFAULT CHARSET=utf8mb4;

-- 系统信息（SysInformationDal）
CREATE TABLE IF NOT EXISTS `t_Sys_Information` (
  `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  `Type` INT NOT NULL,
  `ItemName` VARCHAR(128) NOT NULL DEFAULT '',
  `ProjectDesc` VARCHAR(255) NOT NULL DEFAULT ''
) DEFAULT CHARSET=utf8mb4;
