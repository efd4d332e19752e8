using System;
using System.Reflection;
using System.Runtime.InteropServices;
using CutandRun;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace CutandRun.Tests
{
    /// <summary>
    /// Game1 as Program starts it, driven frame by frame at 1/60 s with four virtual SDL pads, so a
    /// test plays it as people with pads would.
    /// </summary>
    public class GameDriver : Game1
    {
        public enum Pad { A = 0, B = 1, X = 2, Y = 3, Back = 4, Start = 6, Up = 11, Down = 12, Left = 13, Right = 14 }

        static readonly IntPtr sdl = (IntPtr)typeof(Game).Assembly.GetType("Sdl")
            .GetField("NativeLibrary", BindingFlags.Public | BindingFlags.Static).GetValue(null);
        static IntPtr[] pads;

        TimeSpan total;
        public bool ExitRequested;

        public unsafe GameDriver()
        {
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
            RunOneFrame();
        }

        static IntPtr Fn(string name) { return NativeLibrary.GetExport(sdl, name); }

        public unsafe void Set(int pad, Pad button, bool down)
        {
            ((delegate* unmanaged<IntPtr, int, byte, int>)Fn("SDL_JoystickSetVirtualButton"))(pads[pad], (int)button, (byte)(down ? 1 : 0));
            ((delegate* unmanaged<void>)Fn("SDL_JoystickUpdate"))();
        }

        /// <summary>Axis 0 is the left stick's X, 1 its Y (down is positive in SDL).</summary>
        public unsafe void Stick(int pad, int axis, float value)
        {
            ((delegate* unmanaged<IntPtr, int, short, int>)Fn("SDL_JoystickSetVirtualAxis"))(pads[pad], axis, (short)(value * 32767));
            ((delegate* unmanaged<void>)Fn("SDL_JoystickUpdate"))();
        }

        public void Frames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                TimeSpan step = TimeSpan.FromTicks(TimeSpan.TicksPerSecond / 60);
                total += step;
                GameTime gameTime = new GameTime(total, step);
                Update(gameTime);
                Draw(gameTime);
            }
        }

        /// <summary>Presses and releases a button, a frame each way.</summary>
        public void Press(int pad, Pad button)
        {
            Set(pad, button, true);
            Frames(1);
            Set(pad, button, false);
            Frames(1);
        }

        /// <summary>Waits out the screens' first second, which ignores some presses.</summary>
        public void Settle()
        {
            while (total.Seconds <= 1)
            {
                Frames(1);
            }
        }

        public T Field<T>(string name)
        {
            return (T)typeof(Game1).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(this);
        }

        protected override void OnExiting(object sender, ExitingEventArgs args)
        {
            ExitRequested = true;
            args.Cancel = true;
        }
    }
}
