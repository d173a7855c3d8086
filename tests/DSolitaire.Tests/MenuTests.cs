/*
 * Tests the menus by tapping fixed screen points through the fixture and reading private fields by
 * reflection. They check the main menu's entries, that options change sound and level and that the
 * chosen level reaches a new domino game's computer, that the level boxes keep one choice, that
 * help tabs switch pages, and that Back returns to the main menu. Changed settings are put back in
 * finally blocks for the other tests sharing the fixture.
 */
using System.Collections;
using System.Linq;
using System.Reflection;
using CarlosAg.Common;
using DSolitaire.Screens;
using Microsoft.Xna.Framework;
using Xunit;

namespace DSolitaire.Tests
{
    [Collection("Game")]
    public class MenuTests
    {
        readonly GameFixture fixture;

        public MenuTests(GameFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>
        /// Reads a non-public instance field by name; a wrong name gives null from GetField and the
        /// call throws.
        /// </summary>
        static object Field(object screen, string name) =>
            screen.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(screen);

        [Fact]
        public void StartShowsTheMainMenuWithFiveEntries()
        {
            Solitaire.ShowMenu(fixture.Screens);
            var menu = Assert.IsType<MainMenuScreen>(fixture.Top);
            // MenuEntries is a non-public property of the MenuScreen base, read as a plain IList.
            var entries = (IList)typeof(MenuScreen)
                .GetProperty("MenuEntries", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(menu);
            Assert.Equal(5, entries.Count);
        }

        [Fact]
        public void TapOnDominoOpensTheDominoGame()
        {
            Assert.IsType<DominoScreen>(fixture.FromMenu(GameFixture.DominoButton));
        }

        [Fact]
        public void OptionsSetSoundAndLevelAndBackClosesThem()
        {
            Assert.IsType<OptionsScreen>(fixture.FromMenu(GameFixture.OptionsButton));
            try
            {
                // The box at (120, 175) mutes the sound and the one at (120, 375) picks level 3.
                fixture.Tap(new Vector2(120, 175));
                Assert.True(AudioManager.Mute);
                fixture.Tap(new Vector2(120, 375));
                Assert.Equal(3, Solitaire.Level);

                fixture.Back();
                Assert.IsType<MainMenuScreen>(fixture.Top);
                var game = Assert.IsType<DominoScreen>(fixture.FromMenu(GameFixture.DominoButton)).TheGame;
                // The level chosen in options reaches the new game's computer through its
                // _computer field.
                Assert.Equal(3, Field(Field(game, "_computer"), "_level"));
            }
            finally
            {
                AudioManager.Mute = false;
                Solitaire.Level = 2;
            }
        }

        [Fact]
        public void LevelBoxesStayOneChoice()
        {
            var options = fixture.FromMenu(GameFixture.OptionsButton);
            // Reads the easy, intermediate and expert boxes in that order.
            bool[] Ticked() => new[] { "_easyCheckBox", "_intermediateCheckBox", "_expertCheckBox" }
                .Select(name => ((CheckBox)Field(options, name)).Checked).ToArray();
            try
            {
                // Level 2 is the default, so only the middle box is ticked.
                Assert.Equal(new[] { false, true, false }, Ticked());
                fixture.Tap(new Vector2(120, 255));
                Assert.Equal(new[] { true, false, false }, Ticked());
                Assert.Equal(1, Solitaire.Level);
                // Tapping the ticked box again leaves it ticked and the level unchanged, so a
                // level is always chosen.
                fixture.Tap(new Vector2(120, 255));
                Assert.Equal(new[] { true, false, false }, Ticked());
                Assert.Equal(1, Solitaire.Level);
            }
            finally
            {
                Solitaire.Level = 2;
            }
        }

        [Fact]
        public void HelpTabsChangeThePageAndCloseRemovesTheDialog()
        {
            var help = Assert.IsType<InstructionsScreen>(fixture.FromMenu(GameFixture.HelpButton));
            // Help opens on page 0 with the domino instructions.
            Assert.Equal((byte)0, Field(help, "_index"));
            Assert.Equal(Resources.HelpDominoInstructions, Field(help, "_instructions"));
            fixture.Tap(new Vector2(370, 125));
            Assert.Equal(Resources.HelpInstructions, Field(help, "_instructions"));
            fixture.Tap(new Vector2(570, 125));
            Assert.Equal((byte)2, Field(help, "_index"));

            // The point (700, 70) closes the help dialog.
            fixture.Tap(new Vector2(700, 70));
            Assert.IsType<MainMenuScreen>(fixture.Top);
        }

        [Fact]
        public void BackFromAGameShowsTheMenu()
        {
            Assert.IsType<SolitaireScreen>(fixture.FromMenu(GameFixture.SolitaireButton));
            // Back from a game returns to the main menu.
            fixture.Back();
            Assert.IsType<MainMenuScreen>(fixture.Top);
        }
    }
}
