/*
 * Manages one user's 5250 emulation settings, which live in a registry reached through a remoting
 * client. Each operation first opens a root handle for the given uid, then opens a subkey under
 * it. A handle of -1 from either call is taken as failure, and the method returns quietly. Copy,
 * Delete and the load and save in Edit run as progress jobs named by method, and New simply goes
 * through Edit.
 */
using System;
using System.Collections;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Drawing;
using Microsoft.Win32;
using Microsoft.Win32.SafeHandles;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.AccessControl;

using Brimelio.Manager.Console;

using Brimelio.Manager.Common;
using Brimelio.Manager.Console.Controls;
using Brimelio.Manager.Client;

namespace Brimelio.Manager.Console.Plugins.SolrizaPlugin
{
	public class SolrizaConfig : IMgrConsolePlugin
	{
    // declarations
 		public delegate void ProgressOp(object state); 
    public static String    _name = "SolrizaConfig";
    public static String   _connName = "5250 Settings";
    public static String   _description = "Solriza 5250 Emulation Configuration"; 
    public const String    REG_MAIN_KEY_PATH = @"SOFTWARE\telveNia\MgrService\SolrizaPlugin";
	  SolrizaSettings       _settings;
    /// <summary>
    /// Taken once, when the plugin is constructed. Every method checks it for null before using it.
    /// </summary>
    RemotingClient         _remoting = RemotingClient.GetInstance();

    public SolrizaConfig()
		{
		}

    public bool CanDo(MgrConsolePluginOperation op)
    {
    
      return true;
    }

    public void Copy(int srcId, string name, int dstId)
    {
      int  srcroot=-1, srckey=-1, dstroot=-1, dstkey=-1;
      if (_remoting == null)
      {
        return;
      }
      // The || chain stops at the first -1, so any handle after it keeps its initial -1. The
      // destination key is opened with true; every other open in this class passes false.
      if ( -1 == (srcroot = _remoting.Reg_OpenRoot(srcId)) ||
           -1 == (dstroot = _remoting.Reg_OpenRoot(dstId)) ||
           -1 == (srckey  = _remoting.Reg_OpenKey(srcroot,Properties.Resources.SolrizaKey,false)) ||
           -1 == (dstkey  = _remoting.Reg_OpenKey(dstroot,Properties.Resources.SolrizaKey,true)))
      {
        return;
      }
      
      ProgressForm.DoProgressJob("Copying 5250 Emulation settings...",  _remoting,"Reg_DuplicateSubKeys", srckey,dstkey,true);  

    }

    public void Delete(int uid, string name)
    {
      int  regRootNode=-1, regKey=-1;
      if (_remoting == null)
      {
        return;
      }
      if ( -1 == (regRootNode = _remoting.Reg_OpenRoot(uid)) ||
           -1 == (regKey  = _remoting.Reg_OpenKey(regRootNode, Properties.Resources.SolrizaKey,false)))
      {
        return;
      }

      ProgressForm.DoProgressJob("Deleting 5250 Emulation settings...",  _remoting,"Reg_DeleteKey", regKey);  
    }

    public void Edit(IMgrConsole console, int uid, string name)
    { 
      int  regRootNode=-1;
      ClientConfigForm cfgform = null;
      DialogResult     resDlg = DialogResult.None;

      if (_remoting == null)
      {
        return;
      }
      if ( -1 == (regRootNode = _remoting.Reg_OpenRoot(uid)) )
      {
        return;
      }


      // A new settings object is built on each Edit, replacing any earlier one held in _settings.
      _settings=new SolrizaSettings(_remoting, regRootNode);
      ProgressForm.DoProgressJob("Loading SolriZa Emulation settings...",  _settings,"GetSettings", null); 
      cfgform=new ClientConfigForm(_settings); 
      resDlg = cfgform.ShowDialog();
      if (resDlg == DialogResult.OK)
      {
        // If the settings object still has its load thread, the code blocks on it, under a wait
        // cursor, before the save job starts. Cancelling the dialog skips the save entirely.
        if (_settings.getEmulSettingsThread != null)
        {
          Cursor.Current = Cursors.WaitCursor;
          _settings.getEmulSettingsThread.Join();
          Cursor.Current = Cursors.Default;
        }
        ProgressForm.DoProgressJob("Saving SolriZa Emulation settings...",  _settings,"SaveSettings", null); 
      }
    }
    public ArrayList EnumerateConnections(int uid)
    {
      int regRootNode=-1;
      ArrayList connections=new ArrayList();
      // Success here means a handle greater than 0, unlike the -1 test used elsewhere. A handle of
      // 0 therefore yields no connection. The list holds at most one entry.
      if (_remoting != null && (regRootNode = _remoting.Reg_OpenRoot(uid)) >0)
      {
        if (_remoting.Reg_OpenKey(regRootNode,Properties.Resources.SolrizaKey, false) > 0)
        {
          connections.Add(new ClientConnection(_name, _connName, uid));
        }
      }
      return connections;
    }

    public bool Exist(int uid, string name)
    {
      int  regRootNode=-1, regKey=-1;
      if (_remoting == null)
      {
        return false;
      }
      if ( -1 == (regRootNode = _remoting.Reg_OpenRoot(uid)) ||
           -1 == (regKey  = _remoting.Reg_OpenKey(regRootNode,Properties.Resources.SolrizaKey, false)))
      {
        return false;
      }
      else
      {
        return true;
      }
    }

    public string GetDescription()
    {
      return _description;
    }

    public Image GetIcon(MgrConsolePluginIconType type)
    {
      switch (type)
      {
      case MgrConsolePluginIconType.FORM_ICON:
        // Any icon type not listed falls through to default and returns null.
        return Properties.Resources.bosemul32.ToBitmap();
        case MgrConsolePluginIconType.TOOLBAR_ICON:
          return Properties.Resources.bosemul32_alt.ToBitmap();
        case MgrConsolePluginIconType.EVENTLOG_ICON:
          return Properties.Resources.bosemul16.ToBitmap();
        default:
          return null;
      }
    }

    public string GetPluginName()
    {
      return _name;
    }

    public string GetPlatformName()
    {
      return "Windows";
    }

    public bool HasClient(int uid)
    {
      int regRootNode=-1, regClient=-1;
      if (_remoting == null)
      {
        return false;
      }
      // Opens the client-registration key under the user's root, then a subkey named after this
      // plugin. It returns true only when all three opens succeed.
      if ((-1 == (regRootNode = _remoting.Reg_OpenRoot(uid))) ||
          (-1 == (regClient = _remoting.Reg_OpenKey(regRootNode,Properties.Resources.ClientRegistrationKey,false))) ||
          (-1 == (_remoting.Reg_OpenKey(regClient,_name,false))))
      {
        return false;
      }
      return true;
    }

    public void New(IMgrConsole console, int uid)
    {
        // Creating settings reuses the edit flow under the connection name. An existing key is
        // therefore edited, not replaced.
        Edit(console,uid,_connName);
    }
	}
}
