/*
 * Bit flags choosing what an item view draws, such as name, prices and counts; each of the ten
 * options has its own bit, from 1 through 512.
 */
using System;

namespace Road.Services;

[Flags]
public enum ViewFlags
{
    None = 0,
    DrawItemName = 1,
    ShowItemSellPrice = 1 << 1,
    ShowItemPrice = 1 << 2,
    ShowItemCount = 1 << 3,
    ShowItemPlayerCount = 1 << 4,
    ShowNewItems = 1 << 5,
    ShowFadedIfCantAfford = 1 << 6,
    ShowFadedIfDisabled = 1 << 7,
    ShowFoodQualityStamp = 1 << 8,
    ShowItemStatusIcon = 1 << 9,
}
