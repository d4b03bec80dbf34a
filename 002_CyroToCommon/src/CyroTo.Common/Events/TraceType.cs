/*
 * Lists six trace levels, Verbose to Fatal, valued 0 to 5.
 */
using System;

namespace CyroTo.Events
{
    [Flags]
    public enum TraceType
    {
        Verbose=0,
        Debug=1,
        Information=2,
        Warning=3,
        Error=4,
        Fatal=5,
    }
}
