using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using Brimelio.Controls;
using Brimelio.Manager.Client;
using Brimelio.Manager.Common;
using Brimelio.Manager.Console;
using Brimelio.Manager.Plugins.ObderenRdpPlugin.Properties;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Plugins.ObderenRdpPlugin
{
   /// <summary>
   /// The RDP plugin for configuring RDP connections
   /// </summary>
   public class ObderenRdpConfig : IMgrConsolePlugin
   {
      /// <summary>
      /// Plugin name
      /// </summary>
      public const string Name = "ObderenRdpConfig";

      /// <summary>
      /// Plugin description
      /// </summary>
      public const string Description = "RDP Connection";

      /// <summary>
      /// ObderenRdpSettings form
      /// </summary>
      ObderenRdpSettings settings;

      /// <summary>
      /// The global remoting client instance
      /// </summary>
      RemotingClient remoting = RemotingClient.Instance;
      
      /// <summary>
      /// Plugin constructor
      /// </summary>
      public ObderenRdpConfig()
      {}

      /// <summary>
      /// Indicates whether this plugin supports the given operation
      /// </summary>
      /// <param name="uid">The uid of the Obderen client that would be operated on, or -1 for global operations</param>
      /// <param name="op">The operation to perform</param>
      /// <returns>true if the plugin supports the given operation</returns>
      public bool CanDo(int uid, MgrConsolePluginOperation op)
      {
         return true;
      }

      /// <summary>
      /// Copies an RDP connection settings to a different client
      /// </summary>
      /// <param name="srcId">Source client id</param>
      /// <param name="name">Name of the connection to copy</param>
      /// <param name="dstId">Destination client id</param>
      public void Copy(int srcId, string name, int dstId)
      {
         // Handles start at -1 and only a value above zero counts as open, so a zero or negative
         // result from any call stops the copy with no message.
         int srcRoot = -1;
         int srcKey = -1;
         int dstRoot = -1;
         int dstKey = -1;

         if (remoting != null)
         {
            // The source root is opened read-only and the destination root writable, because only
            // the destination is changed.
            if ((srcRoot = remoting.Reg_OpenRoot(srcId, false)) > 0)
            {
               if ((dstRoot = remoting.Reg_OpenRoot(dstId, true)) > 0)
               {
                  if ((srcKey = remoting.Reg_OpenKey(srcRoot,
                     Path.Combine(Resources.RDESKTOP_CONNECTIONS_KEY, name), false)) > 0)
                  {
                     // The key is created rather than opened, so the copy works whether or not the
                     // destination already has a connection of this name.
                     if ((dstKey = remoting.Reg_CreateKey(dstRoot,
                        Path.Combine(Resources.RDESKTOP_CONNECTIONS_KEY, name))) > 0)
                     {
                        // The progress box opens only after all four handles are valid, so a
                        // failed open never leaves a dialog waiting for Complete.
                        ProgressDialogBox pbox = ProgressDialogBox.Show("Copying RDP connection settings...");

                        // As in Delete, Edit and New, the config uuid of the destination client is
                        // updated, so its configuration is marked as changed.
                        remoting.Reg_DuplicateSubKeys(srcKey, dstKey, true);
                        remoting.ClientCfg_UpdateConfigUuid(dstId);

                        pbox.Complete();
                     }
                  }
               }
            }
         }
      }

      /// <summary>
      /// Deletes an RDP connection setting from a client
      /// </summary>
      /// <param name="uid">The client id</param>
      /// <param name="name">The connection name to delete</param>
      public void Delete(int uid, string name)
      {
         int root = -1;
         int key = -1;

         if (remoting != null)
         {
            if ((root = remoting.Reg_OpenRoot(uid, false)) > 0)
            {
               // The root is opened read-only, yet the opened key is then deleted; the delete goes
               // through this handle.
               if ((key = remoting.Reg_OpenKey(root,
                  Path.Combine(Resources.RDESKTOP_CONNECTIONS_KEY, name), false)) > 0)
               {
                  ProgressDialogBox pbox = ProgressDialogBox.Show("Deleting RDP connection settings...");

                  remoting.Reg_DeleteKey(key);
                  // The config uuid is updated only after the key is deleted, marking the client's
                  // configuration as changed.
                  remoting.ClientCfg_UpdateConfigUuid(uid);

                  pbox.Complete();
               }
            }
         }
      }

      /// <summary>
      /// Opens the dialog box for modifying an existing RDP connection and applies the settings
      /// </summary>
      /// <param name="uid">The uid of the Obderen client</param>
      /// <param name="connName">The server name</param>
      public void Edit(IMgrConsole console, int uid, string connName)
      {
         int key = -1;

         if (remoting != null)
         {
            // The root is opened read-only for loading, and the same handle is later used by
            // SaveSettings.
            if ((key = remoting.Reg_OpenRoot(uid, false)) > 0)
            {
               // The settings object is kept in a field, so each Edit or New replaces the one from
               // the previous call.
               settings = new ObderenRdpSettings(remoting, key, connName);

               ProgressDialogBox pbox = ProgressDialogBox.Show("Loading RDP Connection settings...");
               // Settings are loaded before the form is built, so the form shows the stored
               // values.
               settings.GetSettings();
               pbox.Complete();

               ObderenRdpCfgForm cfg = new ObderenRdpCfgForm(settings);
               // Cancelling the dialog saves nothing and leaves the config uuid untouched.
               if (DialogResult.OK == cfg.ShowDialog(console))
               {
                  pbox = ProgressDialogBox.Show("Saving RDP Connection settings...");
                  settings.SaveSettings();
                  remoting.ClientCfg_UpdateConfigUuid(uid);
                  pbox.Complete();
               }
            }
         }
      }

      /// <summary>
      /// Enumerates the RDP connections that a client has configured
      /// </summary>
      /// <param name="uid">The client id</param>
      /// <returns>A list of ClientConnection objects, or an empty list if
      /// the client has no connections, or the uid is not valid</returns>
      public List<ClientConnection> EnumerateConnections(int uid)
      {
         int root = -1;
         int key = -1;

         if (remoting != null)
         {
            if ((root = remoting.Reg_OpenRoot(uid, false)) > 0)
            {
               if ((key = remoting.Reg_OpenKey(root, Resources.RDESKTOP_CONNECTIONS_KEY, false)) > 0)
               {
                  // Empty subkey names are skipped, so a blank name never becomes a connection
                  // entry.
                  return remoting.Reg_EnumerateSubKeys(key)
                  .Where(n => !n.IsEmpty())
                  .Select(n => new ClientConnection(Name, n, uid))
                  .ToList();
               }
            }
         }

         // Reached on a null remoting client, an invalid uid or a client without the connections
         // key; callers always get a list, never null.
         return new List<ClientConnection>();
      }

      /// <summary>
      /// Determines whether a given client has an RDP connection
      /// </summary>
      /// <param name="uid">The client id</param>
      /// <param name="connName">The RDP connection name</param>
      public bool Exists(int uid, string connName)
      {
         int root = -1;
         int key = -1;

         if (remoting != null)
         {
            if ((root = remoting.Reg_OpenRoot(uid, false)) > 0)
            {
               if ((key = remoting.Reg_OpenKey(root, Resources.RDESKTOP_CONNECTIONS_KEY,
                  false)) > 0)
               {
                  // The match is on the exact subkey name, with the list's default string
                  // comparison.
                  return remoting.Reg_EnumerateSubKeys(key).Contains(connName);
               }
            }
         }

         return false;
      }

      /// <summary>
      /// Gets the RDP plugin description, which will be the displayed name in
      /// the Manager Console
      /// </summary>
      public string GetDescription()
      {
         return Description;
      }

      /// <summary>
      /// Gets the RDP plugin tree node icon
      /// </summary>
      /// <param name="type">The icon type requested</param>
      /// <returns>An Image</returns>
      public Image GetIcon(MgrConsolePluginIconType type)
      {
         switch (type)
         {
            case MgrConsolePluginIconType.LARGE:
               return Resources.connection32.ToBitmap();
            case MgrConsolePluginIconType.ALT_LARGE:
               return Resources.connection32_alt.ToBitmap();
            case MgrConsolePluginIconType.SMALL:
               return Resources.connection16.ToBitmap();
         }

         // Any other icon type, including small gray, has no image and returns null.
         return null;
      }

      /// <summary>
      /// Gets the RDP plugin name
      /// </summary>
      public string GetPluginName()
      {
         return Name;
      }

      /// <summary>
      /// Gets the platform this plugin is applicable to
      /// </summary>
      /// <returns>"PKOS"</returns>
      public string GetPlatformName()
      {
         return "PKOS";
      }

      /// <summary>
      /// Indicates whether a client has the RDP client
      /// </summary>
      public bool HasClient(int uid)
      {
         int root = -1;
         int key = -1;

         if (remoting != null)
         {
            if ((root = remoting.Reg_OpenRoot(uid, false)) > 0)
            {
               // Only the presence of the RDP key is checked; the connections key under it may
               // still be missing.
               return (key = remoting.Reg_OpenKey(root, Resources.RDESKTOP_KEY,
                  false)) > 0;
            }
         }

         return false;
      }

      /// <summary>
      /// Creates a new RDP connection for a client
      /// </summary>
      /// <param name="console">The manager console instance</param>
      /// <param name="uid">The uid of the Obderen client</param>
      public void New(IMgrConsole console, int uid)
      {
         int key = -1;
         ObderenRdpCfgForm cfg;

         if (remoting != null)
         {
            // Unlike Edit, the root is opened writable, because a new connection key has to be
            // created.
            if ((key = remoting.Reg_OpenRoot(uid, true)) > 0)
            {
               // No connection name is passed here, so the settings start without one.
               settings = new ObderenRdpSettings(remoting, key);
               cfg = new ObderenRdpCfgForm(settings);

               if (DialogResult.OK == cfg.ShowDialog(console))
               {
                  ProgressDialogBox pbox = ProgressDialogBox.Show("Saving RDP Connection settings...");
                  settings.SaveSettings();
                  remoting.ClientCfg_UpdateConfigUuid(uid);
                  pbox.Complete();
               }
            }
         }
      }
   }
}
