/*
 * Builds a "Save Game" menu with four slot entries followed by a Back entry. The constructor
 * creates the entries, wires each slot's Selected event to its own handler, and routes Back to the
 * inherited OnCancel. The entries are then added to MenuEntries in that order.
 */
namespace SaveUs
{
    class SaveGameMenuScreen : MenuScreen
    {
        MenuEntry slot1MenuEntry;
        MenuEntry slot2MenuEntry;
        MenuEntry slot3MenuEntry;
        MenuEntry slot4MenuEntry;
        public SaveGameMenuScreen()
            : base("Save Game")
        {
            slot1MenuEntry = new MenuEntry("Slot 1");
            slot2MenuEntry = new MenuEntry("Slot 2");
            slot3MenuEntry = new MenuEntry("Slot 3");
            slot4MenuEntry = new MenuEntry("Slot 4");
            // Runs before the entries are added to the menu and before any handler is attached.
            SetMenuEntryText();

            MenuEntry cancelMenuEntry = new MenuEntry("Back");
            slot1MenuEntry.Selected += slot1MenuEntrySelected;
            slot2MenuEntry.Selected += slot2MenuEntrySelected;
            slot3MenuEntry.Selected += slot3MenuEntrySelected;
            slot4MenuEntry.Selected += slot4MenuEntrySelected;

            // Back leaves through the base class's cancel handling instead of a handler of its
            // own.
            cancelMenuEntry.Selected += OnCancel;
            MenuEntries.Add(slot1MenuEntry);
            MenuEntries.Add(slot2MenuEntry);
            MenuEntries.Add(slot3MenuEntry);
            MenuEntries.Add(slot4MenuEntry);
            MenuEntries.Add(cancelMenuEntry);
        }
        private void SetMenuEntryText()
        {

        }

        void slot1MenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {                       
        }
        void slot2MenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
        }
        void slot3MenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
        }
        void slot4MenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
        }


    }
}
