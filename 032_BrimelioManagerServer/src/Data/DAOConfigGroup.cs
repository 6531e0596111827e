/*
 * Keeps the configuration group tree in the `config_group` table: each row points at its parent
 * through `pid`, and root rows use 0. Startup calls MigrateTable and then Init. MigrateTable
 * converts or creates the table, and Init adds any missing root groups and moves template settings
 * into per-group registry keys. The other methods read, search, change and delete rows, usually
 * building ConfigGroup objects. Thin-client groups store the client id in `name`, which lets the
 * reads join the client table to get the display name and agent type. Every method first checks
 * DBConnection.Instance.Connected and returns an empty or sentinel value when there is no
 * connection.
 */
using System.Collections.Generic;
using System.Linq;

using MySqlConnector;

using Brimelio.Manager.Common;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Server.Data
{
	public class DAOConfigGroup
	{
		/// <summary>
		/// Maps the text found in the fourth column of the old `group` table to the numeric type
		/// stored in `config_group`. MigrateTable looks values up with the indexer, so a type
		/// string missing from this map throws KeyNotFoundException.
		/// </summary>
		private static Dictionary<string, int> typeList = new Dictionary<string, int>()
		{
			{ "none", 0 },
			{ "tcroot", 1 },
			{ "droot", 2 },
			{ "tmproot", 3 },
			{ "tcgrp", 4 },
			{ "autocfg", 5 },
			{ "dgrp", 6 },
			{ "tc", 7 },
			{ "lusr", 8 },
			{ "dusr", 9 },
			{ "rusr", 10 },
			{ "tmp", 11 }
		};

		/// <summary>
		/// Name of the table that MigrateTable converts and then renames to TABLE_NAME.
		/// </summary>
		private const string OLD_TABLE_NAME = "group";
		private const string TABLE_NAME = "config_group";
		/// <summary>
		/// Description given to groups created from template registry keys. The readers replace it
		/// with an empty string, so it is never shown as a real description.
		/// </summary>
		private const string CONFIG_TEMPLATE_DESC = "Configuration Template";

		/// <summary>
		/// Returns true only if every step finishes; any exception is logged and the result is
		/// false.
		/// </summary>
		public static bool Init()
		{
			try
			{
				DBConnection.Instance.VerifyTableEngine( TABLE_NAME, "InnoDB", "BrimelioMgr" );

				// GetRootId returns -1 when no row of that type exists, so a root is created only
				// once. Roots get parent 0.
				if ( GetRootId( ConfigGroupType.ThinClientRoot ) == -1 )
				{
					Insert( 0, ConfigGroupType.ThinClientRoot, "ThinClients", "Default", string.Empty, string.Empty, ClientPlatform.Unknown );
				}

				if ( GetRootId( ConfigGroupType.DomainRoot ) == -1 )
				{
					Insert( 0, ConfigGroupType.DomainRoot, "Users", "Domain/Roaming", string.Empty, string.Empty, ClientPlatform.Unknown );
				}

				// The template root must exist before MigrateTemplateRegKeys runs, because it uses
				// this root's id as the parent of every template group it inserts.
				if ( GetRootId( ConfigGroupType.TemplateRoot ) == -1 )
				{
					Insert( 0, ConfigGroupType.TemplateRoot, "Templates", "Templates", string.Empty, string.Empty, ClientPlatform.Unknown );
				}

				MigrateTemplateRegKeys();

				DBConnection.Instance.ResetAutoIncrement( TABLE_NAME, "BrimelioMgr" );

				return true;
			}
			catch (System.Exception ex)
			{
				ServerLog.LogException( ex );
			}

			return false;
		}

		public static void CreateDatabaseTable()
		{
			try
			{
				if (DBConnection.Instance.TableExists(TABLE_NAME, "BrimelioMgr") == false)
				{
					DBConnection.Instance.ExecSQL(@"
CREATE TABLE IF NOT EXISTS `config_group` (
    `id` INT(11) AUTO_INCREMENT PRIMARY KEY,
    `pid` INT(11) NOT NULL,
    `platform` TINYINT NOT NULL,
    `type` TINYINT NOT NULL,
    `label` VARCHAR(64) NOT NULL DEFAULT '',
    `name` VARCHAR(64) NOT NULL DEFAULT '',
    `domain` VARCHAR(64) NOT NULL DEFAULT '',
    `desc` TEXT NOT NULL
) ENGINE = MyISAM DEFAULT CHARSET = latin1;
" );
				}
			}
			catch ( System.Exception e )
			{
				ServerLog.LogException( e );
			}
		}

		/// <summary>
		/// Walks every subkey name under the old "ConfigTemplates" registry root. For each name it
		/// inserts a Windows ConfigTemplate group under the template root. It then moves the old
		/// subkey's children into a new root keyed by the new group id and deletes the old subkey.
		/// Exceptions are logged and not rethrown.
		/// </summary>
		public static void MigrateTemplateRegKeys()
		{
			int oldRootKey = -1;
			int newRootKey = -1;
			int subKey = -1;
			int id = -1;
			bool skipped = false;
			try
			{
				if ( -1 != ( oldRootKey = DAORegKeys.OpenOrCreateRoot( "ConfigTemplates" ) ) )
				{
					foreach ( string name in DAORegKeys.EnumerateSubKeys( oldRootKey ) )
					{
						// Insert returns -1 when disconnected, and this check treats any id of 0
						// or below as a failure. The name is used both as label and as name.
						if ( 0 >= ( id = Insert( GetRootId( ConfigGroupType.TemplateRoot ), ConfigGroupType.ConfigTemplate, name, name, string.Empty, CONFIG_TEMPLATE_DESC, ClientPlatform.Windows ) ) )
						{
							ServerLog.LogError( "Failed tor create group entry for '" + name + "'." );
							skipped = true;
							continue;
						}

						// If the old subkey cannot be opened, the new group stays but no settings
						// are moved to it.
						if ( 0 < ( subKey = DAORegKeys.OpenOrCreateKey( oldRootKey, name ) ) )
						{
							newRootKey = DAORegKeys.OpenOrCreateRoot( id, true );
							DAORegKeys.MoveSubKeys( subKey, newRootKey );
							DAORegKeys.DeleteKey( subKey );
						}
					}

					// The old root is removed only when every name got its group, so a skipped
					// template keeps its settings for the next start.
					if ( !skipped )
						DAORegKeys.DeleteKey( oldRootKey );
				}
			}
			catch ( System.Exception e )
			{
				ServerLog.LogException( e );
			}
		}

		/// <summary>
		/// Runs on every migration to add the `type` and `desc` columns if they are missing.
		/// </summary>
		public static void UpdateColumns(string tableName)
		{
			DBConnection.Instance.VerifyColumn(tableName, "type", "TINYINT");
			DBConnection.Instance.VerifyColumn(tableName, "desc", "TEXT");
		}

		/// <summary>
		/// Two paths. When the old `group` table exists, its rows are converted, any current
		/// `config_group` table is dropped, and the old table is renamed to take its place, so
		/// existing rows win over a fresh table. Otherwise the table is created, or its columns are
		/// checked.
		/// </summary>
		public static void MigrateTable()
		{
			if (DBConnection.Instance.Connected)
			{
				if (DBConnection.Instance.TableExists(OLD_TABLE_NAME, "BrimelioMgr"))
				{
					// make sure all required columns exist and not null, there is no harm trying every time
					UpdateColumns(OLD_TABLE_NAME);

					// create list
					List<ConfigGroup> grpList = new List<ConfigGroup>();

					// make conversion
					using (MySqlDataReader reader = DBConnection.Instance.ExecuteReader("SELECT * FROM `group`"))
					{
						// All rows are read into grpList first. The reader is disposed before any
						// UPDATE runs against the same table.
						while ( reader != null && reader.HasRows && reader.Read() )
						{
							// Columns are read by position, so this depends on the old table's
							// column order: id, pid, platform, type text, label, name, domain.
							ConfigGroup grp = new ConfigGroup( reader.GetInt32( 0 ) )
							{
								ParentId = reader.GetInt32( 1 ),
								Platform = (ClientPlatform)reader.GetInt16( 2 ),
								Type = (ConfigGroupType)typeList[reader.GetString( 3 )],
								Label = reader.GetString( 4 ),
								Name = reader.GetString( 5 ),
								Domain = reader.GetString( 6 )
							};

							grpList.Add(grp);
						}
					}

					// process the list
					foreach (ConfigGroup grp in grpList)
					{
						// DAO change
						if (grp.Type == ConfigGroupType.ThinClient)
						{
							// move the name to the label
							grp.Label = DAOThinClient.GetName(grp.Domain);
							// rename fields for consistency
							DBConnection.Instance.ExecuteCommand("UPDATE `group` SET `label` = @label, `name` = @domain, `domain` = @name WHERE `id` = @id", new MySqlParameter("@id", grp.Id), new MySqlParameter( "@label", grp.Label ), new MySqlParameter("@domain", grp.Domain), new MySqlParameter("@name", grp.Name));
						}
					}

					// drop old and rename
					DBConnection.Instance.DropTable(TABLE_NAME, "BrimelioMgr");
					DBConnection.Instance.RenameTable(OLD_TABLE_NAME, TABLE_NAME, "BrimelioMgr");
				}
				else
				{
					if (DBConnection.Instance.TableExists(TABLE_NAME, "BrimelioMgr") == false)
					{
						CreateDatabaseTable();
					}
					else
					{
						// make sure all required columns exist
						UpdateColumns(TABLE_NAME);
					}
				}
			}
		}

		/// <summary>
		/// Only blocks making a group its own parent; the new parent is written as given.
		/// </summary>
		public static void ChangeParent(int grpid, int npid)
		{
			if (DBConnection.Instance.Connected && grpid != npid)
			{
				DBConnection.Instance.ExecuteCommand("UPDATE config_group SET `pid` = @pid WHERE `id` = @id", new MySqlParameter( "@id", grpid ), new MySqlParameter( "@pid", npid ));
			}
		}

		/// <summary>
		/// Returns the value of ExecuteInsert, which callers such as MigrateTemplateRegKeys treat
		/// as the new row id. Returns -1 without a connection. Platform and type are stored as
		/// their integer values.
		/// </summary>
		public static int Insert( int pid, ConfigGroupType type, string label,  string name, string domain, string desc = "", ClientPlatform platform = ClientPlatform.Unknown )
		{
			if ( DBConnection.Instance.Connected )
			{
				string cmd = @"
INSERT IGNORE INTO config_group (`pid`, `platform`, `type`, `label`, `name`, `domain`, `desc`)
VALUES (@pid, @platform, @type, @label, @name, @domain, @desc)";

				return DBConnection.Instance.ExecuteInsert( cmd, new MySqlParameter( "@pid", pid ), new MySqlParameter( "@platform", (int)platform ), new MySqlParameter( "@type", (int)type ), new MySqlParameter( "@label", label ), new MySqlParameter( "@name", name ), new MySqlParameter( "@domain", domain ), new MySqlParameter( "@desc", desc ) );
			}

			return -1;
		}

		public static void UpdateInfo( int id, ConfigGroupType type, string label, string name, string domain, string desc = "", ClientPlatform platform = ClientPlatform.Unknown )
		{
			if ( DBConnection.Instance.Connected )
			{
				// The platform assignment is added only when platform is not Unknown, so passing
				// Unknown keeps the stored platform. The @platform parameter is always supplied
				// but only used in that case.
				string cmd = $@"
UPDATE config_group SET `type` = @type, `label` = @label, `name` = @name, `domain` = @domain, `desc` = @desc
    {( platform != ClientPlatform.Unknown ? ", `platform` = @platform" : "" )}
WHERE `id` = @id";

				DBConnection.Instance.ExecuteCommand( cmd, new MySqlParameter( "@id", id ), new MySqlParameter( "@type", (int)type ), new MySqlParameter( "@label", label ), new MySqlParameter( "@name", name ), new MySqlParameter( "@domain", domain ), new MySqlParameter( "@desc", desc ), new MySqlParameter( "@platform", (int)platform ) );
			}
		}
		
		public static void UpdateInfo( ConfigGroup grp )
		{
			UpdateInfo( grp.Id, grp.Type, grp.Label, grp.Name, grp.Domain, grp.Description, grp.Platform );
		}

		/// <summary>
		/// Sets label and name to the same value for one row, chosen by id.
		/// </summary>
		public static void SetName(int id, string name)
		{
			if (DBConnection.Instance.Connected)
			{
				DBConnection.Instance.ExecuteCommand("UPDATE config_group SET `label` = @name, `name` = @name WHERE `id` = @id", new MySqlParameter( "@id", id ), new MySqlParameter( "@name", name ));
			}
		}

		/// <summary>
		/// Matches on `name` rather than id, so every row with that name is renamed, whatever its
		/// type or parent.
		/// </summary>
		public static void Rename( string name, string newName )
		{
			if ( DBConnection.Instance.Connected )
			{
				DBConnection.Instance.ExecuteCommand( "UPDATE config_group SET `label` = @newname, `name` = @newname WHERE `name` = @name", new MySqlParameter( "@name", name ), new MySqlParameter("@newname", newName) );
			}
		}

		/// <summary>
		/// Group id 0 is the parent value of the roots and is not a row, so it returns None without
		/// a query. A missing row also gives None.
		/// </summary>
		public static ConfigGroupType GetType(int grpid)
		{
			if (DBConnection.Instance.Connected && grpid != 0)
			{
				using ( MySqlDataReader reader = DBConnection.Instance.ExecuteReader( $"SELECT `type` FROM {TABLE_NAME} WHERE `id` = {grpid}" ) )
				{
					if ( reader != null && reader.HasRows && reader.Read() )
					{
						return (ConfigGroupType)reader.GetInt16( 0 );
					}
				}
			}

			return ConfigGroupType.None;
		}

		/// <summary>
		/// Returns the id of the first row the server yields, or -1. With no ORDER BY, which row
		/// comes first among several matches is up to the server.
		/// </summary>
		public static int FindGroupIdWhere( string criteria )
		{
			if ( DBConnection.Instance.Connected )
			{
				using ( MySqlDataReader reader = DBConnection.Instance.ExecuteReader( $"SELECT `id` FROM config_group WHERE {criteria}" ) )
				{
					if ( reader != null && reader.HasRows && reader.Read() )
					{
						return reader.GetInt32( 0 );
					}
				}
			}

			return -1;
		}

		/// <summary>
		/// Same as the overload above, but values are bound as parameters referenced by name in
		/// criteria.
		/// </summary>
		public static int FindGroupIdWhere( string criteria, params MySqlParameter[] odbcParams )
		{
			if ( DBConnection.Instance.Connected )
			{
				using ( MySqlDataReader reader = DBConnection.Instance.ExecuteReader( $"SELECT `id` FROM config_group WHERE {criteria}", odbcParams ) )
				{
					if ( reader != null && reader.HasRows && reader.Read() )
					{
						return reader.GetInt32( 0 );
					}
				}
			}

			return -1;
		}

		/// <summary>
		/// Looks for a sibling with the same type and name under one parent, or returns -1.
		/// </summary>
		public static int FindExistingGroupId(int pid, ConfigGroupType type, string name)
		{
			if (DBConnection.Instance.Connected)
			{
				return FindGroupIdWhere( "`pid` = @pid AND `type` = @type AND `name` = @name", new MySqlParameter( "@pid", pid ), new MySqlParameter( "@type", (int)type ), new MySqlParameter( "@name", name ) );
			}

			return -1;
		}

		public static bool Exists(int grpid)
		{
			// EXISTS yields 0 or 1, which Convert.ToBoolean turns into false or true.
			return (DBConnection.Instance.Connected && System.Convert.ToBoolean(DBConnection.Instance.ExecuteScalar($"SELECT EXISTS (SELECT 1 FROM {TABLE_NAME} WHERE id = {grpid} LIMIT 1)")));
		}

		/// <summary>
		/// Loads one group with extra data. The LEFT JOIN matches the group's `name` against a
		/// client id. When a client matches, its name replaces the stored label and its agent sets
		/// AgentType; other groups keep their label. The subquery sets HasChildren counting
		/// children of any type. A missing id or no connection gives a default ConfigGroup.
		/// </summary>
		public static ConfigGroup Get(int grpid)
		{
			if (DBConnection.Instance.Connected)
			{
				using ( MySqlDataReader reader = DBConnection.Instance.ExecuteReader( $@"
SELECT t1.*, t2.`name` AS `clientName`, t2.agent,
    (SELECT EXISTS (SELECT 1 FROM {TABLE_NAME} WHERE `pid` = t1.`id` LIMIT 1)) AS `hasChildren`
FROM {TABLE_NAME} AS t1
LEFT JOIN {DAOThinClient.TABLE_NAME} as t2 ON t1.`name` = t2.`id`
WHERE t1.`id` = {grpid}" ) )
				{
					if ( reader != null && reader.HasRows && reader.Read() )
					{
						ConfigGroup grp = new ConfigGroup( reader.GetInt32( "id" ) )
						{
							ParentId = reader.GetInt32("pid"),
							Platform = (ClientPlatform)reader.GetInt16( "platform" ),
							Type = (ConfigGroupType)reader.GetInt16( "type" ),
							Label = reader.GetString( "label" ),
							Name = reader.GetString( "name" ),
							Domain = reader.GetString( "domain" ),
							Description = reader.GetString( "desc" )
						};

						// Hides the placeholder description given to migrated templates; the
						// comparison ignores case.
						if ( grp.Description.Equals( CONFIG_TEMPLATE_DESC, System.StringComparison.OrdinalIgnoreCase ) )
						{
							grp.Description = string.Empty;
						}

						if ( reader.HasColumnAndNotNull( "clientName" ) )
						{
							grp.Label = reader.GetString( "clientName" );
						}

						if ( reader.HasColumnAndNotNull( "agent" ) )
						{
							grp.AgentType = (AgentType)reader.GetInt16( "agent" );
						}

						grp.HasChildren = reader.GetBooleanOrDefault( "hasChildren", false );

						return grp;
					}
				}
			}

			return new ConfigGroup();
		}

		/// <summary>
		/// Returns -1 for id 0, for a missing row, or without a connection. A root returns 0.
		/// </summary>
		public static int GetParent(int grpid)
		{
			if (DBConnection.Instance.Connected && grpid != 0)
			{
				using ( MySqlDataReader reader = DBConnection.Instance.ExecuteReader( $"SELECT `pid` FROM {TABLE_NAME} WHERE `id` = {grpid}" ) )
				{
					if ( reader != null && reader.HasRows && reader.Read() )
					{
						return reader.GetInt32( 0 );
					}
				}
			}

			return -1;
		}

		/// <summary>
		/// Counts children of every type, including type 0, while GetIdList(pid) skips type 0. The
		/// two can therefore disagree.
		/// </summary>
		public static int GetChildCount(int grpid)
		{
			if (DBConnection.Instance.Connected)
			{
				object result = DBConnection.Instance.ExecuteScalar($"SELECT COUNT(*) FROM {TABLE_NAME} WHERE `pid` = {grpid}");
				if (result != System.DBNull.Value)
				{
					return System.Convert.ToInt32(result);
				}
			}

			return 0;
		}

		public static bool HasChild(int grpid)
		{
			return GetChildCount(grpid) > 0;
		}

		/// <summary>
		/// Depth-first: each child from GetIdList is deleted, with its own subtree, before the
		/// group's own row. Children with type 0 are not visited by this loop.
		/// </summary>
		public static void Delete(int grpid)
		{
			if (DBConnection.Instance.Connected)
			{
				foreach (int id in GetIdList(grpid))
				{
					Delete(id);
				}

				DBConnection.Instance.ExecuteCommand($"DELETE FROM {TABLE_NAME} WHERE `id` = {grpid}");
			}
		}

		/// <summary>
		/// Ids of matching rows, sorted by `name`. The result is empty without a connection or
		/// matches.
		/// </summary>
		public static List<int> GetIdList( string criteria )
		{
			List<int> idList = new List<int>();

			if ( DBConnection.Instance.Connected )
			{
				using ( MySqlDataReader reader = DBConnection.Instance.ExecuteReader( "SELECT `id` FROM config_group WHERE " + criteria + " ORDER BY `name`" ) )
				{
					while ( reader != null && reader.HasRows && reader.Read() )
					{
						idList.Add( reader.GetInt32( 0 ) );
					}
				}
			}

			return idList;
		}

		public static List<int> GetIdList(int pid)
		{
			return GetIdList( "`type` > 0 AND `pid` = " + pid );
		}

		/// <summary>
		/// Returns the ids from idList that still have rows, in the caller's order. ORDER BY FIELD
		/// keeps the query in input order. Intersect keeps the order of idList and drops
		/// duplicates. Example: [5,3,5,9] with no row 9 gives [5,3]. A null or empty list gives an
		/// empty list.
		/// </summary>
		public static List<int> GetExistingIdList( List<int> idList )
		{
			if ( idList != null && idList.Count > 0 )
			{
				string joined = idList.StringJoin( "," );

				if ( DBConnection.Instance.Connected && joined.IsEmpty() == false )
				{
					List<int> existingIdList = new List<int>();

					using ( MySqlDataReader reader = DBConnection.Instance.ExecuteReader( "SELECT `id` FROM config_group WHERE `id` IN (" + joined + ") ORDER BY FIELD(`id`, " + joined + ")" ) )
					{
						while ( reader != null && reader.HasRows && reader.Read() )
						{
							existingIdList.Add( reader.GetInt32( 0 ) );
						}
					}

					return idList.Intersect( existingIdList ).ToList();
				}
			}

			return new List<int>();
		}

		/// <summary>
		/// Every group whose type is above 0, sorted by name.
		/// </summary>
		public static List<int> GetIdList()
		{
			return GetIdList( "`type` > 0" );
		}

		/// <summary>
		/// Bulk form of Get: one query builds groups with the same mapping, client join and
		/// HasChildren flag. Rows come back in idList order through ORDER BY FIELD. Ids without
		/// rows are left out, and a repeated id yields one group. Example: [7,2,7] gives groups 7
		/// and 2.
		/// </summary>
		public static List<ConfigGroup> GetList( List<int> idList )
		{
			List<ConfigGroup> grpList = new List<ConfigGroup>();

			if ( idList != null && idList.Count > 0 )
			{
				string joined = idList.StringJoin(",");

				if ( DBConnection.Instance.Connected && joined.IsEmpty() == false)
				{
					using ( MySqlDataReader reader = DBConnection.Instance.ExecuteReader( string.Concat( @"
SELECT t1.*, t2.`name` AS `clientName`, t2.agent,
    (SELECT EXISTS (SELECT 1 FROM config_group WHERE `pid` = t1.`id` LIMIT 1)) AS `hasChildren`
FROM config_group AS t1
LEFT JOIN client as t2 ON t1.`name` = t2.`id`
WHERE t1.`id` IN (", joined, @")
ORDER BY FIELD(t1.`id`, ", joined, ")" ) ) )
					{
						while ( reader != null && reader.HasRows && reader.Read() )
						{
							ConfigGroup grp = new ConfigGroup( reader.GetInt32( "id" ) )
							{
								ParentId = reader.GetInt32("pid"),
								Platform = (ClientPlatform)reader.GetInt16("platform"),
								Type = (ConfigGroupType)reader.GetInt16("type"),
								Label = reader.GetString("label"),
								Name = reader.GetString("name"),
								Domain = reader.GetString("domain"),
								Description = reader.GetString("desc")
							};

							if ( grp.Description.Equals( CONFIG_TEMPLATE_DESC, System.StringComparison.OrdinalIgnoreCase ) )
							{
								grp.Description = string.Empty;
							}

							if ( reader.HasColumnAndNotNull( "clientName" ) )
							{
								grp.Label = reader.GetString( "clientName" );
							}

							if ( reader.HasColumnAndNotNull( "agent" ) )
							{
								grp.AgentType = (AgentType)reader.GetInt16( "agent" );
							}

							grp.HasChildren = reader.GetBooleanOrDefault( "hasChildren", false );

							grpList.Add( grp );
						}
					}
				}
			}
			
			return grpList;
		}

		/// <summary>
		/// Runs one Get query for each typed child of pid, in name order.
		/// </summary>
		public static List<ConfigGroup> GetList(int pid)
		{
			List<ConfigGroup> grpList = new List<ConfigGroup>();
			foreach (int grpid in GetIdList(pid))
			{
				grpList.Add(Get(grpid));
			}

			return grpList;
		}

		public static List<ConfigGroup> GetSubGroupList(int pid)
		{
			List<ConfigGroup> grpList = new List<ConfigGroup>();
			foreach (int grpid in GetIdList(pid))
			{
				ConfigGroup grp = Get(grpid);
				// Keeps children whose type value is below ThinClient. Thin clients are kept only
				// when they have children of their own.
				if (grp.Type < ConfigGroupType.ThinClient || (grp.Type == ConfigGroupType.ThinClient && grp.HasChildren))
				{
					grpList.Add(grp);
				}
			}

			return grpList;
		}

		/// <summary>
		/// Returns the first group of that type. For the root types this is the single row Init
		/// creates.
		/// </summary>
		public static int GetRootId(ConfigGroupType type)
		{
			return FindGroupIdWhere("`type` = " + (int)type);
		}

		public static int FindRoamingUser(string name)
		{
			if (DBConnection.Instance.Connected)
			{
				return FindGroupIdWhere( "`type` = @type AND `name` = @name", new MySqlParameter( "@type", (int)ConfigGroupType.RoamingUser ), new MySqlParameter( "@name", name ));
			}

			return -1;
		}

		/// <summary>
		/// For local users the `domain` column holds the id argument, so a user is matched by that
		/// id together with the name.
		/// </summary>
		public static int FindLocalUser( string id, string name )
		{
			if ( DBConnection.Instance.Connected )
			{
				return FindGroupIdWhere( "`type` = @type AND `domain` = @domain AND `name` = @name", new MySqlParameter( "@type", (int)ConfigGroupType.LocalUser ), new MySqlParameter( "@domain", id ), new MySqlParameter( "@name", name ) );
			}

			return -1;
		}

		public static int FindDomainUser(string domain, string name)
		{
			if (DBConnection.Instance.Connected)
			{
				return FindGroupIdWhere( "`type` = @type AND `domain` = @domain AND `name` = @name", new MySqlParameter( "@type", (int)ConfigGroupType.DomainUser ), new MySqlParameter( "@domain", domain ), new MySqlParameter( "@name", name ) );
			}

			return -1;
		}

		public static int FindThinClient(string id)
		{
			if (DBConnection.Instance.Connected)
			{
				return FindGroupIdWhere( "`type` = @type AND `name` = @name", new MySqlParameter( "@type", (int)ConfigGroupType.ThinClient ), new MySqlParameter( "@name", id ) );
			}

			return -1;
		}

		public static int FindTemplateId(string name)
		{
			if (DBConnection.Instance.Connected)
			{
				return FindGroupIdWhere( "`type` = @type AND `name` = @name", new MySqlParameter( "@type", (int)ConfigGroupType.ConfigTemplate ), new MySqlParameter( "@name", name ) );
			}

			return -1;
		}

		public static ConfigGroup FindTemplate( string name )
		{
			if ( DBConnection.Instance.Connected )
			{
				using ( MySqlDataReader reader = DBConnection.Instance.ExecuteReader( @"
SELECT t1.*,
    (SELECT EXISTS (SELECT 1 FROM config_group WHERE `pid` = t1.`id` LIMIT 1)) AS `hasChildren`
FROM config_group AS t1
WHERE `type` = @type AND `name` = @name",
						new MySqlParameter( "@type", (int)ConfigGroupType.ConfigTemplate ), new MySqlParameter( "@name", name ) ) )
				{
					if ( reader != null && reader.HasRows && reader.Read() )
					{
						ConfigGroup grp = new ConfigGroup( reader.GetInt32( "id" ) )
						{
							ParentId = reader.GetInt32( "pid" ),
							Platform = (ClientPlatform)reader.GetInt16( "platform" ),
							Type = (ConfigGroupType)reader.GetInt16( "type" ),
							Label = reader.GetString( "label" ),
							Name = reader.GetString( "name" ),
							Domain = reader.GetStringOrDefault( "domain" ),
							Description = reader.GetStringOrDefault( "desc" )
						};

						if ( grp.Description.Equals( CONFIG_TEMPLATE_DESC, System.StringComparison.OrdinalIgnoreCase ) )
						{
							grp.Description = string.Empty;
						}

						grp.HasChildren = reader.GetBooleanOrDefault( "hasChildren", false );

						return grp;
					}
				}
			}

			return new ConfigGroup();
		}

		/// <summary>
		/// Distinct domain values of all domain-user groups, sorted alphabetically.
		/// </summary>
		public static List<string> GetDomainList()
		{
			List<string> domainList = new List<string>();

			if ( DBConnection.Instance.Connected )
			{
				using ( MySqlDataReader reader = DBConnection.Instance.ExecuteReader( $"SELECT DISTINCT(`domain`) FROM {TABLE_NAME} WHERE `type` = {(int)ConfigGroupType.DomainUser} ORDER BY `domain`" ) )
				{
					while ( reader != null && reader.HasRows && reader.Read() )
					{
						domainList.Add( reader.GetString( 0 ) );
					}
				}
			}

			return domainList;
		}

		/// <summary>
		/// True when a thin-client group with that client id in `name` exists. False without a
		/// connection.
		/// </summary>
		public static bool ThinClientExist(string id)
		{
			return (DBConnection.Instance.Connected && System.Convert.ToBoolean(DBConnection.Instance.ExecuteScalar($"SELECT EXISTS (SELECT 1 FROM {TABLE_NAME} WHERE `type` = {(int)ConfigGroupType.ThinClient} AND `name` = @name LIMIT 1)", new MySqlParameter( "@name", id ))));
		}
	}
}
