/*
 * Runs a fishing spot whose stock of catchable fish refills over in-game days and is spent by a
 * hold-to-reel minigame. The Idle coroutine polls the save clock and tops up the stock. An
 * InteractMessage moves the machine into the Fish coroutine, which has a bite-timing phase and
 * then a reeling loop. While reeling, that loop updates local rod, fish, tension and distance
 * values each frame, and a custom-draw closure captures and renders the same locals. Once hooked,
 * ChooseRandomFish makes a weighted draw among eligible candidates, and OnFishingDone later
 * settles the stock, the drop and the child visibility. The _busy flag keeps a second interaction
 * from starting a session while one runs.
 */
using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Attributes;
using Murder.Components;
using Murder.Core;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Core.Input;
using Murder.Core.Smart;
using Murder.Core.Sounds;
using Murder.Diagnostics;
using Murder.Helpers;
using Murder.Messages;
using Murder.Services;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using Road.Assets;
using Road.Components;
using Road.Core;
using Road.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using Road.Core.Input;

namespace Road.StateMachines.Skills
{
    [EventMessages("start", "start_catch", "cancel", "succeed", "fail", "press_button", "warning", "reeling_closer", "reeling_far", "line_break", "too_soon", "bobbing")]
    [Requires(typeof(FishingPoolComponent))]
    public partial class Fishing : StateMachine
    {
        /// <summary>
        /// Compared against the save's stamina when Fish starts; a lower stamina with a player
        /// present shows the too-tired warning and returns to Idle before any fishing happens.
        /// </summary>
        [Serialize]
        public readonly SmartFloat StaminaCost = new();
        
        /// <summary>
        /// Upper bound for _fishPool; Idle adds at most one fish per respawn and never past this
        /// value.
        /// </summary>
        [Tooltip("Maximum fishes available at the time.")]
        public readonly int MaximumPool = 2;
        
        /// <summary>
        /// Number of fish left to catch; OnMessage refuses to start at zero or below, Idle raises
        /// it and OnFishingDone lowers it when a candidate comes back from removal.
        /// </summary>
        [Serialize]
        [HideInEditor]
        int _fishPool = 0;
        
        /// <summary>
        /// Name of the interaction child that Idle reactivates on refill and OnFishingDone
        /// deactivates when the stock reaches zero.
        /// </summary>
        [Serialize]
        [ChildId]
        private readonly string _child = string.Empty;
        
        /// <summary>
        /// Front aligns the spot with the fisher on Y when choosing the facing; any other value
        /// aligns on X. It also selects the line-anchor offsets in drawUi.
        /// </summary>
        [Serialize]
        private readonly Orientation _orientation;

        /// <summary>
        /// Earliest save time at which Idle may add a fish; after each respawn check that passes,
        /// it moves to the DayTime built from the next day number.
        /// </summary>
        [Serialize]
        [HideInEditor]
        private DayTime _nextRespawn = new(1);

        /// <summary>
        /// Flags read by OnFishingDone; DoNotRemoveOnFailure leaves the stock untouched on a failed
        /// catch.
        /// </summary>
        [Serialize]
        private readonly FishingProperties _properties;

        /// <summary>
        /// True from the start of Fish until Idle runs again; while set, OnMessage drops every
        /// message, so repeated interactions cannot restart a session.
        /// </summary>
        bool _busy = false;
        /// <summary>
        /// Position inside _cachedCandidates of the last weighted draw; stays -1 until a draw
        /// succeeds.
        /// </summary>
        int _chosenIndex = -1;

        /// <summary>
        /// Unscaled time at which the too-tired warning was last shown.
        /// </summary>
        float _timeTweakedVisibility = 0f;
    
        /// <summary>
        /// Every instance starts in Idle, so respawn polling runs from creation.
        /// </summary>
        public Fishing()
        {
            State(Idle);
        }

        /// <summary>
        /// Only an InteractMessage starts fishing, and only when not busy and at least one fish is
        /// left.
        /// </summary>
        protected override void OnMessage(IMessage message)
        {
            if (_busy) return; // Already fishing, ignore.

            if (message is InteractMessage interactMessage)
            {
                var save = Services.SaveServices.GetOrCreateSave();

                // We don't need to *prevent* fishing in special circumstances, since the sprite is hidden.
                if (_fishPool <= 0) return; // No fish to catch.

                // The interactor's velocity is cleared before the transition, so the player does
                // not keep moving into the fishing pose.
                interactMessage.Interactor?.RemoveVelocity();
                Transition(Fish);
            } 
        }

        /// <summary>
        /// Polls once per second instead of every frame, because the respawn check only compares
        /// save times.
        /// </summary>
        private IEnumerator<Wait> Idle()
        {
            _busy = false;
            var save = Services.SaveServices.GetOrCreateSave();
            while (true)
            {
                yield return Wait.ForSeconds(1f);

                // For example, with _nextRespawn at day 1 and the save clock past it, the next
                // respawn becomes day save.Time.Day + 1, and at most one fish is added.
                if (_nextRespawn < save.Time)
                {
                    // Respawn fish
                    _nextRespawn = new DayTime(save.Time.Day + 1);
                    // The respawn time has already advanced, so a full stock skips that day's
                    // refill rather than banking it.
                    if (_fishPool < MaximumPool)
                    {
                        _fishPool = Math.Min(_fishPool + 1, MaximumPool);
                        
                        // Activate the child
                        var interaction = Entity.TryFetchChild(_child);
                        if (interaction != null && interaction.IsDeactivated)
                        {
                            interaction.Activate();
                        }
                        
                        // The Sprite child is hidden at alpha 0 when the stock empties and during
                        // reeling; removing the alpha shows the spot again.
                        var child = Entity.TryFetchChild("Sprite");
                        child?.RemoveAlpha();
                    }
                }
            }
        }

        /// <summary>
        /// Clears the player's fishing animation override, so the pose does not outlive the spot if
        /// it is destroyed mid-session.
        /// </summary>
        public override void OnDestroyed()
        {
            if (Services.RoadEntityServices.GetActivePlayer(World, out var player))
            {
                player.RemoveAnimationOverload();
            }
        }
        
        /// <summary>
        /// Runs one session: stamina check, waiting for a bite, the reeling loop, the outcome
        /// display, and then a return to Idle. Each early exit also goes back to Idle through GoTo.
        /// </summary>
        private IEnumerator<Wait> Fish()
        {
            // Declared as locals because drawUi captures them, so each render shows the values
            // from the latest update frame.
            bool reelingIn = false;
            bool inFishRange = false;

            _busy = true;

            var skin = Services.LibraryServices.GetUiSkin();
            var library = Services.LibraryServices.GetUiSoundDatabase();
            var save = Services.SaveServices.GetOrCreateSave();
            
            // Marks in the save that fishing has been attempted at least once.
            Services.SaveServices.SetStateValue("StartedFishing", true);

            var mainCamera = World.GetUniqueEntityCameraFollow();
            Services.RoadEntityServices.GetActivePlayer(World, out var fisher);

            // The stamina check needs a player; without one, the session proceeds regardless of
            // stamina.
            if (save.Stamina < StaminaCost.Float && fisher != null)
            {
                _timeTweakedVisibility = Game.NowUnscaled;
                Services.PlayerServices.PlayTooTiredWarning(skin, save, World, fisher);
                yield return Wait.ForSeconds(0.25f);
                // Removes any custom draw left on the entity before going idle.
                Entity.RemoveCustomDraw();
                yield return GoTo(Idle);
            }

            // A missing sound event falls back to the default value, which the Play and Stop calls
            // below still receive.
            var soundWarning = SoundServices.TryGetSoundForEvent(Entity,"warning") ?? default;
            var soundReelingInCloser = SoundServices.TryGetSoundForEvent(Entity, "reeling_closer") ?? default;
            var soundReelingInFar = SoundServices.TryGetSoundForEvent(Entity, "reeling_far") ?? default;
            
            // The line breaks when tension goes above 1, and tension never drops below
            // lowestLineTension, which rises by 0.01 per second. The fish is caught once
            // fishDistance goes below 0; it starts at 1 and is shown as fishDistance × 8 meters,
            // so 1 reads "8.0m".
            float lineTension = 0;
            float lowestLineTension = 0;
            float fishDistance = 1f;

            // Rod values are fractions of the bar: the top edge starts at 0.5 and the span is 0.3,
            // so the rod covers 0.5 to 0.8.
            FishingRod rod = new(0.5f, 0f, 0.3f);
            
            // The fish starts near the bottom at 0.9 with a tiny 0.01 span, and NextChange set to
            // now makes the first mood roll happen almost immediately once reeling starts.
            FishElement fish = new(0.9f, 0f, 0.01f, Game.Now);

            // The cinematic border and the player freeze last only for this block; the camera
            // reset and the final wait run after both end.
            using (var cinematic = new CinematicBorder(World))
            using (new FreezeForCutscene(World, FreezeForCutsceneFlags.StopPlayer))
            {
                // The camera follows the fishing spot for the rest of the session.
                mainCamera.SetCameraFollow(true, Entity);

                var interaction = Entity.TryFetchChild("Interaction");
                interaction?.RemoveHighlightSprite();


                // Captured by drawUi; the start time is reset only when the pole switches to pull,
                // fail or success, so non-looping clips play from their start.
                string poleAnimation = "idle";
                float poleAnimStart = Game.NowUnscaled;

                Entity.SendAnimationEventMessage("start");
                Direction direction = Direction.Up;

                // The bite arrives at a random scaled time 3.5 to 8 seconds from now.
                float wait = Game.Now + Game.Random.NextFloat(3.5f, 8f);
                bool startedWaiting = false;

                // Copying one of the fisher's coordinates onto the spot position makes the
                // difference purely horizontal for Front and purely vertical otherwise, so the
                // four-way direction matches the spot's orientation.
                if (fisher != null)
                {
                    Vector2 fisherPosition = fisher.GetGlobalPosition();
                    Vector2 global = Entity.GetGlobalPosition();
                    if (_orientation == Orientation.Front)
                    {
                        global.Y = fisherPosition.Y;
                    }
                    else
                    {
                        global.X = fisherPosition.X;
                    }

                    Vector2 gg = global - fisherPosition;
                    direction = DirectionHelper.FromVectorWith4Directions(gg);

                    fisher.SetFacing(direction);
                    fisher.PlayAnimationOverload(["start", "idle"], AnimationOverloadProperties.IgnoreFacing, 0, Services.LibraryServices.GetRoadLibrary().PlayerFishingAnimation);
                }

                // The Sprite child is required; without it, the error is logged and the Fish
                // routine ends at this point.
                var visualEffects = Entity.TryFetchChild("Sprite");
                if (visualEffects == null)
                {
                    GameLogger.Error("Missing fishing sprite for fishing!");
                    yield break;
                }
                visualEffects.PlaySpriteAnimation(["fishing"]);


                // Bite phase: each frame checks for Submit, Cancel, the bite starting, and the
                // bite window expiring, in that order.
                while (true)
                {
                    // Submit ends this loop. A press inside the window breaks to the reeling
                    // phase; for example, with the bite at 10.0, a press at 11.0 gives diff 1.0
                    // and the catch begins.
                    if (Game.Input.Down(InputButtons.Submit))
                    {
                        var diff = Game.Now - wait;
                        // A press before the bite fails here. Since the window resets after 1.75
                        // seconds and wait moves into the future, a late press also meets wait >
                        // Game.Now, so in practice the diff > 1.8 case is seldom reached.
                        if (wait > Game.Now || diff > 1.8f)
                        {
                            Services.RoadEffectServices.StartZoomFromCurrent(World, 1f, 1f);
                            mainCamera.SetCameraFollow(true);

                            if (Services.RoadEntityServices.GetActivePlayer(World, out fisher))
                            {
                                var pos = EntityServices.GetGlobalPositionIfValid(fisher);
                                if (pos is {} position)
                                {
                                    Entity.SendAnimationEventMessage("too_soon");
                                    EntityServices.PlayAnimationOverload(fisher, "fall", AnimationOverloadProperties.None, 0, Services.LibraryServices.GetRoadLibrary().PlayerFishingAnimation);

                                    // The too-soon text appears only when the press came before
                                    // the bite time, although the failure is counted either way.
                                    if (wait > Game.Now)
                                    {
                                        Services.UiServices.DrawAlertText(World, RoadGame.Resources.Tutorial.TooSoon, position + new Vector2(0, -24), 2f);
                                    }
                                    
                                    Services.SaveServices.AddGameplayValue("TotalFishFailed", 1);
                                    Services.SaveServices.SetStateValue("FailedFishing", true);
                                }
                            }

                            // Gives the fall animation time to play before going back to Idle.
                            yield return Wait.ForSeconds(2.1f);
                            yield return GoTo(Idle);
                        }
                        break;
                    }

                    // Cancelling while waiting restores the player's animation, zoom and camera,
                    // and counts no failure.
                    if (Game.Input.Down(InputButtons.Cancel))
                    {
                        fisher?.RemoveAnimationOverload();
                        Services.RoadEffectServices.StartZoomFromCurrent(World, 1f, 1f);
                        
                        mainCamera.SetCameraFollow(true);
                        
                        yield return GoTo(Idle);
                    }

                    // startedWaiting makes the bite effects fire once per wait cycle instead of
                    // every frame after the bite time.
                    if (wait < Game.Now && !startedWaiting)
                    {
                        startedWaiting = true;
                        visualEffects.PlaySpriteAnimation(["start", "fishing"]);
                        Services.RoadEffectServices.StartZoomFromCurrent(World, 1.03f, 0.6f);
                        Services.RoadEffectServices.StartZoom(World, 1f, 1.03f, 0.6f);
                        Entity.SendAnimationEventMessage("bobbing");
                        if (fisher is not null && EntityServices.GetGlobalPositionIfValid(fisher) is { } bitePosition)
                        {
                            Services.UiServices.DrawAlertText(World, RoadGame.Resources.Tutorial.FishBite, bitePosition + new Vector2(0, -24), 1.75f);
                        }
                    }

                    // After 1.75 seconds without a press, the zoom resets and a new bite is
                    // scheduled 4.5 to 8 seconds ahead.
                    if (wait < Game.Now - 1.75f)
                    {
                        Services.RoadEffectServices.StartZoomFromCurrent(World, 1f, 1f);
                        wait = Game.Now + Game.Random.NextFloat(4.5f, 8f);
                        startedWaiting = false;
                    }

                    yield return Wait.NextFrame;
                }

                // Reached only through the break on a well-timed press; the catch candidate is
                // drawn at this moment.
                Entity.SendAnimationEventMessage("start_catch");
                Services.RoadEffectServices.StartZoomFromCurrent(World, 1.1f, 0.2f);
                CameraServices.ShakeCamera(World, 0.2f, 0.3f);
                    
                ChooseRandomFish();

                float startFishing = Game.Now;

                bool fishCaught = false;

                // drawUi runs on every render until the custom draw is removed after the outcome.
                // It reads rod, fish, lineTension, fishDistance, reelingIn and the pole animation
                // directly from the enclosing coroutine.
                Entity.SetCustomDraw(drawUi);
                void drawUi(RenderContext render)
                {
                    // Pixel height of the tension bar and the reference for the rod selector
                    // height.
                    float barSize = 120;

                    // hide the fish if it's in the rod
                    var child = Entity.TryFetchChild("Sprite");
                    if (child == null)
                    {
                        GameLogger.Error("Missing fishing sprite for fishing!");
                        return;
                    }

                    // Hides the Sprite child every frame, because a separate bobber is drawn at
                    // the computed water position.
                    child.SetAlpha(0f);
                    Vector2 fishPosition = child.GetGlobalPosition();
                    Vector2 lastPosition = EntityServices.GetGlobalPositionIfValid(Entity) ?? fishPosition;

                    var player = World.TryGetUniqueEntityPlayer();
                    // The panel sits 190 pixels right of screen center, or left when the player
                    // sprite is flipped, so it stays on the side away from the player's flip.
                    bool isFlipped = player?.GetFacing().Direction.GetFlipped() == ImageFlip.Horizontal;

                    // The panel is 43 wide and 152 high (32 + 120).
                    IntRectangle bg = IntRectangle.CenterRectangle(render.Camera.Size / 2f + new Point(190 * (isFlipped ? -1 : 1),0), 43, 32 + barSize);
                    RenderServices.Draw9Slice(render.UiBatch, skin.Fishing.Bg, bg);

                    // amount shakes the selector sideways while reeling without pulling the fish;
                    // amount2 sways it vertically while the fish is being pulled.
                    float amount = MathF.Sin(Game.NowUnscaled * 50f) * (reelingIn && !fish.BeingPulled ? 1 : 0);
                    float amount2 = MathF.Cos(Game.NowUnscaled * 5f) * (reelingIn && fish.BeingPulled ? 1 : 0);

                    float margin = 4;

                    // The inner track starts 4 pixels down and is 112 pixels high, and fractions
                    // of the bar map onto it.
                    Rectangle inBg = new Rectangle(bg.X, bg.Y + margin, bg.Width, barSize - margin * 2);

                    // The selector's top follows rod.Position × 112 pixels; its height is rod.Size
                    // × 120 + 2, which is 38 for a span of 0.3.
                    IntRectangle selector = new IntRectangle(inBg.X + 6 + amount, inBg.Y + 11 + rod.Position * inBg.Height + amount2, 14, rod.Size * barSize + 2);

                    RenderServices.Draw9Slice(render.UiBatch, skin.Fishing.RodSelector, selector, new DrawInfo(0.3f));

                    // Arrow hints appear after half a second without rod input, and only toward a
                    // side the rod can still move to.
                    if (Game.NowUnscaled - _lastMovement > 0.5f)
                    {
                        if (rod.Position > 0)
                            RenderServices.DrawSprite(render.UiBatch, skin.Fishing.ArrowUp, selector.TopCenter + new Vector2(-1, -6 + MathF.Sin(Game.NowUnscaled * 10f)), new DrawInfo(0.3f){ImageFlip = ImageFlip.None});
                        if (rod.Position + rod.Size < 1)
                            RenderServices.DrawSprite(render.UiBatch, skin.Fishing.ArrowDown, (Vector2)selector.BottomCenter + new Vector2(-1, 5 - MathF.Sin(Game.NowUnscaled * 10f)), new DrawInfo(0.3f){ImageFlip = ImageFlip.None});
                    }

                    // The fish icon turns white while it overlaps the rod; the mood name selects
                    // its animation.
                    var color = inFishRange ? Color.White : Palette.Colors[3];
                    string mood = fish.Mood switch
                    {
                        FishMood.Tired => "Tired",
                        FishMood.Normal => "Normal",
                        _ => "Aggressive"
                    };
                    // The fish icon flips while the fish is being pulled.
                    RenderServices.DrawSprite(render.UiBatch, skin.Fishing.Fish, inBg.X + 14, inBg.Y + 12 + fish.Position * inBg.Height,
                        new DrawInfo(0.25f)
                        {
                            Color = new Color(color.R, color.G, color.B , 1f),
                            ImageFlip =  fish.BeingPulled ? ImageFlip.None : ImageFlip.Horizontal
                        }, new AnimationInfo(mood));

                    // Distance
                    float y = Calculator.Lerp(bg.Top + 8, bg.Bottom - 4, Calculator.Clamp01(fishDistance));
                    // The distance tag slides from near the panel top (distance 0) to near the
                    // bottom (distance 1 or more); for example, 0.5 sits halfway and reads "4.0m".
                    RenderServices.Draw9Slice(render.UiBatch, skin.Fishing.FishDistance, new Rectangle(bg.X - 42, y - 10, 46, 20), new DrawInfo(0.3f));
                    var size = RenderServices.DrawText(render.UiBatch, 11, $"{fishDistance * 8:0.0}m", new Vector2(bg.X - 36, y - 4), new DrawInfo(0.28f)
                    {
                        Color = Palette.Colors[4],
                        Outline = Palette.Colors[1],
                        CultureInvariant = true
                    });

                    // Where the fish is against the rod, as text too, so it reaches a screen without sprites.
                    RenderServices.DrawText(render.UiBatch, 11, fish.Position < rod.Position ? "Fish above" : fish.Position > rod.Position + rod.Size ? "Fish below" : "On the fish", new Vector2(bg.X - 36, bg.Bottom + 4), new DrawInfo(0.28f)
                    {
                        Color = Palette.Colors[4],
                        Outline = Palette.Colors[1],
                        CultureInvariant = true
                    });

                    // The pole clip is non-looping and plays from poleAnimStart, so pull, fail and
                    // success each play once per switch.
                    RenderServices.DrawSprite(render.UiBatch, skin.Fishing.FishingPole, bg.X - 40, bg.Y - 75, new DrawInfo(0.25f), new AnimationInfo(poleAnimation, poleAnimStart){ UseScaledTime = true, Loop = false});

                    if (reelingIn)
                    {
                        RenderServices.DrawSprite(render.UiBatch, skin.Fishing.FishingPole, bg.X - 40, bg.Y - 75, new DrawInfo(0.25f), new AnimationInfo("reel"){UseScaledTime = true});
                    }
                    else
                    {
                        // Passing Game.Now as the start every frame restarts the reel overlay
                        // continuously, which holds it on its opening frame while not reeling.
                        RenderServices.DrawSprite(render.UiBatch, skin.Fishing.FishingPole, bg.X - 40, bg.Y - 75, new DrawInfo(0.25f), new AnimationInfo("reel", Game.Now){UseScaledTime = true});
                    }

                    // The Hold hint and the button icon show until the fish tutorial is completed,
                    // and only while the player is not reeling.
                    if (!save.TutorialBlackboard.FishCompleted && !reelingIn)
                    {
                        Point plusSizeHold = RenderServices.DrawText(render.UiBatch, 11, 
                            RoadGame.Resources.Tutorial.Hold, bg.TopCenter + new System.Numerics.Vector2(0, -42), new DrawInfo(0.2f){Color = Palette.Colors[4], Outline = Palette.Colors[1], Shadow = Palette.Colors[1], Origin = new(0.5f)});
                        UiServices.DrawLastUsedButtonIcon(render.UiBatch, 1, (bg.TopCenter + new Vector2(0, -28)).Point(), 0.2f, new(0.5f, 0));                        
                    }

                    // The bobber moves from the Sprite child's position toward the spot entity by
                    // min(1, 1.3 − 1.3 × fishDistance): 0 at distance 1, 0.65 at 0.5, and fully
                    // there below about 0.23. It also wobbles 10 pixels sideways along the
                    // perpendicular.
                    var shadow = Vector2Extensions.Perpendicular(Vector2Extensions.NormalizedWithSanity(fishPosition - lastPosition));
                    Vector2 fishOnWater = Vector2.Lerp(fishPosition, lastPosition, Calculator.Min(1f, 1.3f - fishDistance * 1.3f))
                        + shadow * MathF.Sin((Game.Now - startFishing) * 5f) * 10f - new Vector2(8, 16);

                    var spriteBobber = child.GetSprite().AnimationGuid;
                    var facing = player == null ? ImageFlip.None : player.GetFacing().Direction.GetFlippedHorizontal();
                    // The bobber uses the Sprite child's sprite and is Y-sorted by the child's Y,
                    // so it layers with gameplay entities.
                    RenderServices.DrawSprite(render.GameplayBatch, spriteBobber, fishOnWater, new DrawInfo(RenderServices.YSort(fishPosition.Y))
                        {
                            ImageFlip = facing
                        }, 
                        new AnimationInfo("catch"));

                    // The line starts at the player, or at the fish position when there is no
                    // valid player; facing left mirrors the Front offsets.
                    Vector2 fisherPosition = (player == null ? null : EntityServices.GetGlobalPositionIfValid(player)) ?? fishPosition;
                    var fisherFacing = player?.TryGetFacing()?.Direction;
                    int facingSign = fisherFacing is not null && fisherFacing == Direction.Left ? -1 : 1;
                    // Offsets move the line anchor to the rod tip for each orientation and reeling
                    // pose.
                    if (_orientation == Orientation.Front)
                    {
                        if (reelingIn)
                        {
                                fisherPosition += new Vector2(25 * facingSign, -8); // back
                        }
                        else
                        {
                            fisherPosition += new Vector2(27 * facingSign, -6); // front
                        }
                    }
                    else // Side
                    {
                        if (direction == Direction.Up)
                        {
                            if (reelingIn)
                            {
                                fisherPosition += new Vector2(2, -30); // camera
                            }
                            else
                            {
                                fisherPosition += new Vector2(1, -33); // not camera
                            }
                        }
                        else
                        {
                            if (reelingIn)
                            {
                                fisherPosition += new Vector2(-2, 20); // back
                            }
                            else
                            {
                                fisherPosition += new Vector2(0, 22); // front
                            }
                        }
                    }
                    
                    // The (8, 17) offset ties the line to the bobber art, largely undoing the (8,
                    // 16) offset used when drawing it.
                    RenderServices.DrawLine(render.GameplayBatch, fisherPosition, fishOnWater + new Vector2(8, 17), Palette.Colors[5] * 0.6f);

                    // At tension 0.7 or more, the bar alternates between two palette colors every
                    // 0.2 seconds.
                    var colorTension = lineTension >= 0.7f ? (((int)(Game.NowUnscaled * 5) % 2 == 0) ? Palette.Colors[8] : Palette.Colors[6]) : Palette.Colors[8];
                    // Draw line tension
                    RenderServices.DrawRectangle(render.UiBatch, new Rectangle(bg.X + 31, bg.Y - barSize * lineTension + barSize + 13, 4, barSize * lineTension), colorTension, 0.25f);
                }

                // Reeling loop: input, fish mood, movement, the overlap test and tension run each
                // frame. Only a catch, a broken line or a Cancel falls through to the shared exit
                // below.
                while (true)
                {
                    // Stays 0 with no input, becomes 0.15 with the stick pushed in the positive Y
                    // direction, and becomes 1 while Submit is held; 1 or more counts as pulling.
                    float reelSpeed = 0;
                    VirtualAxis stick = Game.Input.GetOrCreateAxis(InputAxis.Fishing);

                    if (stick.Pressed)
                    {
                        Entity.SendAnimationEventMessage("press_button");
                    }

                    // Both are reset every frame, so they describe only this frame's input.
                    rod.Speed = 0f;
                    reelingIn = false;
                    // Submit has priority over the stick, so the stick is ignored while Submit is
                    // held.
                    if (Game.Input.Down(InputButtons.Submit))
                    {
                        // The pull clip restarts only when switching into it, not on every held
                        // frame.
                        if (poleAnimation != "pull")
                        {
                            poleAnimStart = Game.NowUnscaled;
                            poleAnimation = "pull";
                        }

                        _lastMovement = Game.NowUnscaled;
                        fisher?.PlayAnimationOverload("pull", AnimationOverloadProperties.IgnoreFacing, 0, Services.LibraryServices.GetRoadLibrary().PlayerFishingAnimation);

                        reelingIn = true;
                        lineTension += 0.4f * Game.DeltaTime;
                        reelSpeed += 1f;
                        // Holding Submit keeps nudging the rod toward the top at 0, and pushes the
                        // fish's next mood change later by a quarter of the elapsed time.
                        rod.Speed -= 10 * Game.DeltaTime;
                        fish.NextChange += Game.DeltaTime * 0.25f;
                    }
                    else if (stick.Down)
                    {
                        _lastMovement = Game.NowUnscaled;
                        poleAnimation = "idle";

                        // Full stick deflection is clamped to ±0.5 bar per second before
                        // smoothing.
                        rod.Speed = 100 * stick.Value.Y;
                        rod.Speed = Math.Clamp(rod.Speed, -0.5f, 0.5f);

                        // Positive Y also reels slowly at 0.15; negative Y only moves the rod.
                        if (stick.Value.Y > 0)
                        {
                            reelSpeed = 0.15f;
                        }
                        else if (stick.Value.Y < 0)
                        {
                            reelSpeed = 0f;
                        }
                    }
                    else
                    {
                        // With no input the pole and the player go back to idle, and reelSpeed
                        // stays 0.
                        poleAnimation = "idle";

                        fisher?.PlayAnimationOverload("idle", AnimationOverloadProperties.IgnoreFacing, 0, Services.LibraryServices.GetRoadLibrary().PlayerFishingAnimation);
                    }

                    // Cancel skips the whole update and falls straight to the exit, so it ends the
                    // session as a failure.
                    if (Game.Input.Down(InputButtons.Cancel))
                    {
                        Entity.SendAnimationEventMessage("cancel");
                        poleAnimStart = Game.NowUnscaled;
                        poleAnimation = "fail";

                        lineTension = 1f;
                    }
                    else
                    { 
                        // Moods are rerolled every 0.7 to 1.8 seconds. The casts rely on the enum
                        // order Tired = 0, Normal = 1, Aggressive = 2: stamina above 0.8 gives
                        // Normal or Aggressive, above 0.4 any mood, and otherwise Tired or Normal.
                        if (fish.NextChange < Game.Now)
                        {
                            fish.NextChange = Game.Now + Game.Random.NextFloat(0.7f, 1.8f);

                            if (fish.Stamina > 0.8f)
                            {
                                fish.Mood = (FishMood)Game.Random.Next(1, 3);
                            }
                            else if (fish.Stamina > 0.4f)
                            {
                                fish.Mood = (FishMood)Game.Random.Next(0, 3);
                            }
                            else
                            {
                                fish.Mood = (FishMood)Game.Random.Next(0, 2);
                            }

                            // Aggressive is only kept while the player is pulling the fish;
                            // otherwise it falls back to Normal.
                            if (!fish.BeingPulled && fish.Mood == FishMood.Aggressive)
                            {
                                fish.Mood = FishMood.Normal;
                            }

                            // A negative speed moves the fish toward the top of the bar (0), and a
                            // positive one toward the bottom.
                            switch (fish.Mood)
                            {
                                case FishMood.Aggressive:
                                    fish.Speed = Game.Random.NextFloat(0.5f, 0.2f);
                                    break;
                                case FishMood.Tired:
                                    fish.Stamina += 0.05f * Game.DeltaTime;
                                    fish.Speed = Game.Random.NextFloat(-0.03f, -0.1f);
                                    break;
                                // A Normal fish swims back toward the middle when beyond 0.6 or
                                // above 0.3, and picks a direction at random in between.
                                default:
                                    float speed = Game.Random.NextFloat(0.1f, 0.2f);
                                    if (fish.Position > 0.6f)
                                    {
                                        fish.Speed = -speed;
                                    }
                                    else if (fish.Position < 0.3f)
                                    {
                                        fish.Speed = speed;
                                    }
                                    else
                                    {
                                        fish.Speed = Game.Random.Next(0, 2) == 0 ? speed : -speed;
                                    }
                                    break;
                            }
                        }

                        // Add the fish's movement
                        fish.Position += fish.Speed * Game.DeltaTime;
                        // Clamping keeps the fish on the bar; unlike the rod, it does not bounce.
                        fish.Position = Math.Clamp(fish.Position, 0, 1);

                        // Move the rod by its speed
                        rod.Speed = Calculator.LerpSmooth(rod.Speed, 0, Game.DeltaTime, 0.1f);
                        // The rod's speed decays toward 0 before it moves, so stick input coasts
                        // to a stop.
                        rod.Position += rod.Speed * Game.DeltaTime;

                        // Also bounces back if it's too low/high
                        if (rod.Position + rod.Size > 1f)
                        {
                            // Hitting the bottom places the rod's lower edge at 1 and bounces it
                            // back at half speed.
                            rod.Position = 1f - rod.Size;
                            rod.Speed = -rod.Speed * 0.5f;
                        }
                        // Hitting the top bounces back at a quarter of the speed.
                        if (rod.Position < 0)
                        {
                            rod.Position = 0;
                            rod.Speed = -rod.Speed * 0.25f;
                        }

                        // The rod span is widened by 0.01 at the bottom and the fish span by 0.01
                        // at the top. For example, a rod at 0.5 with span 0.3 covers 0.5 to 0.81,
                        // so a fish at 0.80 overlaps but one at 0.85 does not.
                        if (GeometryServices.CheckOverlap(
                            (rod.Position, rod.Position + rod.Size + 0.01f),
                            (fish.Position - 0.01f, fish.Position + fish.Size)))
                        {
                            inFishRange = true;
                            // The fish counts as pulled only while Submit is held over it.
                            fish.BeingPulled = reelSpeed >= 1f;
                            // Reeling over the fish brings it closer: from 1.0 at full reel, about
                            // 4.1 seconds reach 0.1 at 0.22 per second, then about 1 more second
                            // at 0.1 per second lands the catch. The stick's 0.15 reel is much
                            // slower.
                            if (reelSpeed > 0)
                            {
                                SoundServices.Stop(soundReelingInFar, entityId: -1);
                                SoundServices.Play(soundReelingInCloser, null);  
                                
                                if (fishDistance < 0.1)
                                {
                                    fishDistance -= 0.1f * Game.DeltaTime * reelSpeed;
                                }
                                else
                                {
                                    fishDistance -= 0.22f * Game.DeltaTime * reelSpeed;
                                }
                                
                                Services.SaveServices.SetSoundValue("FishingStatus", 1f);
                            }
                            else
                            {
                                // Hovering over the fish without reeling lets it drift away at 0.1
                                // per second.
                                fishDistance += 0.1f * Game.DeltaTime;
                            }
                        }
                        else
                        {
                            // Off the fish, the line tightens faster if reeling, the fish loses
                            // stamina, and the fish pulls away at 0.2 per second. This rises to
                            // 0.28 below 0.5 and to 0.36 below 0.1.
                            inFishRange = false;
                            if (reelingIn)
                            {
                                lineTension += 0.15f * Game.DeltaTime;
                            }
                            fish.BeingPulled = false;
                            
                            SoundServices.Stop(soundReelingInCloser, entityId: -1);
                            SoundServices.Play(soundReelingInFar, null);  
                            
                            // The fish gets tired
                            fish.Stamina -= 0.1f * Game.DeltaTime;

                            fishDistance += 0.2f * Game.DeltaTime;
                            if (fishDistance < 0.5f)
                            {
                                fishDistance += 0.08f * Game.DeltaTime;
                            }
                            if (fishDistance < 0.1)
                            {
                                fishDistance += 0.08f * Game.DeltaTime;
                            }
                            Services.SaveServices.SetSoundValue("FishingStatus", 0f);
                        }

                        // A broken line ends the session through the shared exit with fishCaught
                        // still false.
                        if (lineTension > 1)
                        {
                            Entity.SendAnimationEventMessage("line_break");
                            poleAnimStart = Game.NowUnscaled;
                            poleAnimation = "fail";

                            lineTension = 1f;
                        }
                        else
                        {
                            // Tension relaxes by 0.28 per second. Holding Submit on the fish nets
                            // +0.12 per second, about 8.3 seconds from 0 to breaking; off the fish
                            // it nets +0.27 per second, about 3.7 seconds.
                            lineTension -= 0.28f * Game.DeltaTime;

                            lowestLineTension += 0.01f * Game.DeltaTime;
                            if (lineTension >= 0.7f)
                            {
                                SoundServices.Play(soundWarning, null);
                            }
                            else
                            {
                                SoundServices.Stop(soundWarning, entityId: -1);
                            }
                            
                            // Tension is floored at the slowly rising minimum, so long sessions
                            // leave less slack.
                            if (lineTension <= lowestLineTension)
                            {
                                lineTension = lowestLineTension;
                            }

                            // A negative distance is the catch; it falls through to the exit with
                            // fishCaught set.
                            if (fishDistance < 0f)
                            {
                                poleAnimStart = Game.NowUnscaled;
                                poleAnimation = "success";
                                
                                fishCaught = true;
                            }
                            else
                            {
                                // A fish beyond 1.1 strains the line by 0.1 per second, and beyond
                                // 1.4 by a further 0.2, while its distance is held at 1.4.
                                if (fishDistance > 1.1f)
                                {
                                    lineTension += 0.1f * Game.DeltaTime;
                                    if (fishDistance > 1.4f)
                                    {
                                        lineTension += 0.2f * Game.DeltaTime;
                                        fishDistance = 1.4f;
                                    }
                                }
                                
                                // The usual path: wait a frame and run the loop again without
                                // reaching the exit code.
                                yield return Wait.NextFrame;
                                continue;
                            }
                        }
                    }
                    
                    // Shared exit for catch, break and cancel: resets the zoom, stops all three
                    // looping sounds, and settles the stock before leaving the loop.
                    Services.RoadEffectServices.StartZoomFromCurrent(World, 1f, 0.2f);
                    
                    SoundServices.Stop(soundReelingInFar, entityId: -1);
                    SoundServices.Stop(soundReelingInCloser, entityId: -1);
                    SoundServices.Stop(soundWarning, entityId: -1);
                    
                    if (Services.RoadEntityServices.GetActivePlayer(World, out fisher))
                        OnFishingDone(fisher, fishCaught);

                    break;
                }
                
                // The outcome event and state flag are set after the stock was settled in
                // OnFishingDone.
                if (fishCaught)
                {
                    Entity.SendAnimationEventMessage("succeed");
                    Services.SaveServices.SetStateValue("SucceededFishing", true);
                }
                else
                {
                    Entity.SendAnimationEventMessage("fail");
                    Services.SaveServices.SetStateValue("FailedFishing", true);
                }

                if (Services.RoadEntityServices.GetActivePlayer(World, out fisher))
                {
                    // This override is applied after OnFishingDone has removed the fishing
                    // override, so the success or fall pose shows.
                    fisher.PlayAnimationOverload(fishCaught ? "success" : "fall", AnimationOverloadProperties.None, 0, Services.LibraryServices.GetRoadLibrary().PlayerFishingAnimation);

                    if (!fishCaught)
                    {
                        var pos = EntityServices.GetGlobalPositionIfValid(fisher);
                        if (pos is {} position)
                        {
                            Services.UiServices.DrawAlertText(World, RoadGame.Resources.Tutorial.LineBroke, position + new Vector2(0, -36), 2f);

                            // The spot is shown again with fail bubbles only if fish remain,
                            // because OnFishingDone hides the Sprite child when the stock empties.
                            Entity? child = Entity.TryFetchChild("Sprite");
                            if (child != null)
                            {
                                if (_fishPool > 0)
                                {
                                    child.RemoveAlpha();
                                    child.PlaySpriteAnimation(["fail", "bubbles"]);
                                }
                            }
                            Services.SaveServices.AddGameplayValue("TotalFishFailed", 1);
                            Services.PlayerServices.BarkOnFishFailed(World, fisher);
                        }
                    }
                }

                // Stops the minigame UI while the outcome animation plays; the cutscene block then
                // ends after 1.8 seconds.
                Entity.RemoveCustomDraw();

                yield return Wait.ForSeconds(1.8f);
            }

            // The camera is reset outside the block, after the cinematic border and the freeze
            // have ended.
            mainCamera.SetCameraFollow(true);

            yield return Wait.ForSeconds(0.7f);

            yield return GoTo(Idle);
        }
        /// <summary>
        /// A value type held in a local, so the update loop and drawUi share the same captured
        /// variable.
        /// </summary>
        private record struct FishingRod(float Position, float Speed, float Size);
        
        /// <summary>
        /// Stamina starts at 1 and steers the mood rolls; BeingPulled and Mood start false and
        /// Normal.
        /// </summary>
        private record struct FishElement(float Position, float Speed, float Size, float NextChange, bool BeingPulled = false, FishMood Mood = FishMood.Normal, float Stamina = 1f);

        /// <summary>
        /// Unscaled time of the last rod or reel input; drawUi shows arrow hints half a second
        /// after it.
        /// </summary>
        float _lastMovement = 0f;
        /// <summary>
        /// Copied from the drawn candidate's ForceAcquired flag.
        /// </summary>
        bool _isSpecial = false;

        
        /// <summary>
        /// The numeric order matters: mood rolls cast random integers 0 to 2 straight into this
        /// enum.
        /// </summary>
        private enum FishMood { Tired, Normal, Aggressive }

        /// <summary>
        /// A fisher arrived and pulled the fishing pole.
        /// </summary>
        private void OnFishingDone(Entity interactor, bool succeeded)
        {
            // Removes the fishing override first, so the caller's result animation starts from a
            // clean state.
            interactor.RemoveAnimationOverload();
            
            ItemAsset? fish;
            bool special;
            // A failure on a spot flagged DoNotRemoveOnFailure removes nothing, so neither the
            // stock nor the candidates change.
            if (!succeeded && _properties.HasFlag(FishingProperties.DoNotRemoveOnFailure))
            {
                fish = null;
                special = false;
            }
            else
            {
                (fish, special) = RemoveCandidateFromPool(succeeded);
            }
            
            // When the removal yields no item, nothing drops and _fishPool stays the same.
            if (fish != null)
            {
                // On success, the item drops from the spot toward the interactor with the special
                // flag, is set to move freely, and the catch counter rises. Experience is granted
                // when the spot has experience info and a player exists, and the fish tutorial is
                // completed, which also hides the Hold hint.
                if (succeeded)
                {
                    // Movement drop
                    var movement = Services.ItemServices.Drop(World, Entity.GetGlobalPosition(), interactor.GetGlobalPosition(), fish, 150f, special);
                    movement.SetFreeMovement();
                    
                    Services.SaveServices.AddGameplayValue("TotalFishCaught", 1);
                    if (Entity.TryGetExperienceInfo() is { Info: var xp } && Services.RoadEntityServices.GetActivePlayer(World, out var player))
                    {
                        Services.SaveServices.GainExperience(World, player, xp.Trace, xp.Amount);
                    }
                    Services.SaveServices.CompleteTutorial(Core.Blackboards.Tutorial.Fish);
                }

                // The stock drops by one on success and on failure alike, whenever an item came
                // back.
                _fishPool--;
            }

            // An empty stock disables the interaction child and hides the spot until Idle's next
            // refill reverses both.
            if (_fishPool <= 0)
            {
                var interaction = Entity.TryFetchChild(_child);
                if (interaction != null)
                {
                    interaction.Deactivate();
                }

                var child = Entity.TryFetchChild("Sprite");
                child?.SetAlpha(0f);

                // Also clears the interactor's in-range flag, since the interaction child it was
                // near is now deactivated.
                interactor.RemoveIsInInteractionRange();
            }
        }
        
        /// <summary>
        /// Choose the fish for the day among the candidates.
        /// </summary>
        internal void ChooseRandomFish()
        {
            // Without a FishingPoolComponent, the error is logged and _chosenIndex keeps its
            // previous value.
            if (Entity.TryGetFishingPool() is not {} pool)
            {
                GameLogger.Error($"Missing FishingPoolComponent for fishing at {Entity.EntityId}!");
                return;
            }
            // The success result of the draw is not used here; a failed draw simply leaves the
            // earlier choice in place.
            InitializeAndChooseFishFromCandidateList(pool);
        }
        
#region Polyfills
        
        /// <summary>
        /// Reused between draws to avoid allocating; each entry keeps the candidate with its index
        /// in pool.Pool.
        /// </summary>
        readonly List<(FishingCandidate Candidate, int Index)> _cachedCandidates = new();
        
        /// <summary>
        /// Choose the fish to be placed on the Gameobject internal list.
        /// </summary>
        private bool InitializeAndChooseFishFromCandidateList(FishingPoolComponent pool)
        {
            var save = Services.SaveServices.GetOrCreateSave();
            var library = Services.LibraryServices.GetRoadLibrary();

            // The list is rebuilt on every draw: candidates without Requirements always qualify,
            // and the others only when their blackboard requirements match now.
            _cachedCandidates.Clear();
            for (int i = 0; i < pool.Pool.Length; i++)
            {
                FishingCandidate candidate = pool.Pool[i];
                if (candidate.Requirements is {} requirements)
                {
                    if (BlackboardHelpers.Match(World, requirements.Requirements))
                        _cachedCandidates.Add((candidate, i));
                }
                else
                {
                    _cachedCandidates.Add((candidate, i));
                }
            }
            
            
            // Weighted draw over Quantity. For example, quantities 3, 1 and 6 give a sum of 10; a
            // roll of 5 passes the first (5 − 3 = 2) and the second (2 − 1 = 1), and lands on the
            // third since 1 < 6.
            int sum = _cachedCandidates.Sum((fish) => fish.Item1.Fish.Quantity);
            int luckyDraw = Game.Random.Next(sum);

            for (int i = 0; i < _cachedCandidates.Count; ++i)
            {
                FishingCandidate fish = _cachedCandidates[i].Item1;
                FishInfo info = fish.Fish;
                // A candidate with quantity 0 can never be picked, because no roll is below 0.
                if (luckyDraw < info.Quantity)
                {
                    // Found the fish from our candidates, let's roll!
                    _chosenIndex = i;
                    // _chosenIndex has already been set to i, an index into _cachedCandidates
                    // rather than into pool.Pool; the original index stays in the tuple's Index.
                    _isSpecial = fish.ForceAcquired;
                    return true;
                }
                luckyDraw -= info.Quantity;
            }
            
            // Reached when there are no candidates or every quantity is 0; _chosenIndex and
            // _isSpecial stay unchanged.
            return false;
        }

#endregion
    }
}
