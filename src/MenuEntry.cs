using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SaveUs
{
    /// <summary>
    /// One line of a MenuScreen. The text may hold line breaks; the entry still takes one line of
    /// the menu, so leading blank lines push the text down.
    /// </summary>
    class MenuEntry
    {
        #region Fields

        string text;

        /// <summary>
        /// Rises to 1 while the entry is selected and falls back to 0 after.
        /// </summary>
        float selectionFade;

        #endregion

        #region Properties

        public string Text
        {
            get { return text; }
            set { text = value; }
        }

        #endregion

        #region Events

        public event EventHandler<PlayerIndexEventArgs> Selected;

        protected internal virtual void OnSelectEntry(PlayerIndex playerIndex)
        {
            if (Selected != null)
                Selected(this, new PlayerIndexEventArgs(playerIndex));
        }

        #endregion

        #region Initialization

        public MenuEntry(string text)
        {
            this.text = text;
        }

        #endregion

        #region Update and Draw

        public virtual void Update(MenuScreen screen, bool isSelected, GameTime gameTime)
        {
            // The selection fades in and out over a quarter of a second.
            float fadeSpeed = (float)gameTime.ElapsedGameTime.TotalSeconds * 4;

            if (isSelected)
                selectionFade = Math.Min(selectionFade + fadeSpeed, 1);
            else
                selectionFade = Math.Max(selectionFade - fadeSpeed, 0);
        }

        /// <summary>
        /// The selected entry is yellow and grows slightly; all entries fade with the screen.
        /// </summary>
        public virtual void Draw(MenuScreen screen, Vector2 position,
                                 bool isSelected, GameTime gameTime)
        {
            Color color = isSelected ? Color.Yellow : Color.White;
            color = new Color(color, screen.TransitionAlpha);

            float scale = 1 + selectionFade * 0.1f;

            ScreenManager screenManager = screen.ScreenManager;
            screenManager.SpriteBatch.DrawString(screenManager.Font, text, position, color, 0,
                                                 Vector2.Zero, scale, SpriteEffects.None, 0);
        }

        public virtual int GetHeight(MenuScreen screen)
        {
            return screen.ScreenManager.Font.LineSpacing;
        }

        #endregion
    }
}
