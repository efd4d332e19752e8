// Stand-in for the console's gamer services (Microsoft.Xna.Framework.GamerServices), which
// MonoGame lacks. Sign-in, the marketplace and the avatar renderer are console services and are
// not rebuilt: nobody is signed in, nothing is sold, the game stays a trial and avatars draw
// nothing. The message box and the storage selector complete at once.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Microsoft.Xna.Framework.Storage;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game) : base(game) { }
    }

    public class Gamer
    {
        public static SignedInGamerCollection SignedInGamers { get; } = new SignedInGamerCollection();

        public string Gamertag { get; protected set; }
    }

    public class SignedInGamer : Gamer
    {
        public AvatarDescription Avatar { get; protected set; }
        public bool IsSignedInToLive { get; protected set; }
    }

    /// <summary>Nobody is signed in here, so every pad's profile is null.</summary>
    public class SignedInGamerCollection
    {
        public SignedInGamer this[PlayerIndex index] { get { return null; } }
    }

    public enum MessageBoxIcon { None, Error, Warning, Alert }

    public static class Guide
    {
        /// <summary>The game is unpaid; only a test may set this false.</summary>
        public static bool SimulateTrialMode { get; set; } = true;

        public static bool IsTrialMode { get { return SimulateTrialMode; } }

        /// <summary>No console overlay is ever shown.</summary>
        public static bool IsVisible { get { return false; } }

        public static void ShowMarketplace(PlayerIndex player)
        {
            Console.WriteLine("Marketplace: refused, there is no store here.");
        }

        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
            Console.WriteLine("Sign-in: refused, there is no sign-in service here.");
        }

        public static IAsyncResult BeginShowMessageBox(string title, string text, IEnumerable<string> buttons,
            int focusButton, MessageBoxIcon icon, AsyncCallback callback, object state)
        {
            Console.WriteLine(title + ": " + text);
            return Complete(callback, state);
        }

        public static IAsyncResult BeginShowStorageDeviceSelector(AsyncCallback callback, object state)
        {
            return Complete(callback, state);
        }

        public static StorageDevice EndShowStorageDeviceSelector(IAsyncResult result)
        {
            return new StorageDevice();
        }

        static IAsyncResult Complete(AsyncCallback callback, object state)
        {
            Task result = new Task(delegate { }, state);
            result.RunSynchronously();
            callback(result);
            return result;
        }
    }

    public enum AvatarAnimationPreset { Stand4, Clap, Celebrate }

    public struct AvatarExpression { }

    public class AvatarDescription
    {
        static readonly Random random = new Random();

        public bool IsValid { get; private set; }
        public float Height { get; private set; }

        public static AvatarDescription CreateRandom()
        {
            return new AvatarDescription { IsValid = true, Height = 0.9f + (float)random.NextDouble() * 0.2f };
        }
    }

    public class AvatarRenderer
    {
        public const int BoneCount = 71;

        public AvatarRenderer(AvatarDescription description) { }

        public Matrix World { get; set; }
        public Matrix View { get; set; }
        public Matrix Projection { get; set; }

        /// <summary>The avatar renderer is the console's; the stand-in draws nothing.</summary>
        public void Draw(IList<Matrix> bones, AvatarExpression expression) { }
    }

    public class AvatarAnimation
    {
        public AvatarAnimation(AvatarAnimationPreset preset)
        {
            Matrix[] bones = new Matrix[AvatarRenderer.BoneCount];
            Array.Fill(bones, Matrix.Identity);
            BoneTransforms = new ReadOnlyCollection<Matrix>(bones);
        }

        public ReadOnlyCollection<Matrix> BoneTransforms { get; private set; }

        /// <summary>The preset animations are the console's; the stand-in holds its pose.</summary>
        public void Update(TimeSpan elapsedAnimationTime, bool loop) { }
    }
}
