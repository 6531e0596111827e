CREATE OR REPLACE PROCEDURE `sp_repopulate_group`(IN p_group_id INT, IN p_remove_static_root TINYINT)
MODIFIES SQL DATA
BEGIN
	-- Rebuilds the dynamic members of one group from its filters. Static rows stay; with
	-- p_remove_static_root the static root row of each member goes. An error is written to
	-- sp_exception_log and raised again.
	DECLARE EXIT HANDLER FOR SQLEXCEPTION
	BEGIN
		DECLARE v_code INT DEFAULT 0;
		DECLARE v_state VARCHAR(5) DEFAULT '';
		DECLARE v_message TEXT DEFAULT '';
		GET DIAGNOSTICS CONDITION 1 v_code = MYSQL_ERRNO, v_state = RETURNED_SQLSTATE, v_message = MESSAGE_TEXT;
		INSERT INTO `sp_exception_log` (`procedure_name`, `error_code`, `error_message`, `error_state`, `parameters`, `session_id`, `user_name`)
		VALUES ('sp_repopulate_group', v_code, v_message, v_state, CONCAT('groupId=', IFNULL(p_group_id, 'NULL'), ', removeStaticRoot=', IFNULL(p_remove_static_root, 'NULL')), CONNECTION_ID(), CURRENT_USER());
		RESIGNAL;
	END;

	DELETE FROM `logical_client` WHERE `grpid` = p_group_id AND `dynamic` = 1;

	INSERT IGNORE INTO `logical_client` (`id`, `grpid`, `dynamic`)
	SELECT c.`id`, p_group_id, 1 FROM `client` c
	WHERE p_group_id > 0 AND `fn_client_matches_group`(c.`id`, p_group_id) = 1;

	IF p_remove_static_root = 1 THEN
		DELETE r FROM `logical_client` r JOIN `logical_client` g ON g.`id` = r.`id` AND g.`grpid` = p_group_id
		WHERE r.`grpid` = 0 AND r.`dynamic` = 0;
	END IF;
END
