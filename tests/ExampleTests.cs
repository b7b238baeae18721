/*
 * Plays the example level to its end with a no-op callback and checks that both enemies are dead,
 * the mission finished with a letter rank, the door reached y 6 and no exceptions were counted.
 */
using Xunit;

public class ExampleTests : SceneTest
{
    [Fact]
    public void TheExampleLevelIsPlayedToItsFinish()
    {
        Program.Level level = Program.Level.Build();
        level.Play(_ => { });
        Assert.All(level.enemies, e => Assert.False(e.body.isAlive));
        Assert.Equal("Enemies: 0/2", level.mission.killsText.text);
        Assert.True(level.mission.finished);
        Assert.Contains(level.mission.finalRankText.text, new[] { "D", "C", "B", "A", "S", "U", "X" });
        Assert.Equal(6, level.door.transform.position.y, 2);
        Assert.Equal(0, level.exceptions);
    }
}
