/*
 * Exercises saving and showing world records through the game driver, with each check reading the
 * save file fresh through Saved. A fast race writes the record to disk, and a second driver on the
 * same save folder shows it. The easier difficulty leaves the stored record as it was, and a
 * broken storage path prints an error without stopping the game.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.GamerServices;
using Xunit;

namespace CutandRun.Tests
{
    public class RecordTests : IDisposable
    {
        /// <summary>
        /// xUnit disposes each test's instance after it runs, so trial mode is set back on even
        /// when a test turned it off.
        /// </summary>
        public void Dispose() { Guide.SimulateTrialMode = true; }

        /// <summary>
        /// Deserializes the file on every call, so each assertion sees what is on disk at that
        /// moment.
        /// </summary>
        static Game1.GameData Saved(GameDriver game)
        {
            using (FileStream file = File.OpenRead(game.SaveFile))
            {
                return (Game1.GameData)new XmlSerializer(typeof(Game1.GameData)).Deserialize(file);
            }
        }

        [Fact]
        public void ARecordSetInOneRunIsSavedAndShownOnTheRecordsScreenOfTheNext()
        {
            GameDriver game = GameDriver.AtTitle();
            Assert.Equal("Captain Runnigan", Saved(game).worldRecordName[0]);
            Assert.Equal("E. Knott", Saved(game).worldRecordName[29]);

            game.ToRace();
            game.WaitForGun();
            game.Mash(4, 60 * 40);
            // The finishing arrays share one order, so this index picks Player 1's time text.
            int place = Game1.finishingOrderName.IndexOf("Player 1");
            Assert.Equal(Game1.finishingOrderTimeText[place], Saved(game).worldRecordTimeText[0]);
            Assert.Equal("Player 1", Saved(game).worldRecordName[0]);

            // A new driver on the first run's folder must load the record from disk.
            GameDriver next = GameDriver.AtTitle(game.SaveFolder);
            next.Pick(2);
            Assert.Equal(Game1.GameState.StateWorldRecordScreen, Game1.currentState);
            Assert.Equal(Saved(game).worldRecordTimeText[0], next.Field<Game1.GameData>("gameData").worldRecordTimeText[0]);
        }

        [Fact]
        public void TheEasierDifficultiesKeepNoRecord()
        {
            Guide.SimulateTrialMode = false;
            GameDriver game = GameDriver.AtTitle();
            game.Pick(0);
            game.Press(0, GameDriver.Pad.A, GameDriver.Pad.Up, GameDriver.Pad.Up, GameDriver.Pad.Up);
            game.StickX(0, -1);
            game.Frames(1);
            game.StickX(0, 0);
            // Checks that the stick moved the setting before the menu is left.
            Assert.Equal(197, game.Field<int>("speedInhibitor"));
            game.Press(0, GameDriver.Pad.Down, GameDriver.Pad.Down, GameDriver.Pad.Down);
            game.Press(0, GameDriver.Pad.A, GameDriver.Pad.A);

            game.WaitForGun();
            game.Mash(4, 60 * 40);

            // Player 1 beat ten seconds, yet the stored best is still the starting "0:10.000", so
            // this difficulty wrote nothing.
            Assert.True(Game1.finishingOrderTime[Game1.finishingOrderName.IndexOf("Player 1")] < 10000);
            Assert.Equal("0:10.000", Saved(game).worldRecordTimeText[0]);
        }

        [Fact]
        public void AStorageFailureShowsTheErrorAndTheGameGoesOn()
        {
            GameDriver game = null;
            // The game is created inside the captured call, so its variable is declared outside
            // it.
            string printed = GameDriver.Printed(() =>
            {
                // Path.GetTempFileName creates a file, so the save folder path names a file, not a
                // folder.
                game = GameDriver.AtTitle(Path.GetTempFileName());
                game.Frames(2);
            });

            Assert.Contains("Storage Error", printed);
            game.Pick(2);
            Assert.Equal(Game1.GameState.StateWorldRecordScreen, Game1.currentState);
        }
    }
}
