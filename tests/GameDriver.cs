using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CutandRun.Tests
{
    /// <summary>
    /// Game1 as Program starts it, driven frame by frame at its fixed 1/60 s step with four
    /// virtual SDL pads, so that a test plays it as people with pads would. Each driver is a new
    /// start: the statics that outlive an instance are set back to their first values.
    /// </summary>
    public class GameDriver : Game1
    {
        public enum Pad { A = 0, B = 1, X = 2, Y = 3, Back = 4, Start = 6, Up = 11, Down = 12, Left = 13, Right = 14 }


        static readonly IntPtr sdl = (IntPtr)typeof(Game).Assembly.GetType("Sdl")
            .GetField("NativeLibrary", BindingFlags.Public | BindingFlags.Static).GetValue(null);
        static IntPtr[] pads;
        // Every start stays referenced: a finalised window takes its X connection down with it.
        static readonly System.Collections.Generic.List<GameDriver> started = new System.Collections.Generic.List<GameDriver>();

        TimeSpan total;
        public bool ExitRequested;

        /// <summary>The user's data folder, where the save lands: a new empty one unless given.</summary>
        public readonly string SaveFolder;

        /// <summary>The save file in SaveFolder.</summary>
        public string SaveFile { get { return Path.Combine(SaveFolder, "Cut and Run GameSave", "save0001.sav"); } }

        public unsafe GameDriver(string saveFolder = null)
        {
            SaveFolder = saveFolder ?? Directory.CreateTempSubdirectory("cutandrun-").FullName;
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", SaveFolder);
            if (pads == null)
            {
                // SDL starts in Game1's constructor; the pads take PlayerIndex One to Four in this order.
                pads = new IntPtr[4];
                for (int i = 0; i < 4; i++)
                {
                    int index = ((delegate* unmanaged<int, int, int, int, int>)Fn("SDL_JoystickAttachVirtual"))(1, 6, 15, 0);
                    pads[i] = ((delegate* unmanaged<int, IntPtr>)Fn("SDL_JoystickOpen"))(index);
                }
            }
            currentState = GameState.StatePressStartScreen;
            realRaceDist = 100f;
            isHurdleRace = false;
            StorageDevice = null;
            for (int i = 0; i < 4; i++)
            {
                LogicalGamer.SetPlayerIndex((LogicalGamerIndex)i, (PlayerIndex)i);
            }
            started.Add(this);
            RunOneFrame();
        }

        /// <summary>A new start that has pressed Start on a pad, pad one unless given, and shows the title.</summary>
        public static GameDriver AtTitle(string saveFolder = null, int pad = 0)
        {
            GameDriver game = new GameDriver(saveFolder);
            game.Frames(70);
            game.Press(pad, Pad.Start);
            return game;
        }

        static IntPtr Fn(string name) { return NativeLibrary.GetExport(sdl, name); }

        public unsafe void Set(int pad, Pad button, bool down)
        {
            ((delegate* unmanaged<IntPtr, int, byte, int>)Fn("SDL_JoystickSetVirtualButton"))(pads[pad], (int)button, (byte)(down ? 1 : 0));
            ((delegate* unmanaged<void>)Fn("SDL_JoystickUpdate"))();
        }

        /// <summary>The left stick's X, from -1 (left) to 1 (right).</summary>
        public unsafe void StickX(int pad, float value)
        {
            ((delegate* unmanaged<IntPtr, int, short, int>)Fn("SDL_JoystickSetVirtualAxis"))(pads[pad], 0, (short)Math.Clamp(value * 32768, -32768, 32767));
            ((delegate* unmanaged<void>)Fn("SDL_JoystickUpdate"))();
        }

        public void Frames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                total += TargetElapsedTime;
                GameTime gameTime = new GameTime(total, TargetElapsedTime);
                Update(gameTime);
                Draw(gameTime);
            }
        }

        /// <summary>Presses and releases each button in turn, a frame each way.</summary>
        public void Press(int pad, params Pad[] buttons)
        {
            foreach (Pad button in buttons)
            {
                Set(pad, button, true);
                Frames(1);
                Set(pad, button, false);
                Frames(1);
            }
        }

        /// <summary>Moves a menu's highlight down a number of times, then presses A.</summary>
        public void Pick(int downs)
        {
            for (int i = 0; i < downs; i++)
            {
                Press(0, Pad.Down);
            }
            Press(0, Pad.A);
        }

        /// <summary>Title to the race: Events, the join screen and race options, then how to play.</summary>
        public void ToRace()
        {
            Press(0, Pad.A, Pad.A, Pad.A, Pad.A);
            Assert.Equal(GameState.StateGamePlaying, currentState);
        }

        /// <summary>Waits through the two seconds before the countdown and its five to the gun.</summary>
        public void WaitForGun()
        {
            Frames(60 * 7 + 2);
            Assert.True(Field<bool>("raceon"));
        }

        /// <summary>The pads (pad one if none is given) press A or B, alternately, every 'every'
        /// frames, while the race runs or for at most 'frames' frames.</summary>
        public void Mash(int every, int frames, params int[] pads)
        {
            pads = pads.Length == 0 ? new[] { 0 } : pads;
            for (int i = 0; i < frames && currentState == GameState.StateGamePlaying; i++)
            {
                Pad button = (i / every) % 2 == 0 ? Pad.A : Pad.B;
                foreach (int pad in pads)
                {
                    Set(pad, button, i % every == 0);
                }
                Frames(1);
            }
            foreach (int pad in pads)
            {
                Set(pad, Pad.A, false);
                Set(pad, Pad.B, false);
            }
        }

        /// <summary>What the game and its stand-ins print to the console while the action runs.</summary>
        public static string Printed(Action action)
        {
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(console);
            }
            return output.ToString();
        }

        public T Field<T>(string name)
        {
            return (T)typeof(Game1).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(this);
        }

        public float CategoryVolume(string name)
        {
            object category = Field<AudioEngine>("audioEngine").GetCategory(name);
            return ((float[])category.GetType().GetField("_volume", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(category))[0];
        }

        protected override void OnExiting(object sender, ExitingEventArgs args)
        {
            ExitRequested = true;
            args.Cancel = true;
        }
    }
}
