/*
 * Keeps a process-wide stack of event handlers and runs them when the current application domain
 * unloads or the process exits. The static constructor builds the shared lock and the single
 * instance, and that instance's constructor hooks its unload method to both events. AddHandler
 * pushes handlers under that lock, and the unload method enumerates them under the same lock, so
 * the most recently added handler runs first.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Security;
using System.Threading;
using System.Collections.Generic;

namespace RuntimeSupport
    {
    internal class ModuleUninitializer : Stack
        {
        [SecuritySafeCritical]
        internal void AddHandler(EventHandler handler)
            {
            bool lockTaken = false;

            RuntimeHelpers.PrepareConstrainedRegions();
            try
                {
                RuntimeHelpers.PrepareConstrainedRegions();
                // The ref lockTaken shows whether the lock was really taken, so finally releases it
                // only when it is held.
                Monitor.Enter(@lock, ref lockTaken);

                // Prepares the handler in advance so it can run inside the constrained region of
                // the unload method.
                RuntimeHelpers.PrepareDelegate(handler);
                Push(handler);
                }

            finally
                {
                if (lockTaken)
                    {
                    Monitor.Exit(@lock);
                    }
                }
            }


        [SecurityCritical]
        static ModuleUninitializer()
            {
            // The lock is created before the instance because the unload method locks on it.
            @lock = new object();

            _ModuleUninitializer = new ModuleUninitializer();
            }


        [SecuritySafeCritical]
        ModuleUninitializer()
            {
            EventHandler handler = this.singleton_DomainUnload;

            AppDomain.CurrentDomain.DomainUnload += handler;
            AppDomain.CurrentDomain.ProcessExit += handler;
            }

        [PrePrepareMethod]
        [SecurityCritical]
        void singleton_DomainUnload(object source, EventArgs arguments)
            {
            bool lockTaken = false;
            RuntimeHelpers.PrepareConstrainedRegions();
            try
                {
                RuntimeHelpers.PrepareConstrainedRegions();
                Monitor.Enter(@lock, ref lockTaken);

                foreach (EventHandler handler in this)
                    handler(source, arguments);
                }

            finally
                {
                if (lockTaken)
                    {
                    Monitor.Exit(@lock);
                    }
                }
            }



        static readonly object @lock;
        internal static ModuleUninitializer _ModuleUninitializer;
        }
    }
