using Bang;
using Bang.Entities;
using Murder;
using Road.Components.Interactions;
using Road.Services;
using Xunit;
using Xunit.Abstractions;

namespace Road.Tests;

[Collection("Game")]
public class CombatTests
{
    private readonly ITestOutputHelper _out;
    public CombatTests(ITestOutputHelper o) { _out = o; }

    [Fact]
    public void TheSwordKillsTheEnemyFarEast()
    {
        string printed = Play.Run(Play.NewGame + "/sword\nhold D 980\nwait 150\n" + string.Concat(Enumerable.Repeat("J\nwait 50\n", 8)));
        _out.WriteLine(string.Join("\n", printed.Split('\n').Where(l => !l.StartsWith("[fmod]") && l != "[screen]").TakeLast(80)));

        World world = Game.Instance.ActiveScene!.World!;
        Assert.Empty(world.GetEntitiesWith(typeof(IsEnemyComponent)));
    }
}
