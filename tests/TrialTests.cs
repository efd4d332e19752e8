using System;
using System.IO;
using Microsoft.Xna.Framework.GamerServices;
using Xunit;

namespace CutandRun.Tests
{
    public class TrialTests : IDisposable
    {
        /// <summary>
        /// Turns trial mode back on after each test, since the second test turns it off.
        /// </summary>
        public void Dispose() { Guide.SimulateTrialMode = true; }

        [Fact]
        public void TheTrialOffersBuyGameAndLocksJoiningAndRaceOptions()
        {
            GameDriver game = GameDriver.AtTitle();
            // In the trial, picking this entry prints a refused sign-in and stays on the title
            // screen.
            Assert.Contains("Sign-in: refused", GameDriver.Printed(() => game.Pick(3)));
            Assert.Equal(Game1.GameState.StateTitleScreen, Game1.currentState);

            game.Press(0, GameDriver.Pad.Down);
            game.Pick(1);
            Assert.Equal(Game1.GameState.StatePlayerJoinScreen, Game1.currentState);
            // A second pad pressing A in the trial still leaves one player.
            game.Press(1, GameDriver.Pad.A);
            Assert.Equal(1, game.Field<int>("numPlayer"));

            game.Press(0, GameDriver.Pad.A);
            // These presses would change distance and race type, but the trial keeps 100 and no
            // hurdles.
            game.Press(0, GameDriver.Pad.Down, GameDriver.Pad.Right, GameDriver.Pad.Down, GameDriver.Pad.Right);
            Assert.Equal(100f, Game1.realRaceDist);
            Assert.False(Game1.isHurdleRace);
        }

        [Fact]
        public void TheRecordsAreSavedWhenTheTrialEnds()
        {
            GameDriver game = GameDriver.AtTitle();
            string save = game.SaveFile;
            // With the save gone, only the trial ending can write it again within one frame.
            File.Delete(save);

            Guide.SimulateTrialMode = false;
            game.Frames(1);

            Assert.True(File.Exists(save));
        }
    }
}
