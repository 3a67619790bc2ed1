/*
 * Builds a level from a height-map texture, seeds toxics near the map centre, and hands the shared
 * object list, land grid and planet to Logic. Each active Update advances Logic in fixed
 * one-second and tenth-second steps, then checks the planet's toxici count against the win count.
 * HandleInput turns the keys and wheel into an orbiting camera. On a click, it renders a
 * colour-coded picking pass offscreen and reads the one pixel under the mouse to decide what to
 * act on. Draw renders the lit scene, then the event lines and the status text, and fades with the
 * screen's transition.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SaveUs.Models;

namespace SaveUs
{
    /// <summary>
    /// One level: the planet from the level's height map, its toxics, trees and farms, the rules
    /// that tick them and the player's camera and clicks.
    /// </summary>
    class GameplayScreen : GameScreen
    {
        #region Fields

        /// <summary>
        /// The latest events, newest first. Logic inserts at the front and drops the sixth.
        /// </summary>
        public static List<string> eventList = new List<string>();

        /// <summary>
        /// The one Random that Logic and the toxics share.
        /// </summary>
        public static Random rand = new Random();

        /// <summary>
        /// The models bake this quarter turn about Z into their own world matrices, so the
        /// planet is drawn with it too.
        /// </summary>
        public static Matrix worldMatrix = Matrix.CreateRotationZ(MathHelper.PiOver2);
        /// <summary>
        /// Set by UpdateCamera and read in DrawScene; being static, they hold the camera of
        /// whichever GameplayScreen last called UpdateCamera.
        /// </summary>
        public static Matrix viewMatrix;
        public static Matrix projectionMatrix;

        /// <summary>
        /// Update completes the level once planet.toxici holds this many entries, checked after the
        /// Logic steps have run.
        /// </summary>
        const int toxicsToWin = 12;
        /// <summary>
        /// AddStartingToxics keeps drawing cells until exactly this many toxics are placed.
        /// </summary>
        const int startingToxics = 6;
        /// <summary>
        /// Bounds for cameraDistance, applied in HandleInput after the wheel change.
        /// </summary>
        const float minCameraDistance = 80;
        const float maxCameraDistance = 250;

        /// <summary>
        /// Fixed steps: Update subtracts them from the accumulated time, so a long frame runs
        /// several ticks; 2.3 s elapsed runs the one-second tick twice and keeps 0.3 s.
        /// </summary>
        static readonly TimeSpan logicInterval = TimeSpan.FromSeconds(1);
        static readonly TimeSpan movementInterval = TimeSpan.FromSeconds(0.1);

        /// <summary>
        /// Picks the height-map texture and is written to the settings as progress.
        /// </summary>
        int level;
        ContentManager content;
        Game game;

        Planet planet;
        Logic logic;
        SkyBox skyBox;
        Sun sun;
        List<SceneObject> objects;
        /// <summary>
        /// Sized to the height map and indexed [x, y] by its pixel coordinates; a toxic may only be
        /// placed on a true cell.
        /// </summary>
        bool[,] fields;
        /// <summary>
        /// The same size as the back buffer, so a mouse position addresses its texel directly.
        /// </summary>
        RenderTarget2D pickingTarget;

        Vector3 sunDirection = Vector3.Normalize(new Vector3(-1, -0.5f, -1));
        Vector3 cameraPosition;
        float cameraYaw;
        float cameraPitch;
        float cameraDistance = 150;

        /// <summary>
        /// Time left over from earlier frames, carried toward the next tick.
        /// </summary>
        TimeSpan logicTime;
        TimeSpan movementTime;
        bool showPolution;
        /// <summary>
        /// Guards CompleteLevel, since the toxic count can stay at or above the win value on later
        /// frames.
        /// </summary>
        bool levelCompleted;

        #endregion

        #region Initialization

        public GameplayScreen(int level)
        {
            this.level = level;

            TransitionOnTime = TimeSpan.FromSeconds(1.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        public override void LoadContent()
        {
            // Created only once, so a second LoadContent call reuses the same manager.
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            game = ScreenManager.Game;

            // Replaced on each load so events from an earlier level do not carry over; the five
            // blanks fill the rows Draw prints.
            eventList = new List<string> { "", "", "", "", "" };

            Model tree = content.Load<Model>(@"Models\tree");
            Model farm = content.Load<Model>(@"Models\farm");
            // The shared meshes are loaded here, before AddStartingToxics and Logic create any
            // instances.
            TreeModel.loadModel(tree);
            FieldModel.loadModel(farm);
            ToxicModel.loadModel(content.Load<Model>(@"Models\toxic"),
                                 content.Load<Model>(@"Models\toxicPicking"), farm, tree);

            // Level 2, for example, loads Textures\heightmap2.
            Texture2D heightMap = content.Load<Texture2D>(@"Textures\heightmap" + level);
            fields = new bool[heightMap.Width, heightMap.Height];

            // The sky box has a content manager of its own, with no root directory.
            skyBox = new SkyBox(game, @"Content\Models\skybox", @"Content\Effects\skybox",
                                @"Content\Textures\skyCube");

            // Planet receives the fields grid by reference. It must exist before this call, and
            // AddStartingToxics reads it afterwards.
            planet = new Planet(ScreenManager.GraphicsDevice, heightMap,
                                content.Load<Texture2D>(@"Textures\grass"),
                                content.Load<Texture2D>(@"Textures\water"),
                                ref fields,
                                content.Load<Model>(@"Models\skybox"),
                                content.Load<TextureCube>(@"Textures\skyCube"),
                                content.Load<Texture2D>(@"Textures\waterBumps"),
                                content.Load<Effect>(@"Effects\ocean"));

            sun = new Sun(game, content);

            objects = new List<SceneObject>();
            // A 128 by 128 map, for example, centres the toxics on cell (64, 64).
            AddStartingToxics(heightMap.Width / 2, heightMap.Height / 2);

            // Logic gets the same list instance, so objects that ClickObject adds later are seen
            // by its ticks.
            logic = new Logic(ref objects, ref fields, ref planet, game, content);

            PresentationParameters pp = ScreenManager.GraphicsDevice.PresentationParameters;
            // Color format and a single mip level, so PickObject can read one pixel straight into
            // a Color array.
            pickingTarget = new RenderTarget2D(ScreenManager.GraphicsDevice, pp.BackBufferWidth,
                                               pp.BackBufferHeight, 1, SurfaceFormat.Color);

            // Set up before the first Draw, which needs viewMatrix and projectionMatrix.
            UpdateCamera();

            // Stops the game from trying to catch up for the time spent loading.
            ScreenManager.Game.ResetElapsedTime();
        }

        /// <summary>
        /// Adult toxics on random land cells near the centre, each heading one of the four ways.
        /// </summary>
        void AddStartingToxics(int centreX, int centreY)
        {
            Vector2[] directions = { new Vector2(1, 0), new Vector2(-1, 0),
                                     new Vector2(0, 1), new Vector2(0, -1) };

            int placed = 0;
            while (placed < startingToxics)
            {
                // rand.Next(-4, 5) yields -4 to 4, a 9 by 9 square around the centre; the same
                // cell may be drawn more than once.
                int x = centreX + rand.Next(-4, 5);
                int y = centreY + rand.Next(-4, 5);

                // Water cells are skipped without counting, so the loop runs until six land cells
                // have been hit.
                if (!fields[x, y])
                    continue;

                ToxicModel toxic = new ToxicModel(1f, x, y, ref planet,
                                                  directions[rand.Next(directions.Length)],
                                                  game, content);
                objects.Add(new SceneObject(toxic, "toxic"));
                placed++;
            }
        }

        public override void UnloadContent()
        {
            // Releases everything loaded through this screen's own content manager.
            content.Unload();
        }

        #endregion

        #region Update and Draw

        /// <summary>
        /// The rules run only while the level is active, not while it is paused: Logic's tick
        /// once a second and its movement ten times a second.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            // Runs first, so IsActive reflects this frame's focus and covering; an open pause menu
            // takes the focus and stops the rules.
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            if (!IsActive)
                return;

            logicTime += gameTime.ElapsedGameTime;
            while (logicTime >= logicInterval)
            {
                logicTime -= logicInterval;
                logic.updateLogic();
            }

            movementTime += gameTime.ElapsedGameTime;
            while (movementTime >= movementInterval)
            {
                movementTime -= movementInterval;
                logic.updateMovementLogic();
            }

            // Checked after the ticks, so a tick that reaches the count completes the level in the
            // same frame.
            if (!levelCompleted && planet.toxici.Count >= toxicsToWin)
                CompleteLevel();
        }

        /// <summary>
        /// Unlocks the next level in data.dat and offers the way back to the main menu.
        /// </summary>
        void CompleteLevel()
        {
            levelCompleted = true;

            // Only raises the stored progress: with level 5 saved, completing level 2 leaves it at
            // 5.
            if (Settings.SaveUsSettings.level < level + 1)
                Settings.SaveUsSettings.level = level + 1;
            Settings.Save("data.dat");

            MessageBoxScreen completedMessageBox =
                new MessageBoxScreen("Level " + level + " completed!");

            completedMessageBox.Accepted += CompletedMessageBoxAccepted;

            ScreenManager.AddScreen(completedMessageBox, ControllingPlayer);
        }

        void CompletedMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {
            // Load tells every screen, this one included, to exit, then brings up the background
            // and main menu with no controlling player.
            LoadingScreen.Load(ScreenManager, false, null, new BackgroundScreen(),
                               new MainMenuScreen());
        }

        public override void HandleInput(InputState input)
        {
            if (input.IsPauseGame(ControllingPlayer))
            {
                ScreenManager.AddScreen(new PauseMenuScreen(), ControllingPlayer);
                // Returning here means the camera and clicks are not handled on the frame that
                // pauses.
                return;
            }

            KeyboardState keyboard = input.CurrentKeyboardState;

            // Turns 0.03 radians per call while a key is held, not scaled by elapsed time.
            if (keyboard.IsKeyDown(Keys.Left))
                cameraYaw -= 0.03f;
            if (keyboard.IsKeyDown(Keys.Right))
                cameraYaw += 0.03f;
            if (keyboard.IsKeyDown(Keys.Up))
                cameraPitch += 0.03f;
            if (keyboard.IsKeyDown(Keys.Down))
                cameraPitch -= 0.03f;
            // Kept short of ±π/2 (about 1.571), where the view direction would become parallel to
            // the Up vector passed to CreateLookAt.
            cameraPitch = MathHelper.Clamp(cameraPitch, -1.4f, 1.4f);

            // Rolling the wheel forward zooms in, or out when the setting is inverted.
            int wheel = input.CurrentMouseState.ScrollWheelValue -
                        input.LastMouseState.ScrollWheelValue;
            if (Settings.SaveUsSettings.mouseWheel)
                wheel = -wheel;
            // A wheel step of 120 moves the camera 6 units closer, from 150 to 144, within the 80
            // to 250 range.
            cameraDistance = MathHelper.Clamp(cameraDistance - wheel * 0.05f,
                                              minCameraDistance, maxCameraDistance);

            UpdateCamera();

            showPolution = keyboard.IsKeyDown(Keys.Space);

            MouseState mouse = input.CurrentMouseState;

            // A left click wins when both buttons go down on the same frame.
            if (input.IsNewLeftClick())
                ClickObject(PickObject(mouse.X, mouse.Y), true);
            else if (input.IsNewRightClick())
                ClickObject(PickObject(mouse.X, mouse.Y), false);
        }

        /// <summary>
        /// The camera orbits the planet at the origin, always outside it.
        /// </summary>
        void UpdateCamera()
        {
            // Spherical coordinates of unit length scaled by the distance; yaw 0 and pitch 0 put
            // the camera at (0, 0, 150) on +Z.
            cameraPosition = cameraDistance * new Vector3(
                (float)(Math.Cos(cameraPitch) * Math.Sin(cameraYaw)),
                (float)Math.Sin(cameraPitch),
                (float)(Math.Cos(cameraPitch) * Math.Cos(cameraYaw)));

            viewMatrix = Matrix.CreateLookAt(cameraPosition, Vector3.Zero, Vector3.Up);
            // A 45-degree field of view, with the near and far planes at 1 and 1000.
            projectionMatrix = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4,
                ScreenManager.GraphicsDevice.Viewport.AspectRatio, 1, 1000);
        }

        /// <summary>
        /// Draws the picking pass into its render target and looks up the colour under the
        /// mouse; null where it finds black or the mouse is outside the window.
        /// </summary>
        SceneObject PickObject(int x, int y)
        {
            // GetData needs a rectangle inside the texture, so positions outside the window return
            // before any drawing.
            if (x < 0 || y < 0 || x >= pickingTarget.Width || y >= pickingTarget.Height)
                return null;

            GraphicsDevice device = ScreenManager.GraphicsDevice;

            // The whole picking pass is drawn again on every click; setting the target back to
            // null resolves it before GetTexture is read.
            device.SetRenderTarget(0, pickingTarget);
            device.Clear(Color.Black);
            DrawScene(RenderMode.Picking, null);
            device.SetRenderTarget(0, null);

            Color[] pixel = new Color[1];
            pickingTarget.GetTexture().GetData(0, new Rectangle(x, y, 1, 1), pixel, 0, 1);

            // Every object is drawn in its own PickingColor, so the colour maps back to it; the
            // black clear colour matches nothing.
            return SceneObject.FromPickingColor(pixel[0]);
        }

        /// <summary>
        /// A left click plants a tree on a land field, waters a tree or a farm and heals a toxic;
        /// a right click builds a farm on a land field and burns a tree.
        /// </summary>
        internal void ClickObject(SceneObject picked, bool left)
        {
            if (picked == null)
                return;

            // A Vector2 model stands for a field cell, and its X and Y are the cell's grid
            // coordinates.
            if (picked.model is Vector2)
            {
                Vector2 field = (Vector2)picked.model;

                if (left)
                {
                    TreeModel tree = new TreeModel(0.1f, field.X, field.Y, ref planet, game, content);
                    // Named from the cell, such as "tree12,7"; farms use the "pole" prefix.
                    objects.Add(new SceneObject(tree, "tree" + field.X + "," + field.Y));
                }
                else
                {
                    FieldModel farm = new FieldModel(1.5f, field.X, field.Y, ref planet, game, content);
                    objects.Add(new SceneObject(farm, "pole" + field.X + "," + field.Y));
                }
            }
            else if (picked.model is TreeModel)
            {
                if (left)
                    ((TreeModel)picked.model).waterTree();
                else
                    ((TreeModel)picked.model).burnTree();
            }
            else if (picked.model is FieldModel)
            {
                // Right clicks on a farm or a toxic do nothing.
                if (left)
                    ((FieldModel)picked.model).waterField();
            }
            else if (picked.model is ToxicModel)
            {
                if (left)
                    ((ToxicModel)picked.model).waterToxic();
            }
        }

        void DrawScene(RenderMode renderMode, GameTime gameTime)
        {
            if (renderMode == RenderMode.Scene)
            {
                // The sky box is drawn first, as the background.
                skyBox.Draw(gameTime);

                if (showPolution)
                    planet.drawPlanetPolution(worldMatrix, viewMatrix, projectionMatrix);
                else
                    planet.drawPlanet(worldMatrix, viewMatrix, projectionMatrix, sunDirection,
                                      cameraPosition, gameTime);

                // Every model in objects must be a DrawableSceneObject, or this cast throws.
                foreach (SceneObject sceneObject in objects)
                    ((DrawableSceneObject)sceneObject.model).draw(viewMatrix, projectionMatrix,
                                                                  sunDirection);

                sun.drawSun();
            }
            else
            {
                // The picking pass has no sky box, sun or lighting, so only the planet and the
                // objects can answer a pick.
                planet.drawPlanetForPicking(worldMatrix, viewMatrix, projectionMatrix);

                foreach (SceneObject sceneObject in objects)
                    ((DrawableSceneObject)sceneObject.model).drawForPicking(viewMatrix,
                        projectionMatrix, sceneObject.PickingColor);
            }
        }

        public override void Draw(GameTime gameTime)
        {
            DrawScene(RenderMode.Scene, gameTime);

            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;

            spriteBatch.Begin();

            for (int i = 0; i < eventList.Count; i++)
            {
                // Each event goes on its own row, one font line apart, starting at (20, 20).
                spriteBatch.DrawString(font, eventList[i],
                                       new Vector2(20, 20 + i * font.LineSpacing), Color.White);
            }

            string status = "Level " + level + "  Toxics: " + planet.toxici.Count + " / " +
                            toxicsToWin;
            // Measured so the status line can be right-aligned 20 pixels from the edge.
            Vector2 statusSize = font.MeasureString(status);
            spriteBatch.DrawString(font, status,
                                   new Vector2(viewport.Width - statusSize.X - 20, 20),
                                   Color.Yellow);

            spriteBatch.End();

            // TransitionAlpha is 255 when fully on, so 255 minus it is the fade; at position 0.5
            // the alpha is 127 and the fade is 128.
            if (TransitionPosition > 0)
                ScreenManager.FadeBackBufferToBlack(255 - TransitionAlpha);
        }

        #endregion
    }
}
