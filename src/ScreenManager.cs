using System;
using System.IO;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

namespace DSolitaire
{
    /// <summary>
    /// The screen manager is a component which manages one or more GameScreen
    /// instances. It maintains the stack of screens, calls their Update and Draw
    /// methods at the appropriate times, and automatically routes input to the
    /// topmost active screen.
    /// </summary>
    public class ScreenManager : DrawableGameComponent
    {
        SpriteBatch spriteBatch;

        SpriteFont font;

        SpriteFont titleFont;
        public SpriteFont TitleFont
        {
            get { return titleFont; }
        }

        Texture2D blankTexture;

        Texture2D buttonBackground;
        public Texture2D ButtonBackground
        {
            get { return buttonBackground; }
        }

        List<GameScreen> screens = new List<GameScreen>();
        List<GameScreen> screensToUpdate = new List<GameScreen>();

        InputState input = new InputState();

        bool isInitialized;

        bool traceEnabled;

        /// <summary>
        /// A default SpriteBatch shared by all the screens. This saves
        /// each screen having to bother creating their own local instance.
        /// </summary>
        public SpriteBatch SpriteBatch
        {
            get { return spriteBatch; }
        }

        /// <summary>
        /// A default font shared by all the screens. This saves
        /// each screen having to bother loading their own local copy.
        /// </summary>
        public SpriteFont Font
        {
            get { return font; }
        }

        /// <summary>
        /// If true, the manager collects a list of all the screens
        /// each time it is updated.
        /// </summary>
        public bool TraceEnabled
        {
            get { return traceEnabled; }
            set { traceEnabled = value; }
        }

        public ScreenManager(Game game) : base(game)
        {
            // we must set EnabledGestures before we can query for them, but
            // we don't assume the game wants to read them.
            TouchPanel.EnabledGestures = GestureType.None;
        }

        /// <summary>
        /// Initializes the screen manager component.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            // Screens added before this point load their content in LoadContent; screens added
            // after it load in AddScreen.
            isInitialized = true;
        }

        /// <summary>
        /// Load your graphics content.
        /// </summary>
        protected override void LoadContent()
        {
            ContentManager content = Game.Content;

            spriteBatch = new SpriteBatch(Game.GraphicsDevice);
            // GameServiceContainer.AddService rejects a second service of the same type.
            Game.Services.AddService(typeof(SpriteBatch), spriteBatch);
            font = content.Load<SpriteFont>("Fonts/MenuFont");
            titleFont = content.Load<SpriteFont>("Fonts/TitleFont");
            blankTexture = content.Load<Texture2D>("Textures/Backgrounds/blank");
            buttonBackground = content.Load<Texture2D>("Textures/Backgrounds/ButtonBackground");

            // Tell each of the screens to load their content.
            foreach (GameScreen screen in screens)
            {
                screen.LoadContent();
            }
        }

        /// <summary>
        /// Unload your graphics content.
        /// </summary>
        protected override void UnloadContent()
        {
            // Tell each of the screens to unload their content.
            foreach (GameScreen screen in screens)
            {
                screen.UnloadContent();
            }
        }

        /// <summary>
        /// Allows each screen to run logic.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            // Read the keyboard and gamepad.
            input.Update();

            // Make a copy of the master screen list, to avoid confusion if
            // the process of updating one screen adds or removes others.
            screensToUpdate.Clear();

            foreach (GameScreen screen in screens)
                screensToUpdate.Add(screen);

            // While the game window is inactive, no screen receives input.
            bool otherScreenHasFocus = !Game.IsActive;
            bool coveredByOtherScreen = false;

            // Loop as long as there are screens waiting to be updated.
            while (screensToUpdate.Count > 0)
            {
                // Pop the topmost screen off the waiting list.
                GameScreen screen = screensToUpdate[screensToUpdate.Count - 1];

                screensToUpdate.RemoveAt(screensToUpdate.Count - 1);

                // Update the screen.
                screen.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

                // Only the topmost screen in TransitionOn or Active state handles input. A popup
                // does not set covered, so screens below it keep updating as uncovered.
                if (screen.ScreenState == ScreenState.TransitionOn ||
                    screen.ScreenState == ScreenState.Active)
                {
                    // If this is the first active screen we came across,
                    // give it a chance to handle input.
                    if (!otherScreenHasFocus)
                    {
                        // Input is handled after that screen's Update for the same frame.
                        screen.HandleInput(gameTime, input);

                        otherScreenHasFocus = true;
                    }

                    // If this is an active non-popup, inform any subsequent
                    // screens that they are covered by it.
                    if (!screen.IsPopup)
                        coveredByOtherScreen = true;
                }
            }

            // Print debug trace?
            if (traceEnabled)
                TraceScreens();
        }

        /// <summary>
        /// Captura a tela do topo de todas
        /// </summary>
        public GameScreen GetTopMost()
        {
            // The last screen in the list is the topmost. An empty list returns null.
            if (screens != null && screens.Count > 0)
                return screens[screens.Count - 1];
            return null;
        }

        /// <summary>
        /// Collects the names of all the screens, for debugging.
        /// </summary>
        void TraceScreens()
        {
            List<string> screenNames = new List<string>();

            foreach (GameScreen screen in screens)
                screenNames.Add(screen.GetType().Name);
        }

        /// <summary>
        /// Tells each screen to draw itself.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Screens draw from bottom to top, so later screens paint over earlier ones.
            foreach (GameScreen screen in screens)
            {
                if (screen.ScreenState == ScreenState.Hidden)
                    continue;

                screen.Draw(gameTime);
            }
        }

        /// <summary>
        /// Adds a new screen to the screen manager.
        /// </summary>
        public void AddScreen(GameScreen screen, PlayerIndex? controllingPlayer = null)
        {
            // The manager is set before LoadContent because screens reach content through
            // ScreenManager.Game.
            screen.ControllingPlayer = controllingPlayer;
            screen.ScreenManager = this;
            screen.IsExiting = false;
            // If we have a graphics device, tell the screen to load content.
            if (isInitialized)
            {
                screen.LoadContent();
            }

            screens.Add(screen);
            // Touch gestures always follow the newest screen, which is now the topmost.
            TouchPanel.EnabledGestures = screen.EnabledGestures;
        }

        /// <summary>
        /// Removes a screen from the screen manager. You should normally
        /// use GameScreen.ExitScreen instead of calling this directly, so
        /// the screen can gradually transition off rather than just being
        /// instantly removed.
        /// </summary>
        public void RemoveScreen(GameScreen screen)
        {
            // If we have a graphics device, tell the screen to unload content.
            if (isInitialized)
            {
                screen.UnloadContent();
            }

            screens.Remove(screen);
            // Removing the screen from the pending list stops it from being updated later in the
            // same frame when it is removed during Update.
            screensToUpdate.Remove(screen);

            if (screens.Count > 0)
            {
                // When the last screen is removed, the gestures are left as they were.
                TouchPanel.EnabledGestures = screens[screens.Count - 1].EnabledGestures;
            }
        }

        /// <summary>
        /// Expose an array holding all the screens. We return a copy rather
        /// than the real master list, because screens should only ever be added
        /// or removed using the AddScreen and RemoveScreen methods.
        /// </summary>
        public GameScreen[] GetScreens()
        {
            return screens.ToArray();
        }

        /// <summary>
        /// Helper draws a translucent black fullscreen sprite, used for fading
        /// screens in and out, and for darkening the background behind popups.
        /// </summary>
        public void FadeBackBufferToBlack(float alpha)
        {
            // Alpha scales the black fill. 0.5 gives half-transparent black. This method opens its
            // own Begin/End, so it must not be called inside another batch.
            Viewport viewport = GraphicsDevice.Viewport;

            spriteBatch.Begin();

            spriteBatch.Draw(blankTexture,
                             new Rectangle(0, 0, viewport.Width, viewport.Height),
                             Color.Black * alpha);

            spriteBatch.End();
        }

        /// <summary>
        /// Informs the screen manager to serialize its state to disk.
        /// </summary>
        public void SerializeState()
        {
            // open up isolated storage
            using (IsolatedStorageFile storage = IsolatedStorageFile.GetUserStoreForApplication())
            {
                // if there's an existing directory for screen state on disk, wipe it
                if (storage.DirectoryExists("ScreenManager"))
                    DeleteState(storage);
                else
                    storage.CreateDirectory("ScreenManager");

                // for each screen we need to store in the storage, perform the following actions:
                // 1. Make a file to store its type in (with "ScreenList.dat" as the manifest)
                // 2. Open up a file for the object itself
                using (IsolatedStorageFileStream file = storage.CreateFile("ScreenManager\\ScreenList.dat"))
                {
                    // BinaryWriter writes each string with a length prefix, which
                    // BinaryReader.ReadString reads back.
                    using (BinaryWriter writer = new BinaryWriter(file))
                    {
                        foreach (GameScreen screen in screens)
                        {
                            // skip any non-serializable screens
                            if (!screen.IsSerializable)
                                continue;

                            // write its type out
                            writer.Write(screen.GetType().AssemblyQualifiedName);
                        }
                    }
                }

                // 3. Allow them to serialize their state into the file
                int i = 0;
                foreach (GameScreen screen in screens)
                {
                    // skip any non-serializable screens
                    if (!screen.IsSerializable)
                        continue;

                    // Only serializable screens advance i, so the data files are numbered without
                    // gaps and follow manifest order.
                    string fileName = string.Format("ScreenManager\\Screen{0}.dat", i);
                    // open the file for the object itself
                    using (IsolatedStorageFileStream file = storage.CreateFile(fileName))
                    {
                        // serialize its contents
                        screen.Serialize(file);
                    }
                    i++;
                } // foreach screen
            }
        }

        /// <summary>
        /// Informs the screen manager to deserialize its state from disk.
        /// </summary>
        public bool DeserializeState()
        {
            // open up the isolated storage
            using (IsolatedStorageFile storage = IsolatedStorageFile.GetUserStoreForApplication())
            {
                // With no saved directory, nothing is restored and false is returned.
                if (storage.DirectoryExists("ScreenManager"))
                {
                    try
                    {
                        if (storage.FileExists("ScreenManager\\ScreenList.dat"))
                        {
                            using (IsolatedStorageFileStream file = storage.OpenFile("ScreenManager\\ScreenList.dat", FileMode.Open, FileAccess.Read))
                            {
                                using (BinaryReader reader = new BinaryReader(file))
                                {
                                    // until we reach the end of the file...
                                    while (reader.BaseStream.Position < reader.BaseStream.Length)
                                    {
                                        // read a string - this is the type name
                                        // we stored with AssemblyQualifiedName
                                        string typeName = reader.ReadString();

                                        // make sure there was actually something there
                                        if (!string.IsNullOrEmpty(typeName))
                                        {
                                            // look up its type
                                            Type screenType = Type.GetType(typeName);

                                            // construct an instance of it
                                            var screen = Activator.CreateInstance(screenType) as GameScreen;

                                            // add it to our screen manager
                                            AddScreen(screen, PlayerIndex.One);
                                        }
                                    } // while !eof
                                } // using file reader
                            } // using screenlist stream
                        } // if screenlist file exists

                        /*
                         * We must deserialize the screens after creating them all. The reason is that some screens
                         * might hold references to others, and when deserializing first we could try to read a object
                         * before its instance was created.
                         */
                        // now, call Deserialize on all of our screens
                        for (int i = 0; i < screens.Count; i++)
                        {
                            // Screen{i} pairs with the i-th entry in screens, so that list must
                            // match the manifest in count and order.
                            string fileName = string.Format("ScreenManager\\Screen{0}.dat", i);
                            using (IsolatedStorageFileStream file = storage.OpenFile(fileName, FileMode.Open, FileAccess.Read))
                            {
                                screens[i].Deserialize(file);
                            }
                        }


                        // we did it!
                        return true;
                    }
                    catch (Exception)
                    {
                        // something went wrong - try to remove any state
                        DeleteState(storage);
                    }
                } // if the storage directory exists
            } // using isolated storage

            // if we got all the way down here, we failed to load state
            return false;
        }

        /// <summary>
        /// Deletes any serialized screen state.
        /// </summary>
        private void DeleteState(IsolatedStorageFile storage)
        {
            // Delete Screen State
            string[] files = storage.GetFileNames("ScreenManager\\*");
            foreach (string file in files)
            {
                // GetFileNames returns bare names, so the directory is added back before deleting.
                storage.DeleteFile(Path.Combine("ScreenManager",file));
            }
        }

        /// <summary>
        /// Informs all screens to exiting.
        /// </summary>
        internal void ExitAll()
        {
            // Make a temp list, so that we won't be affected by the internal modications performed during this method!
            foreach (var screen in GetScreens())
                screen.ExitScreen();
        }
    }
}
