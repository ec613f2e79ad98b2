/*
 * Cosmetic actions start at 1, so the default zero matches neither member.
 */
namespace Road.Interactions;

public enum ApplyCosmeticKind { Use = 1, Remove = 2 }
