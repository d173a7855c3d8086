/*
 * Builds the main menu as five image buttons with text labels, placed at fixed coordinates in two
 * rows. Each button is wired to an action through Solitaire or a new OptionsScreen. LoadContent
 * loads the sounds, starts the menu music, creates the entries and works out each label's position
 * from the entry bounds. The inherited MenuScreen handles taps, and Draw adds the labels over the
 * buttons it renders. Both the Exit button and the Back button end in the OnCancel override, which
 * exits through Solitaire.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DSolitaire.Screens
{
    class MainMenuScreen : MenuScreen
    {
        Vector2 _solitairePos;
        Vector2 _exitPos;
        Vector2 _helpPos;
        Vector2 _optionsPos;
        Vector2 _dominoPos;

        /// <summary>
        /// Label strings are read from resources when the screen is constructed.
        /// </summary>
        string _helpString = Resources.Help;
        string _optionsString = Resources.Options;
        string _exitString = Resources.Exit;
        string _solitaireString= Resources.Solitaire;
        string _dominoString = Resources.Domino;

        /// <summary>
        /// An empty title is passed to the base menu.
        /// </summary>
        public MainMenuScreen()
            : base("")
        {
            
        }

        public override void Draw(GameTime gameTime)
        {
            // The base draws the button images in its own batch, and this second batch puts the
            // black labels over them.
            base.Draw(gameTime);

            ScreenManager.SpriteBatch.Begin();

            ScreenManager.SpriteBatch.DrawString(
                ScreenManager.TitleFont, 
                _solitaireString, 
                _solitairePos, 
                Color.Black);

            ScreenManager.SpriteBatch.DrawString(
                ScreenManager.TitleFont, 
                _dominoString,
                _dominoPos, 
                Color.Black);

            ScreenManager.SpriteBatch.DrawString(
                ScreenManager.TitleFont, 
                _optionsString, 
                _optionsPos, 
                Color.Black);

            ScreenManager.SpriteBatch.DrawString(
                ScreenManager.TitleFont, 
                _helpString, 
                _helpPos, 
                Color.Black);

            ScreenManager.SpriteBatch.DrawString(
                ScreenManager.TitleFont, 
                _exitString, 
                _exitPos, 
                Color.Black);

            ScreenManager.SpriteBatch.End();
        }

        public override void LoadContent()
        {
            // Sounds are loaded here so that MenuSmall, which the base menu plays on selection, is
            // in the bank before any entry can be chosen.
            AudioManager.LoadSounds();

            AudioManager.LoadMusic();
            AudioManager.PlayMusic("MenuMusic_Loop");

            // Entries carry no text of their own; their labels are drawn separately at the
            // positions stored in the fields. The top row is at Y 30 with X 100, 350 and 600, and
            // the bottom row is at Y 225 with X 225 and 475.
            MenuEntry solitaireEntry = new MenuEntry("");
            solitaireEntry.Position = new Vector2(100, 30);
            solitaireEntry.ButtonTexture = this.ScreenManager.Game.Content.Load<Texture2D>("Textures/Backgrounds/BtnSolitaire");
            // The label position is taken from Bounds only after Position and ButtonTexture are
            // both set.
            _solitairePos = GetCenteredLocation(solitaireEntry.Bounds, _solitaireString);

            MenuEntry dominoEntry = new MenuEntry("");
            dominoEntry.Position = new Vector2(350, 30);
            dominoEntry.ButtonTexture = this.ScreenManager.Game.Content.Load<Texture2D>("Textures/Backgrounds/BtnDomino");
            _dominoPos = GetCenteredLocation(dominoEntry.Bounds, _dominoString);

            MenuEntry optionsEntry = new MenuEntry("");
            optionsEntry.Position = new Vector2(600, 30);
            optionsEntry.ButtonTexture = this.ScreenManager.Game.Content.Load<Texture2D>("Textures/Backgrounds/BtnOptions");
            _optionsPos = GetCenteredLocation(optionsEntry.Bounds, _optionsString);

            MenuEntry helpEntry = new MenuEntry("");
            helpEntry.Position = new Vector2(225, 225);
            helpEntry.ButtonTexture = this.ScreenManager.Game.Content.Load<Texture2D>("Textures/Backgrounds/BtnHelp");
            _helpPos = GetCenteredLocation(helpEntry.Bounds, _helpString);

            MenuEntry exitEntry = new MenuEntry("");
            exitEntry.Position = new Vector2(475, 225);
            exitEntry.ButtonTexture = this.ScreenManager.Game.Content.Load<Texture2D>("Textures/Backgrounds/BtnExit");
            _exitPos = GetCenteredLocation(exitEntry.Bounds, _exitString);

            // Hook up menu event handlers.
            solitaireEntry.Selected += OnStartGameMenuEntrySelected;
            dominoEntry.Selected += OnStartDominoGameMenuEntrySelected;
            optionsEntry.Selected += OnOptionsMenuEntrySelected;
            helpEntry.Selected += OnHelpMenuEntrySelected;
            // Exit uses MenuScreen's OnCancel(sender, args) helper, which calls the override
            // below, so Exit and the Back button act the same.
            exitEntry.Selected += OnCancel;

            // Add entries to the menu.
            MenuEntries.Add(solitaireEntry);
            MenuEntries.Add(dominoEntry);
            MenuEntries.Add(optionsEntry);
            MenuEntries.Add(helpEntry);
            MenuEntries.Add(exitEntry);

            // Base content is loaded after the entries are in MenuEntries.
            base.LoadContent();
        }

        private Vector2 GetCenteredLocation(Rectangle bounds, string text)
        {
            Vector2 textSize = this.ScreenManager.TitleFont.MeasureString(text);
            // This is half the button height, using integer division. The label is centered within
            // the lower half of the button.
            int squareWidth = bounds.Height / 2;

            // Worked example: bounds at (100, 30) sized 200 x 180 and an 80 x 30 label give half =
            // 90, x = 100 - 10 + 60 = 150 and y = 30 - 15 + 90 + 30 = 135. The -10 and -15 shift
            // the label left and up.
            float x = bounds.X - 10 + (bounds.Width - textSize.X) / 2;
            float y = bounds.Y - 15 + squareWidth + (squareWidth - textSize.Y) / 2;

            return new Vector2(x,y);
        }

        protected override void OnCancel(PlayerIndex playerIndex)
        {
            // Reached from both the Back button and the Exit entry.
            Solitaire.Exit(ScreenManager);
        }


        void OnHelpMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            Solitaire.ShowInstructions(ScreenManager);
        }

        void OnOptionsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new OptionsScreen(), null);
        }

        void OnStartGameMenuEntrySelected(object sender, EventArgs e)
        {
            Solitaire.StartNew(ScreenManager);
        }

        void OnStartDominoGameMenuEntrySelected(object sender, EventArgs e)
        {
            Solitaire.StartNewDomino(ScreenManager);
        }
    }
}
