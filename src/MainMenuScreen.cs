using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;

namespace SaveUs
{
    /// <summary>
    /// The main menu screen is the first thing displayed when the game starts up.
    /// </summary>
    class MainMenuScreen : MenuScreen
    {
        #region Constructors

        /// <summary>
        /// Constructor fills in the menu contents.
        /// </summary>
        public MainMenuScreen() : base("Main Menu")
        {
            // Create our menu entries.
            MenuEntry newGameMenuEntry = new MenuEntry("New Game");
            MenuEntry loadGameMenuEntry = new MenuEntry("Choose Level");
            MenuEntry settingsMenuEntry = new MenuEntry("Settings");
            MenuEntry creditsMenuEntry = new MenuEntry("Credits");
            MenuEntry exitMenuEntry = new MenuEntry("Quit Game");

            // Hook up menu event handlers.
            newGameMenuEntry.Selected += NewGameMenuEntrySelected;
            loadGameMenuEntry.Selected += LoadGameMenuEntrySelected;
            settingsMenuEntry.Selected += SettingsMenuEntrySelected;
            creditsMenuEntry.Selected += CreditsMenuEntrySelected;
            // Quit Game uses the cancel handler instead of a handler of its own, so it takes the
            // same path as backing out of the menu.
            exitMenuEntry.Selected += OnCancel;

            // Add entries to the menu.
            MenuEntries.Add(newGameMenuEntry);
            MenuEntries.Add(loadGameMenuEntry);
            MenuEntries.Add(settingsMenuEntry);
            MenuEntries.Add(creditsMenuEntry);
            MenuEntries.Add(exitMenuEntry);

            // When no settings could be loaded, defaults are created: level 1 unlocked and mouse
            // wheel input on.
            if (Settings.Load("data.dat") == null)
            {
                Settings.SaveUsSettings = new MySettings();
                Settings.SaveUsSettings.level = 1;
                Settings.SaveUsSettings.mouseWheel = true;
            }
            // Saving every time writes the defaults on first run, so the file exists from then on.
            // On later runs it rewrites the loaded values unchanged.
            Settings.Save("data.dat");

        }

        #endregion

        #region Handle Input


        /// <summary>
        /// Event handler for when the Play Game menu entry is selected.
        /// </summary>
        void NewGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // New Game always starts level 1, whatever level the saved settings hold.
            LoadingScreen.Load(ScreenManager, true, e.PlayerIndex,
                               new GameplayScreen(1));
        }


        /// <summary>
        /// Event handler for when the Load Game menu entry is selected.
        /// </summary>
        void LoadGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // The level menu is pushed on top, so this menu stays in the stack beneath it and is
            // shown again when that screen exits.
            ScreenManager.AddScreen(new LoadGameMenuScreen(),
                                    e.PlayerIndex);
        }

        /// <summary>
        /// Event handler for when the Settings menu entry is selected.
        /// </summary>
        void SettingsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new SettingsMenuScreen(),
                                    e.PlayerIndex);
        }

        /// <summary>
        /// Event handler for when the Credits menu entry is selected.
        /// </summary>
        void CreditsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new CreditsMenuScreen(),
                                    e.PlayerIndex);

        }

        /// <summary>
        /// When the user cancels the main menu, ask if they want to exit the game.
        /// </summary>
        protected override void OnCancel(PlayerIndex playerIndex)
        {
            // Quitting only asks here. The game ends only when the box is accepted; otherwise this
            // menu stays as it was.
            MessageBoxScreen confirmExitMessageBox =
                 new MessageBoxScreen("Are you sure you want to quit game?");

            confirmExitMessageBox.Accepted += ConfirmExitMessageBoxAccepted;

            // The box is added above this menu, so it takes input while it is the topmost active
            // screen.
            ScreenManager.AddScreen(confirmExitMessageBox, playerIndex);
        }


        /// <summary>
        /// Event handler for when the user selects ok on the "are you sure you want
        /// to exit" message box.
        /// </summary>
        void ConfirmExitMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.Game.Exit();
        }

        #endregion
    }
}
