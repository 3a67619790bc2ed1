using System;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace SaveUs
{
    /// <summary>
    /// Fades its background in over five seconds. Once it is the only screen, it replaces itself
    /// with screensToLoad.
    /// </summary>
    class SplashScreen : GameScreen
    {

        bool otherScreensAreGone;
        ContentManager content;
        Texture2D backgroundTexture;
        GameScreen [] screensToLoad;

        /// <summary>
        /// Constructor.
        /// </summary>
        public SplashScreen(ScreenManager screenManager, GameScreen[] screensToLoad)
        {
            this.screensToLoad = screensToLoad;

            // This duration drives TransitionAlpha, and so the fade-in brightness in Draw.
            TransitionOnTime = TimeSpan.FromSeconds(5.0);
        }


        /// <summary>
        /// Load graphics content for the splash screen.
        /// </summary>
        public override void LoadContent()
        {
            // The content manager is created only once and reused if content is loaded again.
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            backgroundTexture = content.Load<Texture2D>(@"Textures\main-bg");
        }

        /// <summary>
        /// Unload the contents.
        /// </summary>
        public override void UnloadContent()
        {
            content.Unload();
        }

        /// <summary>
        /// Load and add the next screen to the ScreenManager.
        /// </summary>
        public static void Load(ScreenManager screenManager, PlayerIndex? controllingPlayer,
                                params GameScreen[] screensToLoad)
        {
            // Create and activate the screen.
            SplashScreen splashScreen = new SplashScreen(screenManager, screensToLoad);
            screenManager.AddScreen(splashScreen, controllingPlayer);
        }

        /// <summary>
        /// Updates the background screen.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // If all the previous screens have finished transitioning
            // off, it is time to actually perform the load
            if (otherScreensAreGone)
            {
                // Removes itself first so it is gone before the new screens are added.
                ScreenManager.RemoveScreen(this);

                foreach (GameScreen screen in screensToLoad)
                {
                    // Null entries are skipped. Each non-null screen gets its own BackgroundScreen
                    // added just before it, so two screens bring two backgrounds.
                    if (screen != null)
                    {
                        ScreenManager.AddScreen(new BackgroundScreen(),null);
                        ScreenManager.AddScreen(screen, ControllingPlayer);
                    }
                }

                // Once the load has finished, we use ResetElapsedTime to tell
                // the game timing mechanism that we have just finished a very
                // long frame, and that it should not try to catch up.
                ScreenManager.Game.ResetElapsedTime();
            }
        }

        /// <summary>
        /// Draws the background screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // If we are the only active screen, that means all the previous screens
            // must have finished transitioning off. We check for this in the Draw
            // method, rather than in Update, because it isn't enough to just test
            // ScreenState == TransitionOff: we only want to do the real work after
            // the off transition has finished, not just when it is in progress.
            if ((ScreenState == ScreenState.Active) &&
                (ScreenManager.GetScreens().Length == 1))
            {
                // The flag is set here and acted on by the next Update.
                otherScreensAreGone = true;
            }
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Rectangle fullscreen = new Rectangle(0, 0, viewport.Width, viewport.Height);

            // 0 draws black and 255 draws the texture at full brightness.
            byte fade = TransitionAlpha;

            // Drawn opaque; the fade comes from the tint colour, not from alpha blending.
            spriteBatch.Begin(SpriteBlendMode.None);

            spriteBatch.Draw(backgroundTexture, fullscreen,
                             new Color(fade, fade, fade));
            spriteBatch.End();
        }

    }
}
