using Xunit;

namespace CutandRun.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartOnAPadOpensTheTitle()
        {
            GameDriver game = new GameDriver();
            game.Frames(30);
            Assert.Equal(Game1.GameState.StatePressStartScreen, Game1.currentState);
            game.Settle();
            game.Press(0, GameDriver.Pad.Start);
            Assert.Equal(Game1.GameState.StateTitleScreen, Game1.currentState);
            Game1.currentState = Game1.GameState.StatePressStartScreen;
            GameDriver second = new GameDriver();
            second.Settle();
            second.Press(0, GameDriver.Pad.Start);
            Assert.Equal(Game1.GameState.StateTitleScreen, Game1.currentState);
        }
    }
}
