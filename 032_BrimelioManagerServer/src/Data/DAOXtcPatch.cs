/*
 * Stores patches in the xtc_patch table and their file copy jobs in xtc_file_copy, linked by
 * patch_id, with every statement going through the DBConnection singleton. The static constructor
 * creates the tables before the class is first used. All reads funnel through _Get, which maps one
 * patch row by column position and then runs a second query to attach that patch's copy jobs.
 * Insert writes the patch row first and uses its new auto-increment id as patch_id for each job.
 * Update and Delete rewrite or remove the jobs by patch_id alongside the patch row.
 */
using System.Data.Odbc;
using System.Collections;
using Brimelio.Manager.Common;

namespace Brimelio.Manager.Server.Data
{
	/// <summary>
	/// Data access for XTC patches and their file copy jobs.
	/// </summary>
	public class DAOXtcPatch
	{
		/// <summary>
		/// Runs once, before the first static member is used, so the tables exist before any query
		/// below; the column order created here is the order _Get reads by index.
		/// </summary>
		static DAOXtcPatch()
		{
			if (!DBConnection.GetInstance().TableExists("xtc_patch"))
			{
				DBConnection.GetInstance().ExecSQL(
					"CREATE TABLE IF NOT EXISTS `xtc_patch` ("+
					"`id` int(11) NOT NULL auto_increment, "+
					"`flush` tinyint(1) NOT NULL, "+
					"`disable_ewf` tinyint(1) NOT NULL, "+
					"`commit_ewf` tinyint(1) NOT NULL, "+
					"`name` text NOT NULL, "+
					"`exe` text NOT NULL, "+
					"`cmdline` text NOT NULL, "+
					"PRIMARY KEY  (`id`)"+
					") ENGINE=MyISAM  DEFAULT CHARSET=latin1;"
				);
			}

			if (!DBConnection.GetInstance().TableExists("xtc_patch_copy"))
			{
				DBConnection.GetInstance().ExecSQL(
					"CREATE TABLE IF NOT EXISTS `xtc_file_copy` ("+
					"`id` int(11) NOT NULL auto_increment, "+
					"`patch_id` int(11) NOT NULL, "+
					"`filename` text NOT NULL, "+
					"`src` text NOT NULL, "+
					"`dst` text NOT NULL, "+
					"PRIMARY KEY  (`id`)"+
					") ENGINE=MyISAM  DEFAULT CHARSET=latin1;"
				);
			}
		}

		/// <summary>
		/// Advances the reader by exactly one row and returns null when the reader is null or no
		/// row is left, which is how GetPatchList knows to stop. Columns 0 to 6 map to id, flush,
		/// disable_ewf, commit_ewf, name, exe and cmdline, so reordering table columns breaks this
		/// mapping.
		/// </summary>
		private static XtcPatch _Get(OdbcDataReader reader)
		{
			XtcPatch patch = null;
			XtcFileCopy fileCopy = null;

			if (reader != null)
			{
				if (reader.Read())
				{
					patch = new XtcPatch();
					patch.Id = reader.GetInt32(0);
					patch.FlushReboot = reader.GetBoolean(1);
					patch.DisableEWF = reader.GetBoolean(2);
					patch.CommitEWF = reader.GetBoolean(3);
					patch.Name = reader.GetString(4);
					patch.Execute = reader.GetString(5);
					patch.CommandLine = reader.GetString(6);

					// Copy jobs come from a separate query per patch; reading starts at column 2
					// because columns 0 and 1 hold the job id and patch_id.
					OdbcDataReader file = DBConnection.GetInstance().ExecuteReader("SELECT * FROM `xtc_file_copy` WHERE `patch_id`=?", new OdbcParameter("@p1", patch.Id));

					if (file != null)
					{
						while (file.Read())
						{
							fileCopy = new XtcFileCopy();
							fileCopy.FileName = file.GetString(2);
							fileCopy.SourcePath = file.GetString(3);
							fileCopy.DestinationPath = file.GetString(4);

							patch.FileCopyJobs.Add(fileCopy);
						}

						file.Close();
					}
				}
			}

			return patch;
		}

		public static XtcPatch Get(int id)
		{
			OdbcDataReader reader;
			XtcPatch patch = null;

			if ((reader = DBConnection.GetInstance().ExecuteReader("SELECT * FROM `xtc_patch` WHERE id=?", new OdbcParameter("@p1", id))) != null)
			{
				patch = _Get(reader);

				reader.Close();
			}

			return patch;
		}

		/// <summary>
		/// Names are not unique in the table, and _Get reads only one row, so only the first
		/// matching patch is returned.
		/// </summary>
		public static XtcPatch Get(string name)
		{
			OdbcDataReader reader;
			XtcPatch patch = null;

			if ((reader = DBConnection.GetInstance().ExecuteReader("SELECT * FROM `xtc_patch` WHERE name=?", new OdbcParameter("@p1", name))) != null)
			{
				patch = _Get(reader);

				reader.Close();
			}

			return patch;
		}

		public static ArrayList GetIdList()
		{
			OdbcDataReader reader;
			ArrayList list = new ArrayList();

			// Reads ids from xtc_patch.
			if ((reader = DBConnection.GetInstance().ExecuteReader("SELECT id FROM `xtc_patch`")) != null)
			{
				while (reader.Read())
				{
					list.Add(reader.GetInt32(0));
				}

				reader.Close();
			}

			return list;
		}

		public static ArrayList GetPatchList()
		{
			OdbcDataReader reader;
			XtcPatch patch = null;
			ArrayList list = new ArrayList();

			if ((reader = DBConnection.GetInstance().ExecuteReader("SELECT * FROM `xtc_patch`")) != null)
			{
				// Each call consumes one row, so the loop ends on the first null; with n patches
				// this runs n + 1 queries in total.
				while ((patch = _Get(reader)) != null)
				{
					list.Add(patch);
				}

				reader.Close();
			}

			return list;
		}

		/// <summary>
		/// Returns the new patch id, which is also written as patch_id on every inserted copy job.
		/// </summary>
		public static int Insert(XtcPatch patch)
		{
			int iRet;
			OdbcParameter[] p = null;

			p = new OdbcParameter[6];
			p[0] = new OdbcParameter("@p1", patch.FlushReboot);
			p[1] = new OdbcParameter("@p2", patch.DisableEWF);
			p[2] = new OdbcParameter("@p3", patch.CommitEWF);
			p[3] = new OdbcParameter("@p4", patch.Name);
			p[4] = new OdbcParameter("@p5", patch.Execute);
			p[5] = new OdbcParameter("@p6", patch.CommandLine);

			DBConnection.GetInstance().ExecuteNonQuery("INSERT INTO `xtc_patch`(flush,disable_ewf,commit_ewf,name,exe,cmdline) VALUES(?,?,?,?,?,?)", p);

			// Must be read right after the patch insert, because each copy job insert below
			// creates its own auto-increment id.
			iRet = DBConnection.GetInstance().GetLastInsertId();

			foreach (XtcFileCopy fileCopy in patch.FileCopyJobs)
			{
				p = new OdbcParameter[4];
				p[0] = new OdbcParameter("@p1", iRet);
				p[1] = new OdbcParameter("@p2", fileCopy.FileName);
				p[2] = new OdbcParameter("@p3", fileCopy.SourcePath);
				p[3] = new OdbcParameter("@p4", fileCopy.DestinationPath);

				DBConnection.GetInstance().ExecuteNonQuery("INSERT INTO `xtc_file_copy`(patch_id,filename,src,dst) VALUES(?,?,?,?)", p);
			}

			return iRet;
		}

		/// <summary>
		/// patch.Id must hold an existing row's id; it drives both the UPDATE and the job
		/// replacement.
		/// </summary>
		public static void Update(XtcPatch patch)
		{
			OdbcParameter[] p = null;

			p = new OdbcParameter[7];
			p[0] = new OdbcParameter("@p1", patch.FlushReboot);
			p[1] = new OdbcParameter("@p2", patch.DisableEWF);
			p[2] = new OdbcParameter("@p3", patch.CommitEWF);
			p[3] = new OdbcParameter("@p4", patch.Name);
			p[4] = new OdbcParameter("@p5", patch.Execute);
			p[5] = new OdbcParameter("@p6", patch.CommandLine);
			p[6] = new OdbcParameter("@p7", patch.Id);

			DBConnection.GetInstance().ExecuteNonQuery("UPDATE `xtc_patch` SET flush=?,disable_ewf=?,commit_ewf=?,name=?,exe=?,cmdline=? WHERE id=?", p);

			//Delete all file copy jobs for this patch. Then add them as if they were inserted.
			DBConnection.GetInstance().ExecuteNonQuery("DELETE FROM `xtc_file_copy` WHERE `patch_id`=?", new OdbcParameter("@p1", patch.Id));

			// Jobs are reinserted with new ids, so the list on the patch fully replaces what was
			// stored, and an empty list leaves the patch with no jobs.
			foreach (XtcFileCopy fileCopy in patch.FileCopyJobs)
			{
				p = new OdbcParameter[4];
				p[0] = new OdbcParameter("@p1", patch.Id);
				p[1] = new OdbcParameter("@p2", fileCopy.FileName);
				p[2] = new OdbcParameter("@p3", fileCopy.SourcePath);
				p[3] = new OdbcParameter("@p4", fileCopy.DestinationPath);

				DBConnection.GetInstance().ExecuteNonQuery("INSERT INTO `xtc_file_copy`(patch_id,filename,src,dst) VALUES(?,?,?,?)", p);
			}
		}

		/// <summary>
		/// The same single parameter holds the id value for both statements, as the patch id and as
		/// patch_id.
		/// </summary>
		public static void Delete(int id)
		{
			OdbcParameter[] p = new OdbcParameter[1];

			p[0] = new OdbcParameter("@p1", id);

			DBConnection.GetInstance().ExecuteNonQuery("DELETE FROM `xtc_patch` WHERE `id`=?", p);

			//Delete all file copy jobs for this patch.
			DBConnection.GetInstance().ExecuteNonQuery("DELETE FROM `xtc_file_copy` WHERE `patch_id`=?", p);
		}
	}
}
