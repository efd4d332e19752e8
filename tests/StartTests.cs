/*
 * Checks that pressing Start on the third pad makes it logical player one, that the title screen
 * opens, that the intro music plays and that a save file is written.
 */
using System.IO;
using Microsoft.Xna.Framework.Audio;
using Xunit;

namespace CutandRun.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartOnAnyPadMakesItPlayerOneAndOpensTheTitle()
        {
            GameDriver game = new GameDriver();
            game.Frames(30);
            game.Press(2, GameDriver.Pad.Start);
            Assert.Equal(Game1.GameState.StatePressStartScreen, Game1.currentState);

            game.Frames(40);
            game.Press(2, GameDriver.Pad.Start);

            Assert.Equal(Game1.GameState.StateTitleScreen, Game1.currentState);
            Assert.Equal(Microsoft.Xna.Framework.PlayerIndex.Three, Game1.LogicalGamer.GetPlayerIndex(Game1.LogicalGamerIndex.One));
            Assert.True(game.Field<Cue>("introMusic").IsPlaying);
            Assert.True(File.Exists(game.SaveFile));
        }
    }
}
