/*
 * Shows button prompts for the tutorials that the save's blackboard marks as started but not
 * completed. Start makes sure a TutorialWatcher entity exists and begins hidden. Whenever that
 * component is modified, the prompt list is rebuilt and either stored for drawing or flagged for a
 * pending hide. Draw decides each frame whether prompts should hide, times the show and hide
 * fades, and once fully hidden checks the blackboard again, clearing the list when nothing is
 * left. _notifiedTutorials makes most prompts skip notification after their first appearance.
 */
using Road.Core.Input;
using Bang;
using System.Collections.Generic;
using System.Collections.Immutable;
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder;
using Murder.Core.Graphics;
using Murder.Utilities;
using Road.Components;
using Road.Core.Blackboards;
using Road.Services;

namespace Road.Systems.Ui
{
    [Filter(typeof(TutorialWatcherComponent))]
    [Watch(typeof(TutorialWatcherComponent))]
    public class TutorialSystem : IStartupSystem, IMurderRenderSystem, IReactiveSystem
    {
        /// <summary>
        /// Sequential collection of tutorial prompts for the UI renderer.
        /// </summary>
        private ImmutableArray<ButtonTutorialInfo> _infos = ImmutableArray<ButtonTutorialInfo>.Empty;

        /// <summary>
        /// Game.NowUnscaled start of the show fade. It is set 0.8 s in the future, so prompts
        /// reappear after a delay.
        /// </summary>
        private float _showTime;
        /// <summary>
        /// Start of the hide fade. It stays at MaxValue until first set.
        /// </summary>
        private float _hideTime = float.MaxValue;
        /// <summary>
        /// Hidden state from the last Draw, compared each frame to detect changes.
        /// </summary>
        public bool _hide;
        public bool _wasFrozen;
        /// <summary>
        /// Set when a rebuild finds no prompts. It forces a hide in Draw, so the list fades out
        /// before it is cleared.
        /// </summary>
        private bool _pendingHide;

        public void Start(Context context)
        {
            var entity = Bang.NeverwayWorldExtensions.TryGetUniqueTutorialWatcher(context.World);

            if (entity is null)
            {
                // Create a singleton instance of this entity.
                context.World.AddEntity(new TutorialWatcherComponent());
            }
            // Starts hidden, with the hide time set 1 s in the past.
            _hide = true;
            _hideTime = Game.NowUnscaled - 1;
        }

        public void Draw(RenderContext render, Context context)
        {
            // With no prompts there is nothing to draw, and the hidden flag is set directly.
            if (_infos.Length == 0)
            {
                _hide = true;
                return;
            }

            bool hide;
            // Prompts hide while the world is frozen, a hide is pending or the game is paused.
            if (!(context.World.TryGetUniqueEntityFreezeWorld() is not null || _pendingHide || Game.Instance.IsPaused))
            {
               var player = Bang.NeverwayWorldExtensions.TryGetUniqueEntityPlayer(context.World);
               // Otherwise they hide only when a player exists and has all selected skills
               // stopped. With no player, prompts show.
               hide = player is not null && player.HasStopSelectedSkillOf(Components.StopSelectedFlags.All);
            }
            else
            {
                hide = true;
            }
            
            // Fade times are stamped only on a change of state, not on every frame.
            if (hide != _hide)
            {
                _hide = hide;
                if (_hide)
                {
                    _hideTime = Game.NowUnscaled;
                }
                else
                { 
                    _showTime = Game.NowUnscaled + 0.8f;
                }
            }

            float lerpShow = Calculator.ClampTime(_showTime, Game.NowUnscaled, 0.4f);
            float lerpHide = _hide ? Calculator.ClampTime(_hideTime, Game.NowUnscaled, 0.15f) : 0;
            // Once fully faded out, the list is rebuilt from the blackboard. If nothing remains,
            // the state is reset and _infos cleared, so later Draws return early. If prompts
            // remain, _infos is left unchanged and nothing is drawn this frame.
            if (_hide && _infos.Length > 0 && lerpHide >= 1)
            {
                RebuildTutorialsList();
                if (_builder.Count == 0)
                {
                    _pendingHide = false;
                    _hide = true;
                    _showTime = Game.NowUnscaled;
                    _infos = _infos.Clear();
                }
                return;
            }

            // The hide fraction is eased with CubeIn before drawing.
            UiServices.DrawButtonsTutorial(render, _infos, lerpShow, Ease.CubeIn(lerpHide), 0);
        }

        /// <summary>
        /// Reused by every rebuild and cleared at its start.
        /// </summary>
        private readonly ImmutableArray<ButtonTutorialInfo>.Builder _builder = ImmutableArray.CreateBuilder<ButtonTutorialInfo>();
        /// <summary>
        /// Tutorials whose prompt has been built before. A repeat Add returns false, which sets
        /// SkipNotify on later rebuilds.
        /// </summary>
        private readonly HashSet<Tutorial> _notifiedTutorials = new();
        /// <summary>
        /// Each change to the watcher component rebuilds the prompts.
        /// </summary>
        public void OnModified(Bang.World world, ImmutableArray<Entity> entities)
        {
            UpdateToShow();
        }

        public void OnAdded(Bang.World world, ImmutableArray<Entity> entities)
        {
        }

        public void OnRemoved(Bang.World world, ImmutableArray<Entity> entities)
        {
        }

        private void UpdateToShow()
        {
            RebuildTutorialsList();
            if (_builder.Count == 0)
            {
                _pendingHide = true;
                return;
            }
            // Snapshot of the builder, which Draw renders.
            _infos = _builder.ToImmutable();
            _pendingHide = false;
        }

        private void RebuildTutorialsList()
        {
            // Current list of tutorials.
            var blackboard = SaveServices.GetOrCreateSave().TutorialBlackboard;

            // Recreate the prompt list.
            _builder.Clear();
            // Each block adds a prompt when its tutorial is started but not completed. The order
            // of the blocks is the order of the prompts.
            if (blackboard.Sword && !blackboard.SwordCompleted)
            {
                bool skipNotify = !_notifiedTutorials.Add(Tutorial.Sword);
                _builder.Add(new ButtonTutorialInfo(InputButtons.Attack, RoadGame.Resources.Tutorial.Attack, InputType.Button)
                {
                    SkipNotify = skipNotify,
                });
            }

            if (blackboard.Interact && !blackboard.InteractCompleted)
            {
                bool skipNotify = !_notifiedTutorials.Add(Tutorial.Interact);
                _builder.Add(new ButtonTutorialInfo(InputButtons.Interact, RoadGame.Resources.Tutorial.Interact, InputType.Button)
                {
                    SkipNotify = skipNotify,
                });
            }

            if (blackboard.UseItem && !blackboard.UseItemCompleted)
            {
                bool skipNotify = !_notifiedTutorials.Add(Tutorial.UseItem);
                _builder.Add(new ButtonTutorialInfo(InputButtons.UseItem, RoadGame.Resources.Tutorial.UseItem, InputType.Button)
                {
                    SkipNotify = skipNotify,
                });
            }

            // The Equip, EquipBackpack and MoveBike prompts set AlwaysNotify and are never added
            // to _notifiedTutorials.
            if (blackboard.Equip && !blackboard.EquipCompleted)
            {
                _builder.Add(new ButtonTutorialInfo(InputButtons.EquipItem, RoadGame.Resources.Tutorial.EquipItem, InputType.Button)
                {
                    AlwaysNotify = true,
                });
            }

            if (blackboard.Shovel && !blackboard.ShovelCompleted)
            {
                bool skipNotify = !_notifiedTutorials.Add(Tutorial.Shovel);
                _builder.Add(new ButtonTutorialInfo(InputButtons.Attack, RoadGame.Resources.Tutorial.TillGround, InputType.Button)
                {
                    SkipNotify = skipNotify,
                });
            }

            if (blackboard.Dash && !blackboard.DashCompleted)
            {
                bool skipNotify = !_notifiedTutorials.Add(Tutorial.Dash);
                _builder.Add(new ButtonTutorialInfo(InputButtons.Dash, RoadGame.Resources.Tutorial.Dash, InputType.Button)
                {
                    SkipNotify = skipNotify,
                });
            }

            if (blackboard.EquipBackpack && !blackboard.EquipBackpackCompleted)
            {
                _builder.Add(new ButtonTutorialInfo(InputButtons.UseItem, RoadGame.Resources.Tutorial.UseBackpack, InputType.Button)
                {
                    AlwaysNotify = true,
                });
            }

            if (blackboard.MoveBike && !blackboard.MoveBikeCompleted)
            {
                // MoveBike prompts the movement axis rather than a button.
                _builder.Add(new ButtonTutorialInfo(InputAxis.Movement, RoadGame.Resources.Tutorial.MoveBike, InputType.Axis)
                {
                    AlwaysNotify = true,
                });
            }
        }
    }
}
