/*
 * Runs a tap-to-sprint running and hurdles game on the XNA framework. Game1 acts as one state
 * machine: Update switches on the static currentState to handle the menus, player joining, race
 * options, the race itself and the results, and Draw switches on the same value to render the
 * matching screen. Per-runner state lives in parallel four-slot arrays indexed by logical player
 * slot. Slots below numPlayer are humans reading pads through LogicalGamer, and the rest are
 * driven by an AI tap meter. World records live in GameData; they are loaded when the press-start
 * screen is left and saved when a race ends, and both moments are detected by comparing the
 * current state with previousGameState.
 */
#region Using Statements
using System;
using System.IO;
using System.Xml.Serialization;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

using CustomAvatarAnimation;
#endregion

namespace CutandRun
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Created in the constructor, which also asks for a 1280x720 back buffer. Every hard-coded
        /// pixel coordinate in Update and Draw assumes that size.
        /// </summary>
        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;

        /// <summary>
        /// Holds one hurdle model per lane for the first hurdle of each pair, so hurdle1[i] can
        /// only be knocked by runner i. hurdle2 holds the second hurdle of each pair, drawn one
        /// hurdleSpacing further down the track, with the same per-lane indexing.
        /// </summary>
        ThreeDObject[] hurdle1;
        ThreeDObject[] hurdle2;

        #region GameStates
        /// <summary>
        /// Each value has its own case in both Update and Draw. A new state needs a case in both
        /// switches; otherwise it gets no input handling and Draw only clears the screen and
        /// finishes the frame.
        /// </summary>
        public enum GameState
        {
            StateTitleScreen,
            StateGamePlaying,
            StateGameOver,
            StateOptionScreen,
            StateRaceOptionScreen,
            StatePlayerJoinScreen,
            StatePressStartScreen,
            StateHowToPlayScreen,
            StateWorldRecordScreen,
            StateCreditsScreen,
        }
        /// <summary>
        /// The game starts on the press-start screen, where the pad that presses Start becomes
        /// logical slot One. The field is static, so any code holding the type can read or change
        /// the screen.
        /// </summary>
        public static GameState currentState = GameState.StatePressStartScreen;

        #endregion

        #region Saving and Loading

        /// <summary>
        /// Holds the world-record table that is written to and read from storage with
        /// XmlSerializer. Each of the three parallel arrays has 30 entries. Indices 0 to 14 are
        /// flat races of 100 to 1500 m (index = metres / 100 - 1), and 15 to 29 are hurdle races of
        /// 110 to 1510 m (index = (metres - 10) / 100 + 14).
        /// </summary>
        public class GameData
        {
            /// <summary>
            /// Times are in milliseconds because they are compared directly with totalraceduration.
            /// The default 100 m entry of 10000 is therefore ten seconds, matching its text
            /// "0:10.000".
            /// </summary>
            public float[] worldRecordTime = new float[15*2];
            public string[] worldRecordTimeText = new string[15*2];
            public string[] worldRecordName = new string[15*2];

            /// <summary>
            /// XmlSerializer needs a public parameterless constructor to rebuild this type when
            /// LoadGame deserializes the save file.
            /// </summary>
            public GameData() { }
        }

        /// <summary>
        /// Seeded with default records in the constructor so the table is usable before any load.
        /// LoadGame replaces the whole object when a save file exists.
        /// </summary>
        GameData gameData = new GameData();

        #endregion

        #region Custom Avatar Animation Variables
        public enum AnimationType
        {
            Walk,
        }
        #endregion

        #region Main Menu Variables

        /// <summary>
        /// mainMenu is drawn and driven outside trial mode, and mainMenuTrial, which adds a
        /// purchase item, inside it. Update acts on items by index, so reordering or inserting
        /// items means changing the index checks in the title-screen case.
        /// </summary>
        menu mainMenu;
        menu mainMenuTrial;
        menu optionMenu;
        menu raceOptionMenu;

        /// <summary>
        /// Each menu's first item sits at its X/Y, and every later item is one spacing lower. For
        /// example, the fourth main menu item lands at 323 + 40 * 3 = 443.
        /// </summary>
        int mainMenuX = 310;
        int mainMenuY = 323;
        int mainMenuSpace = 40;

        int optionMenuX = 310;
        int optionMenuY = 330;
        int optionMenuSpace = 40;

        int raceOptionMenuX = 310;
        int raceOptionMenuY = 290;
        int raceOptionMenuSpace = 45;

        #endregion

        #region Avatar Variables

        const int numAvatarRand = 3;

        /// <summary>
        /// Per-slot avatar data. A renderer is built from a description, so every place that
        /// changes avatarDescription[i] also builds a new avatarRenderer[i] right after.
        /// </summary>
        AvatarDescription[] avatarDescription = new AvatarDescription[4];
        AvatarRenderer[] avatarRenderer = new AvatarRenderer[4];
        /// <summary>
        /// Renderers listed in finishing order. Entries are added at the same moments as
        /// finishingOrderName, so the results screen can pair the name in each row with the avatar
        /// on the matching podium spot.
        /// </summary>
        List<AvatarRenderer> avatarRendererPodium = new List<AvatarRenderer>();

        /// <summary>
        /// There is one run player per runner, so each can advance at a rate set by its own
        /// runspeed. The pose players are indexed by pose kind rather than by runner.
        /// </summary>
        CustomAvatarAnimationPlayer[] customAnimationsRun = new CustomAvatarAnimationPlayer[4];
        CustomAvatarAnimationPlayer[] customAnimationsPose = new CustomAvatarAnimationPlayer[4];
        AvatarExpression customExpression = new AvatarExpression();
        /// <summary>
        /// Bones handed to each runner's renderer during the race, chosen every Update: the shared
        /// crouch pose before the pistol, and each runner's own run animation after it.
        /// </summary>
        IList<Matrix>[] currentBoneTransforms = new IList<Matrix>[5];
        AvatarAnimation avatarClap;
        AvatarAnimation avatarCelebrate;
        AvatarAnimation avatarStand;

        float[] startCrouchDuration = new float[4];

        #endregion

        #region Texture Variables
        Texture2D stadiumbg;

        /// <summary>
        /// Full-screen rectangle taken from the viewport once in LoadContent. It is the destination
        /// for every full-screen background and overlay.
        /// </summary>
        Rectangle viewportRect;
        Texture2D sprinttrack;

        Texture2D startmark;
        Texture2D startset;
        Texture2D startgo;
        Texture2D startfalse;

        Texture2D debuggrid;
        Texture2D creditsScreen;
        Texture2D titlescreen;
        Texture2D gameoverscreen;
        Texture2D raceoptionscreen;
        Texture2D raceoptiontrial;
        Texture2D raceoptionwr;
        Texture2D raceoptionslider;
        Texture2D playerselectscreen;
        Texture2D playerselectbg;
        Texture2D howtoplayscreen;
        Texture2D pressStartScreen1;
        Texture2D pressStartScreen2;
        Texture2D worldRecordScreen;

        Texture2D hudSpeedo;
        Texture2D hudSpeedoHighlight;

        Texture2D playerJoinPrompt;
        Texture2D playerJoinRace;
        Texture2D playerJoinRandom;

        #endregion

        #region Sprite Variables

        GameObject runner;
        GameObject runner2;
        GameObject runner3;
        GameObject runner4;

        /// <summary>
        /// Three 1280-pixel-wide background tiles laid end to end. Update moves a tile that has
        /// scrolled fully off the left edge back to the right of the others, so the three together
        /// scroll without a gap.
        /// </summary>
        GameObject mBackgroundOne;
        GameObject mBackgroundTwo;
        GameObject mBackgroundThree;

        /// <summary>
        /// Finish-line sprite. It starts right of the screen at x 1480 and only moves during the
        /// last 3.6 internal units of the leader's race.
        /// </summary>
        GameObject sprintfinish;

        /// <summary>
        /// Rebuilt every frame from the tile positions and used only to place the parallax props in
        /// Draw.
        /// </summary>
        Rectangle BGPinBoardOne;
        Rectangle BGPinBoardTwo;
        Rectangle BGPinBoardThree;

        Texture2D scrollprop01;
        Texture2D scrollprop02;
        Texture2D scrollprop03;

        Texture2D scrollprop01b;
        Texture2D scrollprop02b;
        Texture2D scrollprop03b;

        Texture2D fireBowl;

        /// <summary>
        /// Animation state for the fire bowl sheet. spriteTimer collects milliseconds, and once it
        /// passes spriteInterval (about six frames a second) the frame index advances, wrapping
        /// after spriteFrameCount frames of spriteFlagWidth pixels each.
        /// </summary>
        float spriteTimer;
        float spriteInterval = 166.66667f;
        int spriteCurrentFrame;
        int spriteFrameCount = 4;
        int spriteFlagWidth = 265;
        int spriteFlagHeight = 360;
        Rectangle spriteSourceRect;
        Rectangle spriteDestinationRect;

        #endregion

        #region Leaderboard Variables
        /// <summary>
        /// Parallel results lists filled in finishing order. Names and texts get one entry per
        /// runner from a finish, a DNF or a Retired, while finishingOrderTime only gains entries
        /// for real finishes, so its indices need not match the other two.
        /// </summary>
        public static List<string> finishingOrderTimeText = new List<string>();
        public static List<string> finishingOrderName = new List<string>();
        public static List<float> finishingOrderTime = new List<float>();

        #endregion

        #region Background Variables

        /// <summary>
        /// Set while a storage selection, save or load is in progress so Update does not start
        /// another one; SaveGame and LoadGame clear it when they finish.
        /// </summary>
        static public bool operationPending = false;

        /// <summary>
        /// Leader distance at which the background starts to scroll. Below it, and again past
        /// RaceDist, the runners move across a still screen instead.
        /// </summary>
        float scrollStartDist = 1f;
        /// <summary>
        /// leaderDist and leaderRunspeed track the furthest human runner. leaderPosition is that
        /// runner's X in the 3D scene, and it only changes while the background is not scrolling.
        /// </summary>
        float leaderDist = 0;
        float leaderRunspeed = 0;
        float leaderPosition = 0;

        /// <summary>
        /// Counts every runner, human or AI, that has crossed the line. Update compares it with
        /// numPlayer to decide when the five-second end timer may run.
        /// </summary>
        int howManyFinished = 0;

        /// <summary>
        /// previousGamePaused holds the value from the end of the last frame, so a single Start
        /// press cannot pause and unpause in the same frame.
        /// </summary>
        bool gamePaused = false;
        bool previousGamePaused;

        Texture2D pauseScreen;
        #endregion

        #region Game Play Variables

        /// <summary>
        /// RaceDist is the internal finish distance, recomputed every frame as half of
        /// realRaceDist, the metres the player chooses. A 100 m race therefore ends at dist 50, and
        /// the HUD doubles the remaining internal distance to show metres.
        /// </summary>
        static public float RaceDist = 100f;
        static public float realRaceDist = 100f;
        /// <summary>
        /// Hurdle races use distances ending in 10 (110 to 1510) and flat races use multiples of
        /// 100. Toggling the flag in race options adds or removes 10, which keeps both record-index
        /// formulas in range.
        /// </summary>
        static public bool isHurdleRace = false;
        /// <summary>
        /// Converts runspeed into internal distance per frame: dist grows by runspeed * 0.03 each
        /// update, so speed 5 moves a runner 0.15 a frame.
        /// </summary>
        const float RunSpeedConst = 0.03f;
        const float jog = 2.5f;
        /// <summary>
        /// Z offsets of the four lanes in the 3D scene, 0.375 apart. Both the avatars and the
        /// hurdles use them, so a runner and its own hurdles always share a lane.
        /// </summary>
        const float lane1 = -0.375f;
        const float lane2 = 0.000f;
        const float lane3 = 0.375f;
        const float lane4 = 0.750f;
        /// <summary>
        /// Jump model: every frame adds hurdleJumpHeightVelocity and subtracts hurdleGravity *
        /// (jump milliseconds / 200). With 16 ms frames the net change turns negative after about
        /// 18 frames, so the jump peaks near 0.53, above hurdleClearHeight. A runner inside a
        /// hurdle's window while lower than 0.35 knocks it.
        /// </summary>
        const float hurdleJumpHeightVelocity = 0.06f;
        const float hurdleGravity = 0.04f;
        /// <summary>
        /// Internal distance between successive hurdles, which is 10 displayed metres. First-row
        /// hurdles fall on odd multiples of it and second-row hurdles on even multiples.
        /// </summary>
        const float hurdleSpacing = 5f;
        const float hurdleClearHeight = 0.35f;

        /// <summary>
        /// State from the end of the previous Update. The storage code compares it with
        /// currentState to catch the single frame in which a race ends or the press-start screen is
        /// left.
        /// </summary>
        GameState previousGameState;
        /// <summary>
        /// Device picked through the storage selector. It is kept and reused for later saves while
        /// IsConnected stays true; otherwise the selector is shown again.
        /// </summary>
        static public StorageDevice StorageDevice = null;

        bool isSaving = false;
        bool isLoading = false;
        bool previousTrialMode = false;
        /// <summary>
        /// storageFail makes the next Update show an error message box. noStorageWanted is set when
        /// the selector returns no device, and from then on Update starts no automatic save or
        /// load.
        /// </summary>
        bool storageFail = false;
        bool messageBoxClosed = false;
        bool noStorageWanted = false;

        /// <summary>
        /// The engine, wave bank and sound bank are loaded together in LoadContent. Cues are looked
        /// up by name, and audioEngine.Update is called at the end of every Update.
        /// </summary>
        AudioEngine audioEngine;
        SoundBank soundBank;
        WaveBank waveBank;

        /// <summary>
        /// Cues that must be stopped later are kept in fields. Each is fetched again with GetCue
        /// before every Play.
        /// </summary>
        Cue introMusic;
        Cue stadiumNoise;
        Cue finishCheer;
        Cue finishCheer2;
        Cue hurdleHit;
        /// <summary>
        /// Set once the finish crowd loop starts, so it starts only once per race. The retire path
        /// also checks it before stopping that cue, because the field is only filled when the loop
        /// starts.
        /// </summary>
        bool isFinishCrowdPlaying = false;

        #endregion

        #region Participants Variables


        /// <summary>
        /// Per-runner speed. Every fresh A or B press adds 0.1, and every frame subtracts last
        /// frame's speed divided by speedInhibitor; with 195, a runner at speed 5 loses about 0.026
        /// a frame.
        /// </summary>
        float[] runspeed = new float[4];
        float[] previousrunspeed = new float[4];
        /// <summary>
        /// speedInhibitor is the drag divisor, clamped to 90..300 in race options: a higher value
        /// decays speed more slowly, and records are only written while it is below 196. diff is
        /// the lowest AI tap interval in milliseconds, clamped to 15..115, where a lower value
        /// means a faster AI.
        /// </summary>
        int speedInhibitor = 195;
        int diff = 65;

        /// <summary>
        /// Per-runner jump state. isHurdleJumping marks an active jump, hurdleJumpHeight is the
        /// current lift and also the avatar's Y when drawn, and hurdleJumpTime is the milliseconds
        /// since takeoff.
        /// </summary>
        bool[] isHurdleJumping = new bool[4];
        float[] hurdleJumpHeight = new float[4];
        float[] hurdleJumpTime = new float[4];

        /// <summary>
        /// dist is each runner's internal distance, and previousDist holds last frame's value for
        /// the footstep sound. runnerPosition is the runner's X in the 3D scene, derived from the
        /// leader. hurdleLoop holds one extra X offset per hurdle row.
        /// </summary>
        float[] dist = new float[4];
        float[] previousDist = new float[4];
        float[] runnerPosition = new float[4];
        float[] hurdleLoop = new float[2];

        /// <summary>
        /// HUD speed bars. Both the destination and the source rectangle are 50 pixels wide per
        /// unit of runspeed, so the highlight texture is revealed from the left rather than
        /// stretched.
        /// </summary>
        Rectangle[] hudSpeedoPos = new Rectangle[4];
        Rectangle[] hudSpeedoMask = new Rectangle[4];

        /// <summary>
        /// Set when runner i fails to clear a hurdle in that row. While set, the hurdle tips over;
        /// it is cleared when that lane's hurdle loops forward, and by reset().
        /// </summary>
        bool[] hurdle1Hit = new bool[4];
        bool[] hurdle2Hit = new bool[4];

        /// <summary>
        /// Shown in the HUD, on the join screen and in the results. Human slots are refreshed every
        /// frame from the signed-in gamertag of their pad.
        /// </summary>
        string[] competitorNames = new string[4];

        /// <summary>
        /// Start flow: raceready turns true after two seconds in the race state, which starts the
        /// countdown, and raceon turns true at the pistol. falsestart freezes the countdown until Y
        /// resets the race.
        /// </summary>
        bool raceready = false;
        bool raceon;
        bool debug;
        bool falsestart;

        /// <summary>
        /// raceWon turns true when the first runner crosses the line, which stops the countdown.
        /// raceWin[i] marks each runner that has crossed.
        /// </summary>
        bool raceWon = false;
        bool[] raceWin = new bool[4];

        int falsestartcount = 0;
        /// <summary>
        /// Number of human players, from 1 to 4. Slots below it take pad input and slots from it
        /// upward are AI. The Clamp of 1 into 1..4 gives 1.
        /// </summary>
        int numPlayer = MathHelper.Clamp(1, 1, 4);

        /// <summary>
        /// totalraceduration counts milliseconds for comparison with records. raceduration counts
        /// seconds within the current minute and raceMinutes counts whole minutes; those two build
        /// the displayed time.
        /// </summary>
        float totalraceduration;
        float raceduration;
        int raceMinutes;
        /// <summary>
        /// Seconds since the start sequence began. Cue and overlay timings read it, and it is set
        /// back to 0 on a false start and when the first runner finishes.
        /// </summary>
        float countdown;

        /// <summary>
        /// Milliseconds collected by each AI runner since its last tap. Once a meter reaches a
        /// random threshold from diff to diff + 49, that runner gains one tap of speed and the
        /// meter restarts.
        /// </summary>
        float[] aitapmeter = new float[4];

        /// <summary>
        /// Marks join slots that are taken, so the join prompt is hidden over them. Slot 0 is set
        /// on the press-start screen.
        /// </summary>
        bool[] playerLoggedIn = new bool[4];

        //Race Timers
        float timeout = 0;
        /// <summary>
        /// timeoutRace counts seconds after the humans have finished and ends the race at 5.
        /// winMessageTimer limits the win banner to four seconds. timeout, just above, counts
        /// seconds in the race state and holds back the start sequence.
        /// </summary>
        float timeoutRace = 0;
        float winMessageTimer = 0;
        #endregion

        #region Controller and Keyboard Variables

        /// <summary>
        /// gamePadState is read through the logical slot mapping and drives menus and gameplay.
        /// gamePadStateJoin is read by physical pad index so an unassigned pad can press A to join.
        /// Both keep previous-frame copies so that only a fresh press acts.
        /// </summary>
        KeyboardState previousKeyboardState = Keyboard.GetState();
        GamePadState[] gamePadState = new GamePadState[4];
        GamePadState[] previousGamePadState = new GamePadState[4];
        GamePadState[] gamePadStateJoin = new GamePadState[4];
        GamePadState[] previousGamePadStateJoin = new GamePadState[4];

        #endregion

        #region Volume Variables

        /// <summary>
        /// Category volumes from 0 to 1. They are applied to the Default and Music audio categories
        /// at the start of every Update and changed on the options screen.
        /// </summary>
        float volumeDefault = 1;
        float volumeMusic = 1;

        #endregion

        #region Camera Variables

        /// <summary>
        /// The menu camera shows avatars on the title, join and results screens. The race camera
        /// sits one unit to the right and half a unit higher, looking down toward the track.
        /// </summary>
        Vector3 cameraPosition = new Vector3(0.0f, 1.0f, 3.0f);
        Vector3 cameraLookAt = new Vector3(0.0f, 1.0f, 0.0f);
        Vector3 cameraRacePosition = new Vector3(1.0f, 1.5f, 3.0f);
        Vector3 cameraRaceLookAt = new Vector3(1.0f, 0.45f, 0.0f);

        /// <summary>
        /// Both projections use the viewport aspect ratio: 45 degrees for menus and the race, and a
        /// narrow 20 degrees used only for the join-screen lineup.
        /// </summary>
        Matrix cameraProjectionMatrix;
        Matrix cameraViewMatrix;

        Matrix cameraFlatProjectionMatrix;

        Matrix cameraRaceViewMatrix;

        #endregion

        #region Font Variables

        SpriteFont font;
        SpriteFont fontSmall;
        SpriteFont fontDebug;
        SpriteFont fonthud;
        SpriteFont fonthudlarge;
        /// <summary>
        /// Fractions of the viewport that anchor the debug text: 0.8 of 1280 by 720 gives (1024,
        /// 576).
        /// </summary>
        Vector2 scoreDrawPoint = new Vector2(0.8f, 0.8f);
        #endregion

        #region Miscellaneous Variables
        /// <summary>
        /// One shared generator for AI tap thresholds and AI jump timing.
        /// </summary>
        Random RandomNumber = new Random();
        #endregion
        #region logical gamers
        /// <summary>
        /// Logical player slots One to Four. They are cast to int to index LogicalGamer and the
        /// per-runner arrays.
        /// </summary>
        public enum LogicalGamerIndex : int
        {
            One,
            Two,
            Three,
            Four
        }

        /// <summary>
        /// Maps logical player slots to physical pads. It starts as the identity. Slot One is
        /// reassigned to whichever pad presses Start on the press-start screen, and slots Two to
        /// Four to pads that join on the join screen. The array reference is readonly, but its
        /// entries change.
        /// </summary>
        public static class LogicalGamer
        {
            static readonly PlayerIndex[] playerIndices =
                new PlayerIndex[] { PlayerIndex.One, PlayerIndex.Two, PlayerIndex.Three, PlayerIndex.Four };

            /// <summary>
            /// Returns the pad for a slot; a value outside 0..3 throws IndexOutOfRangeException.
            /// </summary>
            public static PlayerIndex GetPlayerIndex(LogicalGamerIndex index)
            {
                return playerIndices[(int)index];
            }

            /// <summary>
            /// Several slots may point at the same pad; the join-screen reset does this by mapping
            /// slots Two to Four to pad One.
            /// </summary>
            public static void SetPlayerIndex(LogicalGamerIndex gamerIndex, PlayerIndex playerIndex)
            {
                playerIndices[(int)gamerIndex] = playerIndex;
            }
        }


        #endregion
        /// <summary>
        /// Sets up the graphics manager and gamer services, then seeds the default records so the
        /// table is valid before any load. The GamerServicesComponent must be registered for the
        /// Gamer.SignedInGamers and Guide calls in Update to work.
        /// </summary>
        public Game1()
        {
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";

            Components.Add(new GamerServicesComponent(this));

            // Asks for a 1280x720 back buffer; viewportRect and every hard-coded screen position
            // rely on it.
            graphics.PreferredBackBufferHeight = 720;
            graphics.PreferredBackBufferWidth = 1280;

            raceon = false;
            debug = false;
            raceready = false;
            falsestart = false;
            falsestartcount = 0;
            raceWin[0] = false;
            raceWin[1] = false;
            raceWin[2] = false;
            raceWin[3] = false;
            raceWon = false;

            // Default names. For human slots, Update replaces them every frame with gamertags or
            // the same "Player n" pattern.
            competitorNames[0] = "Player 1";
            competitorNames[1] = "Player 2";
            competitorNames[2] = "Player 3";
            competitorNames[3] = "Player 4";

            #region WR Setup
            // Default flat records. Index 0 is 100 m and each index adds 100 m up to 1500 m at
            // index 14, with times in milliseconds matching the text.
            gameData.worldRecordTime[0] = 10000;
            gameData.worldRecordTimeText[0] = "0:10.000";
            gameData.worldRecordName[0] = "Captain Runnigan";

            gameData.worldRecordTime[1] = 22000;
            gameData.worldRecordTimeText[1] = "0:22.000";
            gameData.worldRecordName[1] = "Amble Theranbach";

            gameData.worldRecordTime[2] = 34000;
            gameData.worldRecordTimeText[2] = "0:34.000";
            gameData.worldRecordName[2] = "Dash McSpeedify";

            gameData.worldRecordTime[3] = 46000;
            gameData.worldRecordTimeText[3] = "0:46.000";
            gameData.worldRecordName[3] = "Hopalong Angus";

            gameData.worldRecordTime[4] = 58000;
            gameData.worldRecordTimeText[4] = "0:58.000";
            gameData.worldRecordName[4] = "Joe Dawdle";

            gameData.worldRecordTime[5] = 70000;
            gameData.worldRecordTimeText[5] = "1:10.000";
            gameData.worldRecordName[5] = "Wunfut Infruntanova";

            gameData.worldRecordTime[6] = 82000;
            gameData.worldRecordTimeText[6] = "1:22.000";
            gameData.worldRecordName[6] = "Notoes Jusankle";

            gameData.worldRecordTime[7] = 94000;
            gameData.worldRecordTimeText[7] = "1:34.000";
            gameData.worldRecordName[7] = "Tony Tigrino";

            gameData.worldRecordTime[8] = 106000;
            gameData.worldRecordTimeText[8] = "1:46.000";
            gameData.worldRecordName[8] = "Fishhook McGinty";

            gameData.worldRecordTime[9] = 118000;
            gameData.worldRecordTimeText[9] = "1:58.000";
            gameData.worldRecordName[9] = "Erique Dashengoe";

            gameData.worldRecordTime[10] = 130000;
            gameData.worldRecordTimeText[10] = "2:00.000";
            gameData.worldRecordName[10] = "Jinge Arbreadman";

            gameData.worldRecordTime[11] = 142000;
            gameData.worldRecordTimeText[11] = "2:12.000";
            gameData.worldRecordName[11] = "Trundle Bunniken";

            gameData.worldRecordTime[12] = 154000;
            gameData.worldRecordTimeText[12] = "2:24.000";
            gameData.worldRecordName[12] = "Irma Liltypot";

            gameData.worldRecordTime[13] = 166000;
            gameData.worldRecordTimeText[13] = "2:36.000";
            gameData.worldRecordName[13] = "Gordon Lightning";

            gameData.worldRecordTime[14] = 178000;
            gameData.worldRecordTimeText[14] = "2:48.000";
            gameData.worldRecordName[14] = "Chase Enfallbek";

            // Hurdle records start at index 15 for 110 m and add 100 m per index up to 1510 m at
            // index 29.
            gameData.worldRecordTime[15] = 15000;
            gameData.worldRecordTimeText[15] = "0:15.000";
            gameData.worldRecordName[15] = "Mootle Sprintermosh";

            gameData.worldRecordTime[16] = 30000;
            gameData.worldRecordTimeText[16] = "0:30.000";
            gameData.worldRecordName[16] = "Michael Leaplog";

            gameData.worldRecordTime[17] = 45000;
            gameData.worldRecordTimeText[17] = "0:45.000";
            gameData.worldRecordName[17] = "Herr Del";

            gameData.worldRecordTime[18] = 60000;
            gameData.worldRecordTimeText[18] = "1:00.000";
            gameData.worldRecordName[18] = "Stap Stap Uppe";

            gameData.worldRecordTime[19] = 75000;
            gameData.worldRecordTimeText[19] = "1:15.000";
            gameData.worldRecordName[19] = "Ecks Izyump";

            gameData.worldRecordTime[20] = 90000;
            gameData.worldRecordTimeText[20] = "1:30.000";
            gameData.worldRecordName[20] = "Don Clatterem";

            gameData.worldRecordTime[21] = 105000;
            gameData.worldRecordTimeText[21] = "1:45.000";
            gameData.worldRecordName[21] = "Hiten Slodahn";

            gameData.worldRecordTime[22] = 120000;
            gameData.worldRecordTimeText[22] = "2:00.000";
            gameData.worldRecordName[22] = "Evan A.I. Phails";

            gameData.worldRecordTime[23] = 135000;
            gameData.worldRecordTimeText[23] = "2:15.000";
            gameData.worldRecordName[23] = "Ova Topugoe";

            gameData.worldRecordTime[24] = 150000;
            gameData.worldRecordTimeText[24] = "2:30.000";
            gameData.worldRecordName[24] = "Lee P.";

            gameData.worldRecordTime[25] = 165000;
            gameData.worldRecordTimeText[25] = "2:45.000";
            gameData.worldRecordName[25] = "Tally Ho";

            gameData.worldRecordTime[26] = 180000;
            gameData.worldRecordTimeText[26] = "3:00.000";
            gameData.worldRecordName[26] = "Neks Topp";

            gameData.worldRecordTime[27] = 195000;
            gameData.worldRecordTimeText[27] = "3:15.000";
            gameData.worldRecordName[27] = "W. Intergaim";

            gameData.worldRecordTime[28] = 210000;
            gameData.worldRecordTimeText[28] = "3:30.000";
            gameData.worldRecordName[28] = "Orma Ybee";

            gameData.worldRecordTime[29] = 225000;
            gameData.worldRecordTimeText[29] = "3:45.000";
            gameData.worldRecordName[29] = "E. Knott";
            #endregion
        }

        #region Initialize & Load

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            #region Main Menu Setup

            // The menus are built here, before base.Initialize, so they exist before the first
            // Update. Each item's position is its index times the spacing, and Update acts on
            // items by that same index.
            mainMenu = new menu(Color.White, Color.Red,
                Content.Load<SpriteFont>(@"Fonts\GameFontsmall"));
            mainMenu.addMenuItem("Events",
                new Vector2(mainMenuX, mainMenuY));
            mainMenu.addMenuItem("Options",
                new Vector2(mainMenuX, mainMenuY + mainMenuSpace));
            mainMenu.addMenuItem("Records",
                new Vector2(mainMenuX, mainMenuY + mainMenuSpace * 2));
            mainMenu.addMenuItem("Exit",
                new Vector2(mainMenuX, mainMenuY + mainMenuSpace * 3));

            mainMenuTrial = new menu(Color.White, Color.Red,
                Content.Load<SpriteFont>(@"Fonts\GameFontsmall"));
            mainMenuTrial.addMenuItem("Events",
                new Vector2(mainMenuX, mainMenuY));
            mainMenuTrial.addMenuItem("Options",
                new Vector2(mainMenuX, mainMenuY + mainMenuSpace));
            mainMenuTrial.addMenuItem("Records",
                new Vector2(mainMenuX, mainMenuY + mainMenuSpace * 2));
            // Trial menu only: Buy Game takes index 3, which pushes Exit to index 4, and the trial
            // branch in Update checks those numbers.
            mainMenuTrial.addMenuItem("Buy Game",
                new Vector2(mainMenuX, mainMenuY + mainMenuSpace * 3));
            mainMenuTrial.addMenuItem("Exit",
                new Vector2(mainMenuX, mainMenuY + mainMenuSpace * 4));


            // Options menu: items 0 and 1 are volume sliders moved with the left stick, item 2
            // opens the credits and item 3 goes back to the title.
            optionMenu = new menu(Color.White, Color.Red,
                Content.Load<SpriteFont>(@"Fonts\GameFontsmall"));
            optionMenu.addMenuItem("SFX Volume",
                new Vector2(optionMenuX, optionMenuY));
            optionMenu.addMenuItem("Music Volume",
                new Vector2(optionMenuX, optionMenuY + optionMenuSpace));
            optionMenu.addMenuItem("Credits",
                new Vector2(optionMenuX, optionMenuY + optionMenuSpace * 2));
            optionMenu.addMenuItem("Back",
                new Vector2(optionMenuX, optionMenuY + optionMenuSpace * 3));


            // Race options: items 1 to 4 change values with left and right, A on any of items 0 to
            // 4 opens the how-to-play screen, and item 5 returns to player join.
            raceOptionMenu = new menu(Color.White, Color.Red,
                Content.Load<SpriteFont>(@"Fonts\GameFontsmall"));
            raceOptionMenu.addMenuItem("Race",
                new Vector2(raceOptionMenuX, raceOptionMenuY));
            raceOptionMenu.addMenuItem("Distance",
                new Vector2(raceOptionMenuX, raceOptionMenuY + raceOptionMenuSpace));
            raceOptionMenu.addMenuItem("Hurdles",
                new Vector2(raceOptionMenuX, raceOptionMenuY + raceOptionMenuSpace * 2));
            raceOptionMenu.addMenuItem("Difficulty",
                new Vector2(raceOptionMenuX, raceOptionMenuY + raceOptionMenuSpace * 3));
            raceOptionMenu.addMenuItem("A.I. Skill",
                new Vector2(raceOptionMenuX, raceOptionMenuY + raceOptionMenuSpace * 4));
            raceOptionMenu.addMenuItem("Back",
                new Vector2(raceOptionMenuX, raceOptionMenuY + raceOptionMenuSpace * 5));
            #endregion

            base.Initialize();
        }
        #endregion

        #region Load Content

        /// <summary>
        /// Loads audio, hurdle models, animations and textures, and builds the camera matrices. The
        /// framework calls it once, after Initialize and before the first Update, so every field
        /// used by Update and Draw is set here.
        /// </summary>
        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice); 

            // The engine is created first because the wave bank and sound bank are bound to it.
            // The category names "Default" and "Music" used in Update must exist in this audio
            // project.
            audioEngine = new AudioEngine(@"Content\Audio\100mAudio.xgs");
            waveBank = new WaveBank(audioEngine, @"Content\Audio\Wave Bank.xwb");
            soundBank = new SoundBank(audioEngine, @"Content\Audio\Sound Bank.xsb");

            #region Hurdle Model Setup
            // One hurdle per lane in each row. All use the same model at scale 0.05, turned 270
            // degrees about Y; rotation.X is left free for the knock-over tilt.
            hurdle1 = new ThreeDObject[4];
            for (int i = 0; i < 4; i++)
            {
                hurdle1[i] = new ThreeDObject();
                hurdle1[i].model = Content.Load<Model>(@"models\hurdle");
                hurdle1[i].scale = .05f;
                hurdle1[i].rotation.Y = MathHelper.ToRadians(270);
            }
            hurdle2 = new ThreeDObject[4];
            for (int i = 0; i < 4; i++)
            {
                hurdle2[i] = new ThreeDObject();
                hurdle2[i].model = Content.Load<Model>(@"models\hurdle");
                hurdle2[i].scale = .05f;
                hurdle2[i].rotation.Y = MathHelper.ToRadians(270);
            }
            #endregion

            #region Animation Setup

            // Preset animations for the results screen. Update advances them in a loop every frame
            // whatever the state.
            avatarClap = new AvatarAnimation(AvatarAnimationPreset.Clap);
            avatarCelebrate = new AvatarAnimation(AvatarAnimationPreset.Celebrate);
            avatarStand = new AvatarAnimation(AvatarAnimationPreset.Stand4);

            CustomAvatarAnimation.CustomAvatarAnimationData customAvatarAnimationsRun =
                Content.Load<CustomAvatarAnimation.CustomAvatarAnimationData>(@"animation\Run");

            // Four players built from one keyframe set, so each runner keeps its own playback
            // position and speed.
            for (int i = 0; i < 4; i++)
            {
                customAnimationsRun[i] =
                    new CustomAvatarAnimationPlayer(customAvatarAnimationsRun.Name, customAvatarAnimationsRun.Length, customAvatarAnimationsRun.Keyframes);
            }

            // Poses by index: 0 is used on the title screen and for fourth place on the podium, 1
            // on the join screen, and 2 as the crouch for all runners before the pistol. Index 3
            // loads the same asset as 2.
            CustomAvatarAnimation.CustomAvatarAnimationData customAvatarAnimationsPose =
                Content.Load<CustomAvatarAnimation.CustomAvatarAnimationData>(@"animation\beardstroke");
            customAnimationsPose[0] =
                new CustomAvatarAnimationPlayer(customAvatarAnimationsPose.Name, customAvatarAnimationsPose.Length, customAvatarAnimationsPose.Keyframes);

            customAvatarAnimationsPose =
                Content.Load<CustomAvatarAnimation.CustomAvatarAnimationData>(@"animation\proudStand");
            customAnimationsPose[1] =
                new CustomAvatarAnimationPlayer(customAvatarAnimationsPose.Name, customAvatarAnimationsPose.Length, customAvatarAnimationsPose.Keyframes);

            customAvatarAnimationsPose =
                Content.Load<CustomAvatarAnimation.CustomAvatarAnimationData>(@"animation\intheblocks");
            customAnimationsPose[2] =
                new CustomAvatarAnimationPlayer(customAvatarAnimationsPose.Name, customAvatarAnimationsPose.Length, customAvatarAnimationsPose.Keyframes);

            customAvatarAnimationsPose =
                Content.Load<CustomAvatarAnimation.CustomAvatarAnimationData>(@"animation\intheblocks");
            customAnimationsPose[3] =
                new CustomAvatarAnimationPlayer(customAvatarAnimationsPose.Name, customAvatarAnimationsPose.Length, customAvatarAnimationsPose.Keyframes);
            #endregion

            #region Camera Setup

            // Both view matrices use fixed cameras, so they are computed once here.
            cameraViewMatrix =
               Matrix.CreateLookAt(cameraPosition, cameraLookAt, Vector3.Up);

            cameraRaceViewMatrix =
                Matrix.CreateLookAt(cameraRacePosition, cameraRaceLookAt, Vector3.Up);

            cameraProjectionMatrix =
               Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45.0f),
               graphics.GraphicsDevice.Viewport.AspectRatio,
               1.0f, 10000.0f);

            cameraFlatProjectionMatrix =
                Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(20.0f),
                graphics.GraphicsDevice.Viewport.AspectRatio,
                1.0f, 10000.0f);
            #endregion

            #region Background and Screen Textures
            stadiumbg = Content.Load<Texture2D>(@"Sprite\stadiumbg");
            sprinttrack = Content.Load<Texture2D>(@"Sprite\100mtrack");

            titlescreen = Content.Load<Texture2D>(@"Sprite\bg\100mtitlescreen");
            gameoverscreen = Content.Load<Texture2D>(@"Sprite\bg\100mgoscreen");
            raceoptionscreen = Content.Load<Texture2D>(@"Sprite\bg\100mraceoptionscreen");
            raceoptiontrial = Content.Load<Texture2D>(@"Sprite\bg\100mraceoptrial");
            raceoptionwr = Content.Load<Texture2D>(@"Sprite\bg\100mraceopwrdiff");
            raceoptionslider = Content.Load<Texture2D>(@"Sprite\bg\100moptionslider");
            playerselectscreen = Content.Load<Texture2D>(@"Sprite\bg\100mplayerselect");
            playerselectbg = Content.Load<Texture2D>(@"Sprite\bg\playerselectbg");
            howtoplayscreen = Content.Load<Texture2D>(@"Sprite\bg\100mhowtoplay");
            worldRecordScreen = Content.Load<Texture2D>(@"Sprite\bg\100mworldrecord");
            creditsScreen = Content.Load<Texture2D>(@"Sprite\bg\100mcredits");
            pressStartScreen1 = Content.Load<Texture2D>(@"Sprite\pressstart\pressstart01");
            pressStartScreen2 = Content.Load<Texture2D>(@"Sprite\pressstart\pressstart02");


            hudSpeedo = Content.Load<Texture2D>(@"Sprite\hud\hudspeedometer");
            hudSpeedoHighlight = Content.Load<Texture2D>(@"Sprite\hud\hudspeedhighlight");

            playerJoinPrompt = Content.Load<Texture2D>(@"Sprite\hud\pressA");
            playerJoinRace = Content.Load<Texture2D>(@"Sprite\hud\pressA2");
            playerJoinRandom = Content.Load<Texture2D>(@"Sprite\hud\playerSelectFore");

            pauseScreen = Content.Load<Texture2D>(@"Sprite\hud\pausescreen");

            fireBowl = Content.Load<Texture2D>(@"spritesheet\firebowl265x360");

            font = Content.Load<SpriteFont>(@"Fonts\GameFont");
            fontSmall = Content.Load<SpriteFont>(@"Fonts\GameFontsmall");
            fontDebug = Content.Load<SpriteFont>(@"Fonts\debugfont");

            fonthud = Content.Load<SpriteFont>(@"Fonts\fonthud");
            fonthudlarge = Content.Load<SpriteFont>(@"Fonts\fonthudlarge");

            startmark = Content.Load<Texture2D>(@"Sprite\startmarks");
            startset = Content.Load<Texture2D>(@"Sprite\startset");
            startgo = Content.Load<Texture2D>(@"Sprite\startgo");
            startfalse = Content.Load<Texture2D>(@"Sprite\startfalse");

            debuggrid = Content.Load<Texture2D>(@"Sprite\720guide");

            // Tiles are placed at x 0, 1280 and 2560 with y 360, and Draw uses each GameObject's
            // center field as the draw origin.
            mBackgroundOne = new GameObject(Content.Load<Texture2D>(@"Sprite\bg\scroll\100mbgscroll01"));
            mBackgroundOne.position = new Vector2(0, 360);

            mBackgroundTwo = new GameObject(Content.Load<Texture2D>(@"Sprite\bg\scroll\100mbgscroll02"));
            mBackgroundTwo.position = new Vector2(mBackgroundOne.position.X + 1280, 360);

            mBackgroundThree = new GameObject(Content.Load<Texture2D>(@"Sprite\bg\scroll\100mbgscroll03"));
            mBackgroundThree.position = new Vector2(mBackgroundTwo.position.X + 1280, 360);

            // The finish line starts at x 1480, off the right edge of the 1280-pixel screen, and
            // Update slides it in during the last stretch.
            sprintfinish = new GameObject(Content.Load<Texture2D>(@"Sprite\100mfinish"));
            sprintfinish.position = new Vector2(1480, 360);

            scrollprop01 = Content.Load<Texture2D>(@"Sprite\bg\scroll\bgscrollprop01");
            scrollprop02 = Content.Load<Texture2D>(@"Sprite\bg\scroll\bgscrollprop02");
            scrollprop03 = Content.Load<Texture2D>(@"Sprite\bg\scroll\bgscrollprop03");

            scrollprop01b = Content.Load<Texture2D>(@"Sprite\bg\scroll\bgscrollprop01b");
            scrollprop02b = Content.Load<Texture2D>(@"Sprite\bg\scroll\bgscrollprop02b");
            scrollprop03b = Content.Load<Texture2D>(@"Sprite\bg\scroll\bgscrollprop03b");



            #endregion

            // Captured once after the device exists, from the back buffer size requested in the
            // constructor.
            viewportRect = new Rectangle(0, 0, graphics.GraphicsDevice.Viewport.Width, graphics.GraphicsDevice.Viewport.Height);

            #region Starting Sprite Positions - not used
            //starting position of each clone of the sprint animation below
            runner = new GameObject(Content.Load<Texture2D>(@"Sprite\runnersprite2"));
            runner.position = new Vector2(200,
                graphics.GraphicsDevice.Viewport.Height-370);

            runner2 = new GameObject(Content.Load<Texture2D>(@"Sprite\runnersprite2"));
            runner2.position = new Vector2(240,
                graphics.GraphicsDevice.Viewport.Height-400);

            runner3 = new GameObject(Content.Load<Texture2D>(@"Sprite\runnersprite2"));
            runner3.position = new Vector2(185,
                graphics.GraphicsDevice.Viewport.Height-310);

            runner4 = new GameObject(Content.Load<Texture2D>(@"Sprite\runnersprite2"));
            runner4.position = new Vector2(170,
                graphics.GraphicsDevice.Viewport.Height-230);
            #endregion
        }
        #endregion

        #region Load Avatar

        /// <summary>
        /// Gives every slot that still has no renderer a random avatar. Update calls it every
        /// frame, so after the first frame it only fills slots left null. Draw indexes
        /// avatarRenderer[i] on several screens and relies on this.
        /// </summary>
        private void LoadUserAvatar(GameTime gameTime)
        {
            for (int i = 0; i < 4; i++)
            {
                if (avatarRenderer[i] == null)
                {
                    avatarDescription[i] = AvatarDescription.CreateRandom();
                    avatarRenderer[i] =
                        new AvatarRenderer(avatarDescription[i]);

                }
            }
        }

        #endregion
        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {

            // The category volumes are applied again every frame, so the options sliders take
            // effect at once.
            AudioCategory defaultCategory = audioEngine.GetCategory("Default");
            AudioCategory musicCategory = audioEngine.GetCategory("Music");
            defaultCategory.SetVolume(volumeDefault);
            musicCategory.SetVolume(volumeMusic);

            #region Controller Input

            // Each slot is read twice: through the logical mapping for gameplay, and by physical
            // index for joining. Because of the mapping, two logical slots can read the same
            // physical pad.
            for (int i = 0; i < 4; i++)
            {
                //Reads gamePad input from player index
                gamePadState[i] = GamePad.GetState(LogicalGamer.GetPlayerIndex((LogicalGamerIndex)i));
                gamePadStateJoin[i] = GamePad.GetState((PlayerIndex)i);
            }

            //Determines whether a gamepad is present and active, and that the tag is set to the players
            //gamer tag, usually.
            for (int j = 0; j < numPlayer; j++)
            {
                // Human slots show the gamertag signed in on their mapped pad, or the default name
                // if none is. AI slots keep their current names.
                if (Gamer.SignedInGamers[LogicalGamer.GetPlayerIndex((LogicalGamerIndex)j)] != null)
                {
                    competitorNames[j] = Gamer.SignedInGamers[LogicalGamer.GetPlayerIndex((LogicalGamerIndex)j)].Gamertag;
                }
                else
                {
                    competitorNames[j] = "Player " + (j + 1).ToString();
                }
            }
            #endregion

            #region Input/Run Speed Display

            for (int i = 0; i < 4; i++)
            {
                // Speed bar for slot i. Bars are 263 pixels apart starting at x 149; runspeed 4
                // gives a 200-pixel-wide bar and source region.
                hudSpeedoPos[i] = new Rectangle((149 + 263 * i), 545, (int)(runspeed[i] * 50), 50);
                hudSpeedoMask[i] = new Rectangle(0, 0, (int)(runspeed[i] * 50), 50);
            }

            #endregion

            #region Background Scroll Setup

            // The pin boards copy each tile's X, truncated to int, with the viewport size; Draw
            // only uses them to place the parallax props.
            BGPinBoardOne = new Rectangle((int)mBackgroundOne.position.X, 0,
                viewportRect.Width, viewportRect.Height);
            BGPinBoardTwo = new Rectangle((int)mBackgroundTwo.position.X, 0,
                viewportRect.Width, viewportRect.Height);
            BGPinBoardThree = new Rectangle((int)mBackgroundThree.position.X, 0,
                viewportRect.Width, viewportRect.Height);
            #endregion

            #region Controller Load and Animations
            // Fills any null renderer before Draw can use it.
            LoadUserAvatar(gameTime);

            // The preset animations loop all the time, so the results poses are already in motion
            // when that screen appears.
            avatarClap.Update(gameTime.ElapsedGameTime, true);
            avatarCelebrate.Update(gameTime.ElapsedGameTime, true);
            avatarStand.Update(gameTime.ElapsedGameTime, true);
            for (int i = 0; i < 4; i++)
            {
                if (!Guide.IsVisible && !gamePaused)
                {
                    // Run playback advances runspeed * 5 milliseconds per frame rather than real
                    // time, so the stride speeds up with tapping: speed 4 advances 20 ms a frame
                    // and speed 0 freezes it. Nothing advances while paused or while the system
                    // guide is shown.
                    customAnimationsRun[i].Update(TimeSpan.FromMilliseconds(runspeed[i] * 5), true);
                    customAnimationsPose[i].Update(TimeSpan.FromMilliseconds(10), true);
                }
            }

            //////////////////////////////////////////////////////////////////////////
            //   Checks where the game is at to determine which animations to        //
            // draw onto the runners. Either uses running or standing poses.        //
            //////////////////////////////////////////////////////////////////////////
            if (!raceon)
            {
                // Before the pistol, every runner uses pose 2, the crouch, so all four renderers
                // get the same bone list.
                for (int i = 0; i < 4; i++)
                {
                    currentBoneTransforms[i] =
                        customAnimationsPose[2].BoneTransforms;
                }
            }
            else
            {
                for (int i = 0; i < 4; i++)
                {
                    currentBoneTransforms[i] =
                        customAnimationsRun[i].BoneTransforms;
                }
            }

            #endregion

            #region Flag Sprite Update

            // The timer uses real elapsed time and restarts from 0 when it advances, dropping any
            // overshoot. Frame 2, for example, reads the sheet from x 530.
            spriteTimer += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            if (spriteTimer > spriteInterval)
            {
                spriteCurrentFrame++;
                if (spriteCurrentFrame > spriteFrameCount - 1)
                {
                    spriteCurrentFrame = 0;
                }

                spriteTimer = 0;
            }

            // The source rectangle slides along the horizontal sheet one frame width at a time.
            // The destination is fixed at (810, 265) on the title and options screens.
            spriteSourceRect = new Rectangle(spriteCurrentFrame * spriteFlagWidth, 0, spriteFlagWidth, spriteFlagHeight);
            spriteDestinationRect = new Rectangle(810, 265, spriteFlagWidth, spriteFlagHeight);
            #endregion

            #region Gamer Options

            // Recomputed every frame, so a distance chosen in race options applies at once; for
            // example, 1500 m becomes 750 internal units.
            RaceDist = realRaceDist * 0.5f;

            switch (currentState)
            {
                #region Title Menu
                // reset() runs on every frame spent on the title screen, so returning here from
                // any race leaves all race state cleared.
                case GameState.StateTitleScreen:

                    //Resets all the relevant variables to title screen values if returning to title screen.
                    reset();

                    for (int i = 0; i < numPlayer; i++)
                    {
                        // Every menu move and selection needs the input to change this frame,
                        // either by the stick crossing 0.2 or a button going from released to
                        // pressed. Holding a stick or button therefore acts only once. Any joined
                        // human can drive the title menu.
                        if (!Guide.IsTrialMode)
                        {
                            /////////////////////////////////////////////////////////////
                            // Controller input determines whether the player scrolls  // 
                            // up/down the list and passes variables to select option //  
                            /////////////////////////////////////////////////////////////

                            if (gamePadState[i].ThumbSticks.Left.Y >= 0.2f && previousGamePadState[i].ThumbSticks.Left.Y < 0.2f
                                ||
                            gamePadState[i].DPad.Up == ButtonState.Pressed &&
                            previousGamePadState[i].DPad.Up == ButtonState.Released)
                            {
                                mainMenu.selectPrev();
                            }
                            if (gamePadState[i].ThumbSticks.Left.Y <= -0.2f && previousGamePadState[i].ThumbSticks.Left.Y > -0.2f
                                ||
                            gamePadState[i].DPad.Down == ButtonState.Pressed &&
                            previousGamePadState[i].DPad.Down == ButtonState.Released)
                            {
                                mainMenu.selectNext();
                            }
                            if (gamePadState[i].Buttons.A == ButtonState.Pressed && previousGamePadState[i].Buttons.A == ButtonState.Released
                                && mainMenu.curMenuItem == 0)
                            {
                                currentState = GameState.StatePlayerJoinScreen;
                            }
                            if (gamePadState[i].Buttons.A == ButtonState.Pressed && previousGamePadState[i].Buttons.A == ButtonState.Released
                                && mainMenu.curMenuItem == 1)
                            {
                                currentState = GameState.StateOptionScreen;
                            }
                            if (gamePadState[i].Buttons.A == ButtonState.Pressed && previousGamePadState[i].Buttons.A == ButtonState.Released
                                && mainMenu.curMenuItem == 2)
                            {
                                currentState = GameState.StateWorldRecordScreen;
                            }
                            if (gamePadState[i].Buttons.A == ButtonState.Pressed && previousGamePadState[i].Buttons.A == ButtonState.Released
                                && mainMenu.curMenuItem == 3)
                            {
                                this.Exit();
                            }
                        }
                        else if (Guide.IsTrialMode)
                        {
                            /////////////////////////////////////////////////////////////
                            // Controller input determines whether the player scrolls  // 
                            // up/down the list and passes variables to select option //  
                            ///////////////////////////////////////////////////////////// 

                            if (gamePadState[i].ThumbSticks.Left.Y >= 0.2f && previousGamePadState[i].ThumbSticks.Left.Y < 0.2f
                                ||
                            gamePadState[i].DPad.Up == ButtonState.Pressed && previousGamePadState[i].DPad.Up == ButtonState.Released)
                            {
                                mainMenuTrial.selectPrev();
                            }
                            if (gamePadState[i].ThumbSticks.Left.Y <= -0.2f && previousGamePadState[i].ThumbSticks.Left.Y > -0.2f
                                ||
                            gamePadState[i].DPad.Down == ButtonState.Pressed && previousGamePadState[i].DPad.Down == ButtonState.Released)
                            {
                                mainMenuTrial.selectNext();
                            }
                            if (gamePadState[i].Buttons.A == ButtonState.Pressed && previousGamePadState[i].Buttons.A == ButtonState.Released
                                && mainMenuTrial.curMenuItem == 0)
                            {
                                currentState = GameState.StatePlayerJoinScreen;
                            }
                            if (gamePadState[i].Buttons.A == ButtonState.Pressed && previousGamePadState[i].Buttons.A == ButtonState.Released
                                && mainMenuTrial.curMenuItem == 1)
                            {
                                currentState = GameState.StateOptionScreen;
                            }
                            if (gamePadState[i].Buttons.A == ButtonState.Pressed && previousGamePadState[i].Buttons.A == ButtonState.Released
                                && mainMenuTrial.curMenuItem == 2)
                            {
                                currentState = GameState.StateWorldRecordScreen;
                            }
                            if (gamePadState[i].Buttons.A == ButtonState.Pressed && previousGamePadState[i].Buttons.A == ButtonState.Released
                                && mainMenuTrial.curMenuItem == 3)
                            {
                                // Buy Game opens the marketplace for slot One's pad only if that
                                // gamer is signed in to the online service. Otherwise it opens the
                                // sign-in screen with one pane, limited to online profiles.
                                if (Gamer.SignedInGamers[LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One)] != null)
                                {
                                    if (Gamer.SignedInGamers[LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One)].IsSignedInToLive)
                                    {
                                        Guide.ShowMarketplace(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One));
                                    }
                                    else
                                    {
                                        Guide.ShowSignIn(1, true);
                                    }
                                }
                                else
                                {
                                    Guide.ShowSignIn(1, true);
                                }
                            }
                            if (gamePadState[i].Buttons.A == ButtonState.Pressed && previousGamePadState[i].Buttons.A == ButtonState.Released
                                && mainMenuTrial.curMenuItem == 4)
                            {
                                this.Exit();
                            }
                        }
                    }
                    // Both menus are updated every frame whichever one is showing.
                    mainMenu.update(gameTime);
                    mainMenuTrial.update(gameTime);
                    break;
                #endregion

                #region Gameplay
                case GameState.StateGamePlaying:

                    // Start toggles pause through two checks. Unpausing needs the previous frame
                    // to have been paused too, so the press that pauses cannot also unpause.
                    for (int i = 0; i < numPlayer; i++)
                    {
                        //Pause state
                        if (gamePadState[i].Buttons.Start == ButtonState.Pressed
                            && previousGamePadState[i].Buttons.Start == ButtonState.Released)
                        {
                            if (gamePaused == false && previousGamePaused == false)
                            {
                                gamePaused = true;
                            }
                        }
                        if (gamePadState[i].Buttons.Start == ButtonState.Pressed
                            && previousGamePadState[i].Buttons.Start == ButtonState.Released)
                        {
                            if (gamePaused == true && previousGamePaused == true)
                            {
                                gamePaused = false;
                            }
                        }

                        // Y while paused retires the race. Every runner not yet past RaceDist is
                        // added after any finishers as Retired, with its avatar on the podium
                        // list. The game then moves to the results with the intro music and stops
                        // the crowd cues.
                        if (gamePadState[i].Buttons.Y == ButtonState.Pressed
                            && previousGamePadState[i].Buttons.Y == ButtonState.Released)
                        {
                            if (gamePaused == true && previousGamePaused == true)
                            {
                                for (int j = 0; j < 4; j++)
                                {
                                    if (dist[j] <= RaceDist)
                                    {
                                        finishingOrderTimeText.Add("Retired");
                                        finishingOrderName.Add(competitorNames[j]);

                                        avatarRendererPodium.Add(avatarRenderer[j]);
                                    }
                                }
                                currentState = GameState.StateGameOver;
                                introMusic = soundBank.GetCue("opening");
                                introMusic.Play();

                                stadiumNoise.Stop(AudioStopOptions.Immediate);
                                // finishCheer2 is only assigned once the finish crowd loop has
                                // started, so it is only stopped if the flag shows it was started.
                                if (isFinishCrowdPlaying)
                                {
                                    finishCheer2.Stop(AudioStopOptions.Immediate);
                                }
                            }
                        }
                    }
                    // Saved after every player's input has been handled, so next frame's Start
                    // checks compare against this frame's result.
                    previousGamePaused = gamePaused;

                    // Everything below freezes while paused or while the system guide is shown,
                    // including all race timers.
                    if (!Guide.IsVisible && !gamePaused)
                    {



                        #region Scroll Background

                        //If background scroll goes off the screen, it circles back around.
                        if (mBackgroundOne.position.X < -1280)
                        {
                            // A tile fully off the left edge (x below -1280) jumps to 1280 right
                            // of the tile before it in the cycle One, Two, Three, keeping the
                            // three tiles touching.
                            mBackgroundOne.position.X = mBackgroundThree.position.X + 1280;
                        }
                        if (mBackgroundTwo.position.X < -1280)
                        {
                            mBackgroundTwo.position.X = mBackgroundOne.position.X + 1280;
                        }
                        if (mBackgroundThree.position.X < -1280)
                        {
                            mBackgroundThree.position.X = mBackgroundTwo.position.X + 1280;
                        }

                        // The background scrolls only while the leader is between scrollStartDist
                        // and RaceDist. Speed is leaderRunspeed * 50 pixels per second, so at
                        // speed 5 the tiles move 250 pixels a second to the left.
                        Vector2 direction = new Vector2(-1, 0);
                        Vector2 scrollScale = new Vector2(50, 0);

                        //Scroll allows the background and finish line to move if the leading runner is between a distance.
                        if (leaderDist >= scrollStartDist &&
                            leaderDist <= RaceDist)
                        {
                            mBackgroundOne.position += direction * leaderRunspeed * scrollScale
                                 * (float)gameTime.ElapsedGameTime.TotalSeconds;
                            mBackgroundTwo.position += direction * leaderRunspeed * scrollScale
                                * (float)gameTime.ElapsedGameTime.TotalSeconds;
                            mBackgroundThree.position += direction * leaderRunspeed * scrollScale
                                * (float)gameTime.ElapsedGameTime.TotalSeconds;
                        }
                        //End of race fixed background display
                        if (leaderDist >= RaceDist - 3.6f &&
                            leaderDist <= RaceDist)
                        {
                            // In the last 3.6 units the finish line moves at eight times the
                            // background rate, so it reaches the runners as they arrive.
                            sprintfinish.position += direction * leaderRunspeed * scrollScale * 8
                                * (float)gameTime.ElapsedGameTime.TotalSeconds;
                        }
                        #endregion

                        #region Starting Sequence

                        // The countdown starts only after two seconds of unpaused time in this
                        // state. reset() sets timeout back to zero, so a restart after a false
                        // start waits the two seconds again.
                        if (!raceready && timeout >= 2.0f)
                        {
                            raceready = true;
                        }
                        if (raceready && !raceWon)
                        {
                            // Stops once someone has won. Together with its reset to 0 at the
                            // first finish, this stops the start overlays from showing again.
                            countdown += (float)gameTime.ElapsedGameTime.TotalSeconds;

                            // Each cue fires only when a frame lands inside a one-millisecond
                            // window after its mark, so it plays at most once per countdown.
                            if (countdown >= .1f && countdown <= .101f)
                            {
                                soundBank.PlayCue("100mready");
                            }
                            if (countdown >= 2.5f && countdown <= 2.501f)
                            {
                                soundBank.PlayCue("100mset");
                            }
                            if (countdown >= 5.0f && countdown <= 5.001f)
                            {
                                soundBank.PlayCue("startpistol");
                            }

                            /////////////////////////////////////////////////////////////////////////////////////
                            //  Detects false starts, which is when a player taps before the starting gun      //
                            // goes off. The game stops all activity and displays a false start sign, using    //
                            // the same timer before. Pressing Y resets the game back to its original state.  //
                            /////////////////////////////////////////////////////////////////////////////////////
                            if (countdown > .5f && countdown < 5.0f)
                            {
                                // Only slot 0's pad can cause a false start: a fresh A press after
                                // 0.5 s and before the pistol at 5 s.
                                if (gamePadState[0].Buttons.A == ButtonState.Pressed)
                                {
                                    if (previousGamePadState[0].Buttons.A == ButtonState.Released)
                                    {
                                        falsestart = true;
                                        falsestartcount++;
                                    }
                                }
                            }
                            // While falsestart is set, countdown stays at 0, so no cue or pistol
                            // can fire. Y calls reset(), which clears the flag and sets raceready
                            // to false, so the start sequence waits again.
                            if (falsestart)
                            {
                                countdown = 0;

                                if (gamePadState[0].Buttons.Y == ButtonState.Pressed)
                                {
                                    if (previousGamePadState[0].Buttons.Y == ButtonState.Released)
                                    {
                                        reset();
                                    }
                                }
                            }
                            // raceon stays true from the pistol onward. The cheer plays only
                            // during the first hundredth of a second after the pistol.
                            if (countdown >= 5.0f)
                            {
                                raceon = true;
                                if (countdown <= 5.01f)
                                {
                                    finishCheer = soundBank.GetCue("finishCheer");
                                    finishCheer.Play();
                                }
                            }
                        }
                        #endregion

                        #region Race Begin

                        if (raceon)
                        {
                            //Race clock increment
                            totalraceduration += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                            // raceduration wraps into raceMinutes every 60 s, so a time shown as
                            // 1:05.250 means one minute and 5.25 seconds.
                            raceduration += (float)gameTime.ElapsedGameTime.TotalSeconds;
                            if (raceduration >= 60)
                            {
                                raceMinutes += 1;
                                raceduration = 0;
                            }

                            // Hurdle logic runs before this frame's taps are added, so a knock
                            // divides the speed carried over from the last frame.
                            HurdleJump(gameTime);

                            //Detects whether a gamepad is being pressed and increase speed according to tap meter.
                            for (int i = 0; i < numPlayer; i++)
                            {
                                // Taps only count before the line. A and B are each edge-checked,
                                // so fresh presses of both in the same frame add 0.2.
                                if (dist[i] <= RaceDist)
                                {
                                    if (gamePadState[i].Buttons.A == ButtonState.Pressed)
                                    {
                                        if (previousGamePadState[i].Buttons.A == ButtonState.Released)
                                        {
                                            runspeed[i] += .1f;
                                        }
                                    }
                                    if (gamePadState[i].Buttons.B == ButtonState.Pressed)
                                    {
                                        if (previousGamePadState[i].Buttons.B == ButtonState.Released)
                                        {
                                            runspeed[i] += .1f;
                                        }
                                    }
                                }
                            }
                            /////////////////////////////////////////////////////////////////////
                            // If there are not enough human players, an "AI" player runner    //
                            // is activated, determining where they are in an "AI Tap Meter".  //
                            // AI Tap Meter values are randomized and increases their speed    //
                            // through a previous set of instructions.                         //
                            /////////////////////////////////////////////////////////////////////
                            if (numPlayer < 4)
                            {
                                // Walks the AI slots, from numPlayer to 3, and adds this frame's
                                // milliseconds to each meter until that runner crosses the line.
                                for (int i = numPlayer; i >= numPlayer && i < 4; i++)
                                {
                                    if (dist[i] <= RaceDist)
                                    {
                                        aitapmeter[i] += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                                    }
                                }
                            }

                            // Compares each meter with a fresh random threshold from diff to diff
                            // + 49 ms. When it is reached, the runner gains one tap of speed and
                            // the meter restarts; with diff 65, an AI taps about every 65 to 114
                            // ms of meter time.
                            for (int i = 1; i < 4; i++)
                            {
                                if (aitapmeter[i] >= RandomNumber.Next(diff, diff + 50))
                                {
                                    runspeed[i] += .1f;
                                    aitapmeter[i] = 0;
                                }
                                // A runner past the line keeps at least jogging pace, jog, so its
                                // avatar keeps moving after finishing.
                                if (dist[i] >= RaceDist && runspeed[i] <= jog)
                                {
                                    runspeed[i] = jog;
                                }
                            }

                        }
                        //////////////////////////////////////////////////////////////////
                        // Initialises the position of the fixed hurdles in a 5m space, //
                        // as well as each runner's lane positions.                     //
                        //////////////////////////////////////////////////////////////////
                        hurdle1[0].position.Z = lane2;
                        // Hurdle Z positions match the lanes the avatars are drawn in. Slot 0 runs
                        // in lane2, slot 1 in lane1, slot 2 in lane3 and slot 3 in lane4.
                        hurdle2[0].position.Z = lane2;
                        hurdle1[1].position.Z = lane1;
                        hurdle2[1].position.Z = lane1;
                        hurdle1[2].position.Z = lane3;
                        hurdle2[2].position.Z = lane3;
                        hurdle1[3].position.Z = lane4;
                        hurdle2[3].position.Z = lane4;

                        // Before scrolling starts, the two hurdle rows sit at fixed X 5 and 10.
                        // While scrolling, they are placed relative to the leader, so they slide
                        // left as leaderDist grows while leaderPosition stays put.
                        for (int i = 0; i < 4; i++)
                        {
                            //If race has not started, move hurdles position into a 5m space
                            if (leaderDist < scrollStartDist)
                            {
                                hurdle1[i].position.X = hurdleSpacing;
                                hurdle2[i].position.X = hurdleSpacing * 2;
                            }

                            //Fixed hurdles with the leading runner at the center(distance)
                            if (leaderDist >= scrollStartDist &&
                                leaderDist <= RaceDist)
                            {
                                // Example: leaderPosition 2, leaderDist 12 and hurdleLoop 0 put
                                // hurdle1 at 2 - 12 + 5 = -5, which the wrap below then moves
                                // forward by 10.
                                hurdle1[i].position.X = (leaderPosition - leaderDist) + hurdleSpacing
                                    + hurdleLoop[0];

                                hurdle2[i].position.X = (leaderPosition - leaderDist) + (hurdleSpacing * 2)
                                    + hurdleLoop[1];
                            }
                            //Hurdle set positioning prevents hurdles appearing near the finishline
                            //Loop hurdle gap by one hurdle space.
                            if (leaderDist < RaceDist - hurdleSpacing)
                            {
                                // Wrapping stops within one hurdle spacing of the finish. When a
                                // lane's hurdle reaches -5, its row's loop offset grows by two
                                // spacings, and that lane's hurdle is stood up with its hit flag
                                // cleared.
                                if (hurdle1[i].position.X <= -5f)
                                {
                                    hurdleLoop[0] += hurdleSpacing * 2;
                                    hurdle1[i].rotation.X = 0;
                                    hurdle1Hit[i] = false;
                                }
                                if (hurdle2[i].position.X <= -5f)
                                {
                                    hurdleLoop[1] += hurdleSpacing * 2;
                                    hurdle2[i].rotation.X = 0;
                                    hurdle2Hit[i] = false;
                                }
                            }
                        }

                        // Drag: a speed at or below zero is set to zero, and then last frame's
                        // speed divided by speedInhibitor is subtracted, so faster runners slow
                        // down faster.
                        for (int i = 0; i < 4; i++)
                        {

                            //Runspeed deceleration
                            if (runspeed[i] <= 0f)
                            {
                                runspeed[i] = 0f;
                            }
                            runspeed[i] -= previousrunspeed[i] / speedInhibitor;
                        }

                        // Outside the scrolling band, the leader crosses the screen by
                        // leaderRunspeed * 0.03 a frame, the same rate at which its dist grows.
                        // Inside the band the background moves instead and leaderPosition holds
                        // still.
                        if (leaderDist <= scrollStartDist
                            || leaderDist >= RaceDist)
                        {
                            leaderPosition += leaderRunspeed * RunSpeedConst; //Represents the virtual leader of the runners
                        }

                        for (int i = 0; i < 4; i++)
                        {
                            //Distance = virtual distance times runspeed
                            dist[i] += runspeed[i] * RunSpeedConst;
                            // Each runner is drawn at its distance from the leader. A runner 3
                            // units behind a leader at X 1 is drawn at -2.
                            runnerPosition[i] = leaderPosition - (leaderDist - dist[i]);

                            // Only humans can lead, so the layout follows the furthest human.
                            // leaderRunspeed is copied only when a new furthest distance is found.
                            for (int j = 0; j < numPlayer; j++)
                            {
                                if (dist[j] > leaderDist)
                                {
                                    leaderDist = dist[j];
                                    leaderRunspeed = runspeed[j];
                                }
                            }
                        }

                        for (int i = 0; i < 4; i++)
                        {
                            // A footstep plays each time a runner's dist crosses a multiple of
                            // 2.45; for example, going from 4.8 to 4.95 crosses 4.9.
                            if ((int)(dist[i] / 2.45) >
                                (int)(previousDist[i] / 2.45))
                            {
                                soundBank.PlayCue("step");
                            }
                        }

                        //After 100m, game sets variables for winning.
                        for (int i = 0; i < 4; i++)
                        {
                            // The first runner past RaceDist sets raceWon and zeroes countdown.
                            // Each runner's raceWin flag is set only once.
                            if (dist[i] >= RaceDist && !raceWin[i])
                            {
                                raceWin[i] = true;
                                countdown = 0;
                                raceWon = true;
                            }
                        }

                        if (raceWon)
                        {
                            winMessageTimer += (float)gameTime.ElapsedGameTime.TotalSeconds;
                        }

                        //Game ends if all human players finish, or if timer exceeds 5seconds if
                        //AI finishes the race.
                        for (int i = 0; i < numPlayer; i++)
                        {
                            // The five-second end timer runs once the number of finishers, AI
                            // included, has reached numPlayer and at least one human has crossed.
                            // The break keeps it to one increment per frame.
                            if (howManyFinished >= numPlayer && raceWin[i])
                            {
                                timeoutRace += (float)gameTime.ElapsedGameTime.TotalSeconds;
                                break;
                            }
                        }

                        //Sets score and distance with respect to runners and inserts them into the
                        //score list.
                        for (int i = 0; i < 4; i++)
                        {
                            // A runner is logged on the first frame its dist lands inside the
                            // 0.25-wide window past the line. Its dist is then set to RaceDist +
                            // 0.26, so later frames skip it while it keeps moving.
                            if (dist[i] >= RaceDist && dist[i] <= RaceDist + 0.25f)
                            {
                                finishingOrderTimeText.Add(raceMinutes.ToString("0") + ":" + raceduration.ToString("00.000"));
                                finishingOrderTime.Add(totalraceduration);
                                finishingOrderName.Add(competitorNames[i]);
                                dist[i] = RaceDist + 0.26f;

                                avatarRendererPodium.Add(avatarRenderer[i]);

                                howManyFinished += 1;

                                //////////////////////////////////////////////////////////////////////
                                //  Instructions determine if there is a new world record and       //
                                // insert the name and time into the lists.                         //
                                //////////////////////////////////////////////////////////////////////
                                for (int j = 0; j < numPlayer; j++)
                                {
                                    // A record is written only when speedInhibitor is below 196
                                    // and the time beats the stored one. The slot is realRaceDist
                                    // / 100 - 1 for flat races (100 m gives 0) and (realRaceDist -
                                    // 10) / 100 + 14 for hurdles (110 m gives 15). The stored name
                                    // is runner i's.
                                    if (isHurdleRace == false && speedInhibitor < 196)
                                    {
                                        if (totalraceduration < gameData.worldRecordTime[(int)(realRaceDist / 100) - 1]
                                            && isHurdleRace == false)
                                        {
                                            gameData.worldRecordTime[(int)(realRaceDist / 100) - 1] = totalraceduration;
                                            gameData.worldRecordName[(int)(realRaceDist / 100) - 1] = competitorNames[i];
                                            gameData.worldRecordTimeText[(int)(realRaceDist / 100) - 1] =
                                                raceMinutes.ToString("0") + ":" + raceduration.ToString("00.000");
                                        }
                                    }
                                    else if (isHurdleRace == true && speedInhibitor < 196
                                        && totalraceduration < gameData.worldRecordTime[(int)((realRaceDist - 10) / 100) + 14]
                                        && isHurdleRace == true)
                                    {
                                        gameData.worldRecordTime[(int)((realRaceDist - 10) / 100) + 14] = totalraceduration;
                                        gameData.worldRecordName[(int)((realRaceDist - 10) / 100) + 14] = competitorNames[i];
                                        gameData.worldRecordTimeText[(int)((realRaceDist - 10) / 100) + 14] =
                                            raceMinutes.ToString("0") + ":" + raceduration.ToString("00.000");
                                    }
                                }
                            }

                            // Once the end timer reaches five seconds, every runner short of the
                            // line is listed as DNF, in the same frame that the race moves to the
                            // results below.
                            if (dist[i] <= RaceDist && timeoutRace >= 5)
                            {
                                finishingOrderTimeText.Add("DNF");
                                finishingOrderName.Add(competitorNames[i]);
                                avatarRendererPodium.Add(avatarRenderer[i]);

                            }
                        }
                        // Saved after all of this frame's speed changes, so next frame's drag uses
                        // the final speed.
                        for (int i = 0; i < 4; i++)
                        {
                            previousrunspeed[i] = runspeed[i];
                        }

                        //Near the finish line, a cheering crowd begins a loop.
                        if (leaderDist >= RaceDist - 15.6f && !isFinishCrowdPlaying)
                        {
                            finishCheer2 = soundBank.GetCue("finishCheer2");
                            finishCheer2.Play();
                            isFinishCrowdPlaying = true;
                        }
                        #endregion

                        if (currentState == GameState.StateGamePlaying)
                        {
                            timeout += (float)gameTime.ElapsedGameTime.TotalSeconds;

                        }

                        //Sets soundcue to end and allows story to continue
                        if (timeoutRace >= 5f)
                        {
                            // After five seconds on the end timer the game moves to the results.
                            // That state change is what triggers the save at the end of this same
                            // Update.
                            currentState = GameState.StateGameOver;
                            introMusic = soundBank.GetCue("opening");
                            introMusic.Play();

                            stadiumNoise.Stop(AudioStopOptions.Immediate);
                            finishCheer2.Stop(AudioStopOptions.Immediate);
                        }
                    }
                    break;
                #endregion

                #region Game Over
                case GameState.StateGameOver:

                    // Only slot 0's pad returns to the title. finishCheer is only stopped if
                    // raceon is set, because it is first fetched at the pistol.
                    if (gamePadState[0].Buttons.Start == ButtonState.Pressed)
                    {
                        if (previousGamePadState[0].Buttons.Start == ButtonState.Released)
                        {
                            currentState = GameState.StateTitleScreen;
                            if (raceon)
                            {
                                finishCheer.Stop(AudioStopOptions.Immediate);
                            }
                        }
                    }
                    break;
                #endregion

                #region Option Screen
                case GameState.StateOptionScreen:
                    {
                        /////////////////////////////////////////////////////////////////////
                        //Controller input determines how to scroll up/down a list and     //
                        // what values are called when the option is used.                 //
                        /////////////////////////////////////////////////////////////////////
                        if (gamePadState[0].ThumbSticks.Left.Y >= 0.2f && previousGamePadState[0].ThumbSticks.Left.Y < 0.2f
                            ||
                            gamePadState[0].DPad.Up == ButtonState.Pressed &&
                            previousGamePadState[0].DPad.Up == ButtonState.Released)
                        {
                            optionMenu.selectPrev();
                        }
                        if (gamePadState[0].ThumbSticks.Left.Y <= -0.2f && previousGamePadState[0].ThumbSticks.Left.Y > -0.2f
                            ||
                            gamePadState[0].DPad.Down == ButtonState.Pressed &&
                            previousGamePadState[0].DPad.Down == ButtonState.Released)
                        {
                            optionMenu.selectNext();
                        }
                        // Volume changes by stick X / 100 every frame while the stick is held, so
                        // full right adds 0.01 a frame, clamped to 0..1.
                        if (gamePadState[0].ThumbSticks.Left.X != 0 && optionMenu.curMenuItem == 0)
                        {
                            volumeDefault += gamePadState[0].ThumbSticks.Left.X / 100;
                            volumeDefault = MathHelper.Clamp(volumeDefault, 0f, 1f);
                        }
                        if (gamePadState[0].ThumbSticks.Left.X != 0 && optionMenu.curMenuItem == 1)
                        {
                            volumeMusic += gamePadState[0].ThumbSticks.Left.X / 100;
                            volumeMusic = MathHelper.Clamp(volumeMusic, 0f, 1f);
                        }
                        if (gamePadState[0].Buttons.A == ButtonState.Pressed &&
                            previousGamePadState[0].Buttons.A == ButtonState.Released
                            && optionMenu.curMenuItem == 2)
                        {
                            currentState = GameState.StateCreditsScreen;
                        }
                        if (gamePadState[0].Buttons.A == ButtonState.Pressed &&
                            previousGamePadState[0].Buttons.A == ButtonState.Released
                            && optionMenu.curMenuItem == 3)
                        {
                            currentState = GameState.StateTitleScreen;
                        }
                        mainMenu.update(gameTime);

                        // B also goes back to the title, but only after the first second of game
                        // time.
                        if (gamePadState[0].Buttons.B == ButtonState.Pressed &&
                                previousGamePadState[0].Buttons.B == ButtonState.Released)
                        {
                            if (gameTime.TotalGameTime.TotalSeconds > 1)
                            {
                                currentState = GameState.StateTitleScreen;
                            }
                        }
                    }
                    break;
                #endregion

                #region Race Options Screen
                case GameState.StateRaceOptionScreen:
                    {
                        /////////////////////////////////////////////////////////////////////
                        //Controller input determines how to scroll up/down a list and     //
                        // what values are called when the option is used.                 //
                        /////////////////////////////////////////////////////////////////////
                        if (gamePadState[0].ThumbSticks.Left.Y >= 0.2f && previousGamePadState[0].ThumbSticks.Left.Y < 0.2f
                            ||
                            gamePadState[0].DPad.Up == ButtonState.Pressed &&
                            previousGamePadState[0].DPad.Up == ButtonState.Released)
                        {
                            raceOptionMenu.selectPrev();
                        }
                        if (gamePadState[0].ThumbSticks.Left.Y <= -0.2f && previousGamePadState[0].ThumbSticks.Left.Y > -0.2f
                            ||
                            gamePadState[0].DPad.Down == ButtonState.Pressed &&
                            previousGamePadState[0].DPad.Down == ButtonState.Released)
                        {
                            raceOptionMenu.selectNext();
                        }
                        if (gamePadState[0].Buttons.B == ButtonState.Pressed &&
                            previousGamePadState[0].Buttons.B == ButtonState.Released)
                        {
                            currentState = GameState.StatePlayerJoinScreen;
                        }
                        // A on any item above Back opens the how-to-play screen, which leads into
                        // the race.
                        if (gamePadState[0].Buttons.A == ButtonState.Pressed &&
                            previousGamePadState[0].Buttons.A == ButtonState.Released
                            && raceOptionMenu.curMenuItem < 5)
                        {
                            currentState = GameState.StateHowToPlayScreen;
                        }
                        // In trial mode every race setting stays at its default.
                        if (Guide.IsTrialMode == false)
                        {

                            if (gamePadState[0].ThumbSticks.Left.X >= .2f && previousGamePadState[0].ThumbSticks.Left.X < 0.2f
                                || gamePadState[0].DPad.Right == ButtonState.Pressed && previousGamePadState[0].DPad.Right == ButtonState.Released)
                            {
                                // Distance moves by 100 and wraps around. Flat 1500 moving right
                                // becomes 1600 and then 100, hurdle 1510 becomes 110, and moving
                                // left from 100 gives 0 and then 1500.
                                if (raceOptionMenu.curMenuItem == 1)
                                {
                                    if (isHurdleRace == false)
                                    {
                                        if (realRaceDist < 1501)
                                        {
                                            realRaceDist += 100;
                                        }
                                        if (realRaceDist > 1500)
                                        {
                                            realRaceDist = 100;
                                        }
                                    }
                                    if (isHurdleRace == true)
                                    {
                                        if (realRaceDist < 1511)
                                        {
                                            realRaceDist += 100;
                                        }
                                        if (realRaceDist > 1510)
                                        {
                                            realRaceDist = 110;
                                        }
                                    }
                                }
                            }
                            if (gamePadState[0].ThumbSticks.Left.X <= -.2f && previousGamePadState[0].ThumbSticks.Left.X > -0.2f
                                || gamePadState[0].DPad.Left == ButtonState.Pressed && previousGamePadState[0].DPad.Left == ButtonState.Released)
                            {
                                if (raceOptionMenu.curMenuItem == 1)
                                {
                                    if (isHurdleRace == false)
                                    {
                                        if (realRaceDist > 99)
                                        {
                                            realRaceDist -= 100;
                                        }
                                        if (realRaceDist < 100)
                                        {
                                            realRaceDist = 1500;
                                        }
                                    }
                                    if (isHurdleRace == true)
                                    {
                                        if (realRaceDist > 109)
                                        {
                                            realRaceDist -= 100;
                                        }
                                        if (realRaceDist < 110)
                                        {
                                            realRaceDist = 1510;
                                        }
                                    }
                                }
                            }
                            if (gamePadState[0].ThumbSticks.Left.X >= .2f && previousGamePadState[0].ThumbSticks.Left.X < 0.2f
                                || gamePadState[0].DPad.Right == ButtonState.Pressed && previousGamePadState[0].DPad.Right == ButtonState.Released)
                            {
                                if (raceOptionMenu.curMenuItem == 2)
                                {
                                    // Left or right on Hurdles toggles it and shifts the distance
                                    // by 10, so 400 m flat becomes 410 m hurdles and both
                                    // record-index formulas stay in range.
                                    if (isHurdleRace == true)
                                    {
                                        isHurdleRace = false;
                                        realRaceDist -= 10;
                                    }
                                    else if (isHurdleRace == false)
                                    {
                                        isHurdleRace = true;
                                        realRaceDist += 10;
                                    }
                                }
                            }
                            if (gamePadState[0].ThumbSticks.Left.X <= -.2f && previousGamePadState[0].ThumbSticks.Left.X > -0.2f
                                || gamePadState[0].DPad.Left == ButtonState.Pressed && previousGamePadState[0].DPad.Left == ButtonState.Released)
                            {
                                if (raceOptionMenu.curMenuItem == 2)
                                {
                                    if (isHurdleRace == true)
                                    {
                                        isHurdleRace = false;
                                        realRaceDist -= 10;
                                    }
                                    else if (isHurdleRace == false)
                                    {
                                        isHurdleRace = true;
                                        realRaceDist += 10;
                                    }
                                }
                            }
                            // Difficulty: stick right lowers speedInhibitor, giving faster decay,
                            // by up to 2 a frame, clamped to 90..300. The int cast drops
                            // fractions, so a deflection under 0.5 changes nothing.
                            if (gamePadState[0].ThumbSticks.Left.X != 0 && raceOptionMenu.curMenuItem == 3)
                            {
                                speedInhibitor -= (int)(gamePadState[0].ThumbSticks.Left.X * 2);
                                speedInhibitor = MathHelper.Clamp(speedInhibitor, 90, 300);
                            }
                            // A.I. Skill: stick right lowers diff by 1 a frame once the deflection
                            // reaches about 0.67, which is when the int cast first gives 1; diff
                            // is clamped to 15..115.
                            if (gamePadState[0].ThumbSticks.Left.X != 0 && raceOptionMenu.curMenuItem == 4)
                            {
                                diff -= (int)(gamePadState[0].ThumbSticks.Left.X * 1.5f);
                                diff = MathHelper.Clamp(diff, 15, 115);
                            }
                            // Ties AI speed to the drag setting. Both values are mapped to 0..1,
                            // and if diff's fraction is lower (a faster AI), diff is raised to 16
                            // plus the inhibitor's fraction times 100. For example, speedInhibitor
                            // 195 (0.5) with diff 40 (0.25) sets diff to 66.
                            if ((diff * 1f - 15f) / 100f < (speedInhibitor * 1f - 90f) / 210f)
                            {
                                diff = (int)(16 + (speedInhibitor * 1f - 90f) / 210f * 100);
                            }
                        }
                        // A on Back, or B on any item, returns to player join.
                        if (gamePadState[0].Buttons.A == ButtonState.Pressed &&
                            previousGamePadState[0].Buttons.A == ButtonState.Released
                            && raceOptionMenu.curMenuItem == 5
                            || gamePadState[0].Buttons.B == ButtonState.Pressed &&
                            previousGamePadState[0].Buttons.B == ButtonState.Released)
                        {
                            currentState = GameState.StatePlayerJoinScreen;
                        }
                        mainMenu.update(gameTime);
                        break;
                    }
                #endregion

                #region Player Join Screen
                case GameState.StatePlayerJoinScreen:

                    //New Avatar Randomised
                    for (int i = 0; i < numPlayer; i++)
                    {
                        // X gives that human a new random avatar and a renderer for it.
                        if (gamePadState[i].Buttons.X == ButtonState.Pressed && previousGamePadState[i].Buttons.X == ButtonState.Released)
                        {
                            avatarDescription[i] = AvatarDescription.CreateRandom();
                            avatarRenderer[i] =
                                new AvatarRenderer(avatarDescription[i]);
                        }
                    }

                    //Starts game if player pressed A on controller 1.
                    for (int i = 0; i < numPlayer; i++)
                    {
                        // Only slot 0's pad moves on to race options; the loop repeats the same
                        // test for each human.
                        if (gamePadState[0].Buttons.A == ButtonState.Pressed
                            && previousGamePadState[0].Buttons.A == ButtonState.Released)
                        {
                            currentState = GameState.StateRaceOptionScreen;
                        }
                    }

                    //////////////////////////////////////////////////////////////////////////////
                    // Allows you to join a slot for a void empty avatar, and designates an     //
                    // available index in the slot in order.                                    //
                    //////////////////////////////////////////////////////////////////////////////
                    if (Guide.IsTrialMode == false)
                    {
                        //Slot 2 joining
                        for (int i = 0; i < 4; i++)
                        {
                            
                            // A fresh A on any physical pad fills the next free slot, keyed on
                            // numPlayer, so slots fill in order 2, 3, 4. Slot One's pad must have
                            // A released, which stops player one's own A press, which also moves
                            // the screen on, from joining.
                            if (gamePadStateJoin[i].Buttons.A == ButtonState.Pressed
                                && previousGamePadStateJoin[i].Buttons.A == ButtonState.Released
                                && numPlayer == 1)
                            {
                                if (GamePad.GetState(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One)).Buttons.A
                                    == ButtonState.Released)
                                {
                                    LogicalGamer.SetPlayerIndex(LogicalGamerIndex.Two, (PlayerIndex)i);
                                    numPlayer += 1;

                                    playerLoggedIn[1] = true;
                                    // Marking this press as already seen stops the slot-3 check
                                    // just below, which runs in the same pass with numPlayer now
                                    // 2, from counting it again.
                                    previousGamePadStateJoin[i] = gamePadStateJoin[i];

                                    // A signed-in gamer's own avatar is used when it is valid;
                                    // otherwise the slot gets a random one.
                                    if (Gamer.SignedInGamers[LogicalGamer.GetPlayerIndex(LogicalGamerIndex.Two)] != null)
                                    {
                                        avatarDescription[1] =
                                            Gamer.SignedInGamers[LogicalGamer.GetPlayerIndex(LogicalGamerIndex.Two)].Avatar;
                                        if (avatarDescription[1].IsValid == false)
                                        {
                                            avatarDescription[1] = AvatarDescription.CreateRandom();
                                        }
                                    }
                                    else
                                    {
                                        avatarDescription[1] = AvatarDescription.CreateRandom();
                                    }
                                    avatarRenderer[1] =
                                            new AvatarRenderer(avatarDescription[1]);
                                }
                            }
                            //Slot 3 joining
                            if (gamePadStateJoin[i].Buttons.A == ButtonState.Pressed
                                && previousGamePadStateJoin[i].Buttons.A == ButtonState.Released
                                && numPlayer == 2)
                            {
                                // Slot 3 joins only while the pads of slots One and Two both have
                                // A released.
                                if (GamePad.GetState(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One)).Buttons.A
                                    == ButtonState.Released)
                                {
                                    if (GamePad.GetState(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.Two)).Buttons.A
                                        == ButtonState.Released)
                                    {
                                        LogicalGamer.SetPlayerIndex(LogicalGamerIndex.Three, (PlayerIndex)i);
                                        numPlayer += 1;

                                        playerLoggedIn[2] = true;
                                        previousGamePadStateJoin[i] = gamePadStateJoin[i];


                                        if (Gamer.SignedInGamers[LogicalGamer.GetPlayerIndex(LogicalGamerIndex.Three)] != null)
                                        {
                                            avatarDescription[2] =
                                                Gamer.SignedInGamers[LogicalGamer.GetPlayerIndex(LogicalGamerIndex.Three)].Avatar;
                                            if (avatarDescription[2].IsValid == false)
                                            {
                                                avatarDescription[2] = AvatarDescription.CreateRandom();
                                            }
                                        }
                                        else
                                        {
                                            avatarDescription[2] = AvatarDescription.CreateRandom();
                                        }
                                        avatarRenderer[2] =
                                            new AvatarRenderer(avatarDescription[2]);
                                    }
                                }
                            }
                            //Slot 4 joining
                            if (gamePadStateJoin[i].Buttons.A == ButtonState.Pressed
                                && previousGamePadStateJoin[i].Buttons.A == ButtonState.Released
                               && numPlayer == 3)
                            {
                                // For slot 4 the first two physical pads, unless one is the pad
                                // joining, must also have A released, on top of the logical pads
                                // checked below.
                                if ((PlayerIndex)i == PlayerIndex.One || GamePad.GetState(PlayerIndex.One).Buttons.A
                                    == ButtonState.Released)
                                {
                                    if ((PlayerIndex)i == PlayerIndex.Two || GamePad.GetState(PlayerIndex.Two).Buttons.A
                                        == ButtonState.Released)
                                    {
                                        if (GamePad.GetState(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One)).Buttons.A
                                            == ButtonState.Released)
                                        {
                                            if (GamePad.GetState(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.Two)).Buttons.A
                                                == ButtonState.Released)
                                            {
                                                if (GamePad.GetState(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.Three)).Buttons.A
                                                    == ButtonState.Released)
                                                {
                                                    LogicalGamer.SetPlayerIndex(LogicalGamerIndex.Four, (PlayerIndex)i);
                                                    numPlayer += 1;

                                                    playerLoggedIn[3] = true;
                                                    previousGamePadStateJoin[i] = gamePadStateJoin[i];


                                                    if (Gamer.SignedInGamers[LogicalGamer.GetPlayerIndex(LogicalGamerIndex.Four)] != null)
                                                    {
                                                        avatarDescription[3] =
                                                            Gamer.SignedInGamers[LogicalGamer.GetPlayerIndex(LogicalGamerIndex.Four)].Avatar;
                                                        if (avatarDescription[3].IsValid == false)
                                                        {
                                                            avatarDescription[3] = AvatarDescription.CreateRandom();
                                                        }
                                                    }
                                                    else
                                                    {
                                                        avatarDescription[3] = AvatarDescription.CreateRandom();
                                                    }
                                                    avatarRenderer[3] =
                                                        new AvatarRenderer(avatarDescription[3]);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    //Goes back to Title screen
                    if (gamePadState[0].Buttons.B == ButtonState.Pressed && previousGamePadState[0].Buttons.B == ButtonState.Released)
                    {
                        currentState = GameState.StateTitleScreen;
                    }

                    //Resets players
                    if (gamePadState[0].Buttons.Y == ButtonState.Pressed && previousGamePadState[0].Buttons.Y == ButtonState.Released)
                    {
                        // Y drops all joined players. Slots 1 to 3 get default names, random
                        // avatars and no login, and slots Two to Four map back to pad One; the
                        // assignments repeated inside the loop give the same result on each pass.
                        for (int i = 1; i < 4; i++)
                        {
                            competitorNames[i] = "Player " + (i + 1).ToString();
                            numPlayer = 1;
                            playerLoggedIn[i] = false;
                            LogicalGamer.SetPlayerIndex(LogicalGamerIndex.Two, PlayerIndex.One);
                            LogicalGamer.SetPlayerIndex(LogicalGamerIndex.Three, PlayerIndex.One);
                            LogicalGamer.SetPlayerIndex(LogicalGamerIndex.Four, PlayerIndex.One);
                            avatarDescription[i] = AvatarDescription.CreateRandom();
                            avatarRenderer[i] =
                                new AvatarRenderer(avatarDescription[i]);
                        }
                    }

                    // Back copies each human's signed-in avatar, or a random one if none is valid.
                    // The press is checked on slot 0's pad but applies to every human slot.
                    for (int i = 0; i < numPlayer; i++)
                    {
                        //Allows local player 1 to copy Xbox 360 avatar by pressing Back
                        if (gamePadState[0].Buttons.Back == ButtonState.Pressed &&
                            previousGamePadState[0].Buttons.Back == ButtonState.Released)
                        {
                            if (Gamer.SignedInGamers[LogicalGamer.GetPlayerIndex((LogicalGamerIndex)i)] != null)
                            {
                                avatarDescription[i] =
                                    Gamer.SignedInGamers[LogicalGamer.GetPlayerIndex((LogicalGamerIndex)i)].Avatar;
                                if (avatarDescription[i].IsValid == false)
                                {
                                    avatarDescription[i] = AvatarDescription.CreateRandom();
                                }
                            }
                            else
                            {
                                avatarDescription[i] = AvatarDescription.CreateRandom();
                            }
                            avatarRenderer[i] =
                                new AvatarRenderer(avatarDescription[i]);
                        }
                    }

                    break;
                #endregion

                #region Press Start Screen
                case GameState.StatePressStartScreen:

                    //Determine which controller to use
                    for (int i = 0; i < 4; i++)
                    {

                        // Start on any physical pad, after the first second, makes that pad slot
                        // One. The switch from press-start to title is what triggers the load at
                        // the end of this Update.
                        if (GamePad.GetState((PlayerIndex)i).Buttons.Start == ButtonState.Pressed)
                        {
                            if (gameTime.TotalGameTime.TotalSeconds > 1)
                            {
                                LogicalGamer.SetPlayerIndex(LogicalGamerIndex.One, (PlayerIndex)i);
                                currentState = GameState.StateTitleScreen;
                                playerLoggedIn[0] = true;

                                introMusic = soundBank.GetCue("opening");
                                introMusic.Play();

                                // Builds avatars for the current human slots from their signed-in
                                // profiles, falling back to random ones.
                                for (int j = 0; j < numPlayer; j++)
                                {

                                    if (Gamer.SignedInGamers[LogicalGamer.GetPlayerIndex((LogicalGamerIndex)j)] != null)
                                    {
                                        avatarDescription[j] =
                                            Gamer.SignedInGamers[LogicalGamer.GetPlayerIndex((LogicalGamerIndex)j)].Avatar;
                                        if (avatarDescription[j].IsValid == false)
                                        {
                                            avatarDescription[j] = AvatarDescription.CreateRandom();
                                        }
                                    }
                                    else
                                    {
                                        avatarDescription[j] = AvatarDescription.CreateRandom();
                                    }
                                    avatarRenderer[j] =
                                        new AvatarRenderer(avatarDescription[j]);
                                }
                            }

                        }
                    }

                    break;
                #endregion

                #region How To Play
                case GameState.StateHowToPlayScreen:
                    // A starts the race after the first second: the intro music stops and the
                    // stadium noise starts, and the race code later stops that cue when it ends.
                    if (gamePadState[0].Buttons.A == ButtonState.Pressed &&
                        previousGamePadState[0].Buttons.A == ButtonState.Released)
                    {
                        if (gameTime.TotalGameTime.TotalSeconds > 1)
                        {
                            currentState = GameState.StateGamePlaying;
                            introMusic.Stop(AudioStopOptions.Immediate);
                            stadiumNoise = soundBank.GetCue("stadiumnoise");
                            stadiumNoise.Play();
                        }
                    }
                    if (gamePadState[0].Buttons.B == ButtonState.Pressed &&
                        previousGamePadState[0].Buttons.B == ButtonState.Released)
                    {
                        currentState = GameState.StateRaceOptionScreen;
                    }
                    break;
                #endregion

                #region World Records

                case GameState.StateWorldRecordScreen:

                    if (gamePadState[0].Buttons.B == ButtonState.Pressed &&
                        previousGamePadState[0].Buttons.B == ButtonState.Released)
                    {
                        if (gameTime.TotalGameTime.TotalSeconds > 1)
                        {
                            currentState = GameState.StateTitleScreen;
                        }
                    }
                    break;

                #endregion

                #region Credits Screen

                case GameState.StateCreditsScreen:

                    if (gamePadState[0].Buttons.B == ButtonState.Pressed &&
                        previousGamePadState[0].Buttons.B == ButtonState.Released)
                    {
                        if (gameTime.TotalGameTime.TotalSeconds > 1)
                        {
                            currentState = GameState.StateOptionScreen;
                        }
                    }
                    break;

                #endregion
            #endregion
            }

            #region Saving and Loading Storage

            //If the player begins or finishes a game, and the device is disconnected, this
            //content will be triggered to prompt the player to choose a device.
            if (storageFail)
            {
                // Shows the error once the guide is free, then clears the flag so the box is not
                // shown again until another failure.
                if (!Guide.IsVisible)
                {
                    string title = "Storage Error";
                    string message = "Your designated storage device is not registering. Please ensure it is securely inserted into the appropriate "
                         + "slot otherwise world records will not be saved.";
                    List<string> buttons = new List<string>();
                    buttons.Add("Ok");
                    Guide.BeginShowMessageBox(title, message, buttons, 0,
                        MessageBoxIcon.Error, new AsyncCallback(MessageBoxDelegate), new object());
                    storageFail = false;
                }
            }
            else
            {
                if (!Guide.IsVisible && !operationPending && !noStorageWanted)
                {
                    // Saves on the one frame a race ends (GameOver now, GamePlaying last frame),
                    // or when trial mode turns off anywhere except the press-start screen. A
                    // missing or disconnected device opens the selector, and its callback does the
                    // save.
                    if (currentState == GameState.StateGameOver && previousGameState == GameState.StateGamePlaying
                        || previousTrialMode == true && Guide.IsTrialMode == false
                        && currentState != GameState.StatePressStartScreen)
                    {
                        if (StorageDevice == null || !StorageDevice.IsConnected)
                        {
                            operationPending = true;
                            isSaving = true;
                            Guide.BeginShowStorageDeviceSelector(new AsyncCallback(FindStorageDevice),
                                "saveRequest");
                        }
                        else
                        {
                            operationPending = true;
                            isSaving = true;
                            SaveGame(StorageDevice);
                        }
                    }
                    //Triggers loading upon pressing start screen
                    if (previousGameState == GameState.StatePressStartScreen
                        && currentState == GameState.StateTitleScreen)
                    {
                        // Loads on the frame the press-start screen gives way to the title, by the
                        // same device rule as saving.
                        if (StorageDevice == null || !StorageDevice.IsConnected)
                        {
                            operationPending = true;
                            isLoading = true;
                            Guide.BeginShowStorageDeviceSelector(new AsyncCallback(FindStorageDevice),
                                "loadRequest");
                        }
                        else
                        {
                            operationPending = true;
                            isLoading = true;
                            LoadGame(StorageDevice);
                        }
                    }
                }
            }

            #endregion


            // Recorded after the storage checks, so each transition above is seen for exactly one
            // frame.
            previousGameState = currentState;
            previousTrialMode = Guide.IsTrialMode;
            #region Input positioning Reset

            //Resets variables to adjust to any new information.
            for (int i = 0; i < 4; i++)
            {
                // Copies for next frame's edge checks. A join press already marked as seen is
                // overwritten here with the same value.
                previousGamePadState[i] = gamePadState[i];
                previousGamePadStateJoin[i] = gamePadStateJoin[i];
                previousDist[i] = dist[i];
            }

            #endregion

            // The audio engine must be updated every frame for cues and category volumes to take
            // effect.
            audioEngine.Update();
            base.Update(gameTime);
        }

        /// <summary>
        /// Callback for the storage error box; it records that the box has closed.
        /// </summary>
        public void MessageBoxDelegate(IAsyncResult result)
        {
            messageBoxClosed = true;
        }

        #region Hurdle jumping
        /// <summary>
        /// Handles takeoff, the jump arc and hurdle contact for all four runners in hurdle races,
        /// and does nothing otherwise. The race code calls it every frame once raceon is set,
        /// before taps and drag.
        /// </summary>
        public void HurdleJump(GameTime gameTime)
        {
            if (isHurdleRace == true)
            {
                for (int i = 0; i < 4; i++)
                {

                    //////////////////////////////////////////////////////////////////////////
                    //    Instructions determine whether a runner has activated a hurdle    //
                    // jump, using the height to set a threshold for clearing and hitting   //
                    // a hurdle and using time by incrementing through frames to save       //
                    // computer power and to preserve consistancy across all computers      //
                    // and speeds.                                                          //
                    //////////////////////////////////////////////////////////////////////////
                    if (hurdleJumpHeight[i] == 0 && i < numPlayer)
                    {
                        // Humans jump on a fresh X press, only while on the ground and not already
                        // jumping.
                        if (gamePadState[i].Buttons.X == ButtonState.Pressed)
                        {
                            if (previousGamePadState[i].Buttons.X == ButtonState.Released &&
                                isHurdleJumping[i] == false)
                            {
                                hurdleJumpTime[i] = 0f;
                                isHurdleJumping[i] = true;

                            }
                        }
                    }
                    if (numPlayer < 4)
                    {
                        // AI takeoff: for each hurdle at 5 * j, an AI runner jumps once inside a
                        // lead-in zone of 7.5 / random(7, diff / 2) * runspeed / 2 before it. With
                        // diff 65 and speed 5 that zone is about 0.6 to 2.7 units. The block sits
                        // inside the per-runner loop, so it runs once per runner each frame.
                        for (int j = 1; j < ((realRaceDist - 10) / 10) + 1; j++)
                        {
                            for (int k = numPlayer; k >= numPlayer && k < 4; k++)
                            {
                                if (dist[k] > (hurdleSpacing * j) -
                                    ((7.5f / RandomNumber.Next(7, diff / 2)) * (runspeed[k] / 2))
                                    && dist[k] < (hurdleSpacing * j) && isHurdleJumping[k] == false)
                                {
                                    hurdleJumpTime[k] = 0f;
                                    isHurdleJumping[k] = true;
                                }
                            }
                        }
                    }

                    //If a hurdle jump is occuring, the time increments up.
                    if (isHurdleJumping[i])
                    {
                        // Whole elapsed milliseconds add up, so the gravity term grows with time
                        // in the air. With 16 ms frames the runner peaks near 0.53 after about 18
                        // frames and lands after about 37, roughly 0.6 s.
                        hurdleJumpTime[i] += gameTime.ElapsedGameTime.Milliseconds;
                        hurdleJumpHeight[i] += hurdleJumpHeightVelocity;
                        hurdleJumpHeight[i] -= hurdleGravity * (hurdleJumpTime[i] / 200);
                    }

                    //If a hurdle jump has exceeded its cycle time, it is set to 0, therefore ending
                    //the jump cycle.
                    if (hurdleJumpHeight[i] < 0)
                    {
                        // Landing ends the jump and sets height to exactly 0, so the human takeoff
                        // test can pass again.
                        hurdleJumpHeight[i] = 0;
                        isHurdleJumping[i] = false;
                    }


                    //Two instructions below are first & second hurdle checks that use the runner
                    //as a locator point to determine when to move the hurdles down and with
                    //animation in place.
                    for (int j = 0; j < ((realRaceDist - 10) / 10); j++)
                    {
                        // First-row hurdles sit at odd multiples of 5 (5, 15, 25, ...). A runner
                        // within 0.1 of one while lower than hurdleClearHeight has its speed
                        // divided by 1.4 on each such frame, so 5 drops to about 3.57. The loop
                        // bound gives one hurdle pair every 10 units over the race.
                        if (dist[i] >= hurdleSpacing * (j + 1) * 2 - hurdleSpacing - 0.1f
                            && dist[i] <= hurdleSpacing * (j + 1) * 2 - hurdleSpacing + 0.1f
                            && hurdleJumpHeight[i] < hurdleClearHeight)
                        {
                            runspeed[i] /= 1.4f;
                            hurdle1Hit[i] = true;
                        }
                        // Knocked hurdles tip by 1 degree per 10 ms, once a frame (on the first
                        // pass of this loop), clamped to -90 degrees. The sound plays only during
                        // the first degree of the fall and never for a runner who has finished.
                        if (hurdle1Hit[i] &&
                            runnerPosition[i] > -1.5f && j == 0)
                        {
                            hurdle1[i].rotation.X -= MathHelper.ToRadians(1.0f) * (gameTime.ElapsedGameTime.Milliseconds / 10);
                            hurdle1[i].rotation.X = MathHelper.Clamp(hurdle1[i].rotation.X, MathHelper.ToRadians(-90), 0);

                            if (hurdle1[i].rotation.X >= MathHelper.ToRadians(-1) && raceWin[i] == false)
                            {
                                hurdleHit = soundBank.GetCue("hurdlehit");
                                hurdleHit.Play();
                            }
                        }
                        // Second-row hurdles sit at even multiples of 5 (10, 20, ...), using the
                        // same window and speed loss.
                        if (dist[i] >= hurdleSpacing * (j + 1) * 2 - 0.1f
                            && dist[i] <= hurdleSpacing * (j + 1) * 2 + 0.1f
                            && hurdleJumpHeight[i] < hurdleClearHeight)
                        {
                            runspeed[i] /= 1.4f;
                            hurdle2Hit[i] = true;
                        }
                        if (hurdle2Hit[i] &&
                            runnerPosition[i] > -1.5f && j == 0)
                        {
                            hurdle2[i].rotation.X -= MathHelper.ToRadians(1.0f) * (gameTime.ElapsedGameTime.Milliseconds / 10);
                            hurdle2[i].rotation.X = MathHelper.Clamp(hurdle2[i].rotation.X, MathHelper.ToRadians(-90), 0);

                            if (hurdle2[i].rotation.X >= MathHelper.ToRadians(-1) && raceWin[i] == false)
                            {
                                hurdleHit = soundBank.GetCue("hurdlehit");
                                hurdleHit.Play();
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region Reset
        /// <summary>
        /// Returns all race state to pre-race values. It runs on every title-screen frame and when
        /// Y is pressed after a false start. Player count, names, avatars, settings, records and
        /// the AI tap meters are kept.
        /// </summary>
        private void reset()
        {

            raceon = false;
            raceready = false;
            falsestart = false;

            totalraceduration = 0;
            raceduration = 0;
            raceMinutes = 0;

            countdown = 0;
            // Moves the finish line back off the right edge of the screen.
            sprintfinish.position.X = 1480;

            timeout = 0;
            timeoutRace = 0;
            countdown = 0;

            // Clearing the results here means the results screen only ever sees entries from the
            // latest race.
            finishingOrderName.Clear();
            finishingOrderTime.Clear();
            finishingOrderTimeText.Clear();
            avatarRendererPodium.Clear();

            leaderPosition = 0;
            leaderDist = 0;
            leaderRunspeed = 0;
            howManyFinished = 0;

            raceWon = false;
            winMessageTimer = 0;

            hurdleLoop[0] = 0;
            hurdleLoop[1] = 0;
            for (int i = 0; i < 4; i++)
            {
                hurdle1[i].rotation.X = 0;
                hurdle2[i].rotation.X = 0;
                hurdle1Hit[i] = false;
                hurdle2Hit[i] = false;

                raceWin[i] = false;
                runspeed[i] = 0;
                dist[i] = 0;
            }
            isFinishCrowdPlaying = false;
            gamePaused = false;
        }
        #endregion

        #region Draw

        /// <summary>
        /// Clears the screen and then draws the screen for currentState. 2D layers use SpriteBatch,
        /// while avatars and hurdles are drawn in 3D between batches. The empty batch at the end
        /// and base.Draw run for every state.
        /// </summary>
        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.CornflowerBlue);

            switch (currentState)
            {
                #region Title Screen
                case GameState.StateTitleScreen:
                    spriteBatch.Begin();
                    spriteBatch.Draw(titlescreen, viewportRect, Color.White);
                    spriteBatch.End();

                    #region Draw Menu Items
                    if (!Guide.IsTrialMode)
                    {
                        mainMenu.Draw(spriteBatch);
                    }
                    else
                    {
                        mainMenuTrial.Draw(spriteBatch);
                    }
                    #endregion

                    #region Avatar Dance
                    if (avatarRenderer != null)
                    {
                        // Slot 0's avatar is turned 180 degrees to face the menu camera, scaled to
                        // 0.6 and raised by 0.2, playing pose 0.
                        avatarRenderer[0].World =
                            Matrix.CreateRotationY(MathHelper.ToRadians(180)) 
                            * Matrix.CreateScale(.6f)
                            * Matrix.CreateTranslation(0f,  .2f, 0f);

                        avatarRenderer[0].View = cameraViewMatrix;
                        avatarRenderer[0].Projection = cameraProjectionMatrix;
                        avatarRenderer[0].Draw(customAnimationsPose[0].BoneTransforms, customExpression);
                    }
                    #endregion

                    #region Sprite Flag Animation
                    spriteBatch.Begin();
                    spriteBatch.Draw(fireBowl, spriteDestinationRect, spriteSourceRect, Color.White);
                    spriteBatch.End();
                    #endregion

                    break;
                #endregion

                #region Gameplay Actions
                case GameState.StateGamePlaying:

                    #region Background Sprites
                    spriteBatch.Begin();
                    spriteBatch.Draw(mBackgroundOne.sprite, mBackgroundOne.position, null, Color.White, mBackgroundOne.rotation,
                        mBackgroundOne.center, 1f, SpriteEffects.None, 1f);
                    spriteBatch.Draw(mBackgroundTwo.sprite, mBackgroundTwo.position, null, Color.White, mBackgroundTwo.rotation,
                        mBackgroundTwo.center, 1f, SpriteEffects.None, 1f);
                    spriteBatch.Draw(mBackgroundThree.sprite, mBackgroundThree.position, null, Color.White, mBackgroundThree.rotation,
                        mBackgroundThree.center, 1f, SpriteEffects.None, 1f);

                    // Props are drawn at twice their tile's offset from -320 and +320, so they
                    // move twice as fast as the tiles. A tile at -100 puts prop a at -840 and prop
                    // b at 440.
                    spriteBatch.Draw(scrollprop01, new Rectangle((BGPinBoardOne.X - 320) * 2,
                        BGPinBoardOne.Y, BGPinBoardOne.Width, BGPinBoardOne.Height), Color.White);
                    spriteBatch.Draw(scrollprop01b, new Rectangle((BGPinBoardOne.X + 320) * 2,
                        BGPinBoardOne.Y, BGPinBoardOne.Width, BGPinBoardOne.Height), Color.White);

                    spriteBatch.Draw(scrollprop02, new Rectangle((BGPinBoardTwo.X - 320) * 2,
                        BGPinBoardTwo.Y, BGPinBoardTwo.Width, BGPinBoardTwo.Height), Color.White);
                    spriteBatch.Draw(scrollprop02b, new Rectangle((BGPinBoardTwo.X + 320) * 2,
                        BGPinBoardTwo.Y, BGPinBoardTwo.Width, BGPinBoardTwo.Height), Color.White);

                    spriteBatch.Draw(scrollprop03, new Rectangle((BGPinBoardThree.X - 320) * 2,
                        BGPinBoardThree.Y, BGPinBoardThree.Width, BGPinBoardThree.Height), Color.White);
                    spriteBatch.Draw(scrollprop03b, new Rectangle((BGPinBoardThree.X + 320) * 2,
                        BGPinBoardThree.Y, BGPinBoardThree.Width, BGPinBoardThree.Height), Color.White);

                    spriteBatch.Draw(sprinttrack, viewportRect, Color.White);

                    spriteBatch.Draw(sprintfinish.sprite, sprintfinish.position, null, Color.White, sprintfinish.rotation,
                        sprintfinish.center, 1f, SpriteEffects.None, 1f);
                    spriteBatch.End();

                    // SpriteBatch changes the depth, blend and sampler states, so they are
                    // restored before the 3D hurdles and avatars are drawn.
                    Restore3DDepth();
                    #endregion

                    #region World, Hurdle and Avatar Setup

                    // Hurdles are drawn only in hurdle races, the only races in which HurdleJump
                    // does anything.
                    if (isHurdleRace)
                    {
                        for (int i = 0; i < 4; i++)
                        {
                            DrawThreeDObject(hurdle1[i]);
                            DrawThreeDObject(hurdle2[i]);
                        }
                    }

                    if (avatarRenderer != null)
                    {
                        // Slot 0 runs in lane2 and the others in lane1, lane3 and lane4. Jump height
                        // lifts the avatar on Y.
                        avatarRenderer[0].World =
                            Matrix.CreateRotationY(MathHelper.ToRadians(270f))
                            * Matrix.CreateScale(.6f)
                            * Matrix.CreateTranslation(runnerPosition[0], hurdleJumpHeight[0], lane2);

                        avatarRenderer[0].View = cameraRaceViewMatrix;
                        avatarRenderer[0].Projection = cameraProjectionMatrix;
                        avatarRenderer[0].Draw(currentBoneTransforms[0], customExpression);
                    }
                    // Slots 1 to 3 are drawn whether human or AI; LoadUserAvatar has already given
                    // every slot a renderer.
                    if (avatarRenderer[1] != null)
                    {
                        avatarRenderer[1].World =
                            Matrix.CreateRotationY(MathHelper.ToRadians(270))
                            * Matrix.CreateScale(.6f)
                            * Matrix.CreateTranslation(runnerPosition[1], hurdleJumpHeight[1], lane1);

                        avatarRenderer[1].View = cameraRaceViewMatrix;
                        avatarRenderer[1].Projection = cameraProjectionMatrix;
                        avatarRenderer[1].Draw(currentBoneTransforms[1], customExpression);
                    }

                    if (avatarRenderer[2] != null)
                    {
                        avatarRenderer[2].World =
                            Matrix.CreateRotationY(MathHelper.ToRadians(270))
                            * Matrix.CreateScale(.6f)
                            * Matrix.CreateTranslation(runnerPosition[2], hurdleJumpHeight[2], lane3);

                        avatarRenderer[2].View = cameraRaceViewMatrix;
                        avatarRenderer[2].Projection = cameraProjectionMatrix;
                        avatarRenderer[2].Draw(currentBoneTransforms[2], customExpression);
                    }

                    if (avatarRenderer[3] != null)
                    {
                        avatarRenderer[3].World =
                            Matrix.CreateRotationY(MathHelper.ToRadians(270))
                            * Matrix.CreateScale(.6f)
                            * Matrix.CreateTranslation(runnerPosition[3], hurdleJumpHeight[3], lane4);

                        avatarRenderer[3].View = cameraRaceViewMatrix;
                        avatarRenderer[3].Projection = cameraProjectionMatrix;
                        avatarRenderer[3].Draw(currentBoneTransforms[3], customExpression);
                    }
                    #endregion

                    spriteBatch.Begin();

                    #region Start Sequence Sprites

                    // The start overlays follow countdown: marks from 0.1 to 2 s, set from 2.5 to
                    // 4.5 s, and go from 5 to 6.5 s, with none while a false start is shown.
                    // countdown is set to 0 at the first finish, so they do not come back.
                    if (countdown >= .1f && countdown <= 2f && falsestart == false)
                    {
                        spriteBatch.Draw(startmark, viewportRect, Color.White);
                    }
                    if (countdown >= 2.5f && countdown <= 4.5f && falsestart == false)
                    {
                        spriteBatch.Draw(startset, viewportRect, Color.White);
                    }
                    if (countdown >= 5.0f && countdown <= 6.5f && falsestart == false)
                    {
                        spriteBatch.Draw(startgo, viewportRect, Color.White);
                    }

                    if (falsestart)
                    {
                        spriteBatch.Draw(startfalse, viewportRect, Color.White);
                    }

                    #endregion

                    #region Winning Notification
                    // The banner is centred by subtracting half its measured size from the screen
                    // centre. It shows for four seconds after the first finish and names the first
                    // entry in the results.
                    if (raceWon && winMessageTimer < 4f)
                    {
                        string output = finishingOrderName[0] + " Wins!";
                        Vector2 FontOrigin = font.MeasureString(output);
                        Vector2 FontPos = new Vector2(GraphicsDevice.Viewport.Width / 2,
                            GraphicsDevice.Viewport.Height / 2);

                        spriteBatch.DrawString(font, output, FontPos - FontOrigin / 2, Color.White);
                    }
                    #endregion

                    #region HUD

                    //Displays the HUD image of a speedometer, and shows the player character currently being
                    //displayed.
                    if (debug == false)
                    {
                        spriteBatch.Draw(hudSpeedo, viewportRect, Color.White);

                        for (int i = 0; i < 4; i++)
                        {
                            spriteBatch.Draw(hudSpeedoHighlight, hudSpeedoPos[i], hudSpeedoMask[i], Color.White);

                            if (dist[i] <= RaceDist)
                            {
                                // Remaining metres are (RaceDist - dist) * 2, truncated, so
                                // RaceDist 50 and dist 12.3 shows 75m. A runner past the line
                                // shows 0m.
                                spriteBatch.DrawString(fonthud, ((int)((RaceDist - dist[i]) * 2)).ToString() + "m",
                                    new Vector2(160 + (263 * i), 525), Color.Black);
                            }
                            else
                            {
                                spriteBatch.DrawString(fonthud, "0m",
                                    new Vector2(160 + (263 * i), 525), Color.Black);
                            }

                            spriteBatch.DrawString(fonthud, competitorNames[i],
                                new Vector2(146 + (263 * i), 589), Color.Black);
                        }

                        if (gamePaused)
                        {
                            spriteBatch.Draw(pauseScreen, viewportRect, Color.White);
                        }
                    }

                    //Displays a clock showing minutes and seconds, and a record of the time to beat.
                    spriteBatch.DrawString(font, raceMinutes.ToString("0") + ":" + raceduration.ToString("00.000"),
                        new Vector2(900, 100), Color.Black);

                    // The record shown uses the same index formulas as the code that writes
                    // records.
                    if (isHurdleRace == false)
                    {
                        spriteBatch.DrawString(fontSmall, "WR - " +
                            gameData.worldRecordTimeText[(int)(realRaceDist / 100) - 1],
                            new Vector2(900, 150), Color.Black);
                    }

                    if (isHurdleRace == true)
                    {
                        spriteBatch.DrawString(fontSmall, "WR - " +
                            gameData.worldRecordTimeText[(int)((realRaceDist - 10) / 100) + 14],
                            new Vector2(900, 150), Color.Black);
                    }

                    #endregion

                    #region Debug
                    // debug starts false and nothing shown here sets it.
                    if (debug)
                    {
                        spriteBatch.Draw(debuggrid, viewportRect, Color.White);
                        #region debugwriting
                        spriteBatch.DrawString(fontDebug, "runnerPosition " + runnerPosition[0].ToString(),
                            new Vector2((scoreDrawPoint.X * viewportRect.Width) -
                            (200 * 2),
                            (scoreDrawPoint.Y * viewportRect.Height) + 40),
                            Color.Yellow);

                        spriteBatch.DrawString(fontDebug, "leaderPosition " + leaderPosition.ToString(),
                            new Vector2((scoreDrawPoint.X * viewportRect.Width) -
                            (200 * 2),
                            (scoreDrawPoint.Y * viewportRect.Height) + 20),
                            Color.Yellow);

                        spriteBatch.DrawString(fontDebug, "dist[0] " + dist[0].ToString("0"),
                            new Vector2((scoreDrawPoint.X * viewportRect.Width) -
                            200,
                            (scoreDrawPoint.Y * viewportRect.Height)),
                            Color.Yellow);

                        spriteBatch.DrawString(fontDebug, "dist[1] " + dist[1].ToString("0"),
                            new Vector2((scoreDrawPoint.X * viewportRect.Width) -
                            200,
                            (scoreDrawPoint.Y * viewportRect.Height) - 20),
                            Color.Yellow);

                        spriteBatch.DrawString(fontDebug, "leaderDist " + leaderDist.ToString("0"),
                            new Vector2((scoreDrawPoint.X * viewportRect.Width) -
                            200,
                            (scoreDrawPoint.Y * viewportRect.Height) - 40),
                            Color.Yellow);

                        spriteBatch.DrawString(fontDebug, "tappingInhib " + speedInhibitor.ToString("0"),
                            new Vector2((scoreDrawPoint.X * viewportRect.Width) -
                            200,
                            (scoreDrawPoint.Y * viewportRect.Height) - 60),
                            Color.Yellow);

                        spriteBatch.DrawString(fontDebug, "runspeed[0] " + (runspeed[0]).ToString("0") + "MPH",
                            new Vector2(scoreDrawPoint.X * viewportRect.Width,
                                scoreDrawPoint.Y * viewportRect.Height),
                            Color.Yellow);

                        spriteBatch.DrawString(fontDebug, "runspeed[0] " + (runspeed[1]).ToString("0") + "MPH",
                            new Vector2(scoreDrawPoint.X * viewportRect.Width,
                                scoreDrawPoint.Y * viewportRect.Height + 20),
                            Color.Yellow);

                        spriteBatch.DrawString(fontDebug, "aitapmeter " + (aitapmeter[1]).ToString("0.00"),
                            new Vector2((scoreDrawPoint.X * viewportRect.Width),
                            (scoreDrawPoint.Y * viewportRect.Height) - 40),
                            Color.Yellow);

                        spriteBatch.DrawString(fontDebug, "Race on: " + raceon.ToString(),
                            new Vector2(scoreDrawPoint.X * viewportRect.Width,
                                scoreDrawPoint.Y * viewportRect.Height - 20),
                            Color.Yellow);

                        spriteBatch.DrawString(fontDebug, "raceduration " + raceduration.ToString("0:00:000"),
                            new Vector2(scoreDrawPoint.X * viewportRect.Width,
                                scoreDrawPoint.Y * viewportRect.Height - 80),
                            Color.Yellow);

                        spriteBatch.DrawString(fontDebug, "Countdown: " + countdown.ToString("0.00"),
                            new Vector2(scoreDrawPoint.X * viewportRect.Width,
                                scoreDrawPoint.Y * viewportRect.Height - 100),
                            Color.Yellow);

                        spriteBatch.DrawString(fontDebug, "False Starts: " + falsestartcount.ToString(),
                            new Vector2(scoreDrawPoint.X * viewportRect.Width,
                                scoreDrawPoint.Y * viewportRect.Height - 60),
                            Color.Yellow);

                        spriteBatch.DrawString(fontDebug, "Debug: " + debug.ToString(),
                            new Vector2(scoreDrawPoint.X * viewportRect.Width,
                                scoreDrawPoint.Y * viewportRect.Height + 40),
                            Color.Yellow);
                        #endregion
                    }
                    #endregion

                    spriteBatch.End();
                    break;
                #endregion

                #region Game Over
                case GameState.StateGameOver:

                    spriteBatch.Begin();
                    spriteBatch.Draw(gameoverscreen, viewportRect, Color.White);

                    //////////////////////////////////////////////////////////////////
                    //Positioning for the winners table using the Y to determine the//
                    //list order and X to determine the start of the list/time       //
                    //value.                                                        //
                    //////////////////////////////////////////////////////////////////
                    float listPosOneY = (viewportRect.Height / 2) - 60;
                    float listPosTwoY = (viewportRect.Height / 2) - 20;
                    float listPosThreeY = (viewportRect.Height / 2) + 20;
                    float listPosFourY = (viewportRect.Height / 2) + 60;
                    float namePosX = (viewportRect.Width / 2) - 340;
                    float timePosX = (viewportRect.Width / 2) - 60;


                    // Reads entries 0 to 3 directly, so the results lists must hold at least four
                    // entries when this screen is drawn. Names go at x 300 and times at x 580, on
                    // rows at y 300, 340, 380 and 420.
                    spriteBatch.DrawString(fontSmall, finishingOrderName[0],
                        new Vector2(namePosX, listPosOneY), Color.White);
                    spriteBatch.DrawString(fontSmall, finishingOrderTimeText[0],
                        new Vector2(timePosX, listPosOneY), Color.White);
                    spriteBatch.DrawString(fontSmall, finishingOrderName[1],
                        new Vector2(namePosX, listPosTwoY), Color.White);
                    spriteBatch.DrawString(fontSmall, finishingOrderTimeText[1],
                        new Vector2(timePosX, listPosTwoY), Color.White);
                    spriteBatch.DrawString(fontSmall, finishingOrderName[2],
                        new Vector2(namePosX, listPosThreeY), Color.White);
                    spriteBatch.DrawString(fontSmall, finishingOrderTimeText[2],
                        new Vector2(timePosX, listPosThreeY), Color.White);
                    spriteBatch.DrawString(fontSmall, finishingOrderName[3],
                        new Vector2(namePosX, listPosFourY), Color.White);
                    spriteBatch.DrawString(fontSmall, finishingOrderTimeText[3],
                        new Vector2(timePosX, listPosFourY), Color.White);

                    spriteBatch.End();

                    // Podium layout: first place celebrates high in the centre, second and third
                    // clap on either side, and fourth stands to the left playing pose 0.
                    if (avatarRendererPodium[0] != null)
                    {
                        avatarRendererPodium[0].World =
                           Matrix.CreateRotationY(MathHelper.ToRadians(180)) 
                            * Matrix.CreateScale(.6f)
                            * Matrix.CreateTranslation(.75f, .75f, 0f);

                        avatarRendererPodium[0].View = cameraViewMatrix;
                        avatarRendererPodium[0].Projection = cameraProjectionMatrix;
                        avatarRendererPodium[0].Draw(avatarCelebrate.BoneTransforms, customExpression);
                    }
                    if (avatarRendererPodium[1] != null)
                    {
                        avatarRendererPodium[1].World =
                            Matrix.CreateRotationY(MathHelper.ToRadians(180))  
                            * Matrix.CreateScale(.6f)
                            * Matrix.CreateTranslation(.24f, .5f, 0f);

                        avatarRendererPodium[1].View = cameraViewMatrix;
                        avatarRendererPodium[1].Projection = cameraProjectionMatrix;
                        avatarRendererPodium[1].Draw(avatarClap.BoneTransforms, customExpression);
                    }
                    if (avatarRendererPodium[2] != null)
                    {
                        avatarRendererPodium[2].World =
                            Matrix.CreateRotationY(MathHelper.ToRadians(155)) 
                            * Matrix.CreateScale(.6f)
                            * Matrix.CreateTranslation(1.25f, .42f, 0f);

                        avatarRendererPodium[2].View = cameraViewMatrix;
                        avatarRendererPodium[2].Projection = cameraProjectionMatrix;
                        avatarRendererPodium[2].Draw(avatarClap.BoneTransforms, customExpression);
                    }
                    if (avatarRendererPodium[3] != null)
                    {
                        avatarRendererPodium[3].World =
                            Matrix.CreateRotationY(MathHelper.ToRadians(180))  
                            * Matrix.CreateScale(.6f)
                            * Matrix.CreateTranslation(-1.5f, 0f, 0f);

                        avatarRendererPodium[3].View = cameraViewMatrix;
                        avatarRendererPodium[3].Projection = cameraProjectionMatrix;
                        avatarRendererPodium[3].Draw(customAnimationsPose[0].BoneTransforms, customExpression);
                    }

                    spriteBatch.Begin();
                    spriteBatch.End();
                    break;
                #endregion

                #region Option Screen
                case GameState.StateOptionScreen:

                    spriteBatch.Begin();
                    spriteBatch.Draw(titlescreen, viewportRect, Color.White);
                    spriteBatch.End();

                    optionMenu.Draw(spriteBatch);

                    spriteBatch.Begin();
                    spriteBatch.Draw(fireBowl, spriteDestinationRect, spriteSourceRect, Color.White);

                    // Volume knob x = 530 + volume * 200, so 0.5 sits at 630 and prints 50%.
                    spriteBatch.Draw(raceoptionslider, new Rectangle(
                        530 + (int)(volumeDefault * 200), 305, 100, 55),
                        Color.White);
                    spriteBatch.DrawString(fontSmall, ((int)(volumeDefault * 100)).ToString() + "%", new Vector2(
                        540 + (int)(volumeDefault * 200), 325), Color.Black);

                    spriteBatch.Draw(raceoptionslider, new Rectangle(
                        530 + (int)(volumeMusic * 200), 350, 100, 55),
                        Color.White);
                    spriteBatch.DrawString(fontSmall, ((int)(volumeMusic * 100)).ToString() + "%", new Vector2(
                        540 + (int)(volumeMusic * 200), 370), Color.Black);
                    spriteBatch.End();

                    break;
                #endregion

                #region Race Option Screen
                case GameState.StateRaceOptionScreen:

                    spriteBatch.Begin();
                    spriteBatch.Draw(raceoptionscreen, viewportRect, Color.White);
                    // The distance knob maps 100 to 1500 m onto x 530 to 987; 800 m gives 530 +
                    // 700 / 1400 * 457, which is about 758.
                    spriteBatch.Draw(raceoptionslider, new Rectangle(
                        530 + (int)(((realRaceDist * 1f) - 100) / 1400 * 457), 305, 100, 55),
                        Color.White);
                    spriteBatch.DrawString(fontSmall, realRaceDist.ToString() + "m", new Vector2(
                        540 + (int)(((realRaceDist * 1f) - 100) / 1400 * 457), 325), Color.Black);

                    if (isHurdleRace == false)
                    {
                        spriteBatch.Draw(raceoptionslider, new Rectangle(530, 350, 100, 55), Color.White);
                        spriteBatch.DrawString(fontSmall, "OFF", new Vector2(540, 370), Color.Black);
                    }
                    if (isHurdleRace == true)
                    {

                        spriteBatch.Draw(raceoptionslider, new Rectangle(980, 350, 100, 55), Color.White);
                        spriteBatch.DrawString(fontSmall, "ON", new Vector2(990, 370), Color.Black);
                    }

                    // The difficulty knob moves right as speedInhibitor falls: 90 sits at x 987
                    // and 300 at x 530. The label 95 - (speedInhibitor - 100) / 2.1 reads about 50
                    // at the default 195.
                    spriteBatch.Draw(raceoptionslider, new Rectangle(
                        530 + (int)(457 - (((speedInhibitor * 1f) - 90) / 210) * 457), 396, 100, 55),
                        Color.White);
                    spriteBatch.DrawString(fontSmall, (95 - ((speedInhibitor - 100) / 2.1)).ToString("0"),
                        new Vector2(997 - (int)((((speedInhibitor * 1f) - 90) / 210) * 457), 416), Color.Black);

                    // The A.I. Skill knob works the same way for diff: 15 at the right and 115 at
                    // the left. Its label is 100 - (diff - 15), so the default 65 reads 50.
                    spriteBatch.Draw(raceoptionslider, new Rectangle(
                        530 + (int)((457 - (((diff * 1f) - 15) / 100) * 457)), 442, 100, 55),
                        Color.White);
                    spriteBatch.DrawString(fontSmall, (100 - (diff - 15)).ToString("0"),
                        new Vector2(997 - (int)((((diff * 1f) - 15) / 100) * 457), 462), Color.Black);

                    spriteBatch.End();

                    raceOptionMenu.Draw(spriteBatch);

                    spriteBatch.Begin();

                    if (Guide.IsTrialMode == false)
                    {
                        // The overlay from 196 upward marks the settings as not eligible for
                        // records, matching the check where records are written.
                        if (speedInhibitor >= 196)
                        {
                            spriteBatch.Draw(raceoptionwr, viewportRect, Color.White);
                        }
                    }
                    else if (Guide.IsTrialMode == true)
                    {
                        spriteBatch.Draw(raceoptiontrial, viewportRect, Color.White);
                    }
                    spriteBatch.End();

                    break;
                #endregion

                #region Player Join Screen

                case GameState.StatePlayerJoinScreen:

                    spriteBatch.Begin();
                    spriteBatch.Draw(playerselectbg, viewportRect, Color.White);
                    spriteBatch.End();

                    #region Avatar Display
                    for (int i = 0; i < 4; i++)
                    {
                        if (avatarRenderer != null)
                        {
                            // Avatars spread left to right with an extra squared term and step
                            // back 0.5 in Z each, giving x -0.48, -0.13, 0.30 and 0.81. Y is 1.4
                            // minus each avatar's height.
                            avatarRenderer[i].World =
                                Matrix.CreateRotationY(MathHelper.ToRadians(195))
                                * Matrix.CreateScale(1f)
                                * Matrix.CreateTranslation((-.48f + .31f * i) + (.04f * i * i), 1.4f - avatarDescription[i].Height,
                                    0f - .5f * i);

                            avatarRenderer[i].View = cameraViewMatrix;
                            avatarRenderer[i].Projection = cameraFlatProjectionMatrix;

                            avatarRenderer[i].Draw(customAnimationsPose[1].BoneTransforms, customExpression);
                        }
                    }
                    #endregion

                    #region Display Screen
                    spriteBatch.Begin();
                    spriteBatch.Draw(playerselectscreen, viewportRect, Color.White);
                    spriteBatch.Draw(playerJoinRandom, viewportRect, Color.White);

                    spriteBatch.Draw(playerJoinRace, new Rectangle(173, 417, 225, 140), Color.White);

                    if (Guide.IsTrialMode == false)
                    {
                        //Draw prompts
                        for (int i = 1; i < 4; i++)
                        {
                            if (playerLoggedIn[i] == false)
                            {
                                // A join prompt covers each empty slot from 2 to 4, placed 232
                                // pixels apart from x 405.
                                spriteBatch.Draw(playerJoinPrompt, new Rectangle(405 + (232 * (i - 1)), 417, 225, 140), Color.White);
                            }
                        }

                        //Display name
                        string[] name = new string[4];
                        Vector2[] nameSize = new Vector2[4];
                        Vector2[] position = new Vector2[4];
                        for (int i = 0; i < 4; i++)
                        {
                            name[i] = competitorNames[i];
                            nameSize[i] = font.MeasureString(name[i]);
                            // Names sit near x 265 + 255 * i, shifted left and up by an eighth of
                            // their measured size.
                            position[i] =
                                new Vector2(265 + (255 * i), 585) - nameSize[i] / 8;

                            spriteBatch.DrawString(fonthudlarge, name[i], position[i], Color.Black);
                        }
                    }
                    else
                    {
                        //Display name
                        string[] name = new string[4];
                        Vector2[] nameSize = new Vector2[4];
                        Vector2[] position = new Vector2[4];
                        // Trial mode shows only slot 0's name, with a purchase prompt in place of
                        // the other slots.
                        for (int i = 0; i < 1; i++)
                        {
                            name[i] = competitorNames[i];
                            nameSize[i] = font.MeasureString(name[i]);
                            position[i] =
                                new Vector2(265 + (255 * i), 585) - nameSize[i] / 8;

                            spriteBatch.DrawString(fonthudlarge, name[i], position[i], Color.Black);
                        }
                        
                        //Buy prompt
                        spriteBatch.DrawString(fontSmall, "Buy now for 4 player racing!",
                            new Vector2(540, 585), Color.Black);
                    }

                    spriteBatch.End();
                    #endregion

                    break;

                #endregion

                #region Press Start screen
                case GameState.StatePressStartScreen:
                    spriteBatch.Begin();
                    spriteBatch.End();

                    spriteBatch.Begin();
                    spriteBatch.Draw(pressStartScreen1, viewportRect, Color.White);
                    spriteBatch.End();
                    break;
                #endregion

                #region How to play screen
                case GameState.StateHowToPlayScreen:

                    spriteBatch.Begin();
                    spriteBatch.Draw(howtoplayscreen, viewportRect, Color.White);
                    spriteBatch.End();

                    spriteBatch.Begin();

                    spriteBatch.End();
                    break;
                #endregion

                #region World Record Screen
                case GameState.StateWorldRecordScreen:
                    spriteBatch.Begin();
                    spriteBatch.Draw(worldRecordScreen, viewportRect, Color.White);
                    spriteBatch.End();

                    spriteBatch.Begin();

                    //Y Position, what comes after the prior name and time
                    int listPosY = 155;
                    //X Position, name
                    int listPosX = 290;
                    //X Position, time
                    int listTimeX = 700;
                    //List Spacement
                    int listSpace = 30;

                    // The left column lists flat records 0 to 14, labelled 100 m to 1500 m. The
                    // right column lists hurdle records 15 to 29 without distance labels. Each row
                    // is 30 pixels below the last, starting at y 155.
                    for (int i = 0; i < 15; i++)
                    {
                        spriteBatch.DrawString(fonthudlarge, gameData.worldRecordName[i],
                            new Vector2(listPosX, listPosY + (i * listSpace)), Color.Black);
                        spriteBatch.DrawString(fonthudlarge, gameData.worldRecordTimeText[i],
                            new Vector2(listPosX + 300, listPosY + (i * listSpace)), Color.Black);
                        spriteBatch.DrawString(fonthudlarge, (i + 1) * 100 + "m",
                            new Vector2(listPosX - 100, listPosY + i * listSpace), Color.Black);
                    }
                    for (int i = 15; i < 30; i++)
                    {
                        spriteBatch.DrawString(fonthudlarge, gameData.worldRecordName[i],
                            new Vector2(listTimeX, listPosY + ((i - 15) * listSpace)), Color.Black);
                        spriteBatch.DrawString(fonthudlarge, gameData.worldRecordTimeText[i],
                            new Vector2(listTimeX + 300, listPosY + ((i - 15) * listSpace)), Color.Black);
                    }
                    spriteBatch.End();

                    break;
                #endregion

                #region Credits screen
                case GameState.StateCreditsScreen:
                    spriteBatch.Begin();
                    spriteBatch.Draw(creditsScreen, viewportRect, Color.White);
                    spriteBatch.End();

                    spriteBatch.Begin();

                    spriteBatch.End();
                    break;
                #endregion
            }
            #region Sprite End
            spriteBatch.Begin();
            spriteBatch.End();

            #endregion

            base.Draw(gameTime);
        }
        #endregion

        #region Sprite Location

        /// <summary>
        /// Draws a model with the race camera. Each mesh's world matrix is its absolute bone
        /// transform, then yaw from rotation.Y, pitch from rotation.X (the knock tilt) and roll
        /// from rotation.Z, then scale and position. The foreach casts every mesh effect to
        /// BasicEffect, so a model using another effect type throws InvalidCastException.
        /// </summary>
        private void DrawThreeDObject(ThreeDObject gameobject)
        {
            Matrix[] bonetransform =
                new Matrix[gameobject.model.Bones.Count];
            gameobject.model.CopyAbsoluteBoneTransformsTo(bonetransform);
            foreach (ModelMesh mesh in gameobject.model.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.EnableDefaultLighting();
                    effect.PreferPerPixelLighting = true;
                    effect.World =
                        bonetransform[mesh.ParentBone.Index] *
                        Matrix.CreateFromYawPitchRoll(
                        gameobject.rotation.Y, gameobject.rotation.X, gameobject.rotation.Z) *
                        Matrix.CreateScale(gameobject.scale) *
                        Matrix.CreateTranslation(gameobject.position);
                    effect.Projection = cameraProjectionMatrix;
                    effect.View = cameraRaceViewMatrix;
                }
                mesh.Draw();
            }
        }
        /// <summary>
        /// Resets the states that SpriteBatch changes, turning depth testing back on and setting
        /// opaque blending and wrap sampling, which the 3D models need.
        /// </summary>
        public void Restore3DDepth()
        {
            GraphicsDevice.DepthStencilState = DepthStencilState.Default;
            GraphicsDevice.BlendState = BlendState.Opaque;
            GraphicsDevice.SamplerStates[0] = SamplerState.LinearWrap;
        }
        #endregion

        #region Storage

        /// <summary>
        /// Storage selector callback: it keeps the chosen device and runs the save or load named by
        /// the request string. The AsyncState check compares an object with a string by reference;
        /// it matches because both sides are the same interned literal.
        /// </summary>
        public void FindStorageDevice(IAsyncResult result)
        {
            StorageDevice = Guide.EndShowStorageDeviceSelector(result);
            if (StorageDevice != null)
            {
                if (result.AsyncState == "saveRequest")
                {
                    SaveGame(StorageDevice);
                }
                if (result.AsyncState == "loadRequest")
                {
                    LoadGame(StorageDevice);
                }
            }
            else
            {
                // A cancelled selector turns off automatic saving and loading for the rest of the
                // session.
                noStorageWanted = true;
            }
        }

        /////////////////////////////////////////////////////////////////////////
        // Allows a player to save each race world record to an xml file.     //
        /////////////////////////////////////////////////////////////////////////
        private void SaveGame(StorageDevice storageDevice)
        {
            // Writes gameData as XML to one fixed file in the game's container, replacing any
            // earlier file. Any exception sets storageFail, so the next Update shows the error.
            // operationPending and isSaving are cleared either way, so later saves can start.
            try
            {
                using (StorageContainer container = storageDevice.OpenContainer("Cut and Run GameSave"))
                {
                    string filename = System.IO.Path.Combine(container.Path, "save0001.sav");

                    using System.IO.FileStream f = System.IO.File.Open(filename, System.IO.FileMode.Create);
                    XmlSerializer s = new XmlSerializer(typeof(GameData));
                    s.Serialize(f, gameData);
                    f.Close();
                }
                storageFail = false;
            }
            catch (Exception)
            {
                storageFail = true;
            }
            operationPending = false;
            isSaving = false;
        }
        private void LoadGame(StorageDevice storageDevice)
        {
            /////////////////////////////////////////////////////////////////////////
            // Loads an xml file upon starting the game, or creates one otherwise. //
            /////////////////////////////////////////////////////////////////////////
            try
            {
                // Replaces gameData from the save file if it exists; otherwise it writes the
                // current records to create the file. On any exception it sets storageFail and
                // clears the pending flags, keeping the records already in memory.
                using (StorageContainer container = storageDevice.OpenContainer("Cut and Run GameSave"))
                {
                    string filename = System.IO.Path.Combine(container.Path, "save0001.sav");

                    if (System.IO.File.Exists(filename))
                    {
                        using System.IO.FileStream reader = System.IO.File.Open(filename, System.IO.FileMode.Open);
                        XmlSerializer x = new XmlSerializer(typeof(GameData));
                        // Deserialization replaces the whole object, so array sizes and contents
                        // come from the file.
                        gameData = (GameData)x.Deserialize(reader);
                        reader.Close();
                        operationPending = false;
                        isLoading = false;
                    }
                    else
                    {
                        using System.IO.FileStream save = System.IO.File.Open(filename, System.IO.FileMode.Create);
                        XmlSerializer s = new XmlSerializer(typeof(GameData));
                        s.Serialize(save, gameData);
                        save.Close();
                        operationPending = false;
                        isLoading = false;
                    }
                }
                storageFail = false;
            }
            catch (Exception)
            {
                storageFail = true;
                operationPending = false;
                isLoading = false;
            }
        }
        #endregion
    }
}
