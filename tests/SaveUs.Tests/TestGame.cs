using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

// The game keeps its settings, events and random numbers in static fields.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SaveUs.Tests
{
    /// <summary>
    /// The program's own game with no window: Frame runs Update and Draw as Game.Run's timer does,
    /// and keys go in through the stand-in's keyboard. Each game starts in a folder of its own,
    /// so data.dat starts missing unless a test writes it.
    /// </summary>
    class TestGame : SaveUsGame
    {
        TimeSpan total;

        TestGame()
        {
        }

        /// <summary>
        /// Makes the game as Program.Main does (its main menu loads data.dat in the constructor)
        /// and initializes it as Run does; the splash is then the only screen.
        /// </summary>
        public static TestGame Start(int unlockedLevel = 0, bool mouseWheel = false)
        {
            string folder = Path.Combine(Path.GetTempPath(), "saveus-" + Guid.NewGuid());
            Directory.CreateDirectory(folder);
            Environment.CurrentDirectory = folder;

            Settings.SaveUsSettings = null;
            if (unlockedLevel > 0)
            {
                Settings.SaveUsSettings = new MySettings { level = unlockedLevel, mouseWheel = mouseWheel };
                Settings.Save("data.dat");
                Settings.SaveUsSettings = null;
            }

            Keyboard.ReleaseAll();
            Keyboard.GetState();
            Mouse.GetState();

            TestGame game = new TestGame();
            game.Initialize();
            return game;
        }

        /// <summary>
        /// A started game past the splash, on the main menu.
        /// </summary>
        public static TestGame AtMainMenu(int unlockedLevel = 0, bool mouseWheel = false)
        {
            TestGame game = Start(unlockedLevel, mouseWheel);
            game.Run(6.2);
            Assert.IsType<MainMenuScreen>(game.Top);
            return game;
        }

        /// <summary>
        /// A started game whose only screen is the level, loaded as LoadingScreen adds it.
        /// </summary>
        public static GameplayScreen InLevel(out TestGame game, int level = 1)
        {
            game = AtMainMenu(level);
            foreach (GameScreen screen in game.ScreenManager.GetScreens())
                game.ScreenManager.RemoveScreen(screen);

            GameplayScreen gameplay = new GameplayScreen(level);
            game.ScreenManager.AddScreen(gameplay, PlayerIndex.One);
            return gameplay;
        }

        public ScreenManager ScreenManager
        {
            get { return Components.OfType<ScreenManager>().Single(); }
        }

        public GameScreen Top
        {
            get { return ScreenManager.GetScreens().Last(); }
        }

        public bool ExitRequested
        {
            get { return Get<bool>(this, "exitRequested", typeof(Game)); }
        }

        public void Frame(double seconds = 1 / 60.0)
        {
            TimeSpan elapsed = TimeSpan.FromSeconds(seconds);
            total += elapsed;
            GameTime gameTime = new GameTime(total, elapsed, total, elapsed);
            Update(gameTime);
            Draw(gameTime);
        }

        public void Run(double seconds, double step = 0.05)
        {
            for (double t = 0; t < seconds; t += step)
                Frame(step);
        }

        /// <summary>
        /// Taps the key in one frame, then lets the screens transition.
        /// </summary>
        public void Press(Keys key, double thenSeconds = 0.6)
        {
            Keyboard.SetKey(key, true);
            Keyboard.SetKey(key, false);
            Frame();
            Run(thenSeconds);
        }

        public void Hold(Keys key, int frames)
        {
            Keyboard.SetKey(key, true);
            for (int i = 0; i < frames; i++)
                Frame();
            Keyboard.SetKey(key, false);
            Frame();
        }

        /// <summary>
        /// Reads a private field of the game's own classes.
        /// </summary>
        public static T Get<T>(object target, string field, Type type = null)
        {
            FieldInfo info = (type ?? target.GetType()).GetField(field,
                BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            return (T)info.GetValue(target);
        }

        public static void Set(object target, string field, object value)
        {
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic |
                                             BindingFlags.Public).SetValue(target, value);
        }

        /// <summary>
        /// The texts of a menu's entries, in order.
        /// </summary>
        public static string[] Entries(GameScreen menu)
        {
            return Get<System.Collections.Generic.List<MenuEntry>>(menu, "menuEntries", typeof(MenuScreen))
                .Select(entry => entry.Text.Trim()).ToArray();
        }
    }
}
