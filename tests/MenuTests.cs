/*
 * Plays the menus by virtual pad through GameDriver and checks Game1's state, statics and private
 * fields after each step. xUnit makes a new instance per fact, so the constructor clears the
 * static trial flag before each test and Dispose restores it for later tests.
 */
using System;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace CutandRun.Tests
{
    /// <summary>The menus of the full game: the test's own call takes it out of trial mode.</summary>
    public class MenuTests : IDisposable
    {
        public MenuTests() { Guide.SimulateTrialMode = false; }

        public void Dispose() { Guide.SimulateTrialMode = true; }

        [Fact]
        public void TitleMenuPicksEachScreenAndExitEndsTheGame()
        {
            GameDriver game = GameDriver.AtTitle();

            // Title items run Events, Options, Records, Exit at indexes 0 to 3; one Down then A
            // opens options.
            game.Pick(1);
            Assert.Equal(Game1.GameState.StateOptionScreen, Game1.currentState);
            game.Press(0, GameDriver.Pad.B);
            // The highlight stays on Options after B, so one Down reaches Records.
            game.Pick(1);
            Assert.Equal(Game1.GameState.StateWorldRecordScreen, Game1.currentState);
            game.Press(0, GameDriver.Pad.B);
            Assert.Equal(Game1.GameState.StateTitleScreen, Game1.currentState);

            game.Pick(1);
            // Frames calls Update and Draw directly; Tick runs MonoGame's own loop step so the
            // exit reaches OnExiting, which cancels it and lets the game go on.
            game.Tick();
            Assert.True(game.ExitRequested);

            // Down from Exit wraps, (3 + 1) % 4 = 0, to Events.
            game.Pick(1);
            Assert.Equal(Game1.GameState.StatePlayerJoinScreen, Game1.currentState);
        }

        [Fact]
        public void OptionsSlidersSetTheCategoryVolumesAndCreditsComeBack()
        {
            GameDriver game = GameDriver.AtTitle();
            game.Pick(1);

            // Half a second left on the first slider, Default, should leave 0.7.
            game.StickX(0, -1);
            game.Frames(30);
            game.StickX(0, 0);
            // On the Music slider, two and a half seconds left reach 0 and stay there.
            game.Press(0, GameDriver.Pad.Down);
            game.StickX(0, -1);
            game.Frames(150);
            game.StickX(0, 0);
            game.Frames(1);

            // Each volume is checked in Game1 and in the audio engine's category, so a change must
            // reach both.
            Assert.Equal(0.7f, game.Field<float>("volumeDefault"), 3);
            Assert.Equal(0.7f, game.CategoryVolume("Default"), 3);
            Assert.Equal(0f, game.Field<float>("volumeMusic"));
            Assert.Equal(0f, game.CategoryVolume("Music"));

            // From Music, index 1, Down reaches Credits; after B the highlight stays, and the next
            // item returns to the title.
            game.Pick(1);
            Assert.Equal(Game1.GameState.StateCreditsScreen, Game1.currentState);
            game.Press(0, GameDriver.Pad.B);
            Assert.Equal(Game1.GameState.StateOptionScreen, Game1.currentState);
            game.Pick(1);
            Assert.Equal(Game1.GameState.StateTitleScreen, Game1.currentState);
        }

        [Fact]
        public void RecordsScreenListsThirtyRecordsAndBGoesBackEvenAMinuteIn()
        {
            GameDriver game = GameDriver.AtTitle();
            game.Pick(2);

            Assert.Equal(Game1.GameState.StateWorldRecordScreen, Game1.currentState);
            Game1.GameData records = game.Field<Game1.GameData>("gameData");
            Assert.Equal(30, records.worldRecordName.Length);
            Assert.Equal("Captain Runnigan", records.worldRecordName[0]);
            Assert.Equal("3:45.000", records.worldRecordTimeText[29]);
            // Almost a minute on the screen, and B still goes back.
            game.Frames(60 * 59);
            game.Press(0, GameDriver.Pad.B);
            Assert.Equal(Game1.GameState.StateTitleScreen, Game1.currentState);
        }

        [Fact]
        public void PadsJoinInOrderAndYResetsTheSlots()
        {
            GameDriver game = GameDriver.AtTitle();
            game.Pick(0);

            // Pad four's second A adds no one: pads one, two and four make 3, and pad four holds
            // logical slot three.
            game.Press(1, GameDriver.Pad.A);
            game.Press(3, GameDriver.Pad.A, GameDriver.Pad.A);
            Assert.Equal(3, game.Field<int>("numPlayer"));
            Assert.Equal(Microsoft.Xna.Framework.PlayerIndex.Four, Game1.LogicalGamer.GetPlayerIndex(Game1.LogicalGamerIndex.Three));

            // The array is kept, so reading it after X on pad four and Back on pad one shows new
            // renderers in slots three and one.
            AvatarRenderer[] renderers = game.Field<AvatarRenderer[]>("avatarRenderer");
            AvatarRenderer third = renderers[2];
            AvatarRenderer first = renderers[0];
            game.Press(3, GameDriver.Pad.X);
            game.Press(0, GameDriver.Pad.Back);
            Assert.NotSame(third, renderers[2]);
            Assert.NotSame(first, renderers[0]);

            // Y leaves one player and slot two logged out.
            game.Press(0, GameDriver.Pad.Y);
            Assert.Equal(1, game.Field<int>("numPlayer"));
            Assert.False(game.Field<bool[]>("playerLoggedIn")[1]);
            game.Press(0, GameDriver.Pad.B);
            Assert.Equal(Game1.GameState.StateTitleScreen, Game1.currentState);
            // The title highlight is still at index 0.
            game.Pick(0);
            game.Press(0, GameDriver.Pad.A);
            Assert.Equal(Game1.GameState.StateRaceOptionScreen, Game1.currentState);

            // Player one on pad three: the last pad to join is pad one, which is the one pressing A.
            game = GameDriver.AtTitle(pad: 2);
            game.Press(2, GameDriver.Pad.A);
            game.Press(3, GameDriver.Pad.A);
            game.Press(1, GameDriver.Pad.A);
            game.Press(0, GameDriver.Pad.A);
            Assert.Equal(4, game.Field<int>("numPlayer"));
            Assert.Equal(Microsoft.Xna.Framework.PlayerIndex.One, Game1.LogicalGamer.GetPlayerIndex(Game1.LogicalGamerIndex.Four));
        }

        [Fact]
        public void RaceOptionsStepTheDistanceAndKeepAISkillCoupledToDifficulty()
        {
            GameDriver game = GameDriver.AtTitle();
            game.Pick(0);
            game.Press(0, GameDriver.Pad.A);

            // Left from 100 wraps to 1500; two Rights wrap through 100 to 200.
            game.Press(0, GameDriver.Pad.Down, GameDriver.Pad.Left);
            Assert.Equal(1500f, Game1.realRaceDist);
            game.Press(0, GameDriver.Pad.Right, GameDriver.Pad.Right);
            Assert.Equal(200f, Game1.realRaceDist);

            // Turning hurdles on moves 200 to 210.
            game.Press(0, GameDriver.Pad.Down, GameDriver.Pad.Right);
            Assert.True(Game1.isHurdleRace);
            Assert.Equal(210f, Game1.realRaceDist);

            // Half a second left on this slider sets speedInhibitor to 255 and diff to 94
            // together.
            game.Press(0, GameDriver.Pad.Down);
            game.StickX(0, -1);
            game.Frames(30);
            game.StickX(0, 0);
            Assert.Equal(255, game.Field<int>("speedInhibitor"));
            Assert.Equal(94, game.Field<int>("diff"));

            // The stick on the row below leaves diff at 94.
            game.Press(0, GameDriver.Pad.Down);
            game.StickX(0, 1);
            game.Frames(20);
            game.StickX(0, 0);
            Assert.Equal(94, game.Field<int>("diff"));

            // The first B returns to race options, the second to the join screen.
            game.Press(0, GameDriver.Pad.A);
            Assert.Equal(Game1.GameState.StateHowToPlayScreen, Game1.currentState);
            game.Press(0, GameDriver.Pad.B, GameDriver.Pad.B);
            Assert.Equal(Game1.GameState.StatePlayerJoinScreen, Game1.currentState);
        }

        [Fact]
        public void HowToPlayStartsTheRaceWithTheStadiumNoise()
        {
            GameDriver game = GameDriver.AtTitle();
            game.Pick(0);
            game.Press(0, GameDriver.Pad.A, GameDriver.Pad.A, GameDriver.Pad.B);
            Assert.Equal(Game1.GameState.StateRaceOptionScreen, Game1.currentState);

            // A twice leads through how to play into the race.
            game.Press(0, GameDriver.Pad.A, GameDriver.Pad.A);

            Assert.Equal(Game1.GameState.StateGamePlaying, Game1.currentState);
            Assert.True(game.Field<Microsoft.Xna.Framework.Audio.Cue>("stadiumNoise").IsPlaying);
            Assert.False(game.Field<Microsoft.Xna.Framework.Audio.Cue>("introMusic").IsPlaying);
        }
    }
}
