CREATE TABLE IF NOT EXISTS `sp_exception_log` (
	`id` BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
	`procedure_name` VARCHAR(64) NOT NULL,
	`error_code` INT NOT NULL DEFAULT 0,
	`error_message` TEXT NULL,
	`error_state` VARCHAR(5) NULL,
	`parameters` TEXT NULL,
	`stack_trace` TEXT NULL,
	`created_at` DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
	`session_id` VARCHAR(64) NULL,
	`user_name` VARCHAR(128) NULL,
	INDEX `idx_sp_exception_log_procedure_created` (`procedure_name`, `created_at`)
) ENGINE = InnoDB DEFAULT CHARSET = latin1
