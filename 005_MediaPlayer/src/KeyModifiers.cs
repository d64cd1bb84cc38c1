/*
 * Bit flags for modifier keys plus a no-repeat option, combinable with bitwise OR.
 */
using System;

namespace MediaPlayer
{
    [System.Flags]
    public enum KeyModifiers
    {
        Alt = 0x0001,
        Control = 0x0002,
        Shift = 0x0004,
        Windows = 0x0008,
        NoRepeat = 0x4000
    }
}
