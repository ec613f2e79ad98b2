/*
 * Pays gold into the save when triggered. It plays the shop sell sound unless SkipSounds is set
 * and shows a money prompt, tagged with the optional Npc, only when ShowPrompt is set.
 */
using Bang;
using Bang.Entities;
using Bang.Interactions;
using Murder.Core.Sounds;
using Murder.Services;
using Road.Core;
using Road.Services;
using System;

namespace Road.Interactions.Items;

public readonly struct AcquireMoneyInteraction : IInteraction
{
    public readonly int     Amount;
    public readonly AcquireMoneyFlags Flags;
    public NpcId? Npc { get; init; } = null;
    public AcquireMoneyInteraction() {
        Npc         = null;
        Amount      = 0;
        Flags       = AcquireMoneyFlags.None;
    }
    
    public void Interact(World world, Entity interactor, Entity? interacted)
    {
        if (!Flags.HasFlag(AcquireMoneyFlags.SkipSounds))
            SoundServices.Play(LibraryServices.GetUiSoundDatabase().ShopSell);

        if (Flags.HasFlag(AcquireMoneyFlags.ShowPrompt))
            UiServices.ShowMessagePrompt(world, new MessagePromptInfo(MessageStyle.Money, Amount)
            {
                Npc    = Npc,
            });

        // Gold is added whatever the flags are, including when Amount is zero.
        SaveServices.GetOrCreateSave().AcquireGold(Amount);
    }
}
