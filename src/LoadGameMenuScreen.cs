/*
 * Builds the level selection menu from the saved progress. Level 1 is always offered, and each
 * further level up to 4 is added only when SaveUs.Settings.SaveUsSettings.level reaches that
 * number, with a Back entry placed last. Picking a level hands a new GameplayScreen for that level
 * number to LoadingScreen.Load for the controlling player, while Back goes through the base
 * OnCancel handler.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace SaveUs
{
    /// <summary>
    /// Lets the player choose one of the unlocked levels
    /// </summary>
    class LoadGameMenuScreen : MenuScreen
    {
        #region Initialization
        /// <summary>
        /// Entries for levels 2 to 4 stay null when their level is not unlocked, because they are
        /// created only inside the nested checks.
        /// </summary>
        MenuEntry level1MenuEntry;
        MenuEntry level2MenuEntry;
        MenuEntry level3MenuEntry;
        MenuEntry level4MenuEntry;

        /// <summary>
        /// Constructs the level selection menu.
        /// </summary>
        public LoadGameMenuScreen()
            : base("Load Game")
        {

            // Create our menu entries.
            level1MenuEntry = new MenuEntry("Level 1");
            level1MenuEntry.Selected += level1MenuEntrySelected;
            MenuEntries.Add(level1MenuEntry);

            // The checks are nested, so a higher level is tested only after the lower one passed.
            // For example, a saved level of 3 yields Level 1, Level 2 and Level 3, then Back.
            if(SaveUs.Settings.SaveUsSettings.level >= 2) 
            {
                level2MenuEntry = new MenuEntry("Level 2");
                level2MenuEntry.Selected += level2MenuEntrySelected;
                MenuEntries.Add(level2MenuEntry);
            
                if(SaveUs.Settings.SaveUsSettings.level >= 3)
                {
                    level3MenuEntry = new MenuEntry("Level 3");
                    level3MenuEntry.Selected += level3MenuEntrySelected;
                    MenuEntries.Add(level3MenuEntry);
                
                    if(SaveUs.Settings.SaveUsSettings.level >= 4)
                    {
                        level4MenuEntry = new MenuEntry("Level 4");
                        level4MenuEntry.Selected += level4MenuEntrySelected;
                        MenuEntries.Add(level4MenuEntry);
                    }
                }
            }


            SetMenuEntryText();

            MenuEntry backMenuEntry = new MenuEntry("Back");

            // Hook up menu event handlers.
            backMenuEntry.Selected += OnCancel;


            // Add entries to the menu.

            MenuEntries.Add(backMenuEntry);
        }


        void SetMenuEntryText()
        {

        }
        #endregion

        #region Handle Input

        /// <summary>
        /// Event handler for when the Level 1 menu entry is selected.
        /// </summary>
        void level1MenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // The level handlers differ only in the number passed to GameplayScreen. They read
            // ControllingPlayer.Value, so this menu must have been added with a player index.
            LoadingScreen.Load(ScreenManager, true, ControllingPlayer.Value, new GameplayScreen(1));

        }

        void level2MenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            LoadingScreen.Load(ScreenManager, true, ControllingPlayer.Value, new GameplayScreen(2));
        }

        void level3MenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            LoadingScreen.Load(ScreenManager, true, ControllingPlayer.Value, new GameplayScreen(3));
        }

        void level4MenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            LoadingScreen.Load(ScreenManager, true, ControllingPlayer.Value, new GameplayScreen(4));
        }

        #endregion // Handle Input
    }
}
