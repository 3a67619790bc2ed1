using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SaveUs
{
    /// <summary>
    /// The screen manager is a component which manages one or more GameScreen
    /// instances. It maintains a stack of screens, calls their Update and Draw
    /// methods at the appropriate times, and automatically routes input to the
    /// topmost active screen.
    /// </summary>
    public class ScreenManager : DrawableGameComponent
    {
        #region Fields

        Texture2D backgroundTexture;
        SpriteBatch spriteBatch;
        SpriteFont font;
        public SpriteFont titleFont;
        /// <summary>
        /// The blank texture is static, so every screen shares one copy. It stays null until
        /// LoadContent has run.
        /// </summary>
        public static Texture2D blankTexture;

        /// <summary>
        /// Screens added before Initialize get their content from LoadContent's loop. Screens added
        /// after it load in AddScreen. This flag keeps each screen from loading twice.
        /// </summary>
        bool isInitialized;
        bool traceEnabled;

        #endregion

        #region Properties


        /// <summary>
        /// Shortcut for sending batches of sprites to the graphics device.
        /// </summary>
        public SpriteBatch SpriteBatch
        {
            get { return spriteBatch; }
        }


        /// <summary>
        /// A default font shared by all the screens. This saves
        /// each screen having to bother loading their own local copy.
        /// </summary>
        public SpriteFont Font
        {
            get { return font; }
        }


        /// <summary>
        /// If true, the manager prints out a list of all the screens
        /// each time it is updated. This can be useful for making sure
        /// everything is being added and removed at the right times.
        /// </summary>
        public bool TraceEnabled
        {
            get { return traceEnabled; }
            set { traceEnabled = value; }
        }


        /// <summary>
        /// The screens in the manager's stack.
        /// </summary>
        public List<GameScreen> screens = new List<GameScreen>();

        /// <summary>
        /// Update walks this copy instead of the live list, so screens can add or remove screens
        /// during their own Update without breaking the loop.
        /// </summary>
        List<GameScreen> screensToUpdate = new List<GameScreen>();

        InputState input = new InputState();

        #endregion

        #region Initialization


        /// <summary>
        /// Constructs a new screen manager component.
        /// </summary>
        public ScreenManager(Game game)
            : base(game)
        {
        }


        /// <summary>
        /// Initializes the screen manager component.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            isInitialized = true;
        }


        /// <summary>
        /// Load your graphics content.
        /// </summary>
        protected override void LoadContent()
        {
            // Load content belonging to the screen manager.
            ContentManager content = Game.Content;

            spriteBatch = new SpriteBatch(GraphicsDevice);
            font = content.Load<SpriteFont>(@"Fonts\menuOptions");
            titleFont = content.Load<SpriteFont>(@"Fonts\menuTitle");
            blankTexture = content.Load<Texture2D>(@"Textures\blank");
            backgroundTexture = content.Load<Texture2D>(@"Textures\main-bg");

            // Tell each of the screens to load their content.
            foreach (GameScreen screen in screens)
            {
                screen.LoadContent();
            }
        }


        /// <summary>
        /// Unload your graphics content.
        /// </summary>
        protected override void UnloadContent()
        {
            // Tell each of the screens to unload their content.
            foreach (GameScreen screen in screens)
            {
                screen.UnloadContent();
            }
        }

        #endregion

        #region Update and Draw


        /// <summary>
        /// Allows each screen to run logic.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            // Read the keyboard and gamepad.
            input.Update();

            // Copy the screens into the update list.
            screensToUpdate.Clear();

            foreach (GameScreen screen in screens)
                screensToUpdate.Add(screen);

            // While the game window is inactive, no screen receives input this frame.
            bool otherScreenHasFocus = !Game.IsActive;
            bool coveredByOtherScreen = false;

            // Loop as long as there are screens waiting to be updated.
            while (screensToUpdate.Count > 0)
            {
                // Take the topmost screen off the update list.
                GameScreen screen = screensToUpdate[screensToUpdate.Count - 1];
                // Screens are taken from the end of the list, so the most recently added screen is
                // updated first.
                screensToUpdate.RemoveAt(screensToUpdate.Count - 1);

                // Update screen.
                screen.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

                if (screen.ScreenState == ScreenState.TransitionOn ||
                    screen.ScreenState == ScreenState.Active)
                {
                    // Only the first active screen reached, the topmost, handles input. Every
                    // screen below it then sees otherScreenHasFocus as true.
                    if (!otherScreenHasFocus)
                    {
                        screen.HandleInput(input);

                        otherScreenHasFocus = true;
                    }

                    // A popup does not count as covering, so screens under a message box keep
                    // updating as uncovered.
                    if (!screen.IsPopup)
                        coveredByOtherScreen = true;
                }

            }

            // Print debug trace?
            if (traceEnabled)
                TraceScreens();
        }


        /// <summary>
        /// Prints a list of all the screens, for debugging. (If Enabled)
        /// </summary>
        void TraceScreens()
        {
            List<string> screenNames = new List<string>();

            foreach (GameScreen screen in screens)
                screenNames.Add(screen.GetType().Name);

            System.Diagnostics.Trace.WriteLine(string.Join(", ", screenNames.ToArray()));
        }


        /// <summary>
        /// Tells each screen to draw itself.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Screens are drawn from the bottom of the stack up, so the topmost screen paints last
            // and ends up in front.
            foreach (GameScreen screen in screens)
            {
                if (screen.ScreenState == ScreenState.Hidden)
                    continue;

                // These two screen types get the background picture drawn first. The rectangle is
                // a fixed 1024 by 768 and does not follow the viewport size.
                if (screen is LoadGameMenuScreen || screen is SettingsMenuScreen)
                {
                    spriteBatch.Begin();
                    spriteBatch.Draw(backgroundTexture, new Rectangle(0, 0, 1024, 768), Color.White);
                    spriteBatch.End();
                }

                screen.Draw(gameTime);
            }
        }


        #endregion

        #region Public Methods


        /// <summary>
        /// Adds a new screen to the screen manager.
        /// </summary>
        public void AddScreen(GameScreen screen, PlayerIndex? controllingPlayer)
        {
            screen.ControllingPlayer = controllingPlayer;
            screen.ScreenManager = this;
            // Resetting IsExiting lets a screen object that exited earlier be added again without
            // being treated as leaving.
            screen.IsExiting = false;

            // If we have a graphics device, tell the screen to load content.
            if (isInitialized)
            {
                screen.LoadContent();
            }

            screens.Add(screen);
        }


        /// <summary>
        /// Removes a screen from the screen manager. You should normally
        /// use GameScreen.ExitScreen instead of calling this directly, so
        /// the screen can gradually transition off rather than just being
        /// instantly removed.
        /// </summary>
        public void RemoveScreen(GameScreen screen)
        {
            // If we have a graphics device, tell the screen to unload content.
            if (isInitialized)
            {
                screen.UnloadContent();
            }

            screens.Remove(screen);
            // Also dropping the screen from the pending update list means a screen removed
            // mid-frame is not updated later in that same frame.
            screensToUpdate.Remove(screen);
        }


        /// <summary>
        /// Expose an array holding all the screens. We return a copy rather
        /// than the real master list, because screens should only ever be added
        /// or removed using the AddScreen and RemoveScreen methods.
        /// </summary>
        public GameScreen[] GetScreens()
        {
            // This is a copy, so changing the returned array does not change the stack.
            return screens.ToArray();
        }


        /// <summary>
        /// Helper draws a translucent fullscreen sprite, used for fading
        /// screens in and out, and for darkening the background behind popups.
        /// </summary>
        public void FadeBackBufferToBlack(int alpha)
        {
            Viewport viewport = GraphicsDevice.Viewport;

            spriteBatch.Begin();

            // Alpha should be between 0 and 255, because the byte cast keeps only the low 8 bits.
            // The tint is grey at (100, 100, 100) with that alpha.
            spriteBatch.Draw(blankTexture,
                             new Rectangle(0, 0, viewport.Width, viewport.Height),
                             new Color(100, 100, 100, (byte)alpha));

            spriteBatch.End();
        }

        #endregion
    }
}
