/*
 * Counts failed logins per IP address and locks an address out for ten minutes when it fails again
 * after four counted failures inside the thirty-minute window. All state is static and shared by
 * every instance under one lock. LoginFailed updates counts and calls LockoutIpAddress,
 * IsLockedOut only checks the lockout map, and a one-shot timer per lockout later calls
 * OnLockoutExpired, which clears both the lockout and the count.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;

using Brimelio.Manager.Logging;

namespace Brimelio.Manager.Server.HttpService;

public class LoginAuditor
{
    internal class FailedLoginState
    {
        public IPAddress ip;
        public DateTime lastAttempt;
        public int count;

        public FailedLoginState( IPAddress ip, DateTime time, int count )
        {
            this.ip = ip;
            this.lastAttempt = time;
            this.count = count;
        }
    }

    internal class LockoutState
    {
        public IPAddress ip;
        public Timer? timer;

        public LockoutState( IPAddress ip, Timer? timer )
        {
            this.ip = ip;
            this.timer = timer;
        }
    }

    private static readonly TimeSpan _lockoutPeriod = new ( 0, 10, 0 );
    private static readonly TimeSpan _resetPeriod = new ( 0, 30, 0 );
    /// <summary>
    /// Keyed by address; an entry holds the count and the time its current run of failures began.
    /// </summary>
    private static Dictionary< IPAddress, FailedLoginState > _failedLogins = new ();
    /// <summary>
    /// An address counts as locked out exactly while it has a key here; the value is the one-shot
    /// timer that ends the lockout.
    /// </summary>
    private static Dictionary< IPAddress, Timer > _lockoutMap = new ();
    private static readonly object _lock = new ();

    public bool IsLockedOut( IPAddress ipAddress )
    {
        bool lockedOut;
        lock ( _lock ) lockedOut = _lockoutMap.ContainsKey( ipAddress );
        ServerLog.LogWarning( "IP address ({0}) is {1}locked out.", ipAddress, lockedOut ? "" : "not " );
        return lockedOut;
    }

    public void LoginFailed( IPAddress ipAddress )
    {
        DateTime now = DateTime.Now;

        lock ( _lock )
        if ( _failedLogins.TryGetValue( ipAddress, out FailedLoginState? failedState ) && failedState != null )
        {
            ServerLog.LogDebug( "found: {0}, {1}, {2}", failedState.ip, failedState.lastAttempt, failedState.count );
            // Failures one to four only count up, and the fifth inside thirty minutes locks out.
            // Example: failures at 0, 2, 5, 9 and 12 minutes reach count 4, and the one at 12
            // minutes calls LockoutIpAddress.
            if ( failedState.count >= 4 )
            {
                if ( ( now - failedState.lastAttempt ) > _resetPeriod )
                {
                    _failedLogins[ ipAddress ] = new ( ipAddress, now, 1 );
                }
                else
                {
                    LockoutIpAddress( ipAddress );
                }
            }
            else if ( ( now - failedState.lastAttempt ) > _resetPeriod )
            {
                _failedLogins[ ipAddress ] = new ( ipAddress, now, 1 );
            }
            else
            {
                // lastAttempt is left unchanged here, so the thirty-minute window runs from the
                // first failure of the run, not the latest.
                _failedLogins[ ipAddress ].count += 1;
            }
        }
        else
        {
            _failedLogins[ ipAddress ] = new ( ipAddress, now, 1 );
        }
    }

    public void LoginSucceeded( IPAddress ipAddress )
    {
        lock ( _lock )
        if ( _failedLogins.ContainsKey( ipAddress ) )
        {
            _failedLogins.Remove( ipAddress );
            ServerLog.LogDebug( "Removed failed login state for ({0}).", ipAddress );
        }
    }

    /// <summary>
    /// Called only from LoginFailed while _lock is held, so it takes no lock itself.
    /// </summary>
    private void LockoutIpAddress( IPAddress ipAddress )
    {
        ServerLog.LogDebug( "Locking out IP ({0})...", ipAddress );
        if ( _lockoutMap.ContainsKey( ipAddress ) )
        {
            ServerLog.LogDebug( "Updating lockout timer for ({0})...", ipAddress );
            // The old timer is disposed first so it cannot fire and remove the renewed lockout
            // early; each timer fires once after ten minutes because its period is infinite.
            _lockoutMap[ ipAddress ].Dispose();
            _lockoutMap[ ipAddress ] = new (
                OnLockoutExpired, ipAddress, _lockoutPeriod, Timeout.InfiniteTimeSpan
            );
        }
        else
        {
            ServerLog.LogDebug( "Inserting lockout timer for ({0})...", ipAddress );
            _lockoutMap[ ipAddress ] = new (
                OnLockoutExpired, ipAddress, _lockoutPeriod, Timeout.InfiniteTimeSpan
            );
        }
    }

    private void OnLockoutExpired( object? state )
    {
        IPAddress? ipAddress = state as IPAddress;
        lock ( _lock )
        if ( ipAddress != null && _lockoutMap.ContainsKey( ipAddress ) )
        {
            ServerLog.LogDebug( "Expiring lockout for ({0})...", ipAddress );
            _lockoutMap[ ipAddress ].Dispose();

            _lockoutMap.Remove( ipAddress );
            if ( !_lockoutMap.ContainsKey( ipAddress ) )
            {
                ServerLog.LogWarning( "Removed lockout for ({0}).", ipAddress );
            }
            // Dropping the count means the first failure after the lockout ends starts a new run
            // at one.
            if ( _failedLogins.ContainsKey( ipAddress ) )
            {
                _failedLogins.Remove( ipAddress );
                ServerLog.LogDebug( "Removed failed login state for ({0}).", ipAddress );
            }
        }
    }
}
