using System.Collections;
using System.Reflection;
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
            Solitaire.ShowMenu(fixture.Screens);
            fixture.Frames();
        }

        [Fact]
        public void StartShowsTheMainMenuWithFiveEntries()
        {
            var menu = Assert.IsType<MainMenuScreen>(fixture.Top);
            var entries = (IList)typeof(MenuScreen)
                .GetProperty("MenuEntries", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(menu);
            Assert.Equal(5, entries.Count);
        }

        [Fact]
        public void TapOnDominoOpensTheDominoGame()
        {
            fixture.Tap(new Vector2(450, 110));
            fixture.Frames();
            Assert.IsType<DominoScreen>(fixture.Top);
        }
    }
}
