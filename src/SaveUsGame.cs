using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SaveUs
{
    /// <summary>
    /// The game: a 1024x768 window whose screens the ScreenManager runs, starting with the splash
    /// that leads to the main menu.
    /// </summary>
    public class SaveUsGame : Game
    {
        GraphicsDeviceManager graphics;
        ScreenManager screenManager;

        public SaveUsGame()
        {
            graphics = new GraphicsDeviceManager(this);
            // ScreenManager paints its background at a fixed 1024x768.
            graphics.PreferredBackBufferWidth = 1024;
            graphics.PreferredBackBufferHeight = 768;

            Content.RootDirectory = "Content";

            screenManager = new ScreenManager(this);
            Components.Add(screenManager);

            SplashScreen.Load(screenManager, null, new MainMenuScreen());
        }

        protected override void Draw(GameTime gameTime)
        {
            graphics.GraphicsDevice.Clear(Color.Black);

            base.Draw(gameTime);
        }
    }
}
