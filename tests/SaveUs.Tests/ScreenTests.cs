/*
 * These tests drive the real game through TestGame: each one builds a fresh game in its own temp
 * folder, feeds it key taps and timed frames, and then checks the screen stack, the menu entry
 * texts and the data.dat settings file. Settings live in static state, so each test first sets up
 * the file or the in-memory settings it relies on. Every test follows the same order: arrange with
 * Start, AtMainMenu or InLevel, act with Press or Run, then assert.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace SaveUs.Tests
{
    public class ScreenTests
    {
        [Fact]
        public void StartFadesTheSplashInThenShowsTheMainMenuAndWritesDefaults()
        {
            TestGame game = TestGame.Start();

            Assert.IsType<SplashScreen>(game.Top);
            // Run(2.5) takes fifty 0.05-second frames, which lands the splash partway through its
            // fade-in, so its alpha is expected to be neither 0 nor 255.
            game.Run(2.5);
            Assert.InRange(game.Top.TransitionAlpha, 100, 155);

            // A further three seconds, 5.5 in all, takes the game past the splash to the main
            // menu, which has written default settings because no data.dat existed.
            game.Run(3);

            Assert.Equal(new[] { typeof(BackgroundScreen), typeof(MainMenuScreen) },
                         game.ScreenManager.GetScreens().Select(screen => screen.GetType()));
            Assert.Equal(new[] { "New Game", "Choose Level", "Settings", "Credits", "Quit Game" },
                         TestGame.Entries(game.Top));
            MySettings saved = Settings.Load("data.dat");
            Assert.Equal(1, saved.level);
            Assert.True(saved.mouseWheel);
        }

        [Fact]
        public void MainMenuSelectionWrapsAndEscapeAsksToQuit()
        {
            TestGame game = TestGame.AtMainMenu();

            // Up from the first entry wraps to Quit Game, the last of the five, and Enter asks for
            // confirmation; Escape then cancels the box.
            game.Press(Keys.Up);
            game.Press(Keys.Enter);
            Assert.IsType<MessageBoxScreen>(game.Top);
            game.Press(Keys.Escape);
            Assert.IsType<MainMenuScreen>(game.Top);

            // Escape on the main menu opens the same quit confirmation.
            game.Press(Keys.Escape);
            Assert.IsType<MessageBoxScreen>(game.Top);
            game.Press(Keys.Escape);

            // From Quit Game, Down wraps to New Game; three more reach Credits.
            for (int i = 0; i < 4; i++)
                game.Press(Keys.Down);
            game.Press(Keys.Enter);
            Assert.IsType<CreditsMenuScreen>(game.Top);
            Assert.False(game.ExitRequested);
        }

        [Fact]
        public void ChooseLevelListsTheUnlockedLevelsAndOpensOne()
        {
            // Unlocking level 3 in data.dat before the menu is built makes Choose Level list three
            // levels.
            TestGame game = TestGame.AtMainMenu(3);

            game.Press(Keys.Down);
            game.Press(Keys.Enter);

            Assert.IsType<LoadGameMenuScreen>(game.Top);
            Assert.Equal(new[] { "Level 1", "Level 2", "Level 3", "Back" }, TestGame.Entries(game.Top));

            game.Press(Keys.Down);
            // The second entry is Level 2; the 1.5 seconds give the loading path time to leave the
            // gameplay screen as the only one.
            game.Press(Keys.Enter, 1.5);

            GameplayScreen level = Assert.IsType<GameplayScreen>(game.ScreenManager.GetScreens().Single());
            Assert.Equal(2, TestGame.Get<int>(level, "level"));
        }

        [Fact]
        public void ChooseLevelBackReturnsToTheMainMenu()
        {
            // With no data.dat, only level 1 is unlocked, so Back is the second entry.
            TestGame game = TestGame.AtMainMenu();

            game.Press(Keys.Down);
            game.Press(Keys.Enter);
            Assert.Equal(new[] { "Level 1", "Back" }, TestGame.Entries(game.Top));

            game.Press(Keys.Down);
            game.Press(Keys.Enter);

            Assert.IsType<MainMenuScreen>(game.Top);
            Assert.Equal(ScreenState.Active, game.Top.ScreenState);
        }

        [Fact]
        public void SettingsToggleTheWheelAndSaveAtOnce()
        {
            // The wheel starts off, and two Downs reach Settings, the third entry.
            TestGame game = TestGame.AtMainMenu(1, false);

            game.Press(Keys.Down);
            game.Press(Keys.Down);
            game.Press(Keys.Enter);
            Assert.Equal("Mouse Wheel Inverse: off", TestGame.Entries(game.Top)[0]);

            game.Press(Keys.Enter);

            Assert.Equal("Mouse Wheel Inverse: on", TestGame.Entries(game.Top)[0]);
            Assert.True(Settings.Load("data.dat").mouseWheel);
            // A freshly built settings screen reads the toggled value back from the static
            // settings.
            Assert.Equal("Mouse Wheel Inverse: on", TestGame.Entries(new SettingsMenuScreen())[0]);

            game.Press(Keys.Down);
            game.Press(Keys.Enter);
            Assert.IsType<MainMenuScreen>(game.Top);
        }

        [Fact]
        public void CreditsShowTheTeamAndBackLeaves()
        {
            // Three Downs reach Credits, the fourth entry.
            TestGame game = TestGame.AtMainMenu();
            game.Press(Keys.Down);
            game.Press(Keys.Down);
            game.Press(Keys.Down);
            game.Press(Keys.Enter);

            string[] entries = TestGame.Entries(game.Top);
            Assert.StartsWith("Team:", entries[0]);
            Assert.Equal("Back", entries[1]);

            game.Press(Keys.Down);
            game.Press(Keys.Enter);
            Assert.IsType<MainMenuScreen>(game.Top);
        }

        [Fact]
        public void QuitGameAcceptedExitsTheProgram()
        {
            TestGame game = TestGame.AtMainMenu();
            game.Press(Keys.Up);
            game.Press(Keys.Enter);

            game.Press(Keys.Enter);

            // ExitRequested reads Game's private flag, so the program never actually exits.
            Assert.True(game.ExitRequested);
        }

        [Fact]
        public void PauseMenuResumesAndQuitsToTheMainMenu()
        {
            TestGame game;
            GameplayScreen level = TestGame.InLevel(out game);
            // The 1.6 seconds let the level finish transitioning on so that it can take the
            // Escape.
            game.Run(1.6);

            game.Press(Keys.Escape);
            Assert.IsType<PauseMenuScreen>(game.Top);
            Assert.Equal(new[] { "Resume Game", "New Game", "Choose Level", "Settings", "Quit Game" },
                         TestGame.Entries(game.Top));
            // The pause menu covers the level, so the level stops being active until the menu is
            // resumed.
            Assert.False(level.IsActive);

            game.Press(Keys.Enter);
            Assert.Same(level, game.Top);
            Assert.True(level.IsActive);

            game.Press(Keys.Escape);
            // Up from Resume Game wraps to Quit Game; accepting that confirmation unloads the
            // level and rebuilds the background and main menu.
            game.Press(Keys.Up);
            game.Press(Keys.Enter);
            Assert.IsType<MessageBoxScreen>(game.Top);
            game.Press(Keys.Enter, 1.5);

            Assert.Equal(new[] { typeof(BackgroundScreen), typeof(MainMenuScreen) },
                         game.ScreenManager.GetScreens().Select(screen => screen.GetType()));
        }

        [Fact]
        public void PauseMenuNewGameStartsLevelOneAgain()
        {
            TestGame game;
            GameplayScreen level = TestGame.InLevel(out game, 2);

            game.Press(Keys.Escape);
            game.Press(Keys.Down);
            // New Game is the second pause entry; it replaces the level-2 screen with a new
            // level-1 screen.
            game.Press(Keys.Enter, 2);

            GameplayScreen newLevel = Assert.IsType<GameplayScreen>(game.ScreenManager.GetScreens().Single());
            Assert.NotSame(level, newLevel);
            Assert.Equal(1, TestGame.Get<int>(newLevel, "level"));
        }

        [Fact]
        public void ExitingScreensTransitionOffBeforeTheyAreRemoved()
        {
            TestGame game = TestGame.AtMainMenu();
            MainMenuScreen menu = (MainMenuScreen)game.Top;
            Assert.Equal(255, menu.TransitionAlpha);

            menu.ExitScreen();
            // A quarter second after ExitScreen the menu is still listed while it fades, and 0.6
            // seconds in all is enough for it to be removed.
            game.Run(0.25);
            Assert.Contains(menu, game.ScreenManager.GetScreens());
            Assert.Equal(ScreenState.TransitionOff, menu.ScreenState);

            game.Run(0.35);
            Assert.DoesNotContain(menu, game.ScreenManager.GetScreens());
        }

        [Fact]
        public void OnlyTheTopmostActiveScreenTakesInput()
        {
            TestGame game = TestGame.AtMainMenu();
            game.Press(Keys.Down);
            game.Press(Keys.Enter);

            // Escape reaches only the Choose Level menu, which goes back to the main menu; the
            // main menu below does not also open its quit box, so two screens remain.
            game.Press(Keys.Escape);

            Assert.IsType<MainMenuScreen>(game.Top);
            Assert.Equal(2, game.ScreenManager.GetScreens().Length);
        }

        [Fact]
        public void PopupsLeaveTheScreenBelowActiveWhileOtherScreensHideIt()
        {
            TestGame game = TestGame.AtMainMenu();
            MainMenuScreen menu = (MainMenuScreen)game.Top;

            // The message box is a popup, so the menu under it stays Active, while a full Credits
            // screen moves it to Hidden.
            game.Press(Keys.Escape);
            Assert.Equal(ScreenState.Active, menu.ScreenState);
            game.Press(Keys.Escape);

            game.ScreenManager.AddScreen(new CreditsMenuScreen(), PlayerIndex.One);
            game.Run(0.6);
            Assert.Equal(ScreenState.Hidden, menu.ScreenState);
        }

        [Fact]
        public void SettingsFileRoundTripsAndAMissingFileKeepsTheSettingsInMemory()
        {
            Environment.CurrentDirectory = Path.GetTempPath();
            // A unique file name in the temp folder keeps this test's file apart from any
            // data.dat.
            string file = "saveus-settings-" + System.Guid.NewGuid() + ".dat";

            Settings.SaveUsSettings = new MySettings { level = 4, mouseWheel = true };
            Settings.Save(file);
            Settings.SaveUsSettings = null;
            MySettings loaded = Settings.Load(file);
            Assert.Equal(4, loaded.level);
            Assert.True(loaded.mouseWheel);

            // Loading a missing file leaves the in-memory settings as they are and returns that
            // same object.
            Assert.Same(loaded, Settings.Load("missing-" + file));

            Settings.SaveUsSettings = null;
            // Saving null settings writes a file that loads back as null, replacing the settings
            // that were set just before.
            Settings.Save(file);
            Settings.SaveUsSettings = loaded;
            Assert.Null(Settings.Load(file));
        }
    }
}
