/*
 * Runs the social tab: a list of met NPCs, the selected NPC's portrait and details, and a
 * friendship bar. UpdateSocialScreen builds the list once through InitializeNpcInfo, which filters
 * and sorts the NPC profiles. That call also caches each listed NPC's unlocked clothes, liked
 * items, status line and mood in _npcInfo. The update then moves the selection in a two-column
 * grid, and a confirm cycles the selected NPC's outfit. DrawSocialDescription reads those caches,
 * plus the selection through CurrentSelectedNpc and ClothesForNpc, to draw a header, a status box
 * and a job box. DrawFriendshipBar is static and gets all its data through arguments.
 */
using Bang;
using Bang.StateMachines;
using Murder;
using Murder.Assets;
using Murder.Components;
using Murder.Core;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Core.Input;
using Murder.Services;
using Murder.Utilities;
using Road.Assets;
using Road.Core;
using Road.Core.Inventory;
using Road.Core.Npcs;
using Road.Services;
using System.Collections.Immutable;
using System.Numerics;

namespace Road.StateMachines;

public partial class PauseMenu
{
    /// <summary>
    /// One row of the social list: the NPC id, a reference to its profile asset, and the save's
    /// information on it.
    /// </summary>
    private readonly struct NpcSocialInfo
    {
        public readonly NpcId Id;
        public readonly AssetRef<NpcProfileAsset> Profile;
        public readonly NpcInformation Info;

        public NpcSocialInfo(NpcId id, Guid guid, NpcInformation info)
        {
            Id = id;
            Profile = new(guid);
            Info = info;
        }
    }

    /// <summary>
    /// Values fetched once, when the tab first builds its list, and read on every draw after that.
    /// </summary>
    private readonly struct NpcRuntimeFetchedInfo
    {
        public ImmutableArray<NpcClothesInfo> Clothes { get; init; }

        public ImmutableArray<Item?> LikedItems { get; init; }

        public string? Status { get; init; }

        /// <summary>
        /// Defaults to Neutral. DrawFriendshipBar hides the milestones and heart for any other
        /// mood.
        /// </summary>
        public NpcMood Mood { get; init; } = NpcMood.Neutral;

        public NpcRuntimeFetchedInfo() { }
    }

    /// <summary>
    /// None until the list is built, and also whenever the selection falls outside the list, for
    /// example when the list is empty.
    /// </summary>
    private NpcId CurrentSelectedNpc
    {
        get
        {
            if (!_initializedNpcs || _socialMenuInfo.Selection >= _socialMenuInfo.Length)
            {
                return NpcId.None;
            }
            return _socialMenuInfo.Options[_socialMenuInfo.Selection].Id;
        }
    }

    /// <summary>
    /// Falls back to a default clothes value when the NPC has no selected index, no cached info, or
    /// an index past its unlocked clothes.
    /// </summary>
    private NpcClothesInfo ClothesForNpc(NpcId id)
    {
        if (!_npcToSelectedClothes.TryGetValue(id, out int selected) ||
            !_npcInfo.TryGetValue(id, out var info) ||
            info.Clothes.Length <= selected
        )
        {
            return new();
        }

        return info.Clothes[selected];
    }

    private void InitializeNpcInfo()
    {
        RoadSaveData save = SaveServices.GetOrCreateSave();
        RoadLibraryAsset library = LibraryServices.GetRoadLibrary();

        var builder = new List<NpcSocialInfo>();
        // Only NPCs the save returns information for and has met enter the list; those whose
        // profile is flagged HideInMenu are left out.
        foreach ((NpcId id, Guid guid) in library.NpcProfiles)
        {
            if (save.TryGetNpcInfo(World, id) is NpcInformation npcInfo)
            {
                if (!npcInfo.HasMet)
                {
                    continue;
                }

                if (save.GetProfile(id) is NpcProfileAsset profile && profile.DisplayInfo.HasFlag(DisplayInformationSettings.HideInMenu))
                {
                    continue;
                }

                var socialInfo = new NpcSocialInfo(id, guid, npcInfo);
                builder.Add(socialInfo);
            }
        }

        // Sorted by ascending library priority. List.Sort is not stable, so NPCs with equal
        // priority may come in any order.
        builder.Sort((a, b) =>
        {
            int priorityA = library.GetNpcPriority(a.Id);
            int priorityB = library.GetNpcPriority(b.Id);

            return priorityA.CompareTo(priorityB);
        });

        _socialMenuInfo = new GenericMenuInfo<NpcSocialInfo>(builder.ToArray())
        {
            Sounds = LibraryServices.GetUiSoundDatabase().BaseMenu
        };

        // Every listed NPC starts on outfit 0, with its info cached from the save as it is now.
        // Later save changes do not show while this menu stays open.
        foreach (NpcSocialInfo pair in builder)
        {
            NpcSocialInfo info = pair;
            NpcMood npcMood = NpcServices.GetNpcMood(World, save, info.Id);

            _npcToSelectedClothes[info.Id] = 0;
            _npcInfo[info.Id] = new()
            {
                Clothes = save.FetchUnlockedClothesForNpc(info.Id),
                LikedItems = save.FetchLikedKnownItems(info.Id),
                Status = DialogueServices.FetchFirstLine(World, null, info.Info.Status),
                Mood = npcMood
            };
        }

        save.OnNpcInfoVisualized();
    }

    private void DrawSocialDescription(Murder.Core.Graphics.Batch2D batch, IntRectangle totalRect, NpcProfileAsset asset, NpcId id, NpcInformation info)
    {
        UiSkinAsset skin = LibraryServices.GetUiSkin();

        // The panel splits into a header of 30% of the height, a 43-pixel status box and the rest
        // for the job box, with 2 pixels between them. For a 260-pixel rect: header 78, status 43,
        // job 260 - 43 - 78 - 4 = 135.
        int headerHeight = Calculator.RoundToInt(totalRect.Height * 0.3f);
        int spacing = 2;
        int statusHeight = 43;
        int jobHeight = totalRect.Height - statusHeight - headerHeight - 2 * spacing;
        int fontOffset = RoadFontServices.GetFontHeight(RoadFonts.PixelFont, false) > 8 ? -2 : 0;

        IntRectangle headerRect = new IntRectangle(totalRect.X, totalRect.Y, totalRect.Width, headerHeight);
        IntRectangle statusRect = new IntRectangle(totalRect.X, totalRect.Y + headerHeight + spacing, totalRect.Width, statusHeight);
        IntRectangle jobRect = new IntRectangle(totalRect.X, statusRect.Bottom + spacing, totalRect.Width, jobHeight);

        RenderServices.Draw9Slice(batch, skin.Paper, headerRect, new DrawInfo(0.9f));
        RenderServices.Draw9Slice(batch, skin.Box.Ornate, statusRect, new DrawInfo(0.9f));

        // _npcInfo must hold this id, so callers pass an NPC from the built list; a missing key
        // throws.
        NpcMood mood = _npcInfo[id].Mood;
        NpcClothesInfo clothes = ClothesForNpc(CurrentSelectedNpc);

        // If no portrait, sprite or animation resolves for the outfit and mood, only the two
        // backgrounds are drawn.
        if (asset.GetPortraitInfo(clothes.Clothes, mood) is not PortraitInfo portraitInfo
            || MurderAssetHelpers.GetSpriteAssetForPortrait(portraitInfo.Portrait) is not { } spriteInfo
            || spriteInfo.Item1 is not Murder.Assets.Graphics.SpriteAsset sprite
            || spriteInfo.Item2 is not string animation)
        {
            return;
        }

        // The portrait rises 2 pixels over 0.3 seconds after each press and stays there until the
        // next press.
        RenderServices.DrawSprite(batch, sprite,
            new Vector2(headerRect.X + 36, headerRect.Y + 82 + 2 - Calculator.ClampTime(Game.NowUnscaled - _socialMenuInfo.LastPressed, 0.3f, EaseKind.CubeInOut) * 2),
            new DrawInfo(0.65f), new AnimationInfo(animation));

        RoadSaveData save = SaveServices.GetOrCreateSave();
        string npcName = save.GetNpcName(id);

        Vector2 namePosition = (Vector2)((Vector2)headerRect.TopLeft + new Vector2(headerRect.Width / 2f + 32, 0)).Point();

        RenderServices.DrawRectangle(batch, new Rectangle(headerRect.X + 3, headerRect.Y + 5, headerRect.Width - 6, 14), Palette.Colors[3], 0.7f);
        RenderServices.DrawText(batch, FontAsset.MiniMouse, npcName, new Vector2(namePosition.X, headerRect.Y + 8 + fontOffset),
            new DrawInfo(0.65f)
            {
                Color = Palette.Colors[6],
                Shadow = Palette.Colors[1],
                Origin = new Vector2(0.5f, 0)
            });

        // Info lines start 31 pixels into the header and move down 17 pixels each. Icons sit 80
        // pixels in, with text 11 pixels to their right.
        int lineY = headerRect.Y + 31;
        int iconX = headerRect.X + 80;
        int textX = iconX + 11;

        // Everything stays hidden while the profile asks for it and no closeness level is unlocked
        // yet, an index of -1.
        bool hideAll = asset.DisplayInfo.HasFlag(DisplayInformationSettings.HideAllUntilKnown) && info.UnlockedClosenessLevelAtIndex == -1;

        Portrait? jobIcon = NpcServices.GetJobIcon(skin, asset.Job);
        if (jobIcon is not null)
        {
            string jobName = NpcServices.GetJobName(asset.Job);
            // A hidden profile, or a name the player has not learned, shows a lock icon and the
            // unknown text in place of the job.
            if (hideAll || !info.UnlockedName)
            {
                jobIcon = skin.Icons.Lock;
                jobName = RoadGame.Resources.Unknown;
            }

            RenderServices.DrawPortrait(batch, jobIcon.Value, new Vector2(iconX, lineY), new DrawInfo(0.65f));
            RenderServices.DrawText(batch, FontAsset.MiniMouse, jobName, new Vector2(textX, lineY), headerRect.Width / 2 + 10,
                new DrawInfo(0.65f)
                {
                    Color = Palette.Colors[5],
                    Shadow = Palette.Colors[1],
                    Origin = new Vector2(0, 0.5f)
                });

            lineY += 17;
        }

        (string originName, Portrait originIcon) = NpcServices.GetOriginNameAndIcon(skin, asset.Origin);
        BlackboardHelpers.FormatText(originName, BlackboardHelpers.FormatTextFlags.None, out originName);

        if (!hideAll)
        {
            RenderServices.DrawText(batch, FontAsset.MiniMouse, originName, new Vector2(textX, lineY + 1), 48,
                new DrawInfo(0.65f)
                {
                    Color = Palette.Colors[5],
                    Shadow = Palette.Colors[1],
                    Origin = new Vector2(0, 0.5f)
                });
        }
        else
        {
            // Hidden origins also replace the icon with a lock, drawn below after either branch.
            originIcon = skin.Icons.Lock;
            RenderServices.DrawText(batch, FontAsset.MiniMouse, RoadGame.Resources.Unknown, new Vector2(textX, lineY), headerRect.Width / 2 + 10,
                new DrawInfo(0.65f)
                {
                    Color = Palette.Colors[5],
                    Shadow = Palette.Colors[1],
                    Origin = new Vector2(0, 0.5f)
                });
        }

        RenderServices.DrawPortrait(batch, originIcon, new Vector2(iconX, lineY), new DrawInfo(0.65f));
        lineY += 17;

        string? relationship = NpcServices.TryGetRelationshipStatus(asset.Gender, asset.RelationshipStatus);
        if (relationship is not null)
        {
            RenderServices.DrawPortrait(batch, skin.Icons.Heart, new Vector2(iconX, lineY), new DrawInfo(0.65f));
            // The relationship status reads as unknown until charm goes above 5.
            if (info.Charm <= 5)
            {
                relationship = RoadGame.Resources.Unknown;
            }

            RenderServices.DrawText(batch, FontAsset.MiniMouse, relationship, new Vector2(textX, lineY), headerRect.Width / 2 + 10,
                new DrawInfo(0.65f)
                {
                    Color = Palette.Colors[5],
                    Shadow = Palette.Colors[1],
                    Origin = new Vector2(0, 0.5f)
                });
        }

        // Centres the status text vertically in the status box: header height plus half of 43,
        // rounded to 22, plus the spacing.
        lineY = headerRect.Height + Calculator.RoundToInt(statusHeight / 2f) + spacing;
        Vector2 statusCenter = (Vector2)headerRect.TopLeft + new Vector2(headerRect.Width / 2f, 0);
        RenderServices.DrawText(batch, FontAsset.MiniMouse, _npcInfo[id].Status ?? string.Empty, statusCenter + new Vector2(0, lineY), 110,
            new DrawInfo(0.65f)
            {
                Color = Palette.Colors[4],
                Shadow = Palette.Colors[1],
                Origin = new Vector2(0.5f, 0.5f)
            });

        Vector2 jobCenter = (Vector2)(jobRect.TopLeft + new Vector2(jobRect.Width / 2f, 0).Round());
        lineY = 22;
        // jobRect.Height becomes a running size for the job box background. It starts at 12 and
        // drops to 12 - 44 = -32 when no job is shown, and then the background is skipped.
        jobRect.Height = 12;

        // A job shows only when the NPC has one, it is not Soldier, and the save marks it
        // available. Build and Research jobs also need one ongoing.
        bool showJob = asset.Job != JobKind.None
            && asset.Job != JobKind.Soldier
            && info.IsJobAvailable
            && ((asset.Job != JobKind.Build && asset.Job != JobKind.Research) || info.OngoingJob.HasValue);

        if (!showJob)
        {
            jobRect.Height -= 44;
        }
        else
        {
            lineY -= 16;
            RenderServices.DrawRectangle(batch, new Rectangle(jobRect.X + 3, jobRect.Y + lineY, jobRect.Width - 6, 13), Palette.Colors[3], 0.7f);
            RenderServices.DrawText(batch, FontAsset.MiniMouse, "Job", new Vector2(jobCenter.X, jobRect.Y + lineY + 3),
                new DrawInfo(0.65f)
                {
                    Color = Palette.Colors[6],
                    Shadow = Palette.Colors[1],
                    Origin = new Vector2(0.5f, 0)
                });

            lineY += 24;

            // A job with time left draws its name and a bar with one cell per day.
            if (info.OngoingJob is Job job && job.RemainingTime > 0)
            {
                lineY -= 7;
                Point jobNameSize = RenderServices.DrawText(batch, FontAsset.MiniMouse, job.Name, jobCenter + new Vector2(0, lineY), 140,
                    new DrawInfo(0.65f)
                    {
                        Color = Palette.Colors[4],
                        Shadow = Palette.Colors[1],
                        Origin = new Vector2(0.5f, 0)
                    });

                lineY += jobNameSize.Y + 5;

                int barWidth = 80;
                // Cells fill 80 pixels with 1-pixel gaps. For a 5-day job, (80 - 5 + 1) / 5 is 15
                // in integer division, and the bar becomes 15 × 5 + 4 = 79 wide.
                int cellWidth = Calculator.RoundToInt((barWidth - job.TotalTime + 1) / job.TotalTime);
                barWidth = cellWidth * job.TotalTime + job.TotalTime - 1;

                Rectangle bar = new IntRectangle((jobRect.TopCenter + new Vector2(-barWidth / 2f, lineY)).ToPoint(), new Point(barWidth, 3));
                // The current day counts as done. With 5 days in total and 2 remaining, progress
                // reads 4/5 and four cells use the filled colour.
                string progress = $"{job.TotalTime - job.RemainingTime + 1}/{job.TotalTime}";

                RenderServices.DrawPortrait(batch, skin.Icons.TimeSmall, bar.TopLeft + new Vector2(-7, 2), new DrawInfo(0.4f) { Outline = Palette.Colors[3] });

                int gap = 1;
                for (int day = 0; day < job.TotalTime; day++)
                {
                    IntRectangle cell = new IntRectangle(bar.X + (cellWidth + gap) * day, bar.Y, cellWidth, bar.Height);
                    RenderServices.DrawRectangle(batch, cell, Palette.Colors[day < job.TotalTime - job.RemainingTime + 1 ? 4 : 3], 0.45f);
                }

                RenderServices.Draw9Slice(batch, skin.HarvestProgressBar, bar.Expand(3), new DrawInfo() { Sort = 0.5f });

                RenderServices.DrawText(batch, FontAsset.MiniMouse, progress, jobCenter + new Vector2(0, lineY + 3), 140,
                    new DrawInfo(0.4f)
                    {
                        Color = Palette.Colors[4],
                        Outline = Palette.Colors[1],
                        Shadow = Palette.Colors[2],
                        Origin = new Vector2(0.5f, 0)
                    });
            }
            else
            {
                string jobDescription;
                // A job with no time left asks the player to talk to the NPC. Otherwise the text
                // depends on the job kind, and for Artist also on whether today is Wavesday.
                if (info.OngoingJob is Job { RemainingTime: 0 })
                {
                    jobDescription = $"Talk to <c=#76FFF4>{npcName}</c> to complete!";
                }
                else
                {
                    jobDescription = asset.Job switch
                    {
                        JobKind.Sell => "At <c=#76FFF4>Sellmart</c>.",
                        JobKind.Barista => "At <c=#76FFF4>Mugs</c>.",
                        JobKind.Medic => "At her <c=#76FFF4>clinic</c>.",
                        JobKind.Artist => save.Time.DayOfWeekKind == DaysOfWeek.Wavesday ? "At <c=#76FFF4>Mugs</c>." : "At <c=#76FFF4>Sellmart</c>.",
                        _ => RoadGame.Resources.Unknown
                    };
                }

                Point descriptionSize = RenderServices.DrawText(batch, FontAsset.MiniMouse, jobDescription, new Vector2(jobCenter.X, jobRect.Y + lineY - 6), 120,
                    new DrawInfo(0.65f)
                    {
                        Color = Palette.Colors[4],
                        Shadow = Palette.Colors[1],
                        Origin = new Vector2(0.5f, 0)
                    });

                // Height is still 12 at this point, so the box grows by the description height
                // plus 20.
                jobRect.Height += descriptionSize.Y + (jobRect.Height > 30 ? -23 : 20);
            }
        }

        // A non-positive height means the job section drew nothing and needs no background.
        if (jobRect.Height > 0)
        {
            RenderServices.Draw9Slice(batch, skin.Paper, jobRect, new DrawInfo(0.9f));
        }
    }

    /// <summary>
    /// It returns the amount of hearts suplied
    /// </summary>
    internal static int DrawFriendshipBar(Murder.Core.Graphics.Batch2D batch, NpcProfileAsset asset, NpcInformation info, UiSkinAsset skin, NpcMood mood, IntRectangle progressBar, float sort, float fade)
    {
        // Charm maps to a fill from 0 to 1, so charm 40 fills 40% of the inner bar. The return
        // value counts milestones charm has passed but the save has not yet unlocked.
        float ease = info.Charm / 100f;
        // Milestone dividers are drawn only in a neutral mood; any other mood draws none and
        // returns 0.
        int unlockedMilestomes = mood == NpcMood.Neutral ? asset.ClosenessLevels.Length : 0;

        var progressBarInner = progressBar.Expand(-4);

        RenderServices.Draw9Slice(batch, skin.Box.Simple, progressBar, new DrawInfo(sort + 0.15f));
        // A non-neutral mood draws the sad icon for Sad and the upset icon for every other mood
        // above the bar, and fills the whole bar with one flat colour instead of the charm fill.
        if (mood != NpcMood.Neutral)
        {
            Portrait sadChar = mood switch
            {
                NpcMood.Sad => skin.Icons.SadBar,
                _ => skin.Icons.UpsetBar,
            };

            batch.DrawPortrait(sadChar, progressBar.TopCenter + new Vector2(0, -4), new DrawInfo(sort - 0.1f) { Origin = new Vector2(0.5f, 0), Color = Murder.Core.Graphics.Color.White * fade });

            RenderServices.DrawRectangle(batch, new Rectangle(progressBarInner.X, progressBarInner.Y, progressBarInner.Width, progressBarInner.Height - 1), Palette.Colors[3], sort + 0.1f);
        }
        else
        {
            RenderServices.DrawRectangle(batch, new Rectangle(progressBarInner.X, progressBarInner.Y, (int)(progressBarInner.Width * ease), progressBarInner.Height - 1), Palette.Colors[4], sort + 0.1f);
            if (ease > 0)
            {
                // A 1-pixel marker at the edge of the fill, 2 pixels taller than the bar, pulses
                // through Calculator.Wave.
                RenderServices.DrawRectangle(batch, new Rectangle((int)(progressBarInner.X + progressBarInner.Width * ease) - 1, progressBarInner.Y - 1, 1, progressBarInner.Height - 1 + 2), Palette.Colors[5] * Calculator.Wave(10), sort + 0.09f);
            }
        }

        Portrait divider;
        int fullFriendshipMilestone = 0;
        // A milestone at or below the unlocked index draws as complete, one that charm has passed
        // as reached, and the rest as locked. Only reached milestones add to the returned count.
        for (int i = 0; i < unlockedMilestomes; i++)
        {
            float unlockPercentage = asset.ClosenessLevels[i].CharmMilestone / 100f;
            bool unlocked = info.UnlockedClosenessLevelAtIndex >= i;

            float sortOffset = sort + 0.09f;
            if (unlocked)
            {
                divider = skin.Icons.DividerComplete;
                sortOffset = sort + 0.08f;
            }
            else if (ease > unlockPercentage && mood == NpcMood.Neutral)
            {
                fullFriendshipMilestone++;
                divider = skin.Icons.DividerUnlocked;
            }
            else
            {
                divider = skin.Icons.DividerLocked;
            }

            // Dividers sit along the inner bar at each milestone's charm percentage, shifted 5
            // pixels left and 14 above the bar.
            batch.DrawPortrait(divider, new Vector2(Calculator.Lerp(progressBarInner.X, progressBarInner.Right - 2, unlockPercentage) - 5, progressBarInner.Y - 14),
                new DrawInfo(sortOffset)
                {
                    Color = Murder.Core.Graphics.Color.White * fade,
                }
            );
        }

        // A full heart at charm 100 or more, otherwise an empty one; shown only in a neutral mood.
        Portrait heart = info.Charm >= 100 ? skin.Icons.FullPointHeart : skin.Icons.EmptyPointHeart;
        if (mood == NpcMood.Neutral)
        {
            batch.DrawPortrait(heart, new Vector2(progressBarInner.Right, progressBarInner.Y + 2), new DrawInfo(sort + 0.09f));
        }
        return fullFriendshipMilestone;
    }

    public IEnumerator<Wait> UpdateSocialScreen()
    {
        if (!_initializedNpcs)
        {
            InitializeNpcInfo();
            _initializedNpcs = true;
        }

        // A confirm on the grid moves the selected NPC to its next unlocked outfit, wrapping from
        // the last back to 0. With three outfits, index 2 goes to 0.
        if (Game.Input.GridMenu(ref _socialMenuInfo, 2, _socialMenuInfo.Length))
        {
            NpcId npcId = CurrentSelectedNpc;
            if (npcId != NpcId.None)
            {
                int clothesSelected = _npcToSelectedClothes[npcId];

                _npcToSelectedClothes[npcId] = Calculator.WrapAround(clothesSelected + 1, 0, _npcInfo[npcId].Clothes.Length - 1);
            }
        }

        // Half a second after the selection last moved, while the Sword id stays selected, the
        // bark call runs on every update. PlayerServices decides whether it repeats.
        if (CurrentSelectedNpc == NpcId.Sword && _socialMenuInfo.LastMoved + 0.5f < Game.NowUnscaled)
        {
            PlayerServices.BarkFangMentionsHimselfOnPause(World);
        }

        yield break;
    }
}
