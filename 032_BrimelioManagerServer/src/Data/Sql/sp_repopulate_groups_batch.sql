CREATE OR REPLACE PROCEDURE `sp_repopulate_groups_batch`(IN p_group_ids TEXT, IN p_remove_static_root TINYINT)
MODIFIES SQL DATA
BEGIN
	-- Rebuilds each group of the comma separated list and the groups below it. An error is
	-- written to sp_exception_log and raised again.
	DECLARE v_count, v_index, v_group INT DEFAULT 0;
	DECLARE EXIT HANDLER FOR SQLEXCEPTION
	BEGIN
		DECLARE v_code INT DEFAULT 0;
		DECLARE v_state VARCHAR(5) DEFAULT '';
		DECLARE v_message TEXT DEFAULT '';
		GET DIAGNOSTICS CONDITION 1 v_code = MYSQL_ERRNO, v_state = RETURNED_SQLSTATE, v_message = MESSAGE_TEXT;
		INSERT INTO `sp_exception_log` (`procedure_name`, `error_code`, `error_message`, `error_state`, `parameters`, `session_id`, `user_name`)
		VALUES ('sp_repopulate_groups_batch', v_code, v_message, v_state, CONCAT('groupIds=', IFNULL(p_group_ids, 'NULL'), ', removeStaticRoot=', IFNULL(p_remove_static_root, 'NULL')), CONNECTION_ID(), CURRENT_USER());
		RESIGNAL;
	END;

	IF TRIM(IFNULL(p_group_ids, '')) <> '' THEN
		SET v_count = 1 + LENGTH(p_group_ids) - LENGTH(REPLACE(p_group_ids, ',', ''));
		SET v_index = 1;
		WHILE v_index <= v_count DO
			SET v_group = CAST(TRIM(SUBSTRING_INDEX(SUBSTRING_INDEX(p_group_ids, ',', v_index), ',', -1)) AS SIGNED);
			IF v_group > 0 THEN
				CALL `sp_repopulate_group_tree`(v_group, p_remove_static_root);
			END IF;
			SET v_index = v_index + 1;
		END WHILE;
	END IF;
END
