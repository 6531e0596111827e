-- Base schema of the manager database (MariaDB / MySQL), run by DAOInit.Init() before the
-- tables own Init methods. It creates the schema and the tables that an earlier Init already
-- reads, or whose DAO expects them to exist; the DAOs create and upgrade the others themselves.
-- Each statement ends a line with ";" and names its schema, since the script runs without a
-- default database.
CREATE DATABASE IF NOT EXISTS `BrimelioMgr` DEFAULT CHARACTER SET latin1;
CREATE TABLE IF NOT EXISTS `BrimelioMgr`.`client` (
 `id` VARCHAR(32) NOT NULL PRIMARY KEY,
 `platform` TINYINT NOT NULL DEFAULT 0,
 `agent` TINYINT NOT NULL DEFAULT 0,
 `authorized` TINYINT(1) NOT NULL DEFAULT 0,
 `mac` VARCHAR(32) NOT NULL DEFAULT '',
 `wlan` TINYINT(1) NOT NULL DEFAULT 0,
 `using_wsrelay` TINYINT(1) NOT NULL DEFAULT 0,
 `lastip` VARCHAR(255) NOT NULL DEFAULT '',
 `ipaddress` VARCHAR(255) NOT NULL DEFAULT '',
 `name` VARCHAR(255) NOT NULL DEFAULT '',
 `type` VARCHAR(32) NOT NULL DEFAULT '',
 `vers` VARCHAR(32) NOT NULL DEFAULT '',
 `hw` VARCHAR(255) NOT NULL DEFAULT '',
 `ewf` INT NOT NULL DEFAULT -1,
 `domain_membership` TINYINT NOT NULL DEFAULT 0,
 `domain_name` VARCHAR(255) NOT NULL DEFAULT '',
 `info` TEXT NOT NULL,
 `template_name` TEXT NOT NULL,
 `template_date` VARCHAR(255) NOT NULL DEFAULT '',
 `upgrade_server` TINYINT(1) NOT NULL DEFAULT 0,
 `fwhost_enabled` TINYINT(1) NOT NULL DEFAULT 0,
 `supports_deferral` TINYINT(1) NOT NULL DEFAULT 0,
 `htmlgui_version` VARCHAR(64) NULL DEFAULT NULL,
 `xmlconfig_version` VARCHAR(32) NULL DEFAULT NULL,
 `idle_time` INT NOT NULL DEFAULT -1,
 `alive` TINYINT(1) NOT NULL DEFAULT 0,
 `time_stamp` BIGINT NOT NULL,
 `hdd_cap` INT NOT NULL DEFAULT 0,
 `hdd_free` INT NOT NULL DEFAULT 0,
 `ram_cap` INT NOT NULL DEFAULT 0,
 `ram_free` INT NOT NULL DEFAULT 0,
 `firmware_addons` TEXT NOT NULL,
 `last_vdi_login` BIGINT NOT NULL DEFAULT 0,
 `image_version` VARCHAR(32) NOT NULL DEFAULT '',
 `license_type` VARCHAR(64) NOT NULL DEFAULT '',
 `ewf_state_string` VARCHAR(32) NOT NULL DEFAULT '',
 `has_config` TINYINT(1) NOT NULL DEFAULT 0,
 INDEX `idx_client_alive_id` (`alive` DESC, `id` ASC),
 INDEX `idx_client_platform_alive_id` (`platform`, `alive` DESC, `id` ASC),
 INDEX `idx_client_agent_alive_id` (`agent`, `alive` DESC, `id` ASC),
 INDEX `idx_client_platform_agent_alive` (`platform`, `agent`, `alive` DESC, `name`, `id`),
 INDEX `idx_client_name_alive_id` (`name`, `alive` DESC, `id`),
 INDEX `idx_client_name_lookup` (`name`),
 INDEX `idx_client_lastip_alive_id` (`lastip`, `alive` DESC, `id` ASC),
 INDEX `idx_client_mac_alive_id` (`mac`, `alive` DESC, `id` ASC),
 INDEX `idx_client_authorized_alive_id` (`authorized`, `alive` DESC, `id` ASC),
 INDEX `idx_client_time_alive_id` (`time_stamp` DESC, `alive` DESC, `id` ASC),
 INDEX `idx_client_covering_main` (`alive` DESC, `name` ASC, `id`, `platform`, `agent`, `lastip`, `time_stamp`, `mac`, `authorized`)
 ) ENGINE = InnoDB DEFAULT CHARSET = latin1;
CREATE TABLE IF NOT EXISTS `BrimelioMgr`.`config_group` (
  `id` INT(11) AUTO_INCREMENT PRIMARY KEY,
  `pid` INT(11) NOT NULL,
  `platform` TINYINT NOT NULL,
  `type` TINYINT NOT NULL,
  `label` VARCHAR(64) NOT NULL DEFAULT '',
  `name` VARCHAR(64) NOT NULL DEFAULT '',
  `domain` VARCHAR(64) NOT NULL DEFAULT '',
  `desc` TEXT NOT NULL
 ) ENGINE = InnoDB DEFAULT CHARSET = latin1;
CREATE TABLE IF NOT EXISTS `BrimelioMgr`.`logical_client` (
  `id` VARCHAR(32) NOT NULL,
  `grpid` INT NOT NULL,
  `dynamic` TINYINT(1) NOT NULL DEFAULT 0,
  PRIMARY KEY (`id`, `grpid`),
  INDEX `ix_grpid` (`grpid`),
  INDEX `ix_grpid_dynamic` (`grpid`, `dynamic`),
  INDEX `idx_logical_client_grpid_alive_id` (`grpid`, `id`),
  INDEX `idx_logical_client_dynamic_grpid` (`dynamic`, `grpid`, `id`)
 ) ENGINE = InnoDB DEFAULT CHARSET = latin1;
CREATE TABLE IF NOT EXISTS `BrimelioMgr`.`regkey` (
  `id` INT NOT NULL AUTO_INCREMENT,
  `pid` INT NOT NULL DEFAULT 0,
  `name` VARCHAR(260) NOT NULL DEFAULT '',
  PRIMARY KEY (`id`),
  UNIQUE KEY `pid_name` (`pid`, `name`)
 ) ENGINE = InnoDB DEFAULT CHARSET = latin1;
CREATE TABLE IF NOT EXISTS `BrimelioMgr`.`mac_filter` (
  `mac` VARCHAR(32) NOT NULL,
  `pxe` TINYINT(1) NOT NULL DEFAULT 0,
  `active` TINYINT(1) NOT NULL DEFAULT 1,
  PRIMARY KEY (`mac`)
 ) ENGINE = InnoDB DEFAULT CHARSET = latin1;
CREATE TABLE IF NOT EXISTS `BrimelioMgr`.`info` (
  `tcid` VARCHAR(32) NOT NULL,
  `info` MEDIUMTEXT NOT NULL,
  PRIMARY KEY (`tcid`)
 ) ENGINE = InnoDB DEFAULT CHARSET = latin1;
CREATE TABLE IF NOT EXISTS `BrimelioMgr`.`win_update_file_op` (
  `id` INT NOT NULL AUTO_INCREMENT,
  `updateId` INT NOT NULL,
  `op` INT NOT NULL DEFAULT 0,
  `sourcePath` TEXT NOT NULL,
  `targetPath` TEXT NOT NULL,
  PRIMARY KEY (`id`),
  KEY `updateId` (`updateId`)
 ) ENGINE = InnoDB DEFAULT CHARSET = latin1;
