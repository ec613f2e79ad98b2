/*
 * Drives a player's sword or pipe attack as a looping coroutine state machine that runs on an
 * entity whose active parent is the player. Attack presses become a queued-input count, from
 * OnMessage interact messages or from QueueInput polling. WaitingForInput either starts Slash or
 * plays failure feedback. Slash spends stamina, plays the combo animation, lunges, and arms a
 * named hitbox child when the animation reports "toggle_collider". AnimateAndDefend then handles
 * holding to defend, the free follow-up window, dash cancels and chaining into the next Slash. The
 * states share the combo counter, hit flag, queued inputs and timestamps in fields, and
 * RoadSaveData holds stamina, cooldown and damage values.
 */
using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Assets;
using Murder.Assets.Graphics;
using Murder.Attributes;
using Murder.Components;
using Murder.Core;
using Murder.Core.Graphics;
using Murder.Diagnostics;
using Murder.Helpers;
using Murder.Messages;
using Murder.Services;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using Road.Assets;
using Road.Components;
using Road.Core;
using Road.Core.Ui;
using Road.Messages;
using Road.Services;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Numerics;
using System.Runtime.InteropServices;
using Road.Core.Input;

namespace Road.StateMachines.Skills;

/// <summary>
/// Declares the four animation event names this class sends to the player through
/// SendAnimationEventMessage when an attack is refused or a defend starts or ends.
/// </summary>
[EventMessages(flags: EventMessageAttributeFlags.UseConstants, 
    "tired-attempt", 
    "cooldown-attempt",
    "defend-ready", 
    "defend-cancel"
    )]
public class SwordStateMachine : StateMachine
{
    /// <summary>
    /// Index 0 is used when GameplayBlackboard.Sword is set and index 1 otherwise. The chosen
    /// string is the child name under which the colliders entity is stored on the player, so one
    /// set per weapon can exist side by side.
    /// </summary>
    private static readonly ImmutableArray<string> _colliderListName = ImmutableArray.Create<string>(
        "Colliders Sword",
        "Colliders Pipe");

    /// <summary>
    /// GetOrCreateCollidersEntity instantiates this prefab (or _collidersPipe) only when the player
    /// has no live child under the matching name.
    /// </summary>
    [GameAssetId<PrefabAsset>]
    [Serialize]
    private readonly Guid _collidersSword = Guid.Empty;

    [GameAssetId<PrefabAsset>]
    [Serialize]
    private readonly Guid _collidersPipe = Guid.Empty;

    /// <summary>
    /// Passed into every damage dealer built by ToggleCollider.
    /// </summary>
    [Serialize, ShowInEditor]
    private readonly AssetRef<PrefabAsset> _slashAnimation;

    /// <summary>
    /// Spawned as a quick sprite on a hit target that has a shield, in place of the normal post-hit
    /// message.
    /// </summary>
    [Serialize, ShowInEditor]
    private readonly Portrait _slashAnimationShield = new();

    /// <summary>
    /// Sprite for the corrupted-sword effect. Its animation is picked as "error-1" to "error-3",
    /// because the upper bound of NextInt64 is exclusive.
    /// </summary>
    [Serialize]
    [GameAssetId<SpriteAsset>]
    private readonly Guid _glitchSprite = Guid.Empty;

    /// <summary>
    /// Effect sprite drawn twice, on two sprite batches, and only when the player animation is
    /// PlayerAnimation.Attack, that is, after the sword was found.
    /// </summary>
    [Serialize]
    [GameAssetId<SpriteAsset>]
    private readonly Guid _swordFx = Guid.Empty;

    /// <summary>
    /// Stun duration handed to the damage dealer; whether it matters depends on the stun chance
    /// computed in ToggleCollider.
    /// </summary>
    [Serialize, ShowInEditor]
    private readonly float _stunDuration = 0.1f;
    /// <summary>
    /// Base stamina cost of a swing. StartCooldown also uses it as the threshold for the long
    /// stamina cooldown, and 1.2 times it as the threshold for the sweat effect.
    /// </summary>
    [Serialize, ShowInEditor]

    private readonly float _spendStamina = 1.5f;
    /// <summary>
    /// Sword cooldown in seconds, started after every swing and again when a three-hit chain ends.
    /// </summary>
    [Serialize, ShowInEditor]

    private readonly float _simpleCooldown = 0.5f;

    /// <summary>
    /// Unscaled time of the last accepted attack press. Starting at float.MinValue makes the first
    /// press always pass the 0.08 s debounce in QueueInput.
    /// </summary>
    private float _lastInput = float.MinValue;
    /// <summary>
    /// Attack presses not yet consumed by a state. WaitingForInput blocks while it is zero, and the
    /// states reset it when they start or refuse a swing.
    /// </summary>
    private int _cachedInputs = 0;
    /// <summary>
    /// Dash presses seen during an attack, acted on in the strafe window or at the end of
    /// AnimateAndDefend.
    /// </summary>
    private int _dashQueue = 0;
    /// <summary>
    /// Zero-based index of the current hit in a chain. It is reset in WaitingForInput and
    /// ResetPlayerState and raised when a follow-up starts, so 2 means the third hit.
    /// </summary>
    private int _comboCounter = 0;
    
    /// <summary>
    /// Saves the time of the window the player has to be perfect and get free attack
    /// </summary>
    private float _perfectWindowStart = -1f;

    /// <summary>
    /// Saves the time of the start of the window player has to combo attack
    /// </summary>
    private float _comboWindoStart = float.MinValue;

    /// <summary>
    /// Tracks previous cooldown alert type shown
    /// </summary>
    private float _lastMissCooldownAlert = 0f;
    /// <summary>
    /// Time of the last lightning alert, used to space those alerts at least 0.7 s apart.
    /// </summary>
    private float _lastAnxiousCooldownAlert = 0f;

    /// <summary>
    /// Counts how many tries the player had, so we can show a hint if necessary.
    /// </summary>
    private int _failedAttempts = 0;

    /// <summary>
    /// Set by UpdateHitConnected on the first DamageHit of the current collider. Slash clears it
    /// after it has decided on the slow motion for the third hit.
    /// </summary>
    private bool _hitConnected = false;
    /// <summary>
    /// Set when the player animation emits "toggle_collider". The Slash loops read and clear it to
    /// arm the hitbox at the right frame of the swing.
    /// </summary>
    private bool _swingStart = false;
    /// <summary>
    /// Guards the single subscription made on the first attack with a valid player, so later
    /// attacks don't subscribe again.
    /// </summary>
    private bool _subscribedToAnimationEvents = false;

    /// <summary>
    /// Every cycle starts and ends in WaitingForInput.
    /// </summary>
    public SwordStateMachine()
    {
        State(WaitingForInput);
    }

    /// <summary>
    /// Marks the player as using the sword skill once the machine starts; this runs before any
    /// state logic reads input.
    /// </summary>
    protected override void OnStart()
    {
        base.OnStart();
        Entity.SetSwordSkill();
    }

    /// <summary>
    /// Idle state. It waits for a queued press, then either hands off to Slash through TrySlash or
    /// explains the refusal with animation events, haptics and hint sprites, clears the queue and
    /// re-enters itself one frame later.
    /// </summary>
    private IEnumerator<Wait> WaitingForInput()
    {
        // Every fresh attack starts from combo zero. Slash may still raise it to 1 if the press
        // lands within 0.2 s of _comboWindoStart, which AnimateAndDefend sets on exit.
        _comboCounter = 0;

        // Wait until the play click
        while (_cachedInputs == 0)
        {
            yield return Wait.NextFrame;
        }

        //Everytime a click happens to enter the state, this will run through.
        Entity? player = TryGetPlayer();
        // Queued input is dropped here, so an attack press made while the parent is missing or
        // inactive can't fire later.
        if (player is null)
        {
            //how did we get here without a player?
            _cachedInputs = 0;
            GameLogger.Warning("Where's my parent? Can't show miss alert.");
            yield return GoTo(WaitingForInput);
            yield break;
        }

        // Subscribe to animation events ONCE, and never again
        if (!_subscribedToAnimationEvents)
        {
            // The animation events of the player are routed to this entity, which is how OnMessage
            // receives "toggle_collider".
            _subscribedToAnimationEvents = true;
            EntityServices.SubscribeToAnimationEvents(Entity, player!);
        }

        // TrySlash checks the cooldown before stamina, so on cooldown the refusal carries no
        // sweat, and when stamina is low it sweats before the events below.
        if (TrySlash())
        {
            yield return GoTo(Slash);
            yield break;
        }

        RoadSaveData save = SaveServices.GetOrCreateSave();

        // Both checks can send their event on the same refused press.
        if (!HasEnoughStamina(save))
        {
            player.SendAnimationEventMessage("tired-attempt");
        }

        if (IsOnCooldoown(save))
        {
            player.SendAnimationEventMessage("cooldown-attempt");
        }

        // This block runs only when we fail to enter a state
        _failedAttempts++;
        // Any refused press also puts stamina regeneration on a 1.1 s cooldown.
        player.SetStaminaOnCooldown(Game.Now, 1.1f);

        // Only begin displaying failed attempts hints after 1 miss.
        if (_failedAttempts > 1)
        {
            // Both timers are measured before either alert updates its timestamp. For example, a
            // refused press 0.2 s after an X alert, with the last lightning over 0.7 s ago, gives
            // a lightning and no X.
            float missCooldownTimer = Game.Now - _lastMissCooldownAlert;
            float anxiousCooldownTimer = Game.Now - _lastAnxiousCooldownAlert;

            RoadLibraryAsset library = LibraryServices.GetRoadLibrary();

            // When pressing the key too often, show a lightning
            if (missCooldownTimer < 0.3f && anxiousCooldownTimer > 0.7f)
            {
                // The lightning shows only for spamming: a press within 0.3 s of the last X alert.
                _lastAnxiousCooldownAlert = Game.Now;
                HapticsServices.Vibrate(0.18f, 0.5f, 0.3f, Microsoft.Xna.Framework.PlayerIndex.One);

                ImageFlip cachedFlip = player.TryGetRenderedSpriteCache()?.ImageFlip ?? ImageFlip.None;
                EffectsServices.CreateQuickSprite(World, new(library.Effects.AnxiousFail) { YSortOffset = 100, Flip = cachedFlip }, player);
            }

            // When pressing the key too fast without combo, show X
            if (missCooldownTimer > 0.7f)
            {
                // At most one X feedback per 0.7 s. The squish and vibration always play, and the
                // X sprite only when an enemy is alive nearby.
                _lastMissCooldownAlert = Game.Now;

                player.SetSquish(Murder.Utilities.EaseKind.ExpoOut, Game.Now, 0.15f, 0.1f);
                HapticsServices.Vibrate(0.08f, 0.5f, 0.3f, Microsoft.Xna.Framework.PlayerIndex.One);

                // Check for nearby enemies
                if (CombatServices.IsNearbyEnemyAlive(World, player, -1))
                {
                    // Both hint sprites take the flip of the player's cached rendered sprite,
                    // falling back to no flip.
                    ImageFlip cachedFlip = player.TryGetRenderedSpriteCache()?.ImageFlip ?? ImageFlip.None;

                    EffectsServices.CreateQuickSprite(World, new(library.Effects.ComboFail) { YSortOffset = 100, Flip = cachedFlip }, player);
                }
            }
        }

        // Clearing the queue and waiting a frame keeps a single press from being handled twice
        // before re-entering this state.
        _cachedInputs = 0;
        yield return Wait.NextFrame;
        yield return GoTo(WaitingForInput);
    }

    /// <summary>
    /// One swing: it consumes the queued input, spends stamina, starts the overload animation and
    /// effects, lunges for 0.25 s while waiting for the "toggle_collider" event to arm the hitbox,
    /// then falls back to a further 0.5 s wait and finally a forced arm before going to
    /// AnimateAndDefend.
    /// </summary>
    private IEnumerator<Wait> Slash()
    {
        _cachedInputs = 0;
        _failedAttempts = 0;

        _swingStart = false;             

        // Increase combo and reset time start in case there's another input, before the player enters the state Slash
        if (Game.Now - _comboWindoStart < 0.2f)
        {
            // A press within 0.2 s of the last combo window continues the chain. Resetting the
            // start to float.MinValue stops a second Slash from counting the same window again.
            _comboCounter++;
            _comboWindoStart = float.MinValue;
        }

        Entity? player = TryGetPlayer();
        if (player is null)
        {
            GameLogger.Warning("Where's my parent?");
            yield return GoTo(WaitingForInput);
            yield break;
        }

        // While a freeze-world entity exists no swing starts; the state returns to idle without
        // spending stamina.
        if (World.TryGetUniqueEntityFreezeWorld() != null)
        {
            yield return GoTo(WaitingForInput);
            yield break;
        }

        RoadSaveData save = SaveServices.GetOrCreateSave();

        Entity? colliders = GetOrCreateCollidersEntity(player, save);
        if (colliders is null)
        {
            GameLogger.Warning("Couldn't get colliders entity!");
            yield return GoTo(WaitingForInput);
            yield break;
        }

        RoadLibraryAsset library = LibraryServices.GetRoadLibrary();

        Direction facing = player.TryGetFacing()?.Direction ?? default;

        // Pocket, dash and sit are suspended under the Sword origin; ResetPlayerState resumes them
        // under the same origin.
        SkillServices.StopSelectedSkills(player, StopSelectedSkillOrigin.Sword, StopSelectedFlags.Pocket | StopSelectedFlags.Dash | StopSelectedFlags.Sit);
        player.SetStrafing();
        player.RemoveFriction();

        // Third hit after a connecting second hit: the game runs at 0.6 speed for the lunge and is
        // restored after it.
        if (_comboCounter == 2 && _hitConnected)
        {
            Game.Instance.TimeScale = 0.6f;
        }

        // Cleared here, after the time-scale check above has read the previous hit, so it only
        // reports hits of this swing.
        _hitConnected = false;
        StartCooldown(player, save);

        // The stick allows two chained animations and the sword three.
        int comboCounterLimit = save.QuestBlackboard.FoundSword ? 3 : 2;
        // Maps the combo counter to a 1-based animation index that wraps. With the sword, counter
        // 2 gives 3 and "attack_3". Without it, counter 2 gives 2 % 2 + 1 = 1 and plain "attack".
        int comboAttack = ((_comboCounter % comboCounterLimit) + 1);
        var playerAnimationId = GetPlayerAnimationId(save);
        string attackAnimation = GetPlayerAttackAnimationName(save, library, combo: comboAttack);

        // The player plays the attack and then "defend" as an overload on the sprite chosen by
        // weapon, hiding other components while it runs.
        var animationId = LibraryServices.TryGetAnimation(playerAnimationId);
        EntityServices.PlayAnimationOverload(player, [attackAnimation, "defend"], AnimationOverloadProperties.HideComponents, customSprite: animationId);

        // Calculate cardinal
        (string currentCardinal, bool flipped) = DirectionHelper.ToCardinalFlipped(facing);

        // Our intro animation is only on cardinal directions
        string cardinalAnimationName = $"{attackAnimation}_{currentCardinal}";
        // The perfect window opens 0.25 s before the cardinal animation ends. A 0.6 s animation,
        // for example, opens it 0.35 s after the swing starts. If the sprite or animation isn't
        // found, the previous window start is kept.
        float introAnimationTime = 0.25f; //any animation below this will count as 'Perfect'


        var spriteAsset = Game.Data.TryGetAsset<SpriteAsset>(animationId);
        if (spriteAsset != null)
        {
            // Try to get cardinal animation
            if (spriteAsset.Animations.TryGetValue(cardinalAnimationName, out var animationAsset))
            {
                _perfectWindowStart = Game.Now + animationAsset.AnimationDuration - introAnimationTime;
            }
        }

        // Two copies of the sword effect follow the facing cardinal: a faint 45% tint on the Bands
        // batch and a full copy on VfxFourth, sorted 20 units ahead.
        if (playerAnimationId == PlayerAnimation.Attack)
        {
            EffectsServices.CreateQuickSprite(World,
                new(_swordFx)
                {
                    Animations = ImmutableArray.Create(cardinalAnimationName),
                    TargetSpriteBatch = SpriteBatchId.Bands,
                    Flip = flipped ? ImageFlip.Horizontal : ImageFlip.None,
                    Tint = Murder.Core.Graphics.Color.White * 0.45f
                }, 
                player
            );

            EffectsServices.CreateQuickSprite(World,
                new(_swordFx)
                {
                    Animations = ImmutableArray.Create(cardinalAnimationName),
                    TargetSpriteBatch = SpriteBatchId.VfxFourth,
                    Flip = flipped ? ImageFlip.Horizontal : ImageFlip.None,
                    YSortOffset = 20
                },
                player
            );
        }

        Entity? slash = null;
        // The lunge lasts as long as the intro window, and pushForce is the lunge speed applied
        // each frame along the facing.
        float lungeEnd = Game.Now + introAnimationTime;
        float pushForce = 50f;

        // Lunge movement starts
        EntityServices.AddDisableAgent(player);
        // Friction is removed again after disabling the agent, so the velocity set each frame is
        // not damped during the lunge.
        player.RemoveFriction();

        _swingStart = false;
        // Each frame, movement input pointing away from the facing (negative dot product) applies
        // friction 0.7 in place of the forward push, so the player can cancel the lunge.
        while (Game.Now < lungeEnd)
        {
            Vector2 currentMove = Game.Input.GetAxis(InputAxis.Movement).Value.NormalizedWithSanity();
            Vector2 facingDirection = DirectionHelper.ToVector(facing).NormalizedWithSanity();

            bool movingAgainstFacing = Vector2.Dot(currentMove, facingDirection) < 0f;

            if (movingAgainstFacing)
            {
                player.SetFriction(0.7f); // stop plus a little push back
            }
            else
            {
                player.SetVelocity(facingDirection * pushForce);
            }

            // Arms the hitbox in the frame after the animation event. Clearing the flag means one
            // event arms it once.
            if (_swingStart)
            {
                slash = ToggleCollider(player, colliders, save, facing, comboAttack);
                _swingStart = false;
            }

            yield return Wait.NextFrame;

            // Read after yielding, so the collider has had a frame to record a DamageHit.
            UpdateHitConnected(save, slash);

            // A hit reverses the push into a one-frame recoil and ends the lunge early.
            if (_hitConnected)
            {
                player.SetVelocity(-facingDirection * pushForce); 
                yield return Wait.NextFrame;
                break;
            }
        }

        // Restores normal speed for any third hit, whether or not slow motion was applied.
        if (_comboCounter == 2)
        {
            Game.Instance.TimeScale = 1f;
        }

        EntityServices.RemoveDisableAgent(player);

        // Some redundancy here in case the animation doesnt reach our time frame we need one extra check
        if (slash is null)
        {
            // If the event never came during the lunge, this waits up to 0.5 s more for it.
            float fallbackEnd = Game.Now + 0.5f;
            while (Game.Now < fallbackEnd)
            {
                if (_swingStart)
                {
                    slash = ToggleCollider(player, colliders, save, facing, comboAttack);
                    _swingStart = false;
                    break;
                }
                yield return Wait.NextFrame;
                UpdateHitConnected(save, slash);
                if (_hitConnected)
                {
                    yield return Wait.NextFrame;
                    break;
                }
            }
            if (slash is null)
            {
                // The hitbox is armed regardless of the animation, so every swing deals damage at
                // least once.
                slash = ToggleCollider(player, colliders, save, facing, comboAttack);// Last resort
            }
        }

        // With a corrupted sword, adds a glitch sprite at the player and, half of the time, a
        // screen glitch.
        SpawnCorruptedEffectIfNeeded(player, save);

        yield return GoTo(AnimateAndDefend);
    }

    private void SpawnCorruptedEffectIfNeeded(Entity? player, RoadSaveData save)
    {
        if (save.SoundBlackboard.SwordCorrupted)
        {
            if (Game.Random.TryWithChanceOf(50))
            {
                RoadEffectServices.StartGlitch(World, 0.3f, .1f);
            }

            // The entity carries DestroyOnAnimationCompleteComponent, so it removes itself once
            // the error animation finishes.
            World.AddEntity(
                new PositionComponent(player.GetGlobalPosition()),
                new SpriteComponent(_glitchSprite, Vector2.Zero, ImmutableArray.Create($"error-{Game.Random.NextInt64(1, 3 + 1)}"), 100),
                new DestroyOnAnimationCompleteComponent());
        }
    }

    /// <summary>
    /// Shared stuff for our attack animation,
    /// also handles and transitions, other section with '####'
    /// This is a hybrid sword/character state machine.
    /// </summary>
    private IEnumerator<Wait> AnimateAndDefend()
    {
        Entity? player = TryGetPlayer();
        if (player is null)
        {
            GameLogger.Warning("Where's my parent?");
            yield return GoTo(WaitingForInput);
            yield break;
        }

        // A freeze-world entity ends the attack at once, restoring the player through
        // ResetPlayerState.
        if (World.TryGetUniqueEntityFreezeWorld() != null)
        {
            ResetPlayerState(player);
            yield return GoTo(WaitingForInput);
            yield break;
        }

        // ######################################################
        float holdStart = Game.Now;
        // Stays false unless attack is still held when the attack animation ends.
        bool startedDefending = false;
        RoadSaveData save = SaveServices.GetOrCreateSave();

        // While attack is held, defend starts once the attack overload has moved past "attack".
        // Until then, dash presses are queued, and movement slows the longer the button is held.
        while (Game.Input.Down(InputButtons.Attack))
        {
            float now = Game.Now;

            if (!startedDefending && !IsAnimatingAttack(player))
            {
                startedDefending = true;
                player.SendAnimationEventMessage("defend-ready");
            }

            if (!startedDefending)
            {
                QueueDash();
            }

            UpdateSlowDown(player, now, holdStart);
            yield return Wait.NextFrame;
        }

        // Set once a dash press is handled in the strafe window, even if the dash is refused. From
        // then on the hold slowdown is no longer applied.
        bool dashed = false;

        while (IsAnimatingAttack(player))
        {
            // New presses are queued while the attack animation is still playing, which allows
            // chaining.
            bool queued = QueueInput(player);

            // if alright, keep queueing and keep attacking
            if (Game.Now > _perfectWindowStart && _comboCounter == 0 && queued && save.TempStamina > 0 && _hitConnected)
            {
                _hitConnected = true;
                _comboCounter++;
                _cachedInputs = 0;
                yield return GoTo(Slash);
                yield break;
            }

            QueueDash();
            UpdateSlowDown(player, Game.Now, holdStart);
            yield return Wait.NextFrame;
        }

        // if cancelled
        if (startedDefending)
        {
            // Releasing a defend ends the chain and discards presses made while holding.
            _comboCounter = 0;
            _cachedInputs = 0;
            player.SendAnimationEventMessage("defend-cancel");
        }
        else
        {
            if (_comboCounter < 2)
            {
                // The first two hits clear the sword cooldown, so the chain can go on without
                // waiting 0.5 s.
                save.SwordCooldown.Clear();
            }
            else
            {
                // After the third hit the chain always ends: the player is reset, the cooldown
                // restarts and the state goes to idle.
                ResetPlayerState(player);
                save.SwordCooldown.StartCooldown(_simpleCooldown);
                yield return GoTo(WaitingForInput);
                yield break;
            }

            // Slash ended 2. Go straight to new slash if there's any queued inputs.
            if (_cachedInputs > 0 && TrySlash())
            {
                // A press queued during the animation chains directly. Because _comboWindoStart is
                // old, Slash won't add a second increment.
                _comboCounter++;
                _cachedInputs = 0;
                yield return GoTo(Slash);
                yield break;
            }

            // Window of time to still do combos, regardless if there's no input.
            float strafeTime = _hitConnected ? 0.2f : 0f;
            // The strafe window exists only after a connecting hit (0.2 s). With no hit its length
            // is zero and the loop is skipped.
            float strafeStart = Game.Now;

            while (Game.Now - strafeStart < strafeTime)
            {
                QueueInput(player);
                QueueDash();
                // A dash during the window hands control back to the dash skill and waits until
                // dashing ends. It then restarts the window with 0.25 s, so a press can still
                // chain after the dash.
                if (_dashQueue > 0)
                {
                    _dashQueue = 0;
                    if (SkillServices.CanDash(save, player))
                    {
                        SkillServices.ResumeSelectedSkills(player, StopSelectedSkillOrigin.Sword);
                        player.SendAgentInputMessage(InputButtons.Dash, InputStyle.Press);

                        yield return Wait.NextFrame;

                        while (player.HasDashing())
                        {
                            yield return Wait.NextFrame;
                        }

                        // Dash cancel, we push forward for a bit to not feel dumb.
                        strafeTime = 0.25f;
                        strafeStart = Game.Now;
                    }
                    dashed = true;
                }

                if (!dashed)
                {
                    UpdateSlowDown(player, Game.Now, holdStart);
                }
                
                yield return Wait.NextFrame;
            }

            // Go slash again 3
            if (_cachedInputs > 0)
            {
                // Opening the combo window just before Slash makes Slash raise the counter by one.
                _comboWindoStart = Game.Now;
                yield return GoTo(Slash);
                yield break;
            }
        }

        // Dash, if cancelled
        if (_dashQueue > 0 && SkillServices.CanDash(save, player))
        {
            // A dash queued during a defend or a finished window, when the dash is allowed,
            // presses dash and resets the player via Dash.
            _dashQueue = 0;

            Dash(player);

            yield return GoTo(WaitingForInput);
            yield break;
        }

        // Leaving with a fresh window start lets a press within 0.2 s in WaitingForInput continue
        // the chain at counter 1.
        ResetPlayerState(player);
        _comboWindoStart = Game.Now;
        yield return GoTo(WaitingForInput);
    }

    /// <summary>
    /// Reacts once per swing to the first DamageHit on the armed collider: a camera bump, haptics
    /// that grow with the combo, and per-target feedback.
    /// </summary>
    private void UpdateHitConnected(RoadSaveData save, Entity? slash)
    {
        DamageHitComponent? damageHit = slash?.TryGetDamageHit();
        if (!_hitConnected && damageHit.HasValue)
        {
            CameraServices.BumpCamera(World, intensity: 1.2f);
            _hitConnected = true;

            // For example, counter 2 vibrates at 0.5 + 0.2 = 0.7 for 0.2 s, against 0.5 for 0.1 s
            // on the first hit.
            if (_comboCounter == 0)
            {
                HapticsServices.Vibrate(0.5f, 0.5f, 0.1f, Microsoft.Xna.Framework.PlayerIndex.One);
            }
            else
            {
                HapticsServices.Vibrate(0.5f + (0.1f * _comboCounter), 0.5f, 0.2f, Microsoft.Xna.Framework.PlayerIndex.One);
            }

            // Target ids that no longer resolve to an entity are skipped.
            foreach (int target in damageHit.Value.TargetHit)
            {
                Entity? targetEntity = World.TryGetEntity(target);

                if (targetEntity is not null)
                {
                    // Shielded targets get only the shield effect, with a random horizontal flip,
                    // and no post-hit message or enemy hit count.
                    if (targetEntity.HasShield())
                    {
                       // Playtest notes: add shield break effect
                       EffectsServices.CreateQuickSprite(World, new(_slashAnimationShield)
                        {
                            YSortOffset = 100,
                            Flip = Game.Random.FlipACoin() ? ImageFlip.Horizontal : ImageFlip.None,
                            Offset = -new Vector2(48, 48)
                        }, targetEntity);
                    }
                    else
                    {
                        // The enemy check runs on the root entity, so a hit on a child part of an
                        // enemy still counts.
                        if (EntityServices.FindRootEntity(targetEntity)!.HasIsEnemy())
                        {
                            save.AmountSwordHitEnemy++;
                        }

                        // The post-hit message carries the 1-based combo hit, so the third hit
                        // sends 3.
                        targetEntity.SendPostHitMessage(_comboCounter + 1, true);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Slows the player while attack is held, using speed multiplier slot 1, which ResetPlayerState
    /// removes.
    /// </summary>
    private void UpdateSlowDown(Entity? player, float now, float holdStart)
    {
        float maxHoldTime = 0.6f;
        float rawHoldTime = now - holdStart;
        float timer = Calculator.ClampTime(rawHoldTime, maxHoldTime);
        // Moves from full speed toward half speed by the value Calculator.ClampTime gives for the
        // hold time and the 0.6 s limit.
        player!.SetAgentSpeedMultiplier(1, Calculator.Lerp(1f, 0.5f, timer));
    }

    /// <summary>
    /// Returns true only for a press accepted past the 0.08 s unscaled debounce, so two presses
    /// within that time count once. A press that is accepted but not yet affordable still queues;
    /// the events only warn.
    /// </summary>
    private bool QueueInput(Entity? player)
    {
        // Unscaled time keeps the debounce the same during the 0.6 slow motion.
        if (Game.Input.Pressed(InputButtons.Attack) && Game.NowUnscaled - _lastInput > 0.08f)
        {
            _lastInput = Game.NowUnscaled;
            _cachedInputs++;
            RoadSaveData save = SaveServices.GetOrCreateSave();
            if (!HasEnoughStamina(save))
            {
                player!.SendAnimationEventMessage("tired-attempt");
            }
            if (IsOnCooldoown(save))
            {
                player!.SendAnimationEventMessage("cooldown-attempt");
            }
            return true;
        }

        return false;
    }

    /// <summary>
    /// Counts presses without limit. Callers only test for a nonzero value and reset it to zero.
    /// </summary>
    private bool QueueDash()
    {
        if (Game.Input.Pressed(InputButtons.Dash))
        {
            _dashQueue++;
            return true;
        }

        return false;
    }

    /// <summary>
    /// A save without the sword found plays the stick attack set.
    /// </summary>
    private PlayerAnimation GetPlayerAnimationId(RoadSaveData save)
    {
        if (!save.QuestBlackboard.FoundSword)
        {
            return PlayerAnimation.AttackStick;
        }

        return PlayerAnimation.Attack;
    }

    /// <summary>
    /// combo 1 gives "attack" and combo n &gt; 1 gives "attack_n", matching the animation names
    /// IsAnimatingAttack and ResetPlayerState test by prefix.
    /// </summary>
    private string GetPlayerAttackAnimationName(RoadSaveData save, RoadLibraryAsset library, int combo)
    {
        string attack = "attack";
        if (combo > 1)
        {
            attack = $"attack_{combo}";
        }
        else if (combo == 0)
        {
            save.HasBuff(library.SoulbondInfo.FangProjectileBuff);
        }


        return attack;
    }

    /// <summary>
    /// Charges one swing. Temp stamina pays the cost; an empty temp also spends 0.01 normal
    /// stamina. The remaining temp then sets the regeneration cooldown and the sweat, and the sword
    /// cooldown always restarts.
    /// </summary>
    private void StartCooldown(Entity player, RoadSaveData save)
    {
        // Sends the current values before spending, alerting only if stamina is low.
        player.SendStaminaChangedMessage(save.Stamina, save.TempStamina, StaminaAlertStyle.AlertIfLow);

        // Determine stamina cost for this swing
        float staminaToSpend = CurrentStaminaToSpend();

        // Spend temp first
        float newTempValue = save.TempStamina - staminaToSpend;
        // The temp value may go negative here. For example, temp 1.0 minus cost 1.5 gives -0.5,
        // which takes the empty branch below.
        save.SetTempStamina(player, newTempValue);

        // IF TEMP IS EMPTY -> use normal stamina for the remainder
        if (newTempValue <= 0)
        {
            // An empty temp always sends an alert with the new temp value.
            player.SendStaminaChangedMessage(save.Stamina, newTempValue, StaminaAlertStyle.AlwaysAlert);
            save.SpendStamina(World, 0.01f, StaminaAlertStyle.AlertIfLow);
        }        

        // Long cooldown, re-stamina requested
        if (newTempValue < _spendStamina)
        {
            // For example, temp 2.0 at combo 0 leaves 0.5, which is below 1.5, so the cooldown is
            // 1 s. Leaving 1.5 or more gives 2.5 s.
            player.SetStaminaOnCooldown(Game.Now, 1f);
        }
        // Normal cooldown
        else
        {
            player.SetStaminaOnCooldown(Game.Now, 2.5f);
        }

        // Show sweat drop for strong or last attacks
        if (newTempValue < _spendStamina * 1.2f)
        {
            // The sweat shows when the remainder is under 1.8 with the default cost. The 0.5 left
            // in the example above sweats.
            PlayerServices.Sweat(player, World);
        }

        // Start regular cooldown
        save.SwordCooldown.StartCooldown(_simpleCooldown);
    }

    /// <summary>
    /// The second hit costs 30% of the base: 0.45 with the default 1.5. Every other hit costs the
    /// full base.
    /// </summary>
    private float CurrentStaminaToSpend()
    {
        if (_comboCounter == 1)
            return _spendStamina * 0.3f;
        return _spendStamina;
    }
    /// <summary>
    /// Check cooldown and stamina for input, if it's all alright, execute skill
    /// otherwise, present animations to communicate.
    /// </summary>
    private bool TrySlash()
    {
        Entity? player = TryGetPlayer();
        if (player is null)
        {
            GameLogger.Warning("Where's my parent?");
            return false;
        }

        RoadSaveData save = SaveServices.GetOrCreateSave();
        // Refusing on cooldown returns silently; WaitingForInput and QueueInput send the cooldown
        // event themselves.
        if (IsOnCooldoown(save))
        {
            return false;
        }

        if (!HasEnoughStamina(save))
        {
            PlayerServices.Sweat(player, World);
            return false;
        }

        return true;
    }

    /// <summary>
    /// The cooldown counts as active whenever SwordCooldown reports it isn't available.
    /// </summary>
    private static bool IsOnCooldoown(RoadSaveData save)
    {
        return !save.SwordCooldown.Available;
    }

    /// <summary>
    /// Allows a swing with 85% of its cost in temp stamina. At combo 0 with the default cost that
    /// is 1.275.
    /// </summary>
    private bool HasEnoughStamina(RoadSaveData save)
    {
        return save.TempStamina >= CurrentStaminaToSpend() * .85f;
    }

    /// <summary>
    /// The player is the parent of this entity and counts only while active, so callers treat an
    /// inactive parent as missing.
    /// </summary>
    private Entity? TryGetPlayer()
    {
        Entity? player = Entity.TryFetchParent();

        if (player is null || !player.IsActive)
        {
            return null;
        }

        return player;
    }

    /// <summary>
    /// A prefix test covers "attack", "attack_2" and "attack_3". It is false once the overload
    /// moves on to "defend" or is removed.
    /// </summary>
    private bool IsAnimatingAttack(Entity player)
    {
        return player.TryGetAnimationOverload() is AnimationOverloadComponent c
            && c.CurrentAnimation.StartsWith("attack");
    }

    /// <summary>
    /// Undoes everything an attack changed: time scale, combo, the animation overload, slot 1
    /// speed, suspended skills, strafing, the attacking state value and the enemy hit count. It
    /// also re-enables the agent, so it is safe to call after an interrupt mid-lunge.
    /// </summary>
    private void ResetPlayerState(Entity player)
    {
        Game.Instance.TimeScale = 1f;
        _comboCounter = 0;

        // A defend overload is removed at once, while an attack overload is allowed to finish its
        // current animation without looping.
        if (player.TryGetAnimationOverload() is AnimationOverloadComponent c)
        {
            if (c.CurrentAnimation.StartsWith("defend"))
            {
                player.RemoveAnimationOverload();
            }
            else if (c.CurrentAnimation.StartsWith("attack"))
            {
                player.SetAnimationOverload(c.FinishCurrentNoLoop);
            }
        }

        player.RemoveSpeedMultiplier(1);
        SkillServices.ResumeSelectedSkills(player, StopSelectedSkillOrigin.Sword);
        // Strafing stays if an equipped skill overrides the attack.
        if (!SkillServices.IsSkillEquippedOverridingAttack(player))
        {
            player.RemoveStrafing();
        }

        // The enemy hit count is reset here, so it only counts hits within one attack sequence.
        SaveServices.SetStateValue("IsAttacking", value: false);
        SaveServices.GetOrCreateSave().AmountSwordHitEnemy = 0;

        EntityServices.RemoveDisableAgent(player);
    }

    /// <summary>
    /// Arms the one child of the colliders entity named "&lt;cardinal&gt;_&lt;combo&gt;" (matched
    /// ignoring case) and deactivates every other child. It returns the armed child, or null when
    /// none matches.
    /// </summary>
    private Entity? ToggleCollider(Entity player, Entity? colliders, RoadSaveData save, Direction direction, int combo)
    {
        if (colliders is null || colliders.IsDestroyed)
        {
            GameLogger.Error("Colliders entity is null or destroyed, cannot toggle collider.");
            return null;
        }

        // For example, a facing whose cardinal is "east" with combo 2 looks for a child named
        // "east_2". Flipped facings share the cardinal and are mirrored through scale below.
        string entityColliderDirection = $"{DirectionHelper.ToCardinalFlipped(direction).currentCardinal}_{combo}";
        Entity? currentCollider = null;
        
        foreach (var (childId, name) in colliders.FetchChildrenWithNames)
        {
            Entity childCollider = World.GetEntity(childId);
            if (name?.Equals(entityColliderDirection, StringComparison.OrdinalIgnoreCase) == true)
            {
                childCollider.Activate();

                // The shared collider is mirrored on X for flipped facings, since only one child
                // exists per cardinal.
                if (DirectionHelper.Flipped(direction))
                {
                    childCollider.SetScale(-1f, 1f);
                }
                else
                {
                    childCollider.SetScale(1f, 1f);
                }

                // Damage is rolled from the save's attack range on each arm, so upgrades stored in
                // the save apply at once.
                Murder.Components.IntRange damageRange = save.Attack;
                int damage = damageRange.GetRandom(Game.Random);// For power-ups we can just modify SaveData values
                DamageType damageType = DamageType.Sword;

                childCollider.SetFaction(Factions.Player);

                float effectiveCriticalChance = save.CriticalChance;
                // The third hit doubles the critical chance; a critical scales damage by the
                // save's modifier, rounds up and adds the Critical flag.
                if (_comboCounter == 2)
                {
                    effectiveCriticalChance *= 2f;
                }
                if (Game.Random.TryWithChanceOf(effectiveCriticalChance))
                {
                    damage = Calculator.CeilToInt(damage * save.CriticalModifier);
                    damageType |= DamageType.Critical;
                }
                
                // Stun chance uses integer division: counters 0 and 1 give a factor of 0, and
                // counter 2 gives 1. Only the third hit can stun. The dealer deactivates the
                // collider when its duration of 4 ends.
                childCollider.SetDelayedDamageCheck();
                childCollider.SetDamageDealer(
                    new(
                        damage, 
                        save.StunChance * (_comboCounter/2),
                        _stunDuration, 
                        _slashAnimation, 
                        damageType)
                    {
                        RecoilOnHit = 20f,
                        FreezeFrame = true,
                    },
                        duration: 4, onDurationEnd: RemoveStyle.Deactivate);

                
                // Removing the previous DamageHit makes UpdateHitConnected see only hits from this
                // arming.
                childCollider.RemoveDamageHit();

                // The player is set as owner, so hits are attributed to the player and not to the
                // collider.
                childCollider.SetOwner(player.EntityId);

                currentCollider = childCollider;
            }
            else
            {
                // Deactivating the rest keeps a hitbox from an earlier swing from staying live.
                childCollider.Deactivate();
            }
        }
        
        if (currentCollider is null)
        {
            GameLogger.Error($"Collider for " + entityColliderDirection + " not found in colliders entity.");
        }

        return currentCollider;
    }

    /// <summary>
    /// Returns the weapon's colliders child of the player, creating it from the matching prefab
    /// when it's missing or destroyed. It returns null only when the prefab can't be loaded.
    /// </summary>
    private Entity? GetOrCreateCollidersEntity(Entity player, RoadSaveData save)
    {
        
        // The same flag picks both the child name and the prefab, so switching weapons keeps a
        // separate colliders entity for each.
        var entity = player.TryFetchChild(_colliderListName[save.GameplayBlackboard.Sword ? 0 : 1]);
        if (entity != null && !entity.IsDestroyed)
        {
            return entity;
        }
        var collider = Game.Data.TryGetAsset<PrefabAsset>(save.GameplayBlackboard.Sword ? _collidersSword : _collidersPipe);
        if (collider is null)
        {
            GameLogger.Error($"Colliders prefab not found for {(save.GameplayBlackboard.Sword ? "sword" : "pipe")}");
            return null;
        }
        // The new entity is registered as a named child, so the next call finds it through
        // TryFetchChild.
        var newEntity = collider.CreateAndFetch(World);
        player.AddChild(newEntity.EntityId, _colliderListName[save.GameplayBlackboard.Sword ? 0 : 1]);
        return newEntity;
    }

    /// <summary>
    /// Forces a dash
    /// </summary>
    private void Dash(Entity player)
    {
        // The dash press is sent before the reset, which then resumes the dash skill that Slash
        // suspended.
        player.SendAgentInputMessage(InputButtons.Dash, InputStyle.Press);
        ResetPlayerState(player);
    }

    /// <summary>
    /// Runs between coroutine steps and feeds them through fields: an animation flag, queued
    /// presses, or a hard reset.
    /// </summary>
    protected override void OnMessage(IMessage message)
    {
        switch (message)
        {
            // Only sets the flag; Slash reads it on its next frame, so an event outside Slash
            // stays pending until the next swing clears it.
            case AnimationEventMessage animationEvent:
                {
                    if (animationEvent.Starts("toggle_collider"))
                    {
                        _swingStart = true;
                    }
                    break;
                }
            case InteractMessage:
                {
                    // Interact messages count as attack presses without the 0.08 s debounce.
                    _lastInput = Game.NowUnscaled;
                    _cachedInputs++;
                    break;
                }
            case InterruptMessage:
                {
                    // The parent is fetched directly, so the player is reset even when inactive,
                    // and SwitchState abandons any running state.
                    Entity? player = Entity.TryFetchParent();
                    if (player is not null)
                    {
                        ResetPlayerState(player);
                    }
                    SwitchState(WaitingForInput);
                    break;
                }
        }
    }
}
