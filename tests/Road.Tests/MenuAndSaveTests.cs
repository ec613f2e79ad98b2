using Bang;
using Bang.Entities;
using Murder;
using Murder.Services;
using Murder.Utilities;
using Road.Assets;
using Road.Services;
using Xunit;

namespace Road.Tests;

[Collection("Game")]
public class MenuAndSaveTests
{
    [Fact]
    public void NewGameOpensTheApartmentWhereThePlayerWalksWithTheMovementKeys()
    {
        Play.Run(Play.NewGame + "hold D 30\nhold S 20\n");

        World world = Game.Instance.ActiveScene!.World!;
        Assert.Equal(LibraryServices.GetRoadLibrary().ApartmentWorld, world.Guid());
        System.Numerics.Vector2 position = world.GetUniqueEntityPlayer().GetGlobalPosition();
        Assert.True(position.X > 20 && position.Y > 10, $"player at {position}");
    }
}
