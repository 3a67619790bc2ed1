/*
 * Shows a settings menu with one toggle for an inverse mouse wheel and a Back entry. The toggle
 * starts from Settings.SaveUsSettings when the screen is built. Each selection flips it, writes it
 * back, saves the settings to data.dat at once and rewrites the entry's label to show on or off.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace SaveUs
{
    class SettingsMenuScreen : MenuScreen
    {
        MenuEntry mouseWheelMenuEntry;
        /// <summary>
        /// Static, so every instance shares it, but the constructor reloads it from the saved
        /// settings each time the screen is created.
        /// </summary>
        private static bool mouseWheel;
        
        public SettingsMenuScreen()
            : base("Settings")
        {
            // Create our menu entries.
            mouseWheel        = Settings.SaveUsSettings.mouseWheel;
            

            mouseWheelMenuEntry = new MenuEntry(string.Empty);

            // This runs only after mouseWheelMenuEntry exists, because SetMenuEntryText writes to
            // that entry's Text.
            SetMenuEntryText();

            MenuEntry back = new MenuEntry("\n\n\n\nBack");

            mouseWheelMenuEntry.Selected += MouseWheelMenuEntrySelected;

            // Hook up menu event handlers.
            back.Selected += OnCancel;

            // Add entries to the menu.
            MenuEntries.Add(mouseWheelMenuEntry);
            MenuEntries.Add(back);
        }

        private void SetMenuEntryText()
        {
            mouseWheelMenuEntry.Text = "\nMouse Wheel Inverse: " + (mouseWheel ? "on" : "off");
        }
        void MouseWheelMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            mouseWheel = !mouseWheel;

            Settings.SaveUsSettings.mouseWheel = mouseWheel;
            // Saving happens on every toggle, so the file always matches the label shown.
            Settings.Save(@"data.dat");

            SetMenuEntryText();
       }
    }
}
