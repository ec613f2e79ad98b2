using Bang.Entities;
using Murder;
using Bang;
using Murder.Services;

namespace Road.Services;

/// <summary>
/// Gameplay state that screens take over while they are open.
/// </summary>
public static class GameplayStateServices
{
    /// <summary>
    /// Keeps the player of the running world from acting on gameplay input until the returned handle
    /// is disposed.
    /// </summary>
    public static IDisposable MuteInput() => new MutedInput(Game.Instance.ActiveScene?.World?.TryGetUniqueEntityPlayer());

    private sealed class MutedInput : IDisposable
    {
        private readonly Entity? _player;

        public MutedInput(Entity? player)
        {
            _player = player;
            _player?.AddDisableAgent();
        }

        public void Dispose()
        {
            if (_player is not null && !_player.IsDestroyed)
            {
                _player.RemoveDisableAgent();
            }
        }
    }
}
