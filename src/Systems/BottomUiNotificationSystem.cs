/*
 * Shows short notices for item pickups, inventory space and npc info along the bottom of the
 * screen. OnMessage pushes each notice onto a stack, or merges it into the newest one, and Draw
 * lays them out. The stack is enumerated newest first, so the newest notice is the lowest box and
 * the older ones stack above it. The first draw of an entry starts its timer and plays its sound.
 * Drawing is suspended while a cinematic border exists, and the stack is cleared once every box
 * has slid off the bottom edge.
 */
using System.Numerics;
using Bang;
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Microsoft.Xna.Framework.Input;
using Murder;
using Murder.Components;
using Murder.Core;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Core.Input;
using Murder.Diagnostics;
using Murder.Services;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using Road.Components;
using Road.Core;
using Road.Messages;
using Road.Services;
using Road.Assets;

namespace Road.Systems;

[Filter(typeof(PlayerComponent))]
[Messager(typeof(BottomUiNotificationMessage), typeof(ClearMessage))]
public class BottomUiNotificationSystem : IMurderRenderSystem, IMessagerSystem
{
    /// <summary>
    /// Length of both the slide-in and the slide-out, in unscaled seconds.
    /// </summary>
    private readonly float _timeUntilStopped = 0.75f;
    /// <summary>
    /// Time a box stays fully up between sliding in and sliding out; CalculateRatio doubles it for
    /// Npc notices.
    /// </summary>
    private readonly float _timeStopped = 2f;

    /// <summary>
    /// Written by CalculateRatio for each entry in turn, so during a Draw loop it describes the
    /// entry currently being drawn; OnMessage sets it to true on every push.
    /// </summary>
    private bool _isGoingUp = true;
    /// <summary>
    /// Time of the last push onto the stack, used by OnMessage to decide whether a new message can
    /// be merged into the top entry.
    /// </summary>
    private double _lastTimePopped = 0;

    /// <summary>
    /// -1 means no cinematic border has been seen since the last drawn frame; otherwise it holds
    /// the time the border appeared.
    /// </summary>
    private double _borderPopped = -1;

    /// <summary>
    /// A message with the same Item as the top entry merges into it only within this many seconds
    /// of the last push.
    /// </summary>
    private readonly float _minimumIntervalForGrouping = 4f;

    private readonly Stack<BottomUiNotification> _cache = new();

    private class BottomUiNotification
    {
        public readonly BottomUiNotificationMessage Notification;
        public int Amount = 1;
        /// <summary>
        /// -1 means the entry has not been shown yet; Draw replaces it with the time of its first
        /// frame, and the animations are timed from that value.
        /// </summary>
        public float Time = -1;

        public BottomUiNotification(BottomUiNotificationMessage notification, int amount)
        {
            Notification = notification;
            Amount = amount;
        }
    }

    public void Draw(RenderContext render, Context context)
    {
        // Skips the cinematic border check as well, so _borderPopped is only updated while notices
        // are pending.
        if(_cache.Count == 0)
        {
            return;
        }

        var border = context.World.TryGetUniqueCinematicBorder();
        if(border != null)
        {
            // Runs only on the first frame of a border. Entries that started within 0.5 s of that
            // moment get their Time reset to -1, so they replay from the start, sound included,
            // once the border goes away.
            if (_borderPopped == -1)
            {
                _borderPopped = Game.NowUnscaled;
                foreach (var n in _cache)
                {
                    if (Math.Abs(n.Time - _borderPopped) < 0.5)
                    {
                        n.Time = -1;
                    }
                }
            }
            return;
        }
        // Re-arms the border detection for the next time a border appears.
        _borderPopped = -1;

        var skin = LibraryServices.GetUiSkin();

        bool canClose = true;
        float offset = 0;
        foreach (var item in _cache)
        {
            if (item.Time == -1)
            {
                item.Time = Game.NowUnscaled;

                var sounds = LibraryServices.GetUiSoundDatabase();
                if (item.Notification.Kind == BottomUiNotificationKind.Inventory)
                {
                    SoundServices.Play(sounds.Notification.InventorySpace);
                }
                else if (item.Notification.Kind == BottomUiNotificationKind.Npc)
                {
                    SoundServices.Play(sounds.Notification.SocialInfo);
                }
            }

            // Reused through the ref, so the height and the close test below see this entry's
            // phase.
            float ratio = CalculateRatio(item.Notification.Kind, item.Time, ref _isGoingUp);

            // Only the entry drawn first, with offset still 0, uses the eased ratio; later boxes
            // sit at a fixed 33 px above the previous one. For example, with the first box fully
            // up, height is 31 and offset becomes 22, so the next box gets height 55 and y =
            // camera height - 47.
            float height = offset != 0 ? offset + 33 : 
                _isGoingUp ? (31 + offset) * Ease.BackOut(ratio) :
                (31 + offset) * (1 - Ease.BackIn(ratio));

            float y = render.Camera.Size.Y - height + 8;

            // Draw the boxes
            var position = System.Numerics.Vector2.Zero;

            string text;
            Portrait icon;

            if (item.Notification.Kind == BottomUiNotificationKind.Item)
            {
                var i = Game.Data.GetAsset<ItemAsset>(item.Notification.Item);
                // Merged item pickups show a count suffix, for example "Name (3x)", only when
                // Amount is above 1.
                text = item.Amount <= 1 ?
                    i.Item.LocalizedItemName :
                    $"{i.Item.LocalizedItemName} ({item.Amount}x)";
                icon = i.Item.SmallInventoryIcon;
            }
            else if (item.Notification.Kind == BottomUiNotificationKind.Npc)
            {
                text = RoadGame.Resources.Notifications.NpcInfo;
                icon = skin.NpcNotification;
            }
            else
            {
                text = StringHelper.FormatSafe(RoadGame.Resources.Notifications.InventorySpace, item.Amount);
                icon = skin.Icons.Backpack;
            }

            int fontHeight = RoadFontServices.GetFontHeight(RoadFonts.PixelFont);
            var at = new Vector2(1, y);
            // A font taller than 8 px raises the text by 2 px, and the box below becomes 23 px
            // tall instead of 22.
            RenderServices.DrawText(render.UiBatch, 11, text, 
                at + new Vector2(26, 10 - (fontHeight > 8 ? 2 : 0)), new Murder.Core.Graphics.DrawInfo(.55f)
                {
                    Color = Core.Palette.Colors[1],
                });

            // Starting the icon animation at item.Time makes it begin when the notice first
            // appears, not when the level began.
            RenderServices.DrawSprite(render.UiBatch, icon.Sprite,
                at + new Vector2(12, 11) + position, new Murder.Core.Graphics.DrawInfo(.55f),

                new Murder.Core.Graphics.AnimationInfo(icon.AnimationId)
                {
                    Start = item.Time
                });

            // The box is 32 px plus the text width, leaving room for the icon on the left.
            RenderServices.Draw9Slice(render.UiBatch, skin.ItemNotification, new Murder.Core.Geometry.Rectangle(at, new Vector2(32 + RoadFontServices.GetLineWidth(RoadFonts.PixelFont, text), fontHeight > 8 ? 23 : 22)), new Murder.Core.Graphics.DrawInfo(.56f));

            // Each following box is placed relative to this one.
            offset = height - 9;

            // The stack may be cleared only when every entry is sliding out and its box top is no
            // longer above the bottom edge of the camera.
            bool hasScreenSpace = render.Camera.Size.Y > at.Y;
            canClose &= !_isGoingUp && !hasScreenSpace;
        }

        if (canClose)
        {
            _cache.Clear();
        }
    }

    /// <summary>
    /// Returns the animation progress for one entry and sets isGoingUp for its phase. For an Item
    /// notice: from 0 to 0.75 s the ratio rises as t/0.75; from 0.75 to 2.75 s it holds at 1; after
    /// that it is (t-2.75)/0.75 sliding down. That last value is not clamped, so it keeps growing
    /// past 1. For Npc notices the hold ends at 4.75 s.
    /// </summary>
    private float CalculateRatio(BottomUiNotificationKind kind, float startTime, ref bool isGoingUp)
    {
        float ratio;

        float timeSinceStart = Game.NowUnscaled - startTime;
        float timeStopped = _timeStopped;
        if (kind == BottomUiNotificationKind.Npc)
        {
            timeStopped *= 2;
        }

        if (timeSinceStart < _timeUntilStopped)
        {
            isGoingUp = true;
            ratio = Calculator.Clamp01(timeSinceStart / _timeUntilStopped);
        }
        else if(timeSinceStart > _timeUntilStopped + timeStopped)
        {
            isGoingUp = false;
            timeSinceStart -= _timeUntilStopped + timeStopped;
            ratio = timeSinceStart / _timeUntilStopped;
        }
        else
        {
            isGoingUp = true;
            ratio = 1;
        }

        return ratio;
    }

    /// <summary>
    /// ClearMessage drops every pending notice at once.
    /// </summary>
    public void OnMessage(World world, Entity entity, IMessage message)
    {
        if (message is ClearMessage)
        {
            _cache.Clear();
            return;
        }
        // The Messager attribute limits this system to the two message types, so anything that is
        // not a ClearMessage is cast directly.
        var notification = (BottomUiNotificationMessage)message;

        if (_cache.TryPeek(out var last))
        {
            // Merging compares only the Item field and ignores Kind. It does not refresh
            // _lastTimePopped, so the 4 s window counts from the push of the entry that absorbs
            // the messages.
            if (last.Notification.Item == notification.Item && Game.NowUnscaled - _lastTimePopped < _minimumIntervalForGrouping)
            {
                last.Amount += notification.Quantity;
                return;
            }
            else if (notification.Kind == BottomUiNotificationKind.Npc && last.Notification.Kind == BottomUiNotificationKind.Npc)
            {
                return;
            }
        }
        // A fresh entry forces the upward phase so the new box slides in.
        _isGoingUp = true;
        _lastTimePopped = Game.NowUnscaled;
        _cache.Push(new BottomUiNotification(notification, notification.Quantity));
    }
}
