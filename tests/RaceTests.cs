/*
 * Plays whole races through GameDriver and checks Game1's results, records and private race
 * fields. Finishers come from Game1's static finishing-order lists, which Rows joins name to time
 * text. Trial mode stays on unless a test turns it off; Dispose restores it after every fact.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.GamerServices;
using Xunit;

namespace CutandRun.Tests
{
    public class RaceTests : IDisposable
    {
        public void Dispose() { Guide.SimulateTrialMode = true; }

        /// <summary>
        /// Pairs names and time texts by index, counting by the name list.
        /// </summary>
        static List<string> Rows()
        {
            List<string> rows = new List<string>();
            for (int i = 0; i < Game1.finishingOrderName.Count; i++)
            {
                rows.Add(Game1.finishingOrderName[i] + " " + Game1.finishingOrderTimeText[i]);
            }
            return rows;
        }

        [Fact]
        public void OnePlayerMashingAtAHumanRateRacesThreeComputerRunnersToTheResults()
        {
            GameDriver game = GameDriver.AtTitle();
            game.ToRace();
            game.WaitForGun();
            // One press every 8 frames, A and B in turn; after eight seconds player one should be
            // 1 to 99 metres short.
            game.Mash(8, 60 * 8);
            float[] dist = game.Field<float[]>("dist");
            float metresLeft = (Game1.RaceDist - dist[0]) * 2;
            Assert.True(game.Field<bool>("raceon"));
            Assert.InRange(metresLeft, 1, 99);
            Assert.True(game.Field<float[]>("runspeed")[1] > 1);

            // Eight frames a pass until raceWon.
            while (!game.Field<bool>("raceWon"))
            {
                game.Mash(8, 8);
            }
            game.Mash(8, 120);
            // Two seconds after the win, the timer should read about 2.
            Assert.InRange(game.Field<float>("winMessageTimer"), 2f, 2.2f);
            game.Mash(8, 60 * 30);

            Assert.Equal(Game1.GameState.StateGameOver, Game1.currentState);
            List<string> rows = Rows();
            Assert.Equal(4, rows.Count);
            Assert.Contains("Player 1 0:", rows.Find(row => row.StartsWith("Player 1")));
            // Every row reads 'Player n' and a time under a minute as m:ss.fff.
            Assert.All(rows, row => Assert.Matches(@"^Player \d 0:\d\d\.\d{3}$", row));
            List<float> times = Game1.finishingOrderTime;
            for (int i = 1; i < times.Count; i++)
            {
                Assert.True(times[i - 1] <= times[i]);
            }
            // The first record slot should read 0:10.000 after this race.
            Assert.Equal("0:10.000", game.Field<Game1.GameData>("gameData").worldRecordTimeText[0]);
        }

        [Fact]
        public void RunnersStillOnTheTrackFiveSecondsAfterTheHumansFinishAreDNF()
        {
            Guide.SimulateTrialMode = false;
            GameDriver game = GameDriver.AtTitle();
            game.Pick(0);
            game.Press(1, GameDriver.Pad.A);
            game.Press(0, GameDriver.Pad.A, GameDriver.Pad.A, GameDriver.Pad.A);
            game.WaitForGun();
            // Only pad two mashes, every fourth frame; pad one never runs, so Player 1 ends last
            // as DNF and Player 2 takes record slot 0.
            game.Mash(4, 60 * 60, 1);

            List<string> rows = Rows();
            Assert.Equal(Game1.GameState.StateGameOver, Game1.currentState);
            Assert.Equal("Player 1 DNF", rows[3]);
            Assert.Equal("Player 2", game.Field<Game1.GameData>("gameData").worldRecordName[0]);

            // Both humans finish: the end timer still runs five seconds, once a frame.
            game.Press(0, GameDriver.Pad.Start);
            // Both players are still joined, so ToRace's four A presses lead to the race again.
            game.ToRace();
            game.WaitForGun();
            bool[] raceWin = game.Field<bool[]>("raceWin");
            while (!raceWin[0] || !raceWin[1])
            {
                game.Mash(4, 4, 0, 1);
            }
            // Four seconds is under the five-second end timer; two more pass it.
            game.Frames(60 * 4);
            Assert.Equal(Game1.GameState.StateGamePlaying, Game1.currentState);
            game.Frames(60 * 2);
            Assert.Equal(Game1.GameState.StateGameOver, Game1.currentState);
        }

        [Fact]
        public void AFalseStartFreezesTheCountdownUntilYRestartsIt()
        {
            GameDriver game = GameDriver.AtTitle();
            game.ToRace();
            // Three seconds in, within the countdown, A is a false start.
            game.Frames(60 * 3);
            game.Press(0, GameDriver.Pad.A);
            game.Frames(60 * 6);

            Assert.True(game.Field<bool>("falsestart"));
            Assert.Equal(0f, game.Field<float>("countdown"));
            Assert.False(game.Field<bool>("raceon"));

            // Y clears the false start and the countdown runs from the beginning, seven seconds to
            // the gun.
            game.Press(0, GameDriver.Pad.Y);
            Assert.False(game.Field<bool>("falsestart"));
            game.WaitForGun();
        }

        [Fact]
        public void XInTimeClearsAHurdleRunningIntoOneKnocksItOverAndTheRecordGoesToAHurdleSlot()
        {
            Guide.SimulateTrialMode = false;
            GameDriver game = GameDriver.AtTitle();
            game.Pick(0);
            // Y sends the empty slots to pad one, whose X must still jump only player one.
            game.Press(0, GameDriver.Pad.Y, GameDriver.Pad.A, GameDriver.Pad.Down, GameDriver.Pad.Down, GameDriver.Pad.Right);
            // Right on the hurdle row turned the 100 race into 110; A twice goes through how to
            // play into the race.
            game.Press(0, GameDriver.Pad.Up, GameDriver.Pad.Up, GameDriver.Pad.A, GameDriver.Pad.A);
            Assert.Equal(110f, Game1.realRaceDist);
            game.WaitForGun();
            // X at the gun starts a jump for player one only.
            game.Press(0, GameDriver.Pad.X);
            Assert.Equal(new[] { true, false, false, false }, game.Field<bool[]>("isHurdleJumping"));

            // The arrays are read live, so the loops see each frame's values.
            float[] dist = game.Field<float[]>("dist");
            float[] runspeed = game.Field<float[]>("runspeed");
            // The jump is highest about 18 frames after X, so X goes 18 frames' running before the hurdle.
            while (dist[0] < 5 - 18 * runspeed[0] * 0.03f)
            {
                game.Mash(4, 4);
            }
            // With runspeed 5, this X comes once dist passes 5 − 18 × 5 × 0.03 = 2.3.
            game.Press(0, GameDriver.Pad.X);
            while (dist[0] < 5.2f)
            {
                game.Mash(4, 4);
            }
            Assert.False(game.Field<bool[]>("hurdle1Hit")[0]);

            // No X for the hurdle at 10: running into it must hit it, cut speed below a 1.4th,
            // turn it to negative X rotation and keep the hit cue.
            while (dist[0] < 9.85f)
            {
                game.Mash(4, 4);
            }
            float before = runspeed[0];
            game.Frames(6);

            Assert.True(game.Field<bool[]>("hurdle2Hit")[0]);
            Assert.True(runspeed[0] < before / 1.4f);
            Assert.True(game.Field<ThreeDObject[]>("hurdle2")[0].rotation.X < 0);
            Assert.NotNull(game.Field<Microsoft.Xna.Framework.Audio.Cue>("hurdleHit"));

            // The hurdles from 15 to 50, every 5, are cleared the same way.
            for (int hurdle = 15; hurdle <= 50; hurdle += 5)
            {
                while (dist[0] < hurdle - 18 * runspeed[0] * 0.03f)
                {
                    game.Mash(4, 4);
                }
                game.Press(0, GameDriver.Pad.X);
            }
            // Player 1's time lands in record slot 15 while slot 0 keeps its holder.
            game.Mash(4, 60 * 40);
            Game1.GameData records = game.Field<Game1.GameData>("gameData");
            Assert.Equal("Player 1", records.worldRecordName[15]);
            Assert.Equal("Captain Runnigan", records.worldRecordName[0]);
        }

        [Fact]
        public void StartPausesTheRaceClockAndYWhilePausedRetiresEveryone()
        {
            GameDriver game = GameDriver.AtTitle();
            game.ToRace();
            game.WaitForGun();
            game.Mash(8, 60 * 2);

            // Start pauses: a second of frames leaves the race clock unchanged; Start again sets
            // it moving.
            game.Press(0, GameDriver.Pad.Start);
            float clock = game.Field<float>("totalraceduration");
            game.Frames(60);
            Assert.Equal(clock, game.Field<float>("totalraceduration"));
            game.Press(0, GameDriver.Pad.Start);
            game.Frames(10);
            Assert.True(game.Field<float>("totalraceduration") > clock);

            // Start pauses again and Y then retires all four runners.
            game.Press(0, GameDriver.Pad.Start, GameDriver.Pad.Y);

            Assert.Equal(Game1.GameState.StateGameOver, Game1.currentState);
            Assert.Equal(new[] { "Retired", "Retired", "Retired", "Retired" }, Game1.finishingOrderTimeText);
        }

        [Fact]
        public void StartOnTheResultsGoesToTheTitleAndTheNextRaceStartsClean()
        {
            GameDriver game = GameDriver.AtTitle();
            game.ToRace();
            game.WaitForGun();
            game.Mash(4, 60 * 40);
            Assert.Equal(Game1.GameState.StateGameOver, Game1.currentState);
            game.Frames(30);

            game.Press(0, GameDriver.Pad.Start);
            Assert.Equal(Game1.GameState.StateTitleScreen, Game1.currentState);
            Assert.Empty(Game1.finishingOrderName);

            game.ToRace();
            game.WaitForGun();
            // Just after the next gun every runner is near the start line.
            Assert.All(game.Field<float[]>("dist"), d => Assert.InRange(d, -0.01f, 1f));
            game.Mash(4, 60 * 40);
            // Four rows again, not eight: the earlier results are gone.
            Assert.Equal(4, Rows().Count);
        }
    }
}
