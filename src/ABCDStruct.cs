/*
 * Holds four unsigned 32-bit values, A through D, in one value type.
 */
using System;

struct ABCDStruct
{
    public UInt32 A;
    public UInt32 B;
    public UInt32 C;
    public UInt32 D;
};
