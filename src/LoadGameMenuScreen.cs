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
        MenuEntry slot1MenuEntry;
        MenuEntry slot2MenuEntry;
        MenuEntry slot3MenuEntry;
        MenuEntry slot4MenuEntry;

        /// <summary>
        /// Constructs the level selection menu.
        /// </summary>
        public LoadGameMenuScreen()
            : base("Load Game")
        {

            // Create our menu entries.
            slot1MenuEntry = new MenuEntry("Level 1");
            slot1MenuEntry.Selected += slot1MenuEntrySelected;
            MenuEntries.Add(slot1MenuEntry);

            // SaveUsSettings must be loaded before this screen is built, or .level throws. Nesting
            // unlocks levels in order: level 3 shows entries 1, 2 and 3. Level 1 is always listed.
            if(SaveUs.Settings.SaveUsSettings.level >= 2) 
            {
                slot2MenuEntry = new MenuEntry("Level 2");
                slot2MenuEntry.Selected += slot2MenuEntrySelected;
                MenuEntries.Add(slot2MenuEntry);
            
                if(SaveUs.Settings.SaveUsSettings.level >= 3)
                {
                    slot3MenuEntry = new MenuEntry("Level 3");
                    slot3MenuEntry.Selected += slot3MenuEntrySelected;
                    MenuEntries.Add(slot3MenuEntry);
                
                    if(SaveUs.Settings.SaveUsSettings.level >= 4)
                    {
                        slot4MenuEntry = new MenuEntry("Level 4");
                        slot4MenuEntry.Selected += slot4MenuEntrySelected;
                        MenuEntries.Add(slot4MenuEntry);
                    }
                }
            }


            SetMenuEntryText();

            // Back is added after the level entries, so it stays at the bottom however many levels
            // are unlocked.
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
        void slot1MenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // ControllingPlayer.Value throws if the screen was added without a controlling player.
            // The pause menu passes one.
            LoadingScreen.Load(ScreenManager, true, ControllingPlayer.Value, new GameplayScreen(1));

        }

        void slot2MenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            LoadingScreen.Load(ScreenManager, true, ControllingPlayer.Value, new GameplayScreen(2));
        }

        void slot3MenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            LoadingScreen.Load(ScreenManager, true, ControllingPlayer.Value, new GameplayScreen(3));
        }

        void slot4MenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            LoadingScreen.Load(ScreenManager, true, ControllingPlayer.Value, new GameplayScreen(4));
        }

        #endregion // Handle Input
    }
}
