using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SaveUs
{
    /// <summary>
    /// A title over a list of entries: Up and Down move the selection, Enter or Space selects,
    /// Escape cancels.
    /// </summary>
    abstract class MenuScreen : GameScreen
    {
        #region Fields

        List<MenuEntry> menuEntries = new List<MenuEntry>();
        int selectedEntry = 0;
        string menuTitle;

        #endregion

        #region Properties

        /// <summary>
        /// The entries, drawn in the order they are added.
        /// </summary>
        protected IList<MenuEntry> MenuEntries
        {
            get { return menuEntries; }
        }

        #endregion

        #region Initialization

        public MenuScreen(string menuTitle)
        {
            this.menuTitle = menuTitle;

            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        #endregion

        #region Handle Input

        public override void HandleInput(InputState input)
        {
            // The selection wraps at both ends.
            if (input.IsMenuUp(ControllingPlayer))
            {
                selectedEntry--;

                if (selectedEntry < 0)
                    selectedEntry = menuEntries.Count - 1;
            }

            if (input.IsMenuDown(ControllingPlayer))
            {
                selectedEntry++;

                if (selectedEntry >= menuEntries.Count)
                    selectedEntry = 0;
            }

            PlayerIndex playerIndex;

            if (input.IsMenuSelect(ControllingPlayer, out playerIndex))
            {
                OnSelectEntry(selectedEntry, playerIndex);
            }
            else if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                OnCancel(playerIndex);
            }
        }

        protected virtual void OnSelectEntry(int entryIndex, PlayerIndex playerIndex)
        {
            menuEntries[entryIndex].OnSelectEntry(playerIndex);
        }

        /// <summary>
        /// Cancelling leaves the menu.
        /// </summary>
        protected virtual void OnCancel(PlayerIndex playerIndex)
        {
            ExitScreen();
        }

        /// <summary>
        /// The same, in the form of a menu entry's Selected handler.
        /// </summary>
        protected void OnCancel(object sender, PlayerIndexEventArgs e)
        {
            OnCancel(e.PlayerIndex);
        }

        #endregion

        #region Update and Draw

        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            for (int i = 0; i < menuEntries.Count; i++)
            {
                bool isSelected = IsActive && (i == selectedEntry);

                menuEntries[i].Update(this, isSelected, gameTime);
            }
        }

        /// <summary>
        /// The entries stand centred below the title and slide in from the side with the
        /// transition.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;

            // Squared, so the slide slows down as it arrives.
            float transitionOffset = (float)Math.Pow(TransitionPosition, 2);
            float slide = ScreenState == ScreenState.TransitionOn
                ? -transitionOffset * 256 : transitionOffset * 512;

            spriteBatch.Begin();

            Vector2 position = new Vector2(0, 200);

            for (int i = 0; i < menuEntries.Count; i++)
            {
                MenuEntry menuEntry = menuEntries[i];

                position.X = (viewport.Width - font.MeasureString(menuEntry.Text).X) / 2 + slide;

                menuEntry.Draw(this, position, IsActive && (i == selectedEntry), gameTime);

                position.Y += menuEntry.GetHeight(this);
            }

            // The title rises out of the top as the screen transitions.
            SpriteFont titleFont = ScreenManager.titleFont;
            Vector2 titleSize = titleFont.MeasureString(menuTitle);
            Vector2 titlePosition = new Vector2((viewport.Width - titleSize.X) / 2,
                                                120 - transitionOffset * 100);
            Color titleColor = new Color(new Color(230, 230, 230), TransitionAlpha);

            spriteBatch.DrawString(titleFont, menuTitle, titlePosition, titleColor);

            spriteBatch.End();
        }

        #endregion
    }
}
