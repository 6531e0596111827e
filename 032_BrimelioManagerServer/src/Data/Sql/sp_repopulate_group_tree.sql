CREATE OR REPLACE PROCEDURE `sp_repopulate_group_tree`(IN p_group_id INT, IN p_remove_static_root TINYINT)
MODIFIES SQL DATA
BEGIN
	-- Rebuilds the dynamic members of a group and of every group below it, parents first. An
	-- error is written to sp_exception_log and raised again.
	DECLARE v_done TINYINT DEFAULT 0;
	DECLARE v_group INT;
	DECLARE v_level INT DEFAULT 0;
	DECLARE cur CURSOR FOR SELECT `id` FROM `tmp_group_tree` ORDER BY `level`, `id`;
	DECLARE CONTINUE HANDLER FOR NOT FOUND SET v_done = 1;
	DECLARE EXIT HANDLER FOR SQLEXCEPTION
	BEGIN
		DECLARE v_code INT DEFAULT 0;
		DECLARE v_state VARCHAR(5) DEFAULT '';
		DECLARE v_message TEXT DEFAULT '';
		GET DIAGNOSTICS CONDITION 1 v_code = MYSQL_ERRNO, v_state = RETURNED_SQLSTATE, v_message = MESSAGE_TEXT;
		INSERT INTO `sp_exception_log` (`procedure_name`, `error_code`, `error_message`, `error_state`, `parameters`, `session_id`, `user_name`)
		VALUES ('sp_repopulate_group_tree', v_code, v_message, v_state, CONCAT('groupId=', IFNULL(p_group_id, 'NULL'), ', removeStaticRoot=', IFNULL(p_remove_static_root, 'NULL')), CONNECTION_ID(), CURRENT_USER());
		RESIGNAL;
	END;

	DROP TEMPORARY TABLE IF EXISTS `tmp_group_tree`;
	DROP TEMPORARY TABLE IF EXISTS `tmp_group_level`;
	CREATE TEMPORARY TABLE `tmp_group_tree` (`id` INT NOT NULL PRIMARY KEY, `level` INT NOT NULL);
	CREATE TEMPORARY TABLE `tmp_group_level` (`id` INT NOT NULL PRIMARY KEY);
	INSERT INTO `tmp_group_tree` VALUES (p_group_id, 0);
	INSERT INTO `tmp_group_level` VALUES (p_group_id);

	-- Walk down one level at a time; a temporary table cannot be read twice in one statement, so
	-- each level is kept in tmp_group_level.
	REPEAT
		SET v_level = v_level + 1;
		INSERT IGNORE INTO `tmp_group_tree` (`id`, `level`)
		SELECT g.`id`, v_level FROM `thinclient_group` g JOIN `tmp_group_level` l ON g.`pid` = l.`id` WHERE g.`id` > 0;
		DELETE FROM `tmp_group_level`;
		INSERT INTO `tmp_group_level` SELECT `id` FROM `tmp_group_tree` WHERE `level` = v_level;
	UNTIL (SELECT COUNT(*) FROM `tmp_group_level`) = 0 OR v_level > 64 END REPEAT;

	OPEN cur;
	read_loop: LOOP
		FETCH cur INTO v_group;
		IF v_done = 1 THEN
			LEAVE read_loop;
		END IF;
		CALL `sp_repopulate_group`(v_group, p_remove_static_root);
	END LOOP;
	CLOSE cur;

	DROP TEMPORARY TABLE IF EXISTS `tmp_group_level`;
	DROP TEMPORARY TABLE IF EXISTS `tmp_group_tree`;
END
