using Bang.Entities;
using Road.Assets;
using Road.Components;

namespace Road.StateMachines.Skills
{
    public partial class Fishing
    {
        /// <summary>
        /// Takes the fish chosen by ChooseRandomFish out of the pool: a fish that may only be
        /// caught once leaves the candidates when it is caught. Returns the fish's item (null when
        /// none was chosen) and whether it is special.
        /// </summary>
        private (ItemAsset? Fish, bool Special) RemoveCandidateFromPool(bool succeeded)
        {
            if (_chosenIndex < 0 || _chosenIndex >= _cachedCandidates.Count)
            {
                return (null, false);
            }

            (FishingCandidate candidate, int index) = _cachedCandidates[_chosenIndex];
            _chosenIndex = -1;

            if (succeeded && candidate.Once && Entity.TryGetFishingPool() is { } pool && index < pool.Pool.Length)
            {
                Entity.SetFishingPool(pool.RemoveAt(index).Pool);
            }

            return (candidate.Fish.Item.TryAsset, _isSpecial);
        }
    }
}
