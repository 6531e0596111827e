/*
 * Parses firmware package names of the form "name_9.1.2.tar" and installs those packages by
 * extracting them from the shared folder into a same-named directory under the HTTP root.
 * GetVersion and GetGeneration read the version from the name after IsValidFileName accepts it.
 * The install and compatibility checks all build their paths from the file name through
 * GetInstallPath, so a package counts as installed exactly when that directory exists.
 */
using System;
using System.IO;
using Brimelio.Manager.Logger;
using Brimelio.Manager.Settings;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Server.TC
{
	public class ObderenFirmware
	{
		/// <summary>
		/// These values match the first version number of a firmware name, which GetGeneration
		/// casts directly, so a first number with no member here still casts to an unnamed
		/// Generation value.
		/// </summary>
		public enum Generation {
			NONE				= 0,
			CM					= 8,
			OBDEREN					= 9,
		}

		public static bool IsValidFileName(string fwFileName){
			string nameWithoutExt = Path.GetFileNameWithoutExtension(fwFileName);
			if(fwFileName == null || fwFileName.Equals("")
				|| !Path.GetExtension(fwFileName).Equals(".tar")
				|| nameWithoutExt.Contains("_") == false ){
				return false;
			}
			return true;
		}
		public static string GetName(string fwFileName){
			return Path.GetFileNameWithoutExtension(fwFileName);
		}
		/// <summary>
		/// The base name must split at '_' into exactly two parts, and the second part at '.' into
		/// at least three integers: "fw_9.1.2.tar" gives [9,1,2], "fw_9.1.tar" or "a_b_9.1.2.tar"
		/// give null, and a non-numeric part throws, is logged and gives null.
		/// </summary>
		public static int[] GetVersion(string fwFileName){
			int[] version = null;
			if(!IsValidFileName(fwFileName)){
				return null;
			}
			try{
				string[] arr = GetName(fwFileName).Split("_".ToCharArray());
				if(arr.Length==2){
					string[] verArr = arr[1].Split(".".ToCharArray());
					if(verArr.Length >= 3){
						 version = new int[verArr.Length];
						 for(int i=0;i < version.Length;i++){
							 version[i] = Int32.Parse(verArr[i]);
						 }
					}
				}
			}catch(Exception e){
				ServerLog.LogException(e);
				return null;
			}
			return version;
		}
		public static Generation GetGeneration(string fwFileName){
			Generation gen = Generation.NONE;
			int[] version = GetVersion(fwFileName);
			if(version != null  && version.Length >= 1){
				return (Generation)version[0];
			}
			return gen;
		}
		public static string GetInstallPath(string fwFileName)
		{
			return GetInstallPath(fwFileName,false);
		}
		public static string GetInstallPath(string fwFileName, bool create)
		{
			// The folder takes the file name without its extension, so "fw_9.1.2.tar" maps to
			// NxcHTTPRoot/fw_9.1.2.
			string dest = Path.Combine(MgrSettings.GetInstance().NxcHTTPRoot, GetName(fwFileName));
			if(create && !Directory.Exists(dest)){
				Directory.CreateDirectory(dest);
			}
			return dest;
		}

		public static string[] GetInstalledVersions()
		{
			return Directory.GetDirectories(MgrSettings.GetInstance().NxcHTTPRoot);
		}

		public static bool IsCompatibleWith(string fwFileName, string model)
		{
			string tarfile;
			string modelArchive = model + ".tar.gz";
			try{
				// Leading and trailing slashes are trimmed because Path.Combine returns a rooted
				// second argument unchanged and would drop SharePath.
				tarfile = Path.Combine(ShareSettings.GetInstance().SharePath,fwFileName.Trim("/\\".ToCharArray()));
				return SevenZip.FileExists(tarfile,modelArchive);
			}catch(Exception e){
				ServerLog.LogException(e);
			}
			return false;
		}

		public static bool IsInstalled(string fwFileName)
		{
			return IsValidFileName(fwFileName) && Directory.Exists(GetInstallPath(fwFileName));
		}

		public static bool IsInstalledCompatWith(string fwFileName, string model)
		{
			string installPath = GetInstallPath(fwFileName,false);
			// This checks the extracted tree on disk, whereas IsCompatibleWith looks inside the
			// tar in the shared folder for the same "<model>.tar.gz" entry.
			string modelArchive = Path.Combine(installPath,model+".tar.gz");
			return File.Exists(modelArchive);
		}

		public static bool InstallFirmware(string fwFileName)
		{
			FileInfo fwfi = null;
			DirectoryInfo nxcdi = null;
			try{
				if(!IsValidFileName(fwFileName)){
					ServerLog.LogError("Invalid firmware filename specified.");
					return false;
				}

				// An existing install directory ends the call with success, so calling this again
				// does not extract a second time.
				if(IsInstalled(fwFileName)){
					return true;
				}

				fwfi = new FileInfo(Path.Combine(ShareSettings.GetInstance().SharePath,fwFileName.Trim("/\\".ToCharArray())));
				nxcdi = new DirectoryInfo(GetInstallPath(fwFileName,true));

				ServerLog.LogError("Install '"+fwfi.FullName+"' to '"+nxcdi.FullName+"'");
				SevenZip.ExtractAllTo(fwfi.FullName,nxcdi.FullName);
				return true;
			}catch(Exception e){
				ServerLog.LogException(e);
				return false;
			}
		}

	}
}
