using Murder.Diagnostics;
using Murder;
using System.Collections.Immutable;
using System.Runtime.CompilerServices;

namespace Road.Barduc
{
    /// <summary>
    /// Per-player card state for the Barduc minigame. Each array is a buffer: only the first
    /// HandCount, DeckCount or DiscardCount entries are live, and anything past them is stale.
    /// Copies of the struct share the arrays, so use Clone for an independent copy.
    /// </summary>
    public struct BarducPlayerState : IEquatable<BarducPlayerState>
    {
        public BarducTeam Team;
        public int Ruin;
        public int[] Hand;
        public int HandCount;
        public int[] Deck;
        public int DeckCount;
        public int[] Discard;
        public int DiscardCount;

        /// <summary>
        /// Draw top deck card into hand. Returns false if deck empty.
        /// </summary>
        internal bool DrawCard()
        {
            if (DeckCount == 0) return false;
            int card = Deck[0];
            // shift deck left
            for (int i = 0; i < DeckCount - 1; i++)
            {
                Deck[i] = Deck[i + 1];
            }
            DeckCount--;
            AddCardToHand(card);
            return true;
        }

        /// <summary>
        /// Draw a random card from deck into hand. Returns false if deck empty.
        /// </summary>
        internal bool DrawRandomCard()
        {
            if (DeckCount == 0) return false;
            // Pick a random index
            int idx = Game.Random.Next(DeckCount);
            int card = Deck[idx];
            // Remove card by swapping with the last element
            Deck[idx] = Deck[--DeckCount];
            AddCardToHand(card);
            return true;
        }

        /// <summary>Add a card to the hand, growing the array if needed.</summary>
        public void AddCardToHand(int cardId)
        {
            // Grows by four slots at a time. Cards in hand are always kept.
            if (HandCount >= Hand.Length)
            {
                var newHand = new int[Hand.Length + 4];
                Array.Copy(Hand, newHand, HandCount);
                Hand = newHand;
            }
            Hand[HandCount++] = cardId;
        }

        /// <summary>Move a card from the hand into the discard pile.</summary>
        public void DiscardCard(int cardId)
        {
            for (int i = 0; i < HandCount; i++)
            {
                if (Hand[i] == cardId)
                {
                    // Swap-remove: the last hand card takes the freed slot, so the hand's order
                    // changes. Only the first match is removed when a card id appears twice.
                    Hand[i] = Hand[--HandCount];
                    EnsureDiscardCapacity();
                    Discard[DiscardCount++] = cardId;
                    return;
                }
            }

            // An id not in the hand leaves every count unchanged and only logs.
            GameLogger.Error(
                $"Card {cardId} not found in hand " +
                $"(count={HandCount}, hand=[{string.Join(",", Hand[..HandCount])}])");
        }

        /// <summary>Move the hand into the discard pile, keeping the given cards in hand.</summary>
        public void DiscardHand(in HashSet<int> disposableCards)
        {
            // Despite the parameter name, cards in the set stay in hand, compacted to the front in
            // their old order. A null set discards every card.
            int lastId = 0;
            for (int i = 0; i < HandCount; i++)
            {
                if (disposableCards != null && disposableCards.Contains(Hand[i]))
                {
                    Hand[lastId++] = Hand[i];
                    continue;
                }
                EnsureDiscardCapacity();
                Discard[DiscardCount++] = Hand[i];
            }
            HandCount = lastId;
        }

        /// <summary>
        /// Ensure the discard pile has enough capacity.
        /// </summary>
        void EnsureDiscardCapacity()
        {
            // Copying the full length is fine here because the discard pile is full whenever it
            // grows.
            if (DiscardCount >= Discard.Length)
            {
                var newDiscard = new int[Discard.Length + 4];
                Array.Copy(Discard, newDiscard, Discard.Length);
                Discard = newDiscard;
            }
        }

        /// <summary>
        /// Append the discard pile to the end of the deck.
        /// ** This function does not shuffle the discard pile **
        /// </summary>
        internal void ShuffleDiscardIntoDeck()
        {
            // Grows to the exact total plus four spare slots. For example, 3 deck cards and 5
            // discards with a capacity of 6 gives a new array of 12.
            int required = DeckCount + DiscardCount;
            if (required > Deck.Length)
            {
                var newDeck = new int[required + 4];
                Array.Copy(Deck, newDeck, DeckCount);
                Deck = newDeck;
            }
            for (int i = 0; i < DiscardCount; i++)
            {
                Deck[DeckCount++] = Discard[i];
            }
            // The discard array is not cleared; its old values are just no longer live.
            DiscardCount = 0;
        }

        /// <summary>
        /// Shuffle the deck using given seed (deterministic).
        /// </summary>
        internal void ShuffleDiscard(int seed)
        {
            // Fisher-Yates with a xorshift generator for determinism
            uint rng = (uint)(seed == 0 ? -1 : seed);

            // Shuffles only the live deck, not the discard pile. The same seed and the same deck
            // always give the same order. Seed zero is mapped to all bits set, because xorshift
            // from zero stays zero forever.
            for (int i = DeckCount - 1; i > 0; i--)
            {
                rng ^= rng << 13;
                rng ^= rng >> 17;
                rng ^= rng << 5;
                // j falls in 0..i. The slight modulo bias is accepted.
                int j = (int)(rng % (uint)(i + 1));
                ref int left = ref Deck[i];
                ref int right = ref Deck[j];
                int tmp = Deck[j];
                right = Deck[i];
                left = tmp;
            }
        }

        /// <summary>
        /// Deep-copies the arrays so simulated moves can't change the live state.
        /// </summary>
        internal BarducPlayerState Clone() => new()
        {
            Team = Team,
            Ruin = Ruin,
            Hand = (int[])Hand.Clone(),
            HandCount = HandCount,
            Deck = (int[])Deck.Clone(),
            DeckCount = DeckCount,
            Discard = (int[])Discard.Clone(),
            DiscardCount = DiscardCount,
        };

        /// <summary>
        /// Compares only live entries, so spare capacity and stale values beyond the counts don't
        /// affect equality.
        /// </summary>
        public bool Equals(BarducPlayerState other)
        {
            if (Team != other.Team) return false;
            if (Ruin != other.Ruin)
                return false;
            if (HandCount != other.HandCount) return false;
            if (DeckCount != other.DeckCount) return false;
            if (DiscardCount != other.DiscardCount) return false;
            for (int i = 0; i < HandCount; i++)
            {
                if (Hand[i] != other.Hand[i]) return false;
            }
            for (int i = 0; i < DeckCount; i++)
            {
                if (Deck[i] != other.Deck[i]) return false;
            }
            for (int i = 0; i < DiscardCount; i++)
            {
                if (Discard[i] != other.Discard[i]) return false;
            }
            return true;
        }
    }
}
