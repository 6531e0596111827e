/*
 * Callback signatures for reporting a caught exception and a lost connection.
 */
using System;

namespace Brimelio.Manager.Client
{
    public delegate void ExceptionHandlerDelegate(Exception ex);

    public delegate void LostConnDelegate();
}
