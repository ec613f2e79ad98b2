/*
 * Status values as bits without the Flags attribute; NotImplemented is zero and Implemented is
 * two.
 */
namespace Road.Diagnostics;

public enum ImplementationStatusFlags
{
    NotImplemented = 0,
    ImplementedButNoArt = 1 << 0,
    Implemented = 1 << 1
}
