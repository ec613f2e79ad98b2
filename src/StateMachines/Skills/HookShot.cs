/*
 * Runs a grappling-hook skill as one coroutine. It aims while UseItem is held, then extends a hook
 * along the facing direction. Depending on the PullStyle of the attachment it hits, it drags the
 * player to it, drags the hit entity's root to the player, or retracts. Start keeps all hook state
 * in a HookShotContext, and that context's DrawHookshot is registered as the entity's custom draw,
 * so each frame the renderer reads the values Start has just written. Start pauses the player's
 * agent and selected skills; normal endings undo this through RecoverPlayerControls, and
 * interrupts and deactivations go through Stop.
 */
using Murder.Assets;
using Murder.Components.Graphics;
using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Assets.Graphics;
using Murder.Components;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Helpers;
using Murder.Messages;
using Murder.Services;
using Murder.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using Murder.Diagnostics;
using System.Text.Json.Serialization;
using Road.Assets;
using Road.Components;
using Murder.Core;
using Road.Services;
using Road.Messages;
using Road.Components.Skills;
using Road.Core.Input;

namespace Road.StateMachines.Skills;

/// <summary>
/// Skill state machine for the grappling hook: aims while UseItem is held, then fires a hook that
/// either drags the player, pulls a target in, or retracts on a miss.
/// </summary>
public class HookShot : SkillStateMachine
{
    /// <summary>
    /// Start is the initial state; Interrupt is only reached through SwitchState or GoTo.
    /// </summary>
    public HookShot()
    {
        State(Start);
    }

    protected override void OnMessage(IMessage message)
    {
        base.OnMessage(message);

        // Interrupt and deactivate requests both run Stop first, which restores the player and
        // destroys the skill entity, and then switch to Interrupt, which ends the machine.
        if (message is InterruptMessage)
        {
            Stop();
            SwitchState(Interrupt);
            return;
        }

        if (message is SkillCastMessage scm)
        {
            // Other SkillCastState values leave the hook running.
            if (scm.State == SkillCastState.DeactivateAndDestroy || scm.State == SkillCastState.Deactivate)
            {
                Stop();
                SwitchState(Interrupt);
            }
        }
    }

    private IEnumerator<Wait> Start()
    {
        // Shoot at facing direction
        HookShotContext context = new();

        Entity.GetSkill();
        // The player is resolved from the owner id on the skill entity; the same id seeds the
        // collision filter later.
        context.player = World.GetEntity(Entity.GetOwner().Owner);

        System.Guid hookAnimationId = LibraryServices.TryGetAnimation(Road.Core.PlayerAnimation.Hook);

        EntityServices.PlayAnimationOverload(context.player,
                    ["hook_aim"],
                    AnimationOverloadProperties.Freeze,
                    0,
                    hookAnimationId);

        // Selected skills and the agent stay paused for the whole hook; RecoverPlayerControls is
        // the matching undo.
        SkillServices.StopSelectedSkills(context.player, StopSelectedSkillOrigin.Skill, StopSelectedFlags.All);
        EntityServices.PauseAgent(context.player);
        context.player.SendAnimationEventMessage("hookshot_aim");

        // Aiming lasts while UseItem stays down. The loop only updates facing, so the hook fires
        // on release along the last facing. StartCooldown(1f) is called on every held frame, not
        // once at fire.
        while (Game.Input.Down(InputButtons.UseItem))
        {
            StartCooldown(1f);

            if (context.player.IsDestroyed)
            {
                Stop();
                yield return GoTo(Interrupt);
            }

            // A unique freeze-world entity in the world cancels the hook during aiming.
            if (World.TryGetUniqueEntityFreezeWorld() != null)
            {
                Stop();
                yield return GoTo(Interrupt);
            }

            // change orientation if needed
            var facingVector = Game.Input.GetAxis(InputAxis.Movement).Value;
            // A zero movement axis keeps the previous facing.
            if (facingVector.HasValue())

            {
                var facingDirection = facingVector.FromVector();
                context.player.SetFacing(facingDirection);
            }

            yield return Wait.NextFrame;
        }

        context.player.PlayAnimationOverload(["hook", "hook_hold"],
            AnimationOverloadProperties.Freeze,
            0,
            hookAnimationId);

        context.player.SetSquish(EaseKind.QuadOut, Game.Now, 0.1f, 0.2f);

        // Origin and direction are captured once at release; later player movement does not move
        // the hook's origin.
        context.position = context.player.GetGlobalPosition();
        context.direction = context.player.GetFacing().Direction.ToVector();

        // get owner and all children to ignore collisions to not collide with them
        var owner = Entity.GetOwner();
        // The filter holds the owner's children, the owner and this skill entity, so the raycast
        // skips them. Entities the hook passes through are added to the same set later.
        HashSet<int> filterIgnore = World.GetEntity(owner.Owner)
                                         .Children
                                         .Concat([owner.Owner, Entity.EntityId])
                                         .ToHashSet();

        if (context.player.IsDestroyed)
        {
            Stop();
            yield return GoTo(Interrupt);
        }

        context.player.SendAnimationEventMessage("hookshot_fire");
        // Ranges are in world units and speed in units per second. At 500 the hook covers its full
        // 158 in about 0.32 s, roughly 19 frames at 60 fps.
        context.maxRange = 158f;
        context.collisionRange = 8f;
        context.range = context.maxRange;
        context.speed = 500f;
        context.currentPosition = context.position;
        context.goingBack = false;
        context.success = false;

        // snap the aim towards an attachment that is close enough to the facing direction
        float bestAlignment = 0.98f;
        Vector2 bestDirection = context.direction;
        // An attachment wins only if it lies closer than maxRange and its unit direction has a dot
        // product above 0.98 with the facing, which is at most about 11.5 degrees off. The most
        // aligned one is used, and with none the facing is kept. Attachments with a paused agent
        // are skipped.
        foreach (Entity attachment in World.GetEntitiesWith(typeof(HookShotAttachmentComponent)))
        {
            if (attachment.HasAgentPause())
            {
                continue;
            }

            Vector2 toAttachment = attachment.GetGlobalPosition() - context.currentPosition;
            if (toAttachment.Length() < context.maxRange)
            {
                Vector2 attachmentDirection = toAttachment.Normalized();
                float alignment = Vector2.Dot(attachmentDirection, context.direction);
                if (alignment > bestAlignment)
                {
                    bestAlignment = alignment;
                    bestDirection = attachmentDirection;
                }
            }
        }

        context.direction = bestDirection;
        context.target = null;

        // From here the hook is drawn every frame through the context, using whatever range and
        // tip Start last wrote.
        Entity.SetCustomDraw(context.DrawHookshot);


        // DoNotPull stays the style for misses, walls and blocking colliders, which sends all of
        // them to the retract branch after the loop.
        HookShotAttachmentComponent.PullStyle pullStyle = HookShotAttachmentComponent.PullStyle.DoNotPull;


        // move towards direction until it hits the attachment, if it does, we trigger the attachment and we're done
        // direction dash
        while (true)
        {
            // range counts down from maxRange, so 1 - range/maxRange is the travelled fraction.
            // For example, after one 1/60 s frame range is about 149.7 and the tip sits about 8.3
            // units out.
            float amount = context.speed * Game.DeltaTime;
            context.range -= amount;
            context.currentPosition = context.position + ((1f - context.range / context.maxRange) * context.direction * context.maxRange);
            // The ray spans the whole segment from origin to tip each frame, not just the new
            // step, so an entity already crossed is hit again unless it is in filterIgnore.
            if (PhysicsServices.Raycast(World, context.position, context.currentPosition, 13, filterIgnore, out var hit))
            {
                if (hit.Entity != null)
                {
                    // check if this entity has any messages so the npc can react
                    if (hit.Entity.HasNpcReactWhenMessedTag())
                        hit.Entity.SendTriggeredMessage();

                    // first check if this has an attachment
                    Entity root = hit.Entity.FindRootEntity();
                    // An attachment counts only while its root's alpha is not exactly zero. A root
                    // with no alpha also passes, because the null-conditional yields null, which
                    // is not equal to 0f.
                    if (hit.Entity.HasHookShotAttachment() && root.TryGetAlpha()?.Alpha != 0f)
                    {
                        // direction points from the tip back to the origin. A hit within
                        // collisionRange (8) of the origin is skipped when its dot with the vector
                        // from the hit entity to this skill entity is negative.
                        Vector2 direction = (context.position - context.currentPosition).NormalizedWithSanity();

                        context.currentPosition = hit.Point;
                        float distanceToHitPoint = Vector2.Distance(context.position, context.currentPosition);

                        Vector2 hookDistanceToEntity = (Entity.GetGlobalPosition() - hit.Entity.GetGlobalPosition()).NormalizedWithSanity();
                        if (distanceToHitPoint < context.collisionRange && Vector2.Dot(hookDistanceToEntity, direction) < 0)
                        {
                            // this hit is too close to the center of the entity, so just ignore this as a raycast hit
                            filterIgnore.Add(hit.Entity.EntityId);
                            // continue skips the frame wait, so the hook advances another step in
                            // the same frame with this entity filtered out.
                            continue;
                        }
                        else
                        {
                            context.success = true;
                            // The attachment's PullStyle picks the branch after the loop. The hit
                            // entity itself, not its root, becomes the target that the drawing
                            // follows.
                            pullStyle = hit.Entity.GetHookShotAttachment().Pull;
                            context.target = hit.Entity;
                            context.player.SendAnimationEventMessage("hookshot_on");

                            if (pullStyle == HookShotAttachmentComponent.PullStyle.PullTarget)
                            {
                                // ff the side effect isn't pulling the owner, apply a small stun on the target
                                var progressRange = 1f - context.range / context.maxRange;
                                var duration = 0.5f * progressRange;
                                // The second stun argument grows with distance: 0.5 plus half the
                                // travelled fraction. For example, a hit at half range (79 units)
                                // gives 0.75.
                                root.SendStunMessage(1f, duration + 0.5f, true);
                            }

                            // we found an attachment
                            break;
                        }
                    }
                    else if (hit.Entity.TryGetCollider()?.Layer.HasFlag(1) == true)
                    {
                        // A non-attachment collider on layer flag 1 stops the hook with success
                        // false, so it retracts like a miss.
                        break;
                    }

                    // ignore this entity
                    filterIgnore.Add(hit.Entity.EntityId);
                }
                else
                {
                    // spawn collision
                    var librarySounds = LibraryServices.GetRoadLibrary();
                    // A hit with no entity ends the hook with a wall sprite at the hit point. The
                    // tip keeps its stepped position, so retraction starts from there.
                    EffectsServices.CreateQuickSprite(World, new QuickSpriteInfo(librarySounds.Effects.HookshotWall)
                    {
                        Offset = hit.Point,
                        YSortOffset = 32,
                    });

                    break;
                }
            }

            // Reaching full extent without a hit leaves success false, so the retract branch runs.
            if (context.range <= 0.0f)
            {
                break;
            }

            yield return Wait.NextFrame;
        }

        // goingBack switches the drawing from the wavy rope to a straight line for every branch
        // below.
        context.goingBack = true;

        switch (pullStyle)
        {
            case HookShotAttachmentComponent.PullStyle.PullOwner:
                // pull yourself towards the target
                ((MonoWorld)World).Camera.Bump(1f);
                yield return Wait.ForSeconds(0.1f);

                if (context.player.IsDestroyed)
                {
                    Stop();
                    yield return GoTo(Interrupt);
                }

                context.player.PlayAnimationOverload(["hook_drag"],
                   AnimationOverloadProperties.Freeze,
                   0,
                   hookAnimationId);

                // Drag time equals the travelled fraction in seconds, for example 0.5 s for a hit
                // at half range. The player stops 8 units short of the tip along the aim, and the
                // Health child is invulnerable for that same time.
                var progressRange = 1f - context.range / context.maxRange;
                var duration = 1f * progressRange;

                context.player.RemoveFriction();
                context.player.SetMoveToPerfect(context.currentPosition - context.direction * 8f, duration, EaseKind.QuadOut);
                if (context.player.TryFetchChild("Health") is Entity child)
                {
                    child.SetTemporaryInvulnerability(duration);
                }

                // One afterimage spawns now, then another whenever more than 0.15 s has passed,
                // until 0.2 s before the drag ends. If the drag is under 0.2 s the loop does not
                // run at all. The vertical position is reapplied every frame meanwhile.
                float nextSpawn = Game.Now + Math.Max(0f, duration - 0.2f);
                RoadEffectServices.SpawnAfterImage(World, context.player);

                float lastSpawn = Game.Now;
                while (Game.Now < nextSpawn)
                {
                    if (Game.Now - lastSpawn > 0.15f)
                    {
                        lastSpawn = Game.Now;
                        RoadEffectServices.SpawnAfterImage(World, context.player);
                    }

                    // maintain height with code
                    context.player.SetVerticalPosition(2f, -1f, false);
                    yield return Wait.NextFrame;
                }

                // The vertical position is set once more with different arguments here;
                // RecoverPlayerControls removes it at the end.
                context.player.SetVerticalPosition(2f, -10f, true);


                // change facing to landing direction
                var facingOnLanding = context.direction.FromVector();
                var landAnimationId = LibraryServices.TryGetAnimation(Road.Core.PlayerAnimation.Land);
                context.player.PlayAnimationOverload("land",
                   AnimationOverloadProperties.None,
                   0,
                   landAnimationId);

                float landTime = Game.Now;
                // For 0.4 s the facing is forced to the hook direction every frame, ending early
                // if the player goes inactive.
                while (Game.Now < landTime + 0.4f)
                {
                    context.player.SetFacing(facingOnLanding);

                    if (!context.player.IsActive)
                    {
                        break;
                    }

                    yield return Wait.NextFrame;
                }

                break;
            case HookShotAttachmentComponent.PullStyle.PullTarget:
                // pull attachment's target to yourself
                if (context.target == null || !context.target.IsActive)
                {
                    Stop();
                    yield return GoTo(Interrupt);
                    yield break;
                }

                ((MonoWorld)World).Camera.Shake(1f, 0.25f);
                yield return Wait.ForSeconds(0.1f);

                if (!context.target.IsActive)
                {
                    Stop();
                    yield return GoTo(Interrupt);
                }

                // move the target as well
                var target = context.target.FindRootEntity();
                // The hit entity's root moves to 16 units in front of the fire-time origin, over
                // half the travelled fraction in seconds; for example, 0.25 s for a hit at half
                // range.
                var progressRange2 = 1f - context.range / context.maxRange;
                var duration2 = 0.5f * progressRange2;

                target.SetMoveToPerfect(context.position + context.direction * 16, duration2, EaseKind.QuadOut);

                context.player.PlayAnimationOverload("hook_hold",
                 AnimationOverloadProperties.Freeze,
                 0,
                 hookAnimationId);

                // Pulling an enemy starts combat.
                if (target.HasIsEnemy())
                {
                    StoryServices.EngageInCombat(Road.Components.Interactions.ThreatKind.Common);
                }

                yield return Wait.ForSeconds(duration2);

                if (!context.target.IsActive)
                {
                    Stop();
                    yield return GoTo(Interrupt);
                }

                // check if something is stuck around if so, deal damage

                context.player.RemoveAnimationOverload();

                // After the pull, if the root collides at the hit entity's current position (16 as
                // the last argument), it gets the fall corpse and fatal damage through its Health
                // child.
                var pos = PhysicsServices.CollidesAt(World, target, context.target.GetGlobalPosition(), 16);
                if (pos)
                {
                    target.SetForceCorpseOnKill(["fall"]);

                    if (target.TryFetchChild("Health") is Entity _child)
                    {
                        _child.SendFatalDamageMessage();
                    }
                }

                break;

            case HookShotAttachmentComponent.PullStyle.DoNotPull:
                // Only misses retract here. A successful hit on a DoNotPull attachment skips this
                // block and ends through the shared cleanup below.
                if (!context.success)
                {
                    // Retraction mirrors the extension step, raising range back to maxRange so the
                    // tip returns to the origin at the same speed.
                    while (context.range < context.maxRange)
                    {
                        float amount = context.speed * Game.DeltaTime;
                        context.range += amount;
                        context.currentPosition = context.position + ((1f - context.range / context.maxRange) * context.direction * context.maxRange);
                        yield return Wait.NextFrame;
                    }

                    if (context.player.IsDestroyed)
                    {
                        Stop();
                        yield return GoTo(Interrupt);
                    }

                    context.player.PlayAnimationOverload("hook_return",
                    AnimationOverloadProperties.None,
                    0,
                    hookAnimationId);

                    context.player.SendAnimationEventMessage("hookshot_ready");
                    context.player.SetSquish(EaseKind.QuadOut, Game.Now, 0.2f, 0.1f);

                    // This path restores controls, destroys the entity and returns, so the shared
                    // cleanup after the switch does not run.
                    RecoverPlayerControls(context.player);
                    Entity.Destroy();
                    yield break;
                }

                break;
        }

        if (context.player.IsDestroyed)
        {
            Stop();
            yield return GoTo(Interrupt);
        }

        // Shared ending for PullOwner, PullTarget and successful DoNotPull hits.
        RecoverPlayerControls(context.player);

        Entity.Destroy();
    }

    /// <summary>
    /// Takes plain values so the context can pass in its current fields every frame.
    /// </summary>
    public static void DrawHookshot(RenderContext render,
        Entity player,
        Vector2 position,
        float maxRange,
        float range,
        Vector2 currentPosition,
        bool goingBack,
        bool success,
        Entity? target)
    {
        // separation is both the loop bound and the lerp divisor. With maxRange 158 it is about
        // 8.78, so i runs from 0 to 8 and draws nine segments, the last one ending exactly at the
        // tip.
        int amountOfNodes = 18;
        float separation = maxRange / amountOfNodes;

        // While a hooked target's position is valid, the tip sits on it, so the rope follows a
        // moving target.
        if (target != null)
            currentPosition = target.GetGlobalPositionIfValid()
                                    .GetValueOrDefault(currentPosition);

        // An inactive player draws nothing, not even the tip square.
        if (!player.IsActive)
        {
            return;
        }

        // add an offset to the position that changes depending on direction
        Vector2 offset = Vector2.Zero;
        // Facing Down gets no offset. Up and None lift the rope by 4, and Left and Right also
        // shift it 4 to that side.
        Direction direction = player.GetFacing().Direction;
        if (direction == Direction.Up || direction == Direction.None)

        {
            offset = new Vector2(0, -4);
        }

        if (direction == Direction.Left)
        {
            offset = new Vector2(-4, -4);
        }

        if (direction == Direction.Right)
        {
            offset = new Vector2(4, -4);
        }

        if (!goingBack)
        {
            for (int i = 0; i <= Math.Floor(separation); i++)
            {
                // draw this line using a sine function that travels from attachment to the hit point
                float targetHitAlpha = range / maxRange;

                // Zigzag amplitude is 5 times range/maxRange: 5 units at launch, shrinking to zero
                // at full extension. Each node flips side by the parity of i.
                Vector2 difPerpendicular = (position - currentPosition).PerpendicularRight().Normalized() * 5 * targetHitAlpha;
                // The color index goes from 4 to 6 along the rope, truncated to an int.
                int waveColor = (int)Calculator.Lerp(4, 6, i / separation);
                Vector2 posNode = Vector2.Lerp(position, currentPosition + new Vector2(0, -2), i / separation) + difPerpendicular * ((i % 2 == 0) ? 1 : -1) + offset;

                Vector2 posNextNode;
                if (i == Math.Floor(separation))
                {
                    posNextNode = currentPosition;
                }
                else
                {
                    posNextNode = Vector2.Lerp(position, currentPosition, (i + 1) / (separation)) + difPerpendicular * (((i + 1) % 2 == 0) ? 1 : -1);
                }

                render.GameplayBatch.DrawLine(posNode, posNextNode + offset, Road.Core.Palette.Colors[waveColor], 2, RenderServices.YSort(Math.Min(position.Y, currentPosition.Y)));
                // A second line is drawn one pixel lower in palette color 1, sorted from one unit
                // higher Y.
                render.GameplayBatch.DrawLine(posNode + new Vector2(0, 1), posNextNode + new Vector2(0, 1) + offset, Road.Core.Palette.Colors[1], 2, RenderServices.YSort(Math.Min(position.Y - 1, currentPosition.Y - 1)));


            }
        }
        else if (!player.IsDestroyed)
        {
            // draw a straight line from the player that draws the separation from
            // the attchment to the current position
            render.GameplayBatch.DrawLine(player.GetPosition().ToPoint() + offset, currentPosition + offset, Road.Core.Palette.Colors[success ? 4 : 3], 2, RenderServices.YSort(Math.Min(position.Y, currentPosition.Y)));
        }

        // The 4x4 tip square is drawn for both rope styles, sorted by the tip's Y.
        render.GameplayBatch.DrawRectangle(Rectangle.CenterRectangle(currentPosition + offset, 4, 4), Road.Core.Palette.Colors[4], RenderServices.YSort(currentPosition.Y));
    }

    /// <summary>
    /// Terminal state; Stop has always run before a switch to it.
    /// </summary>
    private IEnumerator<Wait> Interrupt()
    {
        yield return Wait.Stop;
    }

    /// <summary>
    /// Acts on the world's unique player entity, not context.player. It removes the overload only
    /// if the current animation starts with "hook", then restores controls. With no unique player,
    /// only the destroy happens.
    /// </summary>
    private void Stop()
    {
        var playerOverNetwork = World.TryGetUniqueEntityPlayer();
        if (playerOverNetwork != null)
        {
            if (playerOverNetwork.IsAnimatingStartingWith("hook"))
            {
                playerOverNetwork.RemoveAnimationOverload();
            }

            RecoverPlayerControls(playerOverNetwork);
        }

        Entity.Destroy();
    }

    /// <summary>
    /// Undoes what Start sets on the player: the vertical position, the paused selected skills and
    /// the paused agent.
    /// </summary>
    public static void RecoverPlayerControls(Entity player)
    {
        player.RemoveVerticalPosition();

        SkillServices.ResumeSelectedSkills(player, StopSelectedSkillOrigin.Skill);
        EntityServices.UnpauseAgent(player);
    }

    /// <summary>
    /// Mutable state that the Start coroutine writes and the custom draw callback reads every
    /// frame.
    /// </summary>
    private sealed class HookShotContext
    {
        public Entity player = default!;
        /// <summary>
        /// Origin at fire time; not updated afterwards.
        /// </summary>
        public Vector2 position;
        public Vector2 direction;
        public float maxRange;
        public float collisionRange;
        /// <summary>
        /// Remaining distance: counts down from maxRange while extending and back up while
        /// retracting.
        /// </summary>
        public float range;
        public float speed;
        public Vector2 currentPosition;
        public bool goingBack;
        public bool success;
        public Entity? target;

        public void DrawHookshot(RenderContext render)
        {
            HookShot.DrawHookshot(render, player, position, maxRange, range, currentPosition, goingBack, success, target);
        }
    }
}
