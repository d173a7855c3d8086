/*
 * Sets up the XNA game in full screen at 30 frames per second, shows the main menu through the
 * shared screen manager and ties the phone's lifecycle events to saving and restoring. The mute
 * flag and level are kept in a two-line isolated-storage file, loaded on launch and activation and
 * saved on close and deactivation. On deactivation, an unfinished solitaire or domino game on the
 * topmost screen goes into the phone's transient state dictionary, and activation rebuilds the
 * matching screen from it. Static helpers switch modes by exiting every screen and pushing a table
 * background plus the new screen.
 */
using System;
using System.IO;
using Microsoft.Phone.Shell;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using DSolitaire.Screens;
using System.IO.IsolatedStorage;

namespace DSolitaire
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class Solitaire : Game
    {
        /// <summary>
        /// Line one holds the mute flag and line two the level, read in the same order they are
        /// written.
        /// </summary>
        private const string SettingsFile = "settings.dat";
        /// <summary>
        /// Stored under the "gameType" key so activation knows which screen to rebuild.
        /// </summary>
        private const int GameTypeSolitaire = 0;
        private const int GameTypeDomino = 1;
        private GraphicsDeviceManager graphics;
        private ScreenManager screenManager;
        /// <summary>
        /// Defaults to 2 until the settings file supplies a value.
        /// </summary>
        private static int _level = 2;

        public Solitaire()
        {
            AudioManager.Initialize(this);
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
            // 333333 ticks is about 33.3 ms per frame.
            TargetElapsedTime = TimeSpan.FromTicks(333333); // Frame rate of 30 fps.

            graphics.IsFullScreen = true;

            screenManager = new ScreenManager(this);
            Solitaire.ShowMenu(screenManager);

            Components.Add(screenManager);

            PhoneApplicationService.Current.Activated += OnActivated;
            PhoneApplicationService.Current.Deactivated += OnDeactivated;
            PhoneApplicationService.Current.Launching += OnLaunching;
            PhoneApplicationService.Current.Closing += OnClosing;
        }

        public static int Level
        {
            get { return Solitaire._level; }
            set { Solitaire._level = value; }
        }

        /// <summary>
        /// Sounds are stopped before the game exits.
        /// </summary>
        internal static void Exit(ScreenManager screenManager)
        {
            AudioManager.StopSounds();
            screenManager.Game.Exit();
        }

        /// <summary>
        /// Keeps the current defaults when the file is absent; a line that bool.Parse or int.Parse
        /// cannot read throws out of this method.
        /// </summary>
        private void LoadPersistentState()
        {
            using (IsolatedStorageFile storage = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (storage.FileExists(SettingsFile))
                {
                    using (IsolatedStorageFileStream file = storage.OpenFile(SettingsFile, FileMode.Open))
                    {
                        using (StreamReader reader = new StreamReader(file))
                        {
                            AudioManager.Mute = bool.Parse(reader.ReadLine());
                            Solitaire._level = int.Parse(reader.ReadLine());
                        }
                    }
                }
            }
        }

        private void OnActivated(object sender, ActivatedEventArgs e)
        {
            LoadPersistentState();
            LoadTransientData();

        }

        private void LoadTransientData()
        {
            // Rebuilds only when "gameType" is present, and SaveTransientState writes it only for
            // unfinished games; the stored "game" value goes to the new screen's SetState.
            if (screenManager != null && PhoneApplicationService.Current.State.ContainsKey("gameType"))
            {
                int gameType = (int)PhoneApplicationService.Current.State["gameType"];
                if (gameType == GameTypeSolitaire)
                {
                    StartNew(screenManager);
                    // Takes the topmost screen as the one just added; if it is not of the expected
                    // type, the saved state is not applied.
                    SolitaireScreen screen = screenManager.GetTopMost() as SolitaireScreen;
                    if (screen != null)
                    {
                        screen.SetState(PhoneApplicationService.Current.State["game"]);
                    }
                }
                else if (gameType == GameTypeDomino)
                {
                    StartNewDomino(screenManager);
                    DominoScreen screen = screenManager.GetTopMost() as DominoScreen;
                    if (screen != null)
                    {
                        screen.SetState(PhoneApplicationService.Current.State["game"]);
                    }
                }

            }
        }

        /// <summary>
        /// A full close keeps only the settings, not the game in progress.
        /// </summary>
        private void OnClosing(object sender, ClosingEventArgs e)
        {
            SavePersistentState();
        }

        private void OnDeactivated(object sender, DeactivatedEventArgs e)
        {
            SavePersistentState();
            SaveTransientState();
        }

        private void SaveTransientState()
        {
            // Cleared first so a finished game or a non-game screen leaves no stale entry behind
            // for activation to rebuild.
            PhoneApplicationService.Current.State.Clear();
            if (screenManager != null)
            {
                GameScreen foreground = screenManager.GetTopMost();
                if (foreground is SolitaireScreen)
                {
                    SolitaireScreen screen = foreground as SolitaireScreen;
                    if (screen != null && !screen.TheGame.IsOver)
                    {
                        PhoneApplicationService.Current.State["gameType"] = GameTypeSolitaire;
                        PhoneApplicationService.Current.State["game"] = screen.GetState();
                    }
                }
                else if (foreground is DominoScreen)
                {
                    DominoScreen screen = foreground as DominoScreen;
                    if (screen != null && !screen.TheGame.IsOver)
                    {
                        PhoneApplicationService.Current.State["gameType"] = GameTypeDomino;
                        PhoneApplicationService.Current.State["game"] = screen.GetState();
                    }

                }

            }
        }

        private void OnLaunching(object sender, LaunchingEventArgs e)
        {
            LoadPersistentState();

        }

        private void SavePersistentState()
        {
            using (IsolatedStorageFile storage = IsolatedStorageFile.GetUserStoreForApplication())
            {
                // CreateFile replaces any existing settings file.
                using (IsolatedStorageFileStream file = storage.CreateFile(SettingsFile))
                {
                    using (StreamWriter writer = new StreamWriter(file))
                    {
                        // Written in the order LoadPersistentState reads them.
                        writer.WriteLine(AudioManager.Mute);
                        writer.WriteLine(Solitaire._level);
                    }
                }
            }
        }

        internal static void ShowInstructions(ScreenManager screenManager)
        {
            screenManager.AddScreen(new InstructionsScreen());
        }

        /// <summary>
        /// Shows the menu screen.
        /// </summary>
        internal static void ShowMenu(ScreenManager screenManager)
        {
            // Every screen is exited first, so the menu replaces a running game; DominoScreen
            // calls this when Back is pressed.
            screenManager.ExitAll();
            screenManager.AddScreen(new BackgroundScreen("Table"), PlayerIndex.One);
            screenManager.AddScreen(new MainMenuScreen(), PlayerIndex.One);
        }
        /// <summary>
        /// Starts a new game
        /// </summary>
        internal static void StartNew(ScreenManager screenManager)
        {
            screenManager.ExitAll();
            screenManager.AddScreen(new BackgroundScreen("Table"));
            screenManager.AddScreen(new SolitaireScreen());
        }

        /// <summary>
        /// Same pattern as StartNew, pushing a domino screen over the table background instead.
        /// </summary>
        internal static void StartNewDomino(ScreenManager screenManager)
        {
            screenManager.ExitAll();
            screenManager.AddScreen(new BackgroundScreen("Table"));
            screenManager.AddScreen(new DominoScreen());
        }
    }
}
