CREATE OR REPLACE FUNCTION `fn_client_matches_group`(p_client_id VARCHAR(32), p_group_id INT)
RETURNS TINYINT
READS SQL DATA
BEGIN
	-- 1 when the client passes the filters of the group, as ThinClientGroup.IsTcMember decides: every
	-- active filter must match and at least one must be active. A filter is a ';' separated list
	-- of criteria "pattern", "!pattern" or "not pattern", optionally ending in " true" or
	-- " false" (include or exclude); the star and question mark are wildcards, case is ignored. A list matches
	-- when any include matches and every exclude does (only excludes: all of them). IP criteria
	-- may also be ranges "a.b.c.d-e.f.g.h" and match the last or the private address.
	DECLARE g_use_platform, g_platform, g_agent, g_use_model, g_use_version, g_use_mac, g_use_name, g_use_ip, g_use_reg TINYINT DEFAULT 0;
	DECLARE f_model, f_version, f_mac, f_name, f_ip, f_reg TEXT;
	DECLARE c_platform, c_agent TINYINT DEFAULT 0;
	DECLARE c_model, c_vers, c_mac, c_name, c_lastip, c_private, c_reg, c_xml VARCHAR(255) DEFAULT '';
	DECLARE passed TINYINT DEFAULT 0;
	DECLARE i, v, n, k INT DEFAULT 0;
	DECLARE crit TEXT;
	DECLARE val, tok, lo, hi VARCHAR(255);
	DECLARE is_ip, excl, m, any_aff, has_aff, all_neg, has_neg, list_match TINYINT DEFAULT 0;

	IF NOT EXISTS (SELECT 1 FROM `thinclient_group` WHERE `id` = p_group_id) OR NOT EXISTS (SELECT 1 FROM `client` WHERE `id` = p_client_id) THEN
		RETURN 0;
	END IF;

	SELECT `usePlatformFilter`, `platform`, `agentType`, `useModelFilter`, `useVersionFilter`, `useMacFilter`, `useNameFilter`, `useIpFilter`, `useRegCodeFilter`,
		IFNULL(`modelFilter`, ''), IFNULL(`versionFilter`, ''), IFNULL(`macFilter`, ''), IFNULL(`nameFilter`, ''), IFNULL(`ipAddressFilter`, ''), IFNULL(`regCodeFilter`, '')
	INTO g_use_platform, g_platform, g_agent, g_use_model, g_use_version, g_use_mac, g_use_name, g_use_ip, g_use_reg,
		f_model, f_version, f_mac, f_name, f_ip, f_reg
	FROM `thinclient_group` WHERE `id` = p_group_id;

	SELECT c.`platform`, c.`agent`, c.`type`, c.`vers`, c.`mac`, c.`name`, c.`lastip`, IFNULL(w.`private_ip`, ''), IFNULL(w.`reg_code`, ''), IFNULL(c.`xmlconfig_version`, '')
	INTO c_platform, c_agent, c_model, c_vers, c_mac, c_name, c_lastip, c_private, c_reg, c_xml
	FROM `client` c LEFT JOIN `ws_client` w ON w.`id` = c.`id` WHERE c.`id` = p_client_id;

	-- Platform 5 / 6 stand for Linux clients without / with XML configuration; an XTC (1) agent
	-- filter also admits TZSA (12) agents.
	IF g_use_platform = 1 THEN
		IF g_platform = 5 THEN
			IF c_platform <> 2 OR c_xml <> '' THEN RETURN 0; END IF;
		ELSEIF g_platform = 6 THEN
			IF c_platform <> 2 OR c_xml = '' THEN RETURN 0; END IF;
		ELSEIF g_platform > 0 AND g_platform <> c_platform THEN
			RETURN 0;
		END IF;
		IF g_agent > 0 THEN
			IF g_agent = 1 AND c_agent <> 1 AND c_agent <> 12 THEN RETURN 0; END IF;
			IF g_agent <> 1 AND g_agent <> c_agent THEN RETURN 0; END IF;
		END IF;
		SET passed = 1;
	END IF;

	SET i = 1;
	WHILE i <= 6 DO
		SET crit = CASE i WHEN 1 THEN IF(g_use_reg = 1, f_reg, '') WHEN 2 THEN IF(g_use_ip = 1, f_ip, '') WHEN 3 THEN IF(g_use_mac = 1, f_mac, '')
			WHEN 4 THEN IF(g_use_model = 1, f_model, '') WHEN 5 THEN IF(g_use_version = 1, f_version, '') ELSE IF(g_use_name = 1, f_name, '') END;
		SET is_ip = (i = 2);
		IF TRIM(REPLACE(crit, ';', '')) <> '' THEN
			SET list_match = 0;
			SET v = 1;
			WHILE v <= IF(is_ip, 2, 1) AND list_match = 0 DO
				SET val = CASE i WHEN 1 THEN c_reg WHEN 2 THEN IF(v = 1, c_lastip, c_private) WHEN 3 THEN c_mac WHEN 4 THEN c_model WHEN 5 THEN c_vers ELSE c_name END;
				IF NOT (is_ip AND IFNULL(val, '') = '') THEN
					SET any_aff = 0, has_aff = 0, all_neg = 1, has_neg = 0;
					SET n = 1 + LENGTH(crit) - LENGTH(REPLACE(crit, ';', ''));
					SET k = 1;
					WHILE k <= n DO
						SET tok = TRIM(SUBSTRING_INDEX(SUBSTRING_INDEX(crit, ';', k), ';', -1));
						IF tok <> '' THEN
							SET excl = 0;
							IF LEFT(tok, 1) = '!' THEN
								SET excl = 1, tok = TRIM(SUBSTRING(tok, 2));
							ELSEIF LOWER(LEFT(tok, 4)) = 'not ' THEN
								SET excl = 1, tok = TRIM(SUBSTRING(tok, 5));
							END IF;
							IF LOWER(tok) REGEXP '[[:space:]]+[,;]?true$' THEN
								SET excl = 0, tok = TRIM(TRAILING ',' FROM TRIM(LEFT(tok, LENGTH(tok) - 4)));
							ELSEIF LOWER(tok) REGEXP '[[:space:]]+[,;]?false$' THEN
								SET excl = 1, tok = TRIM(TRAILING ',' FROM TRIM(LEFT(tok, LENGTH(tok) - 5)));
							END IF;
							SET lo = TRIM(SUBSTRING_INDEX(tok, '-', 1)), hi = TRIM(SUBSTRING_INDEX(tok, '-', -1));
							IF is_ip AND LOCATE('-', tok) > 0 AND INET_ATON(lo) IS NOT NULL AND INET_ATON(hi) IS NOT NULL THEN
								SET m = IFNULL(INET_ATON(val) BETWEEN INET_ATON(lo) AND INET_ATON(hi), 0);
							ELSE
								SET m = IFNULL(val, '') LIKE REPLACE(REPLACE(REPLACE(REPLACE(REPLACE(tok, '\\', '\\\\'), '%', '\\%'), '_', '\\_'), '*', '%'), '?', '_');
							END IF;
							IF excl THEN
								SET has_neg = 1;
								IF m THEN SET all_neg = 0; END IF;
							ELSE
								SET has_aff = 1;
								IF m THEN SET any_aff = 1; END IF;
							END IF;
						END IF;
						SET k = k + 1;
					END WHILE;
					SET list_match = IF(has_aff, any_aff AND (has_neg = 0 OR all_neg), has_neg AND all_neg);
				END IF;
				SET v = v + 1;
			END WHILE;
			IF list_match = 0 THEN
				RETURN 0;
			END IF;
			SET passed = 1;
		END IF;
		SET i = i + 1;
	END WHILE;

	RETURN passed;
END
