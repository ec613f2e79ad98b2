/*
 * Runs one melee swing of a player's sword or pipe skill and chains further swings while the
 * player keeps timing the attack button. The Attack coroutine checks and spends stamina, plays an
 * attack animation overload and waits for the swipe animation event that OnMessage turns into
 * _swingStart. It then enables one directional collider child, lunges the player for 0.1 s to
 * collect hits, and opens a short input window that either re-enters Attack through GoTo on this
 * same instance or ends the skill. Combo, perfect-hit and dash fields therefore carry over between
 * chained swings. ResetPlayerState undoes the overload, speed multiplier, stop-skills and strafing
 * set during a swing.
 */
using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.StateMachines;
using Bang.Systems;
using Murder;
using Murder.Assets;
using Murder.Assets.Graphics;
using Murder.Attributes;
using Murder.Components;
using Murder.Core;
using Murder.Core.Dialogs;
using Murder.Core.Graphics;
using Murder.Core.Input;
using Murder.Core.Sounds;
using Murder.Diagnostics;
using Murder.Helpers;
using Murder.Messages;
using Murder.Services;
using Murder.Serialization;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using Road.Assets;
using Road.Components;
using Road.Core;
using Road.Messages;
using Road.Services;
using System.Collections.Immutable;
using System.Numerics;
using System.Runtime.InteropServices;
using Murder.Save;
using Road.Core.Ui;
using Road.Core.Input;

namespace Road.StateMachines.Skills
{
    [EventMessages("break")]
    public class PlayerSword : SkillStateMachine
    {
        /// <summary>
        /// Slash animation handed to every sword collider's DamageInfo.
        /// </summary>
        [Serialize]
        private readonly AssetRef<PrefabAsset> _slashAnimation;
        /// <summary>
        /// Index of the swing inside the chain. It picks the animation suffix ("attack" for 0,
        /// "attack_N+1" otherwise) and the collider name suffix, and the combo window advances it
        /// within the bounds 0 and 1.
        /// </summary>
        private int _comboCount;
        /// <summary>
        /// Counts chained swings on this instance. It feeds the FionaSwordCombo sound value,
        /// triggers "combo-hit" from 2, sets the post-hit count, and stops chaining once it reaches
        /// 3.
        /// </summary>
        private int _totalComboCount;
        /// <summary>
        /// Colliders prefab instantiated when the sword gameplay flag is set.
        /// </summary>
        [GameAssetId<PrefabAsset>]
        [Serialize]
        private readonly Guid _collidersSword = Guid.Empty;
        /// <summary>
        /// Colliders prefab used when the sword gameplay flag is not set.
        /// </summary>
        [GameAssetId<PrefabAsset>]
        [Serialize]
        private readonly Guid _collidersPipe = Guid.Empty;

        /// <summary>
        /// Set by a swipe animation event. Attack clears it before each swing and waits until it
        /// turns true.
        /// </summary>
        private bool _swingStart;
        public override bool IsSword => true;
        /// <summary>
        /// Stun duration for sword hits. The projectile uses 0.75 of it.
        /// </summary>
        [Serialize]
        [ShowInEditor]
        private readonly float _stunDuration = 0.1f;
        /// <summary>
        /// Taken from TempStamina on every swing, chained ones included.
        /// </summary>
        [Serialize]
        [ShowInEditor]
        private readonly float _spendStamina = 1.5f;
        /// <summary>
        /// Prefab fired on the first swing of a chain, only while the fang projectile buff is held
        /// and its cooldown buff is not.
        /// </summary>
        [Serialize]
        [GameAssetId<PrefabAsset>]
        private readonly Guid _projectile = Guid.Empty;
        /// <summary>
        /// Sprite whose animations are named "{animationName}_{cardinal}", for example "attack_2_"
        /// plus the direction.
        /// </summary>
        [Serialize]
        [GameAssetId<SpriteAsset>]
        private readonly Guid _swordFx = Guid.Empty;
        [Serialize]
        [GameAssetId<SpriteAsset>]
        private readonly Guid _swordFxPerfect = Guid.Empty;
        /// <summary>
        /// Set by Cancel input, either from agent messages or from polling. Attack checks it after
        /// the hold phase and on every frame of the combo window.
        /// </summary>
        private bool _dashQueued;
        /// <summary>
        /// This is so we make sure the previous hit was really perfect.
        /// </summary>
        private bool _cachedPreviousAttack;
        /// <summary>
        /// Armed on a first swing with the projectile buff. It is consumed once the cooldown buff
        /// is absent.
        /// </summary>
        private bool _shootProjectile;
        /// <summary>
        /// Sweet spot of the blade!
        /// </summary>
        private bool _perfectHit;
        /// <summary>
        /// Keeps track of how many times we make a perfect hit
        /// </summary>
        private int _perfectHitCount;

        [Serialize]
        private readonly AssetRef<SpriteAsset> _glitchSprite;

        /// <summary>
        /// Index 0 is the sword colliders and index 1 the pipe colliders. The same name is used
        /// both to find the child and to attach it, so later swings reuse the existing entity.
        /// </summary>
        private static readonly ImmutableArray<string> _colliderListName = ["Colliders Sword", "Colliders Pipe"];

        /// <summary>
        /// Attack is the only state and starts as soon as the machine runs.
        /// </summary>
        public PlayerSword() { State(Attack); }
        protected override void OnMessage(IMessage message)
        {
            switch (message)
            {
                // Any of the three swipe events ends the wait loop in Attack, so the collider
                // turns on in step with the animation.
                case AnimationEventMessage aem when aem.Starts("swordswipe") || aem.Starts("stickswipe") || aem.Starts("pipeswipe"):
                    _swingStart = true;
                    break;

                // On a skill cast, the player is restored and this skill entity is removed. If the
                // player is already destroyed, nothing happens.
                case SkillCastMessage _:
                    HandleSkillCastMessage();
                    break;
                // This only queues the dash. Attack performs it at its next dash check.
                case AgentInputMessage agm:
                    // Dash!
                    if (agm.Button == InputButtons.Cancel)
                    {
                        _dashQueued = true;
                    }
                    break;
            }
        }
        // Handle skill cast message and perform cleanup
        private void HandleSkillCastMessage()
        {
            var player = World.GetEntity(Entity.GetOwner().Owner);
            if (player.IsDestroyed) return;

            ResetPlayerState(player);
            Entity.Destroy();
        }

        // Reset player state after attack
        private void ResetPlayerState(Entity player)
        {
            // Only attack or defend overloads are removed, so an overload set by other code stays
            // in place.
            var animationOverload = player.TryGetAnimationOverload();
            if (animationOverload != null && (animationOverload.Value.CurrentAnimation.StartsWith("attack") || animationOverload.Value.CurrentAnimation.StartsWith("defend")))
            {
                player.RemoveAnimationOverload();
            }

            // Slot 1 is the same slot that the hold-to-slow loop in Attack writes.
            player.RemoveSpeedMultiplier(1);
            player.RemoveStopSkills();
            // Strafing stays on when another equipped skill overrides the attack.
            if (!player.IsSkillEquippedOverridingAttack())
            {
                player.RemoveStrafing();
            }

            SaveServices.SetStateValue("IsAttacking", false);
            SaveServices.GetOrCreateSave().AmountSwordHitEnemy = 0;
        }

        private IEnumerator<Wait> Attack()
        {
            // With no owner the coroutine just ends. It does not destroy this entity.
            var player = World.TryGetEntity(Entity.GetOwner().Owner);
            if (player is null)
            {
                yield break;
            }
            if (!player.IsActive || player.HasStopSkills())
            {
                Entity.Destroy();
                yield break;
            }

            var save = SaveServices.GetOrCreateSave();
            var library = LibraryServices.GetRoadLibrary();
            // With zero stamina, the swing is refused with an alert and the attempt is recorded in
            // state. This entity stays alive.
            if (save.Stamina == 0)
            {
                player.SendStaminaChangedMessage(save.Stamina, save.TempStamina, StaminaAlertStyle.AlwaysAlert);
                SaveServices.SetStateValue("TriedSwordWithLowStamina", true);
                yield break;
            }
            if (save.TempStamina <= 0.01)
            {
                PlayerServices.Sweat(player, World);
                player.SendStaminaChangedMessage(save.Stamina, save.TempStamina, StaminaAlertStyle.AlwaysAlert);
                yield break;
            }

            // Spend stamina
            var spend = _spendStamina;
            // With the default cost of 1.5, a TempStamina of 2.0 leaves 0.5 and gets a 0.35 s
            // cooldown. A TempStamina of 1.0 ends at or below zero and gets an alert and a 0.8 s
            // cooldown.
            save.SetTempStamina(player, save.TempStamina - spend);
            if (save.TempStamina <= 0)
            {
                player.SendStaminaChangedMessage(save.Stamina, save.TempStamina, StaminaAlertStyle.AlwaysAlert);
                player.SetStaminaOnCooldown(Game.Now, 0.8f);
            }
            else
            {
                player.SetStaminaOnCooldown(Game.Now, 0.35f);
            }
            // A small 0.01 is also taken from the main stamina, with an alert only when it runs
            // low.
            save.SpendStamina(World, 0.01f, StaminaAlertStyle.AlertIfLow);

            StartCooldown(1);
            SaveServices.SetStateValue("IsAttacking", true);

            if (save.SoundBlackboard.FionaSwordCombo != _totalComboCount) // Don't dispatch a global variable change every time.
            {
                SaveServices.SetSoundValue("FionaSwordCombo", _totalComboCount);
            }

            Vector2 position = player.GetGlobalPosition();
            // This may be null when the prefab is missing. ToggleCollider logs that case and
            // returns no collider, so the swing lands no hits.
            var colliders = GetOrCreateCollidersEntity(player, save);
            var facingComponent = Entity.GetFacing();
            var facingDirection = facingComponent.Direction.ToVector();
            EntityServices.SubscribeToAnimationEvents(Entity, player);

            // For example, _comboCount 1 gives "attack_2". The projectile flag is only armed when
            // _comboCount is 0.
            var animationName = "attack";
            if (_comboCount > 0)
            {
                animationName += $"_{_comboCount + 1}";
            }
            else if (_comboCount == 0)
            {
                if (save.HasBuff(library.SoulbondInfo.FangProjectileBuff))
                {
                    _shootProjectile = true;
                }
            }
            player.SetFacing(facingComponent);
            PlayerAnimation setAnimation;
            // Is sword or stick!
            if (save.QuestBlackboard.FoundSword)
            {
                setAnimation = PlayerAnimation.Attack;

                // Add sprite
                var (direction, flip) = facingComponent.Direction.ToCardinalFlipped();
                var animationSprite = $"{animationName}_{direction}";
                World.CreateQuickSprite(new QuickSpriteInfo(_swordFx)
                {
                    Animations = [animationSprite],
                    TargetSpriteBatch = SpriteBatchId.BelowPlayer,
                    Flip = flip ? ImageFlip.Horizontal : ImageFlip.None,
                    Tint = Color.White * 0.45f
                }, player, true);
            }
            else
                setAnimation = PlayerAnimation.AttackStick;

            var animationId = LibraryServices.TryGetAnimation(setAnimation);

            // Plays the attack clip followed by "defend", looped. The wait loop below relies on
            // these two name prefixes.
            player.PlayAnimationOverload([animationName, "defend"], Murder.Services.AnimationOverloadProperties.Loop, 0, animationId);
            // Stop-skills and strafing hold for the whole swing. ResetPlayerState removes them.
            player.SetStopSkills();
            player.SetStrafing();

            // A chained swing enters with this still true from the previous event, so it must be
            // cleared before waiting.
            _swingStart = false;

            // Wait for Swing Start
            while (!_swingStart)
            {
                yield return Wait.NextFrame;

                // The wait also ends on player input, when the overload is gone or replaced, or
                // while frames are skipped. In those cases the swing goes ahead without the event
                // instead of stalling.
                if (player.HasAgentInputMessage() ||
                    player.TryGetAnimationOverload() is not { } anim ||
                    !(anim.CurrentAnimation.StartsWith("attack") || anim.CurrentAnimation.StartsWith("defend")) ||
                    Game.Instance.IsSkippingDeltaTimeOnUpdate)
                {
                    break;
                }
            }

            if (!player.IsActive)
            {
                Entity.Destroy();
                yield break;
            }

            // _comboCount 0 activates the child named "{cardinal}_1", and 1 activates
            // "{cardinal}_2".
            Entity? collider = ToggleCollider(player, colliders!, save, facingComponent.Direction, _comboCount + 1);
            // The projectile fires at most once per armed chain, and the cooldown buff blocks it
            // on later chains until it expires.
            if (_shootProjectile && !save.HasBuff(library.SoulbondInfo.FangProjectileCooldown))
            {
                _shootProjectile = false;
                var fangProjectile =Game.Data.TryGetAsset<PrefabAsset>(_projectile);
                if (fangProjectile is not null)
                {
                    ShootProjectile(save, player, position, facingDirection, fangProjectile);
                    save.AddBuff(World, player, library.SoulbondInfo.FangProjectileCooldown, true);
                }
            }

            // Animation till it's enabled
            float posDuration = Game.Now + 0.1f;

            // The agent is disabled and friction removed so that velocity 40 along the facing
            // moves the player forward for 0.1 s.
            player.AddDisableAgent();
            player.RemoveFriction();
            player.SetVelocity(facingDirection * 40);

            // Only the first DamageHit on the collider is processed. hitEntity ends up as the last
            // target in it that still exists.
            bool receivedHit = false;
            Entity? hitEntity = null; 
            while (Game.Now < posDuration)
            {
                // Check if the collider got a hit
                if (!receivedHit &&
                    collider?.TryGetDamageHit() is DamageHitComponent damageHit)
                {
                    receivedHit = true;

                    // Shake a little bit, perfect hits should have shake
                    if (_comboCount == 0)
                        HapticsServices.Vibrate(0.3f, 0.5f, 0.1f);
                    foreach (var targetHit in damageHit.TargetHit)
                    {
                        Entity? target = World.TryGetEntity(targetHit);
                        if (target is not null)
                        {
                            hitEntity = target;
                            var targetRoot = target.FindRootEntity();
                            if (targetRoot.HasIsEnemy())
                            {
                                // This counter is reset to zero by ResetPlayerState.
                                save.AmountSwordHitEnemy += 1;
                            }
                            // From the third swing of a chain onward, the root of each hit target
                            // gets "combo-hit".
                            if (_totalComboCount >= 2)
                            {
                                targetRoot.SendAnimationEventMessage("combo-hit");
                            }
                        }
                    }
                }

                // Dash presses during the lunge are caught by polling the input directly.
                if (Game.Input.Pressed(InputButtons.Cancel))
                {
                    _dashQueued = true;
                }

                yield return Wait.NextFrame;
            }

            // When corrupted, a screen glitch fires half the time, and one of the error-1 to
            // error-3 sprites always spawns at the swing position.
            if (save.StateBlackboard.FionaCorrupted)
            {
                if (Game.Random.TryWithChanceOf(50))
                {
                    RoadEffectServices.StartGlitch(World, 0.3f, 0.1f);
                }
                World.AddEntity(new PositionComponent(position), new SpriteComponent(_glitchSprite.Guid, Vector2.Zero, [ $"error-{Game.Random.NextInt64(3) + 1}"], 100, false, OutlineStyle.Full, 0), new DestroyOnAnimationCompleteComponent());
            }

            // Reset agent
            player.SetVelocity(facingDirection * 40);
            // This hands control back before the hold phase, so held input can now move the
            // player.
            player.RemoveDisableAgent();

            float start = Game.Now;
            float time = 0.6f;
            // Check if the player is pressing the input
            while (Game.Input.Down(InputButtons.LookAt))
            {
                // While LookAt is held, the speed multiplier moves from 1 toward 0.5 as the hold
                // nears 0.6 s.
                float s = Calculator.ClampTime(Game.Now - start, time);
                player.SetAgentSpeedMultiplier(1, Calculator.Lerp(1, 0.5f, s));

                if (Game.Input.Pressed(InputButtons.Cancel))
                {
                    _dashQueued = true;
                }
                yield return Wait.NextFrame;
            }

            // Holding for 0.6 s or more cancels a queued dash and resets the swing index. It also
            // counts as a hit, so the combo window below can still chain.
            if (Game.Now - start >= time)
            {
                _dashQueued = false;
                _comboCount = 0;
                receivedHit = true;
            }

            // Did a perfect hit
            if (_perfectHit && receivedHit && _totalComboCount == 2)
            {
                // A perfect hit needs a sweet-spot tap in the previous window, a hit this swing
                // and a total combo of exactly 2. It refills TempStamina from Stamina and resets
                // the total so the chain can keep going.
                _totalComboCount = 0; // Tiny advantage to the player :>
                _perfectHitCount += 1;
                player.SendAnimationEventMessage("combo-strike");
                RoadEffectServices.StartZoom(World, 1f, 1.02f, 0.1f);
                save.SetTempStamina(player, save.Stamina);
                player.SendStaminaChangedMessage(save.Stamina, save.TempStamina, StaminaAlertStyle.Combo);
                World.CreateQuickSprite(new QuickSpriteInfo(_swordFxPerfect)
                {
                    Animations = ["perfect"],
                    TargetSpriteBatch = SpriteBatchId.BelowPlayer,
                    Tint = Color.White * 0.45f
                }, player, true);
            }

            // This check is reached only after all the loops, so a player destroyed mid-swing is
            // handled here.
            if (player.IsDestroyed)
            {
                Entity.Destroy();
                yield break;
            }
            if (_dashQueued)
            {
                Dash(player);
                yield break;
            }

            // The combo window lasts 0.36 s and is skipped once _totalComboCount exceeds 3.
            bool canComboNext = false;
            float comboStart = Game.Now;
            bool wasTap = false;

            _perfectHit = false;
            bool tapped = false;
            float buffer = 0.36f;
            // maxTap is the lower bound of the sweet spot and minTap the upper bound.
            const float maxTap = 0.15f;
            const float minTap = 0.26f;
            while (Game.Now - comboStart < buffer && _totalComboCount <= 3)
            {
                // The first press is graded by elapsed time. 0.10 s is early, 0.30 s is late, and
                // 0.20 s is a sweet spot that sets _perfectHit. Early and late set tapped, which
                // stops any further grading. A second press after a sweet spot clears _perfectHit
                // through wasTap.
                float input = Game.Now - comboStart;

                if (Game.Input.Pressed(InputButtons.Cancel))
                {
                    _dashQueued = true;
                }

                if (Game.Input.Pressed(InputButtons.LookAt) && 
                    !tapped)
                {
                    // Tapping too early, lost the bet, shouldn't attack for the next combo!
                    if (input < maxTap)
                    {
                        tapped = true;
                    }
                    // Too late, no points :c
                    else if (input > minTap)
                    {
                        tapped = true;
                    }
                    // We are in the middle?? Sweet spot and gives bonus points.
                    else if (!tapped)
                    {
                        HapticsServices.Vibrate(0.4f, 0.5f, 0.12f);
                        _perfectHit = IsSword; // No pipe here :(
                    }

                    // Commiting a mistake, shouldn't attack!
                    if (wasTap) _perfectHit = false;
                    wasTap = true;
                }
                
                // Can tap and hit a target
                if (wasTap && !canComboNext && receivedHit &&
                    World.TryGetUniqueEntityFreezeWorld() is null && input > maxTap)
                {
                    // Hit signal!
                    if (_comboCount % 2 == 0)
                        HapticsServices.HitLeft();
                    else
                        HapticsServices.HitRight();

                    // Add bonus points for staying in combo
                    // Always increasing while in the same window!
                    _totalComboCount += 1;
                    // Reaching here needs a press in this window, a landed or forced hit, no world
                    // freeze entity, and more than 0.15 s elapsed. An early press therefore still
                    // chains once 0.15 s passes, just without a perfect hit. Parity picks the left
                    // or right haptic.
                    int minCombo = 0;
                    int maxCombo = 1;
                    _comboCount = Calculator.WrapAround(_comboCount + 1, ref minCombo, ref maxCombo);
                    canComboNext = true;

                    break; // Attack again
                }

                // Shake controller 
                HapticsServices.Vibrate(0.05f, 0.5f, 0.08f);

                // A dash queued at any point in the window ends the swing immediately.
                if (_dashQueued)
                {
                    Dash(player);
                    yield break;
                }

                yield return Wait.NextFrame;
            }

            // Post-hit is sent only for a live target from the first hit.
            if (receivedHit && hitEntity is not null && !hitEntity.IsDestroyed)
            {
                bool combo = canComboNext;
                var hitCount = _totalComboCount; // Store this value so we don't deal more damage mid-attack when hitting quickly
                // If this swing does not chain but the previous one did, the count goes up by one
                // and it still counts as a combo. For example, a total of 2 is sent as 3 with
                // combo set.
                if (!canComboNext && _cachedPreviousAttack)
                {
                    ++hitCount;
                    combo = true;
                }
                hitEntity.SendPostHitMessage(hitCount, combo);
            }

            // Once the total reaches 3, chaining stops and the skill waits 350 ms before it ends.
            bool firstAttackHitMaxCombo = _totalComboCount >= 3;
            if (canComboNext == true && !firstAttackHitMaxCombo)
            {
                _cachedPreviousAttack = true;
                ResetPlayerState(player);
                // GoTo restarts Attack on this same instance, so all fields carry into the next
                // swing, while the player state is restored first.
                yield return GoTo(Attack);
            }

            // Always restore these calls, we are gonna make the player do it again!
            player.RemoveStopSkills();

            if (firstAttackHitMaxCombo)
            {
                // Kill or be killed!
                yield return Wait.ForMs(350);
            }

            SaveServices.SetStateValue("SwordAttacked", true);
            ResetPlayerState(player);
            Entity.Destroy();
        }
        /// <summary>
        /// Only the child named "{cardinal}_{combo}" is activated and armed. Every other child is
        /// deactivated. If no name matches, the result is null and an error is logged.
        /// </summary>
        private Entity? ToggleCollider(Entity player, Entity colliders, RoadSaveData save, Direction direction, int combo)
        {
            if (colliders == null || colliders.IsDestroyed)
            {
                GameLogger.Error("Colliders entity is null or destroyed, cannot toggle collider.");
                return null;
            }

            var colliderName = $"{direction.ToCardinalFlipped().Item1}_{combo}";
            Entity? result = null;

            foreach ((int ch, var name) in colliders.FetchChildrenWithNames)
            {
                var child = World.GetEntity(ch);
                if (name != null && name.Equals(colliderName, StringComparison.OrdinalIgnoreCase))
                {
                    child.Activate();
                    // Flipped directions reuse the unflipped collider, mirrored on X.
                    if (direction.Flipped())
                    {
                        child.SetScale(-1f, 1f);
                    }
                    else
                    {
                        child.SetScale(1f, 1f);
                    }
                    // Damage is drawn once per swing from the save's attack range.
                    int attackDamage = save.Attack.GetRandom(Game.Random);
                    child.SetFaction(Factions.Player);
                    child.SetDamageDealer(new DamageInfo(attackDamage, save.StunChance, _stunDuration, _slashAnimation, Services.DamageType.Sword) { RecoilOnHit = 20, FreezeFrame= true }, 4 /* Add some depth so we can hit dead/stunned/alert enemies */, Murder.Components.RemoveStyle.Deactivate);
                    // Clearing any earlier DamageHit lets the lunge loop see only hits from this
                    // swing.
                    child.RemoveDamageHit();
                    child.SetOwner(player.EntityId);
                    result = child;
                }
                else
                {
                    child.Deactivate();
                }
            }
            if (result == null)
            {
                GameLogger.Error($"Collider for {colliderName} not found in colliders entity.");
            }
            return result;
        }
        private Entity? GetOrCreateCollidersEntity(Entity player, RoadSaveData save)
        {
            var isSword = save.GameplayBlackboard.Sword;
            // Reuses the colliders child if it still exists. Otherwise the prefab is instantiated
            // and attached under the same name.
            var collidersEntity = player.TryFetchChild(_colliderListName[isSword ? 0 : 1]);
            if (collidersEntity is not null && !collidersEntity.IsDestroyed)
            {
                return collidersEntity;
            }

            var collidersAsset = Game.Data.TryGetAsset<PrefabAsset>(isSword ? _collidersSword : _collidersPipe);
            if (collidersAsset is null)
            {
                GameLogger.Error($"Colliders prefab not found for {(isSword ? "sword" : "pipe")}");
                return null;
            }
            var colliders = collidersAsset.CreateAndFetch(World);
            player.AddChild(colliders.EntityId, _colliderListName[isSword ? 0 : 1]);
            return colliders;
        }
        private void ShootProjectile(RoadSaveData save, Entity player, Vector2 position, Vector2 facingDirection, PrefabAsset projectile)
        {
            var bulletEntity = projectile.CreateAndFetch(World);
            // Spawns 4 units ahead of the player, moving at 450 along the facing with light
            // friction.
            bulletEntity.SetGlobalPosition(position + (facingDirection * 4));
            bulletEntity.SetOwner(player.EntityId);
            bulletEntity.SetFaction(Factions.Player);
            bulletEntity.SetVelocity(facingDirection * 450);
            bulletEntity.SetFriction(0.05f);
            bulletEntity.SetFreeMovement(FreeMovementFlags.AllowIdle);
            bulletEntity.SetKeepUntil(RoadComponentKind.FreeMovement, Game.Now + 0.1f);
            // Some pct of our normal attack damage:
            const float mul = 0.75f;
            // The projectile deals 0.75 of a rolled attack, rounded, and at least 1. For example,
            // a roll of 5 gives 3.75, which rounds to 4.
            int attackDamage = Math.Max(Calculator.RoundToInt(save.Attack.GetRandom(Game.Random) * mul), 1);
            bulletEntity.SetDamageDealer(new DamageInfo(attackDamage, save.StunChance, _stunDuration * mul), -1, Murder.Components.RemoveStyle.None);
            var soundDatabase = LibraryServices.GetSoundDatabase();
            SoundServices.Play(soundDatabase.Buff.LongRangeAttack);
            // Particles stop at +0.4 s and the bullet is destroyed at +0.5 s. Particle setup is
            // skipped when there is no "particles" child.
            float stopShootingAt = Game.Now + 0.4f;
            float timer = Game.Now + 0.5f;
            bulletEntity.SetDestroyAtTime(timer);
            var particleEffect = bulletEntity.TryFetchChild("particles");
            if (particleEffect is null) return;
            particleEffect.SetPopOutParticles(stopShootingAt);
        }
        private void Dash(Entity player)
        {
            // Resends the Cancel press to the player as agent input before restoring the player
            // state.
            player.SendAgentInputMessage(InputButtons.Cancel, InputStyle.Press);
            ResetPlayerState(player);
        }
    }
}
