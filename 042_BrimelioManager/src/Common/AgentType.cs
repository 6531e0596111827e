/*
 * Lists the agent kinds as serializable int values; Unknown is 0, which an unset field of this
 * type holds.
 */
using System;

namespace Brimelio.Manager.Common
{
    [Serializable]
    public enum AgentType : int 
    {
        Unknown = 0,
        XTC = 1,
        CMLX = 2,
        CMCE = 3,
        OBDEREN = 4,
        OBDEREN10 = 5,
        WTC = 6,
        WS_XTC = 7,
        WS_OBDEREN = 8,
        WS_OBDEREN10 = 9,
        WS_WTC = 10,

        PHAROS = 11

    }
}
