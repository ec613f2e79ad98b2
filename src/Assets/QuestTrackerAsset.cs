using Murder;
using Murder.Assets;
using Murder.Diagnostics;
using Murder.Save;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using Road.Core;
using System.Collections.Immutable;
using System.Diagnostics.CodeAnalysis;
using System.Numerics;

namespace Road.Assets
{
    public class QuestTrackerAsset : GameAsset
    {
        private ImmutableDictionary<Guid, Guid>? _todoToQuest = null;

        /// <summary>
        /// The NPCs' quest trees: which routines each quest progress turns on and off.
        /// </summary>
        public readonly ImmutableArray<QuestTreeRule> Rules = ImmutableArray<QuestTreeRule>.Empty;

        public override char Icon => '\uF568';
        public override Vector4 EditorColor => new Vector4(0.23f, 0.9f, 0.4f, 1);

        public override string EditorFolder => "#\uF568Trackers";

        public ImmutableDictionary<Guid, Guid> TodoToQuests
        {
            get
            {
                if (_todoToQuest == null)
                {
                    InitializeRoutinesCache();
                }

                return _todoToQuest;
            }
        }

        [MemberNotNull(nameof(_todoToQuest))]
        private void InitializeRoutinesCache()
        {
            ImmutableDictionary<Guid, Guid>.Builder todoToQuestBuilder = ImmutableDictionary.CreateBuilder<Guid, Guid>();

            var allQuests = Game.Data.FilterAllAssets(typeof(QuestAsset));
            foreach ((var guid, var asset) in allQuests)
            {
                // The asset's own Guid is the quest id stored as the value.
                var quest = guid;
                foreach (Guid todo in ((QuestAsset)asset).TodoItems)
                {
                    // The indexer overwrites, so a to-do listed by several quests maps to
                    // whichever quest is enumerated last.
                    todoToQuestBuilder[todo] = quest;
                }
            }

            _todoToQuest = todoToQuestBuilder.ToImmutable();
        }
    }
}
