/*
 * Adds one extension method on Entity per message kind and argument shape, so a caller can raise a
 * game message without naming its type id. Each method builds or receives a message value and
 * passes it, with the matching constant from NeverwayMessageTypes, to SendMessage<T> on the same
 * entity it extends. There are three kinds of overload: some forward constructor arguments, a
 * no-argument form sends either default or a freshly constructed value, and another forwards a
 * message the caller has already built. No state is kept between calls, and every method makes
 * exactly one SendMessage call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using Bang.Components;
using Murder;
using Murder.Data;
using Murder.Diagnostics;
using Murder.Utilities;

using Murder.Utilities.Attributes;
using Bang;
using Bang.Contexts;
using Bang.Interactions;
using Bang.Systems;
using Murder.Assets;
using Murder.Attributes;
using Murder.Core;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Messages;
using Murder.Serialization;
using Murder.Services;
using Random = System.Random;

using Murder.Core.Input;

using Murder.Core.Dialogs;

using Road.Components;

using Road.Core;

using Murder.Components;


using Road.Messages;

using Murder.Core.Sounds;


namespace Bang.Entities
{
    public static partial class NeverwayEntityExtensions
    {
        /// <summary>
        /// ContinueMessage has only the overload that takes a ready-made value. As in every method
        /// here, the generic argument and the NeverwayMessageTypes constant name the same message
        /// kind, so a new message needs both changed together.
        /// </summary>
        public static void SendContinueMessage(this Entity e, Road.Messages.ContinueMessage message)
        {
            // The value goes through unchanged; nothing here inspects it or adds to it.
            e.SendMessage<Road.Messages.ContinueMessage>(NeverwayMessageTypes.ContinueMessage, message);
        }
        /// <summary>
        /// The arguments reach the DamageReceivedMessage constructor in the same order they are
        /// declared. The message is still sent to e, and nothing checks that e is the entity whose
        /// id is damagedEntityId.
        /// </summary>
        public static void SendDamageReceivedMessage(this Entity e, int fromId, int damagedEntityId, System.Numerics.Vector2 fromPosition, Road.Core.DamageInfo info)
        {
            e.SendMessage<Road.Messages.DamageReceivedMessage>(NeverwayMessageTypes.DamageReceivedMessage, new Road.Messages.DamageReceivedMessage(fromId, damagedEntityId, fromPosition, info));
        }
        /// <summary>
        /// default gives the type's default value: every field is zero if it is a struct, or null
        /// if it is a class. The payload therefore carries no ids, position or damage info.
        /// </summary>
        public static void SendDamageReceivedMessage(this Entity e)
        {
            e.SendMessage<Road.Messages.DamageReceivedMessage>(NeverwayMessageTypes.DamageReceivedMessage, default);
        }
        /// <summary>
        /// Use this form when the message is built elsewhere, for example to resend one that was
        /// received.
        /// </summary>
        public static void SendDamageReceivedMessage(this Entity e, Road.Messages.DamageReceivedMessage message)
        {
            e.SendMessage<Road.Messages.DamageReceivedMessage>(NeverwayMessageTypes.DamageReceivedMessage, message);
        }
        /// <summary>
        /// receiver is only stored in the DelayMessage as data. The message itself goes to e, not
        /// to receiver.
        /// </summary>
        public static void SendDelayMessage(this Entity e, Bang.Entities.Entity receiver)
        {
            e.SendMessage<Road.Messages.DelayMessage>(NeverwayMessageTypes.DelayMessage, new Road.Messages.DelayMessage(receiver));
        }
        /// <summary>
        /// Sends default, so any receiver field the message has is left at its default value.
        /// </summary>
        public static void SendDelayMessage(this Entity e)
        {
            e.SendMessage<Road.Messages.DelayMessage>(NeverwayMessageTypes.DelayMessage, default);
        }
        /// <summary>
        /// Forwards a prebuilt DelayMessage unchanged to e.
        /// </summary>
        public static void SendDelayMessage(this Entity e, Road.Messages.DelayMessage message)
        {
            e.SendMessage<Road.Messages.DelayMessage>(NeverwayMessageTypes.DelayMessage, message);
        }
        /// <summary>
        /// DrawMessage has no argument-taking constructor overload here, only this default form and
        /// the prebuilt one.
        /// </summary>
        public static void SendDrawMessage(this Entity e)
        {
            e.SendMessage<Road.Messages.DrawMessage>(NeverwayMessageTypes.DrawMessage, default);
        }
        /// <summary>
        /// The caller's DrawMessage value is passed as given.
        /// </summary>
        public static void SendDrawMessage(this Entity e, Road.Messages.DrawMessage message)
        {
            e.SendMessage<Road.Messages.DrawMessage>(NeverwayMessageTypes.DrawMessage, message);
        }
        /// <summary>
        /// This uses new instead of default. For a struct, new runs a declared parameterless
        /// constructor if one exists, so the result can differ from default. The type lives in
        /// Road.Systems, which is why it is fully qualified.
        /// </summary>
        public static void SendEnterModifierAreaMessage(this Entity e)
        {
            e.SendMessage<Road.Systems.EnterModifierAreaMessage>(NeverwayMessageTypes.EnterModifierAreaMessage, new Road.Systems.EnterModifierAreaMessage());
        }
        /// <summary>
        /// Wraps the modifier component in the message. The matching exit overload wraps the same
        /// component type in the same way.
        /// </summary>
        public static void SendEnterModifierAreaMessage(this Entity e, Road.Components.PlayerModifierAreaComponent modifier)
        {
            e.SendMessage<Road.Systems.EnterModifierAreaMessage>(NeverwayMessageTypes.EnterModifierAreaMessage, new Road.Systems.EnterModifierAreaMessage(modifier));
        }
        /// <summary>
        /// Forwards an EnterModifierAreaMessage that was already built.
        /// </summary>
        public static void SendEnterModifierAreaMessage(this Entity e, Road.Systems.EnterModifierAreaMessage message)
        {
            e.SendMessage<Road.Systems.EnterModifierAreaMessage>(NeverwayMessageTypes.EnterModifierAreaMessage, message);
        }
        /// <summary>
        /// ExitMessage is a different type with its own id from ExitModifierAreaMessage, and
        /// sending one does not stand in for the other.
        /// </summary>
        public static void SendExitMessage(this Entity e)
        {
            e.SendMessage<Road.Messages.ExitMessage>(NeverwayMessageTypes.ExitMessage, default);
        }
        public static void SendExitMessage(this Entity e, Road.Messages.ExitMessage message)
        {
            e.SendMessage<Road.Messages.ExitMessage>(NeverwayMessageTypes.ExitMessage, message);
        }
        /// <summary>
        /// Like the enter form, this builds the value with new rather than default, so any
        /// parameterless constructor the type declares takes effect.
        /// </summary>
        public static void SendExitModifierAreaMessage(this Entity e)
        {
            e.SendMessage<Road.Systems.ExitModifierAreaMessage>(NeverwayMessageTypes.ExitModifierAreaMessage, new Road.Systems.ExitModifierAreaMessage());
        }
        /// <summary>
        /// The same component passed to the enter overload can be passed here. The two messages
        /// differ only in type and id.
        /// </summary>
        public static void SendExitModifierAreaMessage(this Entity e, Road.Components.PlayerModifierAreaComponent modifier)
        {
            e.SendMessage<Road.Systems.ExitModifierAreaMessage>(NeverwayMessageTypes.ExitModifierAreaMessage, new Road.Systems.ExitModifierAreaMessage(modifier));
        }
        public static void SendExitModifierAreaMessage(this Entity e, Road.Systems.ExitModifierAreaMessage message)
        {
            e.SendMessage<Road.Systems.ExitModifierAreaMessage>(NeverwayMessageTypes.ExitModifierAreaMessage, message);
        }
        /// <summary>
        /// ForceExecutionMessage is sent as a default value, with no argument-taking overload.
        /// </summary>
        public static void SendForceExecutionMessage(this Entity e)
        {
            e.SendMessage<Road.Messages.ForceExecutionMessage>(NeverwayMessageTypes.ForceExecutionMessage, default);
        }
        public static void SendForceExecutionMessage(this Entity e, Road.Messages.ForceExecutionMessage message)
        {
            e.SendMessage<Road.Messages.ForceExecutionMessage>(NeverwayMessageTypes.ForceExecutionMessage, message);
        }
        /// <summary>
        /// targetRoutineIndex is passed as a string with no parsing, null check or range check
        /// here. It goes to the ForwardRoutineMessage constructor together with the
        /// ForwardRoutineType.
        /// </summary>
        public static void SendForwardRoutineMessage(this Entity e, string targetRoutineIndex, Road.Messages.ForwardRoutineType type)
        {
            e.SendMessage<Road.Messages.ForwardRoutineMessage>(NeverwayMessageTypes.ForwardRoutineMessage, new Road.Messages.ForwardRoutineMessage(targetRoutineIndex, type));
        }
        /// <summary>
        /// A default ForwardRoutineMessage has a null string field if it stores the index as a
        /// string field, so receivers should not assume a target.
        /// </summary>
        public static void SendForwardRoutineMessage(this Entity e)
        {
            e.SendMessage<Road.Messages.ForwardRoutineMessage>(NeverwayMessageTypes.ForwardRoutineMessage, default);
        }
        /// <summary>
        /// Forwards a prebuilt ForwardRoutineMessage unchanged.
        /// </summary>
        public static void SendForwardRoutineMessage(this Entity e, Road.Messages.ForwardRoutineMessage message)
        {
            e.SendMessage<Road.Messages.ForwardRoutineMessage>(NeverwayMessageTypes.ForwardRoutineMessage, message);
        }
        /// <summary>
        /// HarvestMessage is sent as its default value.
        /// </summary>
        public static void SendHarvestMessage(this Entity e)
        {
            e.SendMessage<Road.Messages.HarvestMessage>(NeverwayMessageTypes.HarvestMessage, default);
        }
        public static void SendHarvestMessage(this Entity e, Road.Messages.HarvestMessage message)
        {
            e.SendMessage<Road.Messages.HarvestMessage>(NeverwayMessageTypes.HarvestMessage, message);
        }
        /// <summary>
        /// HideMessage is built with new, so its parameterless constructor, if the type declares
        /// one, sets the values the receiver sees.
        /// </summary>
        public static void SendHideMessage(this Entity e)
        {
            e.SendMessage<Road.Messages.HideMessage>(NeverwayMessageTypes.HideMessage, new Road.Messages.HideMessage());
        }
        /// <summary>
        /// duration goes to the constructor unchecked, so zero or a negative float is passed on
        /// exactly as given.
        /// </summary>
        public static void SendHideMessage(this Entity e, float duration)
        {
            e.SendMessage<Road.Messages.HideMessage>(NeverwayMessageTypes.HideMessage, new Road.Messages.HideMessage(duration));
        }
        /// <summary>
        /// Forwards a prebuilt HideMessage.
        /// </summary>
        public static void SendHideMessage(this Entity e, Road.Messages.HideMessage message)
        {
            e.SendMessage<Road.Messages.HideMessage>(NeverwayMessageTypes.HideMessage, message);
        }
        /// <summary>
        /// HitShieldMessage has only a default form and a prebuilt form.
        /// </summary>
        public static void SendHitShieldMessage(this Entity e)
        {
            e.SendMessage<Road.Messages.HitShieldMessage>(NeverwayMessageTypes.HitShieldMessage, default);
        }
        public static void SendHitShieldMessage(this Entity e, Road.Messages.HitShieldMessage message)
        {
            e.SendMessage<Road.Messages.HitShieldMessage>(NeverwayMessageTypes.HitShieldMessage, message);
        }
        /// <summary>
        /// Whether ignore starts true or false here depends on the type's parameterless
        /// constructor, if it declares one. Otherwise it matches default.
        /// </summary>
        public static void SendIgnoreInputMessage(this Entity e)
        {
            e.SendMessage<Road.Messages.IgnoreInputMessage>(NeverwayMessageTypes.IgnoreInputMessage, new Road.Messages.IgnoreInputMessage());
        }
        /// <summary>
        /// The ignore flag is the only argument and goes straight to the constructor.
        /// </summary>
        public static void SendIgnoreInputMessage(this Entity e, bool ignore)
        {
            e.SendMessage<Road.Messages.IgnoreInputMessage>(NeverwayMessageTypes.IgnoreInputMessage, new Road.Messages.IgnoreInputMessage(ignore));
        }
        public static void SendIgnoreInputMessage(this Entity e, Road.Messages.IgnoreInputMessage message)
        {
            e.SendMessage<Road.Messages.IgnoreInputMessage>(NeverwayMessageTypes.IgnoreInputMessage, message);
        }
        /// <summary>
        /// cancelled is passed through. The same message kind is sent whether the interaction
        /// finished or was cancelled, and receivers tell them apart by this flag.
        /// </summary>
        public static void SendInteractionCompleteMessage(this Entity e, bool cancelled)
        {
            e.SendMessage<Road.Messages.InteractionCompleteMessage>(NeverwayMessageTypes.InteractionCompleteMessage, new Road.Messages.InteractionCompleteMessage(cancelled));
        }
        /// <summary>
        /// Sends default, so no cancelled value is set here explicitly.
        /// </summary>
        public static void SendInteractionCompleteMessage(this Entity e)
        {
            e.SendMessage<Road.Messages.InteractionCompleteMessage>(NeverwayMessageTypes.InteractionCompleteMessage, default);
        }
        public static void SendInteractionCompleteMessage(this Entity e, Road.Messages.InteractionCompleteMessage message)
        {
            e.SendMessage<Road.Messages.InteractionCompleteMessage>(NeverwayMessageTypes.InteractionCompleteMessage, message);
        }
        /// <summary>
        /// InteractionUiWarningMessage has three constructor shapes: icon only, icon with position
        /// and blinking text, and all of those plus text. Each shorter overload leaves the
        /// remaining fields to whichever constructor it calls.
        /// </summary>
        public static void SendInteractionUiWarningMessage(this Entity e, System.Guid icon)
        {
            e.SendMessage<Road.Messages.InteractionUiWarningMessage>(NeverwayMessageTypes.InteractionUiWarningMessage, new Road.Messages.InteractionUiWarningMessage(icon));
        }
        /// <summary>
        /// position and blinkingText are forwarded with no null or bounds check on the string.
        /// </summary>
        public static void SendInteractionUiWarningMessage(this Entity e, System.Guid icon, System.Numerics.Vector2 position, string blinkingText)
        {
            e.SendMessage<Road.Messages.InteractionUiWarningMessage>(NeverwayMessageTypes.InteractionUiWarningMessage, new Road.Messages.InteractionUiWarningMessage(icon, position, blinkingText));
        }
        /// <summary>
        /// This is the fullest constructor form. text is added after blinkingText, and both strings
        /// pass through unchecked.
        /// </summary>
        public static void SendInteractionUiWarningMessage(this Entity e, System.Guid icon, System.Numerics.Vector2 position, string blinkingText, string text)
        {
            e.SendMessage<Road.Messages.InteractionUiWarningMessage>(NeverwayMessageTypes.InteractionUiWarningMessage, new Road.Messages.InteractionUiWarningMessage(icon, position, blinkingText, text));
        }
        /// <summary>
        /// A default warning message carries an empty Guid icon if icon is stored as a field.
        /// </summary>
        public static void SendInteractionUiWarningMessage(this Entity e)
        {
            e.SendMessage<Road.Messages.InteractionUiWarningMessage>(NeverwayMessageTypes.InteractionUiWarningMessage, default);
        }
        public static void SendInteractionUiWarningMessage(this Entity e, Road.Messages.InteractionUiWarningMessage message)
        {
            e.SendMessage<Road.Messages.InteractionUiWarningMessage>(NeverwayMessageTypes.InteractionUiWarningMessage, message);
        }
        /// <summary>
        /// InterruptMessage is sent as its default value.
        /// </summary>
        public static void SendInterruptMessage(this Entity e)
        {
            e.SendMessage<Road.Messages.InterruptMessage>(NeverwayMessageTypes.InterruptMessage, default);
        }
        public static void SendInterruptMessage(this Entity e, Road.Messages.InterruptMessage message)
        {
            e.SendMessage<Road.Messages.InterruptMessage>(NeverwayMessageTypes.InterruptMessage, message);
        }
        /// <summary>
        /// Built with new, so a declared parameterless constructor decides the initial sit state.
        /// </summary>
        public static void SendIsBeingSitMessage(this Entity e)
        {
            e.SendMessage<Road.Messages.IsBeingSitMessage>(NeverwayMessageTypes.IsBeingSitMessage, new Road.Messages.IsBeingSitMessage());
        }
        /// <summary>
        /// isSit is forwarded, so one message kind signals both the start and the end of sitting.
        /// </summary>
        public static void SendIsBeingSitMessage(this Entity e, bool isSit)
        {
            e.SendMessage<Road.Messages.IsBeingSitMessage>(NeverwayMessageTypes.IsBeingSitMessage, new Road.Messages.IsBeingSitMessage(isSit));
        }
        public static void SendIsBeingSitMessage(this Entity e, Road.Messages.IsBeingSitMessage message)
        {
            e.SendMessage<Road.Messages.IsBeingSitMessage>(NeverwayMessageTypes.IsBeingSitMessage, message);
        }
        /// <summary>
        /// IsMidnightMessage carries no arguments in any overload here.
        /// </summary>
        public static void SendIsMidnightMessage(this Entity e)
        {
            e.SendMessage<Road.Messages.IsMidnightMessage>(NeverwayMessageTypes.IsMidnightMessage, default);
        }
        public static void SendIsMidnightMessage(this Entity e, Road.Messages.IsMidnightMessage message)
        {
            e.SendMessage<Road.Messages.IsMidnightMessage>(NeverwayMessageTypes.IsMidnightMessage, message);
        }
        /// <summary>
        /// Builds an ItemFoundMessage from the item Guid and found type, using the constructor
        /// without properties.
        /// </summary>
        public static void SendItemFoundMessage(this Entity e, System.Guid item, Road.Messages.ItemFoundType type)
        {
            e.SendMessage<Road.Messages.ItemFoundMessage>(NeverwayMessageTypes.ItemFoundMessage, new Road.Messages.ItemFoundMessage(item, type));
        }
        /// <summary>
        /// Same as the two-argument form, plus an ItemFoundProperties value for the three-argument
        /// constructor.
        /// </summary>
        public static void SendItemFoundMessage(this Entity e, System.Guid item, Road.Messages.ItemFoundType type, Road.Messages.ItemFoundProperties properties)
        {
            e.SendMessage<Road.Messages.ItemFoundMessage>(NeverwayMessageTypes.ItemFoundMessage, new Road.Messages.ItemFoundMessage(item, type, properties));
        }
        public static void SendItemFoundMessage(this Entity e)
        {
            e.SendMessage<Road.Messages.ItemFoundMessage>(NeverwayMessageTypes.ItemFoundMessage, default);
        }
        public static void SendItemFoundMessage(this Entity e, Road.Messages.ItemFoundMessage message)
        {
            e.SendMessage<Road.Messages.ItemFoundMessage>(NeverwayMessageTypes.ItemFoundMessage, message);
        }
        /// <summary>
        /// The caller's list object itself is passed to the constructor. This method neither copies
        /// it nor checks it for null, and chestGuid is forwarded as given.
        /// </summary>
        public static void SendItemsUpdatedMessage(this Entity e, System.Collections.Generic.List<Road.Core.Inventory.RuntimeItem> chestItems, System.Guid chestGuid)
        {
            e.SendMessage<Road.Messages.ItemsUpdatedMessage>(NeverwayMessageTypes.ItemsUpdatedMessage, new Road.Messages.ItemsUpdatedMessage(chestItems, chestGuid));
        }
        public static void SendItemsUpdatedMessage(this Entity e)
        {
            e.SendMessage<Road.Messages.ItemsUpdatedMessage>(NeverwayMessageTypes.ItemsUpdatedMessage, default);
        }
        public static void SendItemsUpdatedMessage(this Entity e, Road.Messages.ItemsUpdatedMessage message)
        {
            e.SendMessage<Road.Messages.ItemsUpdatedMessage>(NeverwayMessageTypes.ItemsUpdatedMessage, message);
        }
        /// <summary>
        /// Only the target Guid is needed to build a JobCompleteMessage.
        /// </summary>
        public static void SendJobCompleteMessage(this Entity e, System.Guid targetGuid)
        {
            e.SendMessage<Road.Messages.JobCompleteMessage>(NeverwayMessageTypes.JobCompleteMessage, new Road.Messages.JobCompleteMessage(targetGuid));
        }
        public static void SendJobCompleteMessage(this Entity e)
        {
            e.SendMessage<Road.Messages.JobCompleteMessage>(NeverwayMessageTypes.JobCompleteMessage, default);
        }
        public static void SendJobCompleteMessage(this Entity e, Road.Messages.JobCompleteMessage message)
        {
            e.SendMessage<Road.Messages.JobCompleteMessage>(NeverwayMessageTypes.JobCompleteMessage, message);
        }
        /// <summary>
        /// guid, totalExperience and leveledUp are forwarded separately, and nothing here checks
        /// that leveledUp agrees with the experience value.
        /// </summary>
        public static void SendLevelExperienceUiMessage(this Entity e, System.Guid guid, int totalExperience, bool leveledUp)
        {
            e.SendMessage<Road.Messages.LevelExperienceUiMessage>(NeverwayMessageTypes.LevelExperienceUiMessage, new Road.Messages.LevelExperienceUiMessage(guid, totalExperience, leveledUp));
        }
        public static void SendLevelExperienceUiMessage(this Entity e)
        {
            e.SendMessage<Road.Messages.LevelExperienceUiMessage>(NeverwayMessageTypes.LevelExperienceUiMessage, default);
        }
        public static void SendLevelExperienceUiMessage(this Entity e, Road.Messages.LevelExperienceUiMessage message)
        {
            e.SendMessage<Road.Messages.LevelExperienceUiMessage>(NeverwayMessageTypes.LevelExperienceUiMessage, message);
        }
        /// <summary>
        /// LockMessage is sent as its default value, with no argument-taking form.
        /// </summary>
        public static void SendLockMessage(this Entity e)
        {
            e.SendMessage<Road.Messages.LockMessage>(NeverwayMessageTypes.LockMessage, default);
        }
        public static void SendLockMessage(this Entity e, Road.Messages.LockMessage message)
        {
            e.SendMessage<Road.Messages.LockMessage>(NeverwayMessageTypes.LockMessage, message);
        }
        /// <summary>
        /// LoseMessage likewise has only default and prebuilt forms.
        /// </summary>
        public static void SendLoseMessage(this Entity e)
        {
            e.SendMessage<Road.Messages.LoseMessage>(NeverwayMessageTypes.LoseMessage, default);
        }
        public static void SendLoseMessage(this Entity e, Road.Messages.LoseMessage message)
        {
            e.SendMessage<Road.Messages.LoseMessage>(NeverwayMessageTypes.LoseMessage, message);
        }
        /// <summary>
        /// MoveMessage is built with new, not default, in its no-argument form.
        /// </summary>
        public static void SendMoveMessage(this Entity e)
        {
            e.SendMessage<Road.Messages.MoveMessage>(NeverwayMessageTypes.MoveMessage, new Road.Messages.MoveMessage());
        }
        public static void SendMoveMessage(this Entity e, Road.Messages.MoveMessage message)
        {
            e.SendMessage<Road.Messages.MoveMessage>(NeverwayMessageTypes.MoveMessage, message);
        }
        /// <summary>
        /// NextMessage has no payload arguments here.
        /// </summary>
        public static void SendNextMessage(this Entity e)
        {
            e.SendMessage<Road.Messages.NextMessage>(NeverwayMessageTypes.NextMessage, default);
        }
        public static void SendNextMessage(this Entity e, Road.Messages.NextMessage message)
        {
            e.SendMessage<Road.Messages.NextMessage>(NeverwayMessageTypes.NextMessage, message);
        }
        /// <summary>
        /// NpcContinueMessage and NpcPauseMessage are separate kinds with separate ids, so sending
        /// one does not undo the other at this level.
        /// </summary>
        public static void SendNpcContinueMessage(this Entity e)
        {
            e.SendMessage<Road.Messages.NpcContinueMessage>(NeverwayMessageTypes.NpcContinueMessage, default);
        }
        public static void SendNpcContinueMessage(this Entity e, Road.Messages.NpcContinueMessage message)
        {
            e.SendMessage<Road.Messages.NpcContinueMessage>(NeverwayMessageTypes.NpcContinueMessage, message);
        }
        /// <summary>
        /// Sends a default NpcPauseMessage to e.
        /// </summary>
        public static void SendNpcPauseMessage(this Entity e)
        {
            e.SendMessage<Road.Messages.NpcPauseMessage>(NeverwayMessageTypes.NpcPauseMessage, default);
        }
        public static void SendNpcPauseMessage(this Entity e, Road.Messages.NpcPauseMessage message)
        {
            e.SendMessage<Road.Messages.NpcPauseMessage>(NeverwayMessageTypes.NpcPauseMessage, message);
        }
        /// <summary>
        /// This is the bare constructor form. The other overloads add an activity Guid, and
        /// optionally an int from, before it.
        /// </summary>
        public static void SendOnBreakActivityChosenMessage(this Entity e)
        {
            e.SendMessage<Road.Messages.OnBreakActivityChosenMessage>(NeverwayMessageTypes.OnBreakActivityChosenMessage, new Road.Messages.OnBreakActivityChosenMessage());
        }
        /// <summary>
        /// Only the activity Guid is passed, so the from value is left to this constructor.
        /// </summary>
        public static void SendOnBreakActivityChosenMessage(this Entity e, System.Guid activity)
        {
            e.SendMessage<Road.Messages.OnBreakActivityChosenMessage>(NeverwayMessageTypes.OnBreakActivityChosenMessage, new Road.Messages.OnBreakActivityChosenMessage(activity));
        }
        /// <summary>
        /// from comes before activity, matching the two-argument constructor. The int is passed
        /// without any check.
        /// </summary>
        public static void SendOnBreakActivityChosenMessage(this Entity e, int from, System.Guid activity)
        {
            e.SendMessage<Road.Messages.OnBreakActivityChosenMessage>(NeverwayMessageTypes.OnBreakActivityChosenMessage, new Road.Messages.OnBreakActivityChosenMessage(from, activity));
        }
        public static void SendOnBreakActivityChosenMessage(this Entity e, Road.Messages.OnBreakActivityChosenMessage message)
        {
            e.SendMessage<Road.Messages.OnBreakActivityChosenMessage>(NeverwayMessageTypes.OnBreakActivityChosenMessage, message);
        }
        /// <summary>
        /// OnDeathMessage is sent as its default value.
        /// </summary>
        public static void SendOnDeathMessage(this Entity e)
        {
            e.SendMessage<Road.Messages.OnDeathMessage>(NeverwayMessageTypes.OnDeathMessage, default);
        }
        public static void SendOnDeathMessage(this Entity e, Road.Messages.OnDeathMessage message)
        {
            e.SendMessage<Road.Messages.OnDeathMessage>(NeverwayMessageTypes.OnDeathMessage, message);
        }
        /// <summary>
        /// The message type lives in Road.Components rather than Road.Messages. The GameScenario
        /// value is wrapped as given.
        /// </summary>
        public static void SendOnGameScenarioChangedMessage(this Entity e, Road.Core.GameScenario scenario)
        {
            e.SendMessage<Road.Components.OnGameScenarioChangedMessage>(NeverwayMessageTypes.OnGameScenarioChangedMessage, new Road.Components.OnGameScenarioChangedMessage(scenario));
        }
        /// <summary>
        /// A default OnGameScenarioChangedMessage carries the scenario type's default value, not a
        /// chosen scenario.
        /// </summary>
        public static void SendOnGameScenarioChangedMessage(this Entity e)
        {
            e.SendMessage<Road.Components.OnGameScenarioChangedMessage>(NeverwayMessageTypes.OnGameScenarioChangedMessage, default);
        }
        public static void SendOnGameScenarioChangedMessage(this Entity e, Road.Components.OnGameScenarioChangedMessage message)
        {
            e.SendMessage<Road.Components.OnGameScenarioChangedMessage>(NeverwayMessageTypes.OnGameScenarioChangedMessage, message);
        }
        /// <summary>
        /// Built with new; the item Guid is supplied only by the next overload.
        /// </summary>
        public static void SendOnGiftMessage(this Entity e)
        {
            e.SendMessage<Road.Messages.OnGiftMessage>(NeverwayMessageTypes.OnGiftMessage, new Road.Messages.OnGiftMessage());
        }
        /// <summary>
        /// item is forwarded to the OnGiftMessage constructor.
        /// </summary>
        public static void SendOnGiftMessage(this Entity e, System.Guid item)
        {
            e.SendMessage<Road.Messages.OnGiftMessage>(NeverwayMessageTypes.OnGiftMessage, new Road.Messages.OnGiftMessage(item));
        }
        public static void SendOnGiftMessage(this Entity e, Road.Messages.OnGiftMessage message)
        {
            e.SendMessage<Road.Messages.OnGiftMessage>(NeverwayMessageTypes.OnGiftMessage, message);
        }
        /// <summary>
        /// Built with new, so no NpcId is supplied.
        /// </summary>
        public static void SendOnNpcFinishedEarlyMessage(this Entity e)
        {
            e.SendMessage<Road.Messages.OnNpcFinishedEarlyMessage>(NeverwayMessageTypes.OnNpcFinishedEarlyMessage, new Road.Messages.OnNpcFinishedEarlyMessage());
        }
        /// <summary>
        /// Wraps the NpcId in an OnNpcFinishedEarlyMessage.
        /// </summary>
        public static void SendOnNpcFinishedEarlyMessage(this Entity e, Road.Core.NpcId id)
        {
            e.SendMessage<Road.Messages.OnNpcFinishedEarlyMessage>(NeverwayMessageTypes.OnNpcFinishedEarlyMessage, new Road.Messages.OnNpcFinishedEarlyMessage(id));
        }
        public static void SendOnNpcFinishedEarlyMessage(this Entity e, Road.Messages.OnNpcFinishedEarlyMessage message)
        {
            e.SendMessage<Road.Messages.OnNpcFinishedEarlyMessage>(NeverwayMessageTypes.OnNpcFinishedEarlyMessage, message);
        }
        /// <summary>
        /// OnRainStartMessage and OnRuleChangedMessage both carry no constructor arguments here.
        /// </summary>
        public static void SendOnRainStartMessage(this Entity e)
        {
            e.SendMessage<Road.Messages.OnRainStartMessage>(NeverwayMessageTypes.OnRainStartMessage, default);
        }
        public static void SendOnRainStartMessage(this Entity e, Road.Messages.OnRainStartMessage message)
        {
            e.SendMessage<Road.Messages.OnRainStartMessage>(NeverwayMessageTypes.OnRainStartMessage, message);
        }
        /// <summary>
        /// Sends a default OnRuleChangedMessage.
        /// </summary>
        public static void SendOnRuleChangedMessage(this Entity e)
        {
            e.SendMessage<Road.Messages.OnRuleChangedMessage>(NeverwayMessageTypes.OnRuleChangedMessage, default);
        }
        public static void SendOnRuleChangedMessage(this Entity e, Road.Messages.OnRuleChangedMessage message)
        {
            e.SendMessage<Road.Messages.OnRuleChangedMessage>(NeverwayMessageTypes.OnRuleChangedMessage, message);
        }
        /// <summary>
        /// Built with new, so the advancedDay value comes from the parameterless constructor, or is
        /// false if the type is a struct that declares none.
        /// </summary>
        public static void SendOnTimeSlotChangeMessage(this Entity e)
        {
            e.SendMessage<Road.Messages.OnTimeSlotChangeMessage>(NeverwayMessageTypes.OnTimeSlotChangeMessage, new Road.Messages.OnTimeSlotChangeMessage());
        }
        /// <summary>
        /// advancedDay is forwarded, so one message kind covers both a slot change within a day and
        /// one that moves to the next day.
        /// </summary>
        public static void SendOnTimeSlotChangeMessage(this Entity e, bool advancedDay)
        {
            e.SendMessage<Road.Messages.OnTimeSlotChangeMessage>(NeverwayMessageTypes.OnTimeSlotChangeMessage, new Road.Messages.OnTimeSlotChangeMessage(advancedDay));
        }
        public static void SendOnTimeSlotChangeMessage(this Entity e, Road.Messages.OnTimeSlotChangeMessage message)
        {
            e.SendMessage<Road.Messages.OnTimeSlotChangeMessage>(NeverwayMessageTypes.OnTimeSlotChangeMessage, message);
        }
        /// <summary>
        /// OpenedMessage and OpenMessage are distinct types and ids and should not be swapped when
        /// choosing which to send.
        /// </summary>
        public static void SendOpenedMessage(this Entity e)
        {
            e.SendMessage<Road.Messages.OpenedMessage>(NeverwayMessageTypes.OpenedMessage, default);
        }
        public static void SendOpenedMessage(this Entity e, Road.Messages.OpenedMessage message)
        {
            e.SendMessage<Road.Messages.OpenedMessage>(NeverwayMessageTypes.OpenedMessage, message);
        }
        /// <summary>
        /// Sends a default OpenMessage.
        /// </summary>
        public static void SendOpenMessage(this Entity e)
        {
            e.SendMessage<Road.Messages.OpenMessage>(NeverwayMessageTypes.OpenMessage, default);
        }
        public static void SendOpenMessage(this Entity e, Road.Messages.OpenMessage message)
        {
            e.SendMessage<Road.Messages.OpenMessage>(NeverwayMessageTypes.OpenMessage, message);
        }
        /// <summary>
        /// PauseMessage is separate from NpcPauseMessage, with its own id.
        /// </summary>
        public static void SendPauseMessage(this Entity e)
        {
            e.SendMessage<Road.Messages.PauseMessage>(NeverwayMessageTypes.PauseMessage, default);
        }
        public static void SendPauseMessage(this Entity e, Road.Messages.PauseMessage message)
        {
            e.SendMessage<Road.Messages.PauseMessage>(NeverwayMessageTypes.PauseMessage, message);
        }
        /// <summary>
        /// Built with new; counter and comboConnected are set only by the two-argument overload.
        /// </summary>
        public static void SendPostHitMessage(this Entity e)
        {
            e.SendMessage<Road.Messages.PostHitMessage>(NeverwayMessageTypes.PostHitMessage, new Road.Messages.PostHitMessage());
        }
        /// <summary>
        /// counter and comboConnected go to the constructor in this order, with no range check on
        /// counter.
        /// </summary>
        public static void SendPostHitMessage(this Entity e, int counter, bool comboConnected)
        {
            e.SendMessage<Road.Messages.PostHitMessage>(NeverwayMessageTypes.PostHitMessage, new Road.Messages.PostHitMessage(counter, comboConnected));
        }
        public static void SendPostHitMessage(this Entity e, Road.Messages.PostHitMessage message)
        {
            e.SendMessage<Road.Messages.PostHitMessage>(NeverwayMessageTypes.PostHitMessage, message);
        }
        /// <summary>
        /// RefreshMessage, ReleaseMessage and ResetMessage each have only default and prebuilt
        /// forms.
        /// </summary>
        public static void SendRefreshMessage(this Entity e)
        {
            e.SendMessage<Road.Messages.RefreshMessage>(NeverwayMessageTypes.RefreshMessage, default);
        }
        public static void SendRefreshMessage(this Entity e, Road.Messages.RefreshMessage message)
        {
            e.SendMessage<Road.Messages.RefreshMessage>(NeverwayMessageTypes.RefreshMessage, message);
        }
        /// <summary>
        /// Sends a default ReleaseMessage.
        /// </summary>
        public static void SendReleaseMessage(this Entity e)
        {
            e.SendMessage<Road.Messages.ReleaseMessage>(NeverwayMessageTypes.ReleaseMessage, default);
        }
        public static void SendReleaseMessage(this Entity e, Road.Messages.ReleaseMessage message)
        {
            e.SendMessage<Road.Messages.ReleaseMessage>(NeverwayMessageTypes.ReleaseMessage, message);
        }
        /// <summary>
        /// Sends a default ResetMessage.
        /// </summary>
        public static void SendResetMessage(this Entity e)
        {
            e.SendMessage<Road.Messages.ResetMessage>(NeverwayMessageTypes.ResetMessage, default);
        }
        public static void SendResetMessage(this Entity e, Road.Messages.ResetMessage message)
        {
            e.SendMessage<Road.Messages.ResetMessage>(NeverwayMessageTypes.ResetMessage, message);
        }
        /// <summary>
        /// global:: makes the name resolve from the global namespace, so no RestockedMessage
        /// declared in a nearer namespace such as Bang.Entities can capture it.
        /// </summary>
        public static void SendRestockedMessage(this Entity e)
        {
            e.SendMessage<global::RestockedMessage>(NeverwayMessageTypes.RestockedMessage, default);
        }
        /// <summary>
        /// Forwards a prebuilt RestockedMessage from the global namespace.
        /// </summary>
        public static void SendRestockedMessage(this Entity e, global::RestockedMessage message)
        {
            e.SendMessage<global::RestockedMessage>(NeverwayMessageTypes.RestockedMessage, message);
        }
        /// <summary>
        /// Built with new, so the show flag is whatever the parameterless constructor sets.
        /// </summary>
        public static void SendShowInfoMessage(this Entity e)
        {
            e.SendMessage<Road.Messages.ShowInfoMessage>(NeverwayMessageTypes.ShowInfoMessage, new Road.Messages.ShowInfoMessage());
        }
        /// <summary>
        /// show is forwarded, so one message kind both shows and hides the info.
        /// </summary>
        public static void SendShowInfoMessage(this Entity e, bool show)
        {
            e.SendMessage<Road.Messages.ShowInfoMessage>(NeverwayMessageTypes.ShowInfoMessage, new Road.Messages.ShowInfoMessage(show));
        }
        public static void SendShowInfoMessage(this Entity e, Road.Messages.ShowInfoMessage message)
        {
            e.SendMessage<Road.Messages.ShowInfoMessage>(NeverwayMessageTypes.ShowInfoMessage, message);
        }
        /// <summary>
        /// Built with new; a SkillCastState is supplied only by the next overload.
        /// </summary>
        public static void SendSkillCastMessage(this Entity e)
        {
            e.SendMessage<Road.Messages.SkillCastMessage>(NeverwayMessageTypes.SkillCastMessage, new Road.Messages.SkillCastMessage());
        }
        /// <summary>
        /// state is wrapped as given, with no check on which SkillCastState value it holds.
        /// </summary>
        public static void SendSkillCastMessage(this Entity e, Road.Messages.SkillCastState state)
        {
            e.SendMessage<Road.Messages.SkillCastMessage>(NeverwayMessageTypes.SkillCastMessage, new Road.Messages.SkillCastMessage(state));
        }
        public static void SendSkillCastMessage(this Entity e, Road.Messages.SkillCastMessage message)
        {
            e.SendMessage<Road.Messages.SkillCastMessage>(NeverwayMessageTypes.SkillCastMessage, message);
        }
        /// <summary>
        /// SkipMessage has no argument-taking overload.
        /// </summary>
        public static void SendSkipMessage(this Entity e)
        {
            e.SendMessage<Road.Messages.SkipMessage>(NeverwayMessageTypes.SkipMessage, default);
        }
        public static void SendSkipMessage(this Entity e, Road.Messages.SkipMessage message)
        {
            e.SendMessage<Road.Messages.SkipMessage>(NeverwayMessageTypes.SkipMessage, message);
        }
        /// <summary>
        /// stamina and tempStamina are passed as separate floats with no clamping, along with the
        /// alert style.
        /// </summary>
        public static void SendStaminaChangedMessage(this Entity e, float stamina, float tempStamina, Road.Core.Ui.StaminaAlertStyle forceAlert)
        {
            e.SendMessage<Road.Messages.StaminaChangedMessage>(NeverwayMessageTypes.StaminaChangedMessage, new Road.Messages.StaminaChangedMessage(stamina, tempStamina, forceAlert));
        }
        public static void SendStaminaChangedMessage(this Entity e)
        {
            e.SendMessage<Road.Messages.StaminaChangedMessage>(NeverwayMessageTypes.StaminaChangedMessage, default);
        }
        public static void SendStaminaChangedMessage(this Entity e, Road.Messages.StaminaChangedMessage message)
        {
            e.SendMessage<Road.Messages.StaminaChangedMessage>(NeverwayMessageTypes.StaminaChangedMessage, message);
        }
        /// <summary>
        /// StartBombMessage and StartMessage are distinct kinds with separate ids.
        /// </summary>
        public static void SendStartBombMessage(this Entity e)
        {
            e.SendMessage<Road.Messages.StartBombMessage>(NeverwayMessageTypes.StartBombMessage, default);
        }
        public static void SendStartBombMessage(this Entity e, Road.Messages.StartBombMessage message)
        {
            e.SendMessage<Road.Messages.StartBombMessage>(NeverwayMessageTypes.StartBombMessage, message);
        }
        public static void SendStartMessage(this Entity e)
        {
            e.SendMessage<Road.Messages.StartMessage>(NeverwayMessageTypes.StartMessage, default);
        }
        public static void SendStartMessage(this Entity e, Road.Messages.StartMessage message)
        {
            e.SendMessage<Road.Messages.StartMessage>(NeverwayMessageTypes.StartMessage, message);
        }
        /// <summary>
        /// status is an int forwarded unchecked, so any value, including negative ones, reaches the
        /// message.
        /// </summary>
        public static void SendStatusMessage(this Entity e, int status)
        {
            e.SendMessage<Road.Messages.StatusMessage>(NeverwayMessageTypes.StatusMessage, new Road.Messages.StatusMessage(status));
        }
        public static void SendStatusMessage(this Entity e)
        {
            e.SendMessage<Road.Messages.StatusMessage>(NeverwayMessageTypes.StatusMessage, default);
        }
        public static void SendStatusMessage(this Entity e, Road.Messages.StatusMessage message)
        {
            e.SendMessage<Road.Messages.StatusMessage>(NeverwayMessageTypes.StatusMessage, message);
        }
        /// <summary>
        /// StopMessage has only default and prebuilt forms, like most messages without payload
        /// arguments.
        /// </summary>
        public static void SendStopMessage(this Entity e)
        {
            e.SendMessage<Road.Messages.StopMessage>(NeverwayMessageTypes.StopMessage, default);
        }
        public static void SendStopMessage(this Entity e, Road.Messages.StopMessage message)
        {
            e.SendMessage<Road.Messages.StopMessage>(NeverwayMessageTypes.StopMessage, message);
        }
    }
}
