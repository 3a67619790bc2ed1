using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace SaveUs
{
    /// <summary>
    /// Shows the credits 
    /// </summary>
    class CreditsMenuScreen : MenuScreen
    {
        #region Initialization

        MenuEntry creditsMenuEntry;

        /// <summary>
        /// Constructs the credits menu.
        /// </summary>
        public CreditsMenuScreen()
            : base("Credits")
        {


            // Create our menu entries.
            creditsMenuEntry = new MenuEntry("\n\n\n\n\n\n\nTeam:\nAlex Dorn, Sam Reeve\nChris Pell, Pat Lowe\n\nThanks to:\nJordan Mott, Taylor Nash\nCasey Hale, Robin Kent\nMicrosoft Czech republic");

            // The leading blank lines push Back below the multi-line credits text. Add more if the
            // credits grow.
            MenuEntry backMenuEntry = new MenuEntry("\n\n\n\n\n\n\n\n\n\n\n\n\n\n\nBack");

            // Hook up menu event handlers.
            backMenuEntry.Selected += OnCancel;


            // Add entries to the menu.
            MenuEntries.Add(creditsMenuEntry);

            // Only Back has a handler, so selecting the credits entry does nothing.
            MenuEntries.Add(backMenuEntry);
        }
        #endregion // Initialization
    }
}
