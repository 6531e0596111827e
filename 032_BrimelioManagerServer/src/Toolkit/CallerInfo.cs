using System.Diagnostics;

namespace Brimelio.Manager.Toolkit
{
    public static class CallerInfo
    {
        /// <summary>
        /// "Type.Method" of the code that called the nearest method on the stack named
        /// methodName; "" when there is none.
        /// </summary>
        public static string GetCallerTypeAndMethod(string methodName)
        {
            var frames = new StackTrace(1, false).GetFrames() ?? new StackFrame[0];
            for (int i = 0; i < frames.Length - 1; i++)
            {
                if (frames[i].GetMethod()?.Name != methodName)
                    continue;
                for (int j = i + 1; j < frames.Length; j++)
                {
                    var caller = frames[j].GetMethod();
                    if (caller != null && caller.Name != methodName)
                        return (caller.DeclaringType?.Name ?? "") + "." + caller.Name;
                }
            }
            return "";
        }
    }
}
