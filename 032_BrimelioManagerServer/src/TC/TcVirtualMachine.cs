/*
 * Declares an internal enum of lowercase, underscore-separated operation names, so a member's
 * ToString gives that exact text. It also declares a static holder for a Task reference kept per
 * thread.
 */
using System;
using System.Security.Authentication;
using System.ServiceProcess;
using System.Threading.Tasks;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Server.JsonRpc.Lib;

namespace Brimelio.Manager.Server.TC
{
    /// <summary>
    /// Members take values from 0 upward in declaration order, so inserting or reordering members
    /// changes their numbers for any code that stores or compares them as integers.
    /// </summary>
    internal enum MethodName
    {
        factory,
        freeze,
        get_lanboot,
        get_log,
        get_logs_zip,
        get_xprop,
        get_xproplist,
        info,
        extended_inf,
        mem,
        methods,
        restartx,
        set_fwhosting,
        set_lanboot,
        set_name,
        shadowing,
        shutdown,
        testauth,
        upgrade,
        uptime,
        auth,
        get_registry,
        get_tar,
        set_passwd,
        upgrade_dfw,
        upgrade_status,
        dfr_shutdown,
        get_inet_addr,
        get_idletime,
        get_manifest,
        get_wallpaper,
        get_xmlconfig,
        get_xmlconfigtar,
        clean_xmlconn,
        commit_xmlconfig,
        get_htmlguitar,
        set_config_info,
        show_msg,
        flash_bios,
        get_image,
        soft_factory,
    }

}
namespace Brimelio.Manager.Server.TC
{
    static class MgrOpTask
    {
        /// <summary>
        /// ThreadStatic gives each thread its own Current, starting null on every thread. A value
        /// set on one thread is not seen by others.
        /// </summary>
        [ThreadStatic]
        public static Task Current;
    };
}
