CREATE OR REPLACE PROCEDURE `sp_populate_client`(IN p_client_id VARCHAR(32), IN p_remove_static_root TINYINT)
MODIFIES SQL DATA
BEGIN
	-- Rebuilds the dynamic memberships of the client: one dynamic logical_client row for each group
	-- whose filters it passes. Static rows stay and the client keeps (or gets) its static root
	-- row, except that with p_remove_static_root that row goes once the client is in another
	-- group. An error is written to sp_exception_log and raised again.
	DECLARE EXIT HANDLER FOR SQLEXCEPTION
	BEGIN
		DECLARE v_code INT DEFAULT 0;
		DECLARE v_state VARCHAR(5) DEFAULT '';
		DECLARE v_message TEXT DEFAULT '';
		GET DIAGNOSTICS CONDITION 1 v_code = MYSQL_ERRNO, v_state = RETURNED_SQLSTATE, v_message = MESSAGE_TEXT;
		INSERT INTO `sp_exception_log` (`procedure_name`, `error_code`, `error_message`, `error_state`, `parameters`, `session_id`, `user_name`)
		VALUES ('sp_populate_client', v_code, v_message, v_state, CONCAT('clientId=', IFNULL(p_client_id, 'NULL'), ', removeStaticRoot=', IFNULL(p_remove_static_root, 'NULL')), CONNECTION_ID(), CURRENT_USER());
		RESIGNAL;
	END;

	DELETE FROM `logical_client` WHERE `id` = p_client_id AND `dynamic` = 1;

	INSERT IGNORE INTO `logical_client` (`id`, `grpid`, `dynamic`)
	SELECT p_client_id, g.`id`, 1 FROM `thinclient_group` g
	WHERE g.`id` > 0 AND `fn_client_matches_group`(p_client_id, g.`id`) = 1;

	IF p_remove_static_root = 1 AND EXISTS (SELECT 1 FROM `logical_client` WHERE `id` = p_client_id AND `grpid` <> 0) THEN
		DELETE FROM `logical_client` WHERE `id` = p_client_id AND `grpid` = 0 AND `dynamic` = 0;
	ELSE
		INSERT IGNORE INTO `logical_client` (`id`, `grpid`, `dynamic`) VALUES (p_client_id, 0, 0);
	END IF;
END
