/*
 * Cosmetic slots; Clothes is zero and BackHat is one.
 */
namespace Road.Core;

public enum CosmeticKind
{
    Clothes, BackHat
}
