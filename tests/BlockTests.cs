using Xunit;

public class BlockTests
{
    [Fact]
    public void TapPlacesTheHeldBlockFacingThePlayer()
    {
        using (Game game = new Game())
        {
            game.LookDown();
            game.Tap();

            Assert.Equal("1 1", game.Voxel(8, 14, 10));
        }
    }
}
