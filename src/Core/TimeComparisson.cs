/*
 * Comparison modes; After is zero, so it is the default.
 */
namespace Road.Core;

public enum TimeComparisson
{
    After,
    During,
    Before,
}
