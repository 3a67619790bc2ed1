/*
 * Exercises a level opened through TestGame. Its planet, scene object list, walkable-field grid
 * and rule runner are read from the level's private fields by name and changed directly, so one
 * rule can be tried on its own. Tests drive the level three ways: by frames with key or mouse
 * input, by calling ClickObject as a pick would, and by calling updateLogic, updateMovementLogic
 * or a model's updateModel. GameplayScreen.eventList, GameplayScreen.rand and the mouse-wheel
 * setting are static and shared between tests. updateModel returns true on the update in which a
 * model dies, and several tests count on that.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SaveUs.Particles;
using Xunit;

namespace SaveUs.Tests
{
    /// <summary>
    /// A level loaded by the program from its real height map and content, and the rules that
    /// tick in it.
    /// </summary>
    public class LevelTests
    {
        /// <summary>
        /// Read from the level for each test; tests clear and add to these, then expect the level's
        /// rules to act on what they left.
        /// </summary>
        TestGame game;
        GameplayScreen level;
        Planet planet;
        List<SceneObject> objects;
        bool[,] fields;
        Logic logic;

        /// <summary>
        /// xUnit builds a new instance for every fact, so each test starts from its own freshly
        /// loaded level.
        /// </summary>
        public LevelTests()
        {
            level = TestGame.InLevel(out game);
            planet = TestGame.Get<Planet>(level, "planet");
            objects = TestGame.Get<List<SceneObject>>(level, "objects");
            fields = TestGame.Get<bool[,]>(level, "fields");
            logic = TestGame.Get<Logic>(level, "logic");
        }

        /// <summary>
        /// Leaves the level empty of toxics, so a rule can be tried on the ones a test adds.
        /// </summary>
        void ClearToxics()
        {
            // Removes every scene object, trees and farms included, not only toxics; planet.farms
            // is left as it is.
            objects.Clear();
            planet.toxici.Clear();
        }

        /// <summary>
        /// The new toxic enters planet.toxici without being added to it here, and the twelve-toxic
        /// test's loop counts on that, so only the scene entry is added. Scale defaults to 1.
        /// </summary>
        ToxicModel AddToxic(float x, float y, Vector2 movement, float scale = 1f)
        {
            ToxicModel toxic = new ToxicModel(scale, x, y, ref planet, movement,
                                              game, TestGame.Get<ContentManager>(level, "content"));
            objects.Add(new SceneObject(toxic, "toxic"));
            return toxic;
        }

        /// <summary>
        /// Returns the model of the last scene object, so it only suits clicks that append one
        /// object: a left click on a field plants a tree, a right click builds a farm.
        /// </summary>
        T Click<T>(SceneObject picked, bool left)
        {
            level.ClickObject(picked, left);
            return (T)objects.Last().model;
        }

        [Fact]
        public void NewGameOpensLevelOneWithSixToxicsOnLand()
        {
            TestGame menuGame = TestGame.AtMainMenu();

            // Enter on the main menu as it opens starts a new game at level one.
            menuGame.Press(Keys.Enter, 1.5);

            GameplayScreen opened = Assert.IsType<GameplayScreen>(menuGame.ScreenManager.GetScreens().Single());
            Assert.Equal(1, TestGame.Get<int>(opened, "level"));
            Planet openedPlanet = TestGame.Get<Planet>(opened, "planet");
            bool[,] openedFields = TestGame.Get<bool[,]>(opened, "fields");
            Assert.Equal(64, openedPlanet.TerrainWidth);
            Assert.Equal(6, openedPlanet.toxici.Count);
            // Each starting toxic stands on a walkable field, checked at its position truncated to
            // whole fields.
            Assert.All(openedPlanet.toxici, toxic => Assert.True(openedFields[(int)toxic.X, (int)toxic.Y]));
            // The event list holds five entries from the start, and the death test shows it stays
            // at five as new events arrive.
            Assert.Equal(5, GameplayScreen.eventList.Count);
        }

        [Fact]
        public void RulesTickOnTheirClockOnlyWhileTheLevelIsActive()
        {
            // Zeroed movement does not keep the toxic still: about one second of 0.01 steps gives
            // exactly one rule tick, which ages it by one and changes its position.
            ToxicModel toxic = planet.toxici[0];
            toxic.movement = new Vector2(0, 0);
            Vector2 start = new Vector2(toxic.X, toxic.Y);

            game.Run(1.02, 0.01);

            Assert.Equal(1, toxic.Age);
            Assert.NotEqual(start, new Vector2(toxic.X, toxic.Y));

            // After Escape, three more seconds pass with no further tick, so Age stays at one.
            game.Press(Keys.Escape, 3);
            Assert.Equal(1, toxic.Age);
        }

        [Fact]
        public void EventsShowNewestFirstWhenAToxicDies()
        {
            // A lone toxic at (1,1) dies on the first rule tick. Its event goes to the front of
            // eventList while the count stays at five, and it leaves both the scene list and
            // planet.toxici.
            ClearToxics();
            AddToxic(1, 1, Vector2.Zero);

            logic.updateLogic();

            Assert.Equal("TOXIC DIED!", GameplayScreen.eventList[0]);
            Assert.Equal(5, GameplayScreen.eventList.Count);
            Assert.Empty(objects);
            Assert.Empty(planet.toxici);
        }

        [Fact]
        public void CameraTurnsZoomsWithTheWheelSettingAndSpaceShowsPollution()
        {
            // One frame first, so the view matrix being compared is current.
            game.Frame();
            Matrix before = GameplayScreen.viewMatrix;
            game.Hold(Keys.Right, 5);
            Assert.NotEqual(before, GameplayScreen.viewMatrix);

            float distance = TestGame.Get<float>(level, "cameraDistance");
            // With mouseWheel off, a wheel step of +120 brings the camera closer; with it on, the
            // same step moves it back out, so the setting flips the wheel's direction.
            Settings.SaveUsSettings.mouseWheel = false;
            Mouse.AddWheel(120);
            game.Frame();
            float zoomedIn = TestGame.Get<float>(level, "cameraDistance");
            Assert.True(zoomedIn < distance);

            Settings.SaveUsSettings.mouseWheel = true;
            Mouse.AddWheel(120);
            game.Frame();
            Assert.True(TestGame.Get<float>(level, "cameraDistance") > zoomedIn);

            // Pollution shows only while Space is held and not after release, so Space does not
            // toggle it.
            Keyboard.SetKey(Keys.Space, true);
            game.Frame();
            Assert.True(TestGame.Get<bool>(level, "showPolution"));
            Keyboard.SetKey(Keys.Space, false);
            game.Frame();
            Assert.False(TestGame.Get<bool>(level, "showPolution"));
        }

        [Fact]
        public void ClicksPlantBuildWaterBurnAndHeal()
        {
            // A picked field at (32,32); the names of the objects built on it reuse its
            // coordinates.
            SceneObject field = new SceneObject(new Vector2(32, 32), "field32,32");

            // A left click plants a tree; a right click builds a farm named pole32,32, which also
            // joins planet.farms.
            TreeModel tree = Click<TreeModel>(field, true);
            Assert.Equal("tree32,32", objects.Last().name);
            FieldModel farm = Click<FieldModel>(field, false);
            Assert.Equal("pole32,32", objects.Last().name);
            Assert.Contains(farm, planet.farms);

            // The farm was added last, so the tree is second from the end. A right click on the
            // tree sets it burning, and a left click puts it out and leaves Health at 600.
            SceneObject treeObject = objects[objects.Count - 2];
            level.ClickObject(treeObject, false);
            Assert.True(tree.isBurning());
            level.ClickObject(treeObject, true);
            Assert.False(tree.isBurning());
            Assert.Equal(600, tree.Health);

            // On a farm, a left click takes Food from 3 to 25 and a right click changes nothing.
            // On a toxic, a left click takes Health from 10 to 675.
            farm.Food = 3;
            level.ClickObject(objects.Last(), true);
            Assert.Equal(25, farm.Food);
            level.ClickObject(objects.Last(), false);
            Assert.Equal(25, farm.Food);

            ToxicModel toxic = planet.toxici[0];
            toxic.Health = 10;
            level.ClickObject(objects.First(so => so.model == toxic), true);
            Assert.Equal(675, toxic.Health);
        }

        [Fact]
        public void AClickOnWhatThePickFindsUnderTheStandInDoesNothing()
        {
            // A press and release at the screen centre adds no object, and ClickObject with null
            // does nothing either, so the count holds.
            int count = objects.Count;
            Mouse.SetPosition(512, 384);
            Mouse.SetButton(0, ButtonState.Pressed);
            game.Frame();
            Mouse.SetButton(0, ButtonState.Released);
            game.Frame();

            Assert.Equal(count, objects.Count);
            level.ClickObject(null, true);
            Assert.Equal(count, objects.Count);
        }

        [Fact]
        public void TwelveToxicsCompleteTheLevelAndUnlockTheNext()
        {
            // Twelve toxics on land end the level on the next frame: a message box opens and the
            // progress saved to data.dat reaches level 2.
            while (planet.toxici.Count < 12)
                AddToxic(32, 32, Vector2.Zero);

            game.Frame();

            Assert.IsType<MessageBoxScreen>(game.Top);
            Assert.Equal(2, Settings.Load("data.dat").level);

            // Confirming the box returns to the main menu; Down then Enter opens the level list,
            // which now offers Level 2.
            game.Press(Keys.Enter, 1.5);
            Assert.IsType<MainMenuScreen>(game.Top);
            game.Press(Keys.Down);
            game.Press(Keys.Enter);
            Assert.Equal(new[] { "Level 1", "Level 2", "Back" }, TestGame.Entries(game.Top));
        }

        [Fact]
        public void PickingColoursAreUniqueAndFoundAgain()
        {
            // A field made here and an object the level made get different colours. Each colour
            // maps back to the same object, and black maps to no object.
            SceneObject first = new SceneObject(new Vector2(1, 1), "field1,1");
            SceneObject second = objects[0];

            Assert.NotEqual(first.PickingColor, second.PickingColor);
            Assert.Same(first, SceneObject.FromPickingColor(new Color(first.PickingColor)));
            Assert.Same(second, SceneObject.FromPickingColor(new Color(second.PickingColor)));
            Assert.Null(SceneObject.FromPickingColor(Color.Black));
        }

        [Fact]
        public void PlanetMarksWalkableLandAndKeepsPollutionPerField()
        {
            // (32,32) is land and (2,2) is not. A field that is not land reports pollution -1,
            // land starts between 0 and 4, and setPolutionToOneField stores the exact value given.
            Assert.True(fields[32, 32]);
            Assert.False(fields[2, 2]);
            Assert.Equal(-1, planet.getPolutionInOnField(2, 2));
            Assert.InRange(planet.getPolutionInOnField(32, 32), 0, 4);

            planet.setPolutionToOneField(32, 32, 7);
            Assert.Equal(7, planet.getPolutionInOnField(32, 32));
        }

        [Fact]
        public void APlanetBuildsFromATallMapWithLandToItsEdgesAndJoinsItsSeam()
        {
            // 8 by 16, land everywhere (height 6), column 1 higher (height 10).
            using (System.Drawing.Bitmap map = new System.Drawing.Bitmap(8, 16))
            {
                for (int x = 0; x < 8; x++)
                    for (int y = 0; y < 16; y++)
                        map.SetPixel(x, y, System.Drawing.Color.FromArgb(0, x == 1 ? 150 : 90, 0));
                // Saved to the working directory and loaded back by asset name through a
                // ContentManager rooted there.
                map.Save(Path.Combine(Environment.CurrentDirectory, "tall.png"));
            }
            Texture2D heightMap = new ContentManager(game.Services, Environment.CurrentDirectory).Load<Texture2D>("tall");
            // Sized to the map; the constructor marks land in this grid, and the far corner (7,15)
            // must come out as land.
            bool[,] tallFields = new bool[8, 16];

            // Only the graphics device, the height map and the field grid are given; the other
            // inputs are null.
            Planet tall = new Planet(game.GraphicsDevice, heightMap, null, null, ref tallFields, null, null, null, null);

            Assert.True(tallFields[7, 15]);
            // The far corner keeps pollution like any land field. The height at x 7.5 then lies
            // across the seam, where the higher column 1 must play no part.
            tall.setPolutionToOneField(7, 15, 3);
            Assert.Equal(3, tall.getPolutionInOnField(7, 15));
            // Between the last column and column 0, both at height 6.
            Assert.Equal(6f, tall.interpolateHeightData(7.5f, 3.25f), 3);

            // Each water vertex carries a pure rotation: its rows are unit vectors.
            Planet.VertexPositionTextureRotation[] water = (Planet.VertexPositionTextureRotation[])typeof(Planet)
                .GetMethod("CreateWaterVertices", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(tall, null);
            // CreateWaterVertices is private, so it is called by reflection; row1's length must be
            // 1 to three decimals.
            Assert.All(water, vertex => Assert.Equal(1f, vertex.row1.Length(), 3));
        }

        [Fact]
        public void ToxicsDieOnTheSeaAndWhenTheirHealthRunsOut()
        {
            ClearToxics();
            // (2,2) is not land, so drowning dies there, and weak dies from Health 0. updateModel
            // returns true for both, and both leave planet.toxici.
            ToxicModel drowning = AddToxic(2, 2, Vector2.Zero);
            ToxicModel weak = AddToxic(32, 32, Vector2.Zero);
            weak.Health = 0;

            Assert.True(drowning.updateModel());
            Assert.True(weak.updateModel());
            Assert.Empty(planet.toxici);
        }

        [Fact]
        public void TwoAdultsCloseTogetherBreedOnce()
        {
            ClearToxics();
            // The pair one field apart breed, but the third, far off at (40,40), does not, so the
            // count goes from 3 to 4. The child starts at the first toxic's position (30,32), both
            // parents' SexAvailable becomes 90, and a second tick brings no more births.
            ToxicModel mother = AddToxic(30, 32, Vector2.Zero);
            ToxicModel father = AddToxic(31, 32, Vector2.Zero);
            AddToxic(40, 40, Vector2.Zero).SexAvailable = 0;

            logic.updateLogic();

            Assert.Equal(4, planet.toxici.Count);
            ToxicModel child = planet.toxici.Last();
            Assert.Equal(new Vector2(30, 32), new Vector2(child.X, child.Y));
            Assert.Equal("New toxic borned", GameplayScreen.eventList[0]);
            Assert.Equal(90, mother.SexAvailable);
            Assert.Equal(90, father.SexAvailable);

            logic.updateLogic();
            Assert.Equal(4, planet.toxici.Count);
        }

        [Fact]
        public void TreesAndFarmsTeachNearbyToxicsWhoThenPlantThem()
        {
            ClearToxics();
            // near is one field from (33,32) and far is five away. The tree and farm placed there
            // teach near both skills and far neither.
            ToxicModel near = AddToxic(32, 32, Vector2.Zero);
            ToxicModel far = AddToxic(38, 32, Vector2.Zero);
            level.ClickObject(new SceneObject(new Vector2(33, 32), "field33,32"), true);
            level.ClickObject(new SceneObject(new Vector2(33, 32), "field33,32"), false);

            Assert.True(near.Skills[0]);
            Assert.True(near.Skills[1]);
            Assert.False(far.Skills[0]);
            Assert.False(far.Skills[1]);

            // With pollution 8 under near, plantTree yields a tree named for near's field within
            // 70 tries. At 7 it yields none in 70 tries, so 8 is enough and 7 is not.
            planet.setPolutionToOneField(32, 32, 8);
            SceneObject planted = null;
            for (int i = 0; i < 70 && planted == null; i++)
                planted = near.plantTree();
            Assert.IsType<TreeModel>(planted.model);
            Assert.Equal("tree32,32", planted.name);

            planet.setPolutionToOneField(32, 32, 7);
            for (int i = 0; i < 70; i++)
                Assert.Null(near.plantTree());
        }

        [Fact]
        public void HungryToxicsEatFromNearbyFarms()
        {
            ClearToxics();
            // A toxic two fields from a new farm: after ten updates Hungry is 0, the farm's Food
            // is 24 and its Age is 1.
            ToxicModel toxic = AddToxic(32, 32, Vector2.Zero);
            toxic.Health = 1000;
            FieldModel farm = Click<FieldModel>(new SceneObject(new Vector2(34, 32), "field34,32"), false);

            for (int i = 0; i < 10; i++)
                toxic.updateModel();

            Assert.Equal(0, toxic.Hungry);
            Assert.Equal(24, farm.Food);
            Assert.Equal(1, farm.Age);
        }

        /// <summary>
        /// Zeroes the 25-by-25 square from 20 to 44 on both axes around (32,32), so earlier
        /// pollution cannot hide what a test adds or cleans.
        /// </summary>
        void ClearPollution()
        {
            for (int x = 20; x <= 44; x++)
                for (int y = 20; y <= 44; y++)
                    planet.setPolutionToOneField(x, y, 0);
        }

        [Fact]
        public void ToxicsPolluteAroundThemAndTreesCleanUp()
        {
            ClearToxics();
            ClearPollution();
            ToxicModel toxic = AddToxic(32, 32, Vector2.Zero);

            // Two updates of a toxic standing still leave some pollution in the 3-by-3 square
            // around it.
            toxic.updateModel();
            toxic.updateModel();

            int polluted = 0;
            for (int x = 31; x <= 33; x++)
                for (int y = 31; y <= 33; y++)
                    polluted += planet.getPolutionInOnField(x, y);
            Assert.True(polluted > 0);

            // A tree on a field of pollution 5 cleans it to 0 in one update, after which its
            // Health reads 595.
            TreeModel tree = Click<TreeModel>(new SceneObject(new Vector2(32, 32), "field32,32"), true);
            ClearPollution();
            planet.setPolutionToOneField(32, 32, 5);
            tree.updateModel();
            Assert.Equal(0, planet.getPolutionInOnField(32, 32));
            Assert.Equal(595, tree.Health);
        }

        [Fact]
        public void TreesAndFarmsDieOfAgeAndTheirEventsShow()
        {
            ClearToxics();
            SceneObject field = new SceneObject(new Vector2(32, 32), "field32,32");
            Click<TreeModel>(field, true);
            FieldModel farm = Click<FieldModel>(field, false);

            // Ticks 1 to 179 keep both objects; the 180th removes the tree with the event Tree
            // destroyed. A farm with Food 0 goes on the next tick, from the scene and from
            // planet.farms.
            for (int tick = 1; tick < 180; tick++)
                logic.updateLogic();
            Assert.Equal(2, objects.Count);
            logic.updateLogic();
            Assert.Single(objects);
            Assert.Equal("Tree destroyed", GameplayScreen.eventList[0]);

            farm.Food = 0;
            logic.updateLogic();
            Assert.Empty(objects);
            Assert.DoesNotContain(farm, planet.farms);
            Assert.Equal("Farm drained up", GameplayScreen.eventList[0]);
        }

        [Fact]
        public void BurningTreesLoseHealthUntilTheyDie()
        {
            // On clean ground, a tree set burning survives 86 updates and dies on the 87th, and no
            // particle system is left among the game's components.
            TreeModel tree = Click<TreeModel>(new SceneObject(new Vector2(32, 32), "field32,32"), true);
            ClearPollution();
            tree.burnTree();

            int ticks = 0;
            while (!tree.updateModel())
                ticks++;

            Assert.Equal(86, ticks);
            Assert.Empty(game.Components.OfType<ParticleSystem>());
        }

        [Fact]
        public void ToxicsTurnWhereTheNextFieldIsMissing()
        {
            ClearToxics();
            int y = 32;
            int edge = 32;
            // Walks right along row 32 from (32,32) to the last land field before one that is not
            // land.
            while (fields[edge + 1, y])
                edge++;

            bool turned = false;
            // A toxic at that edge heading +x keeps a unit step along one axis and turns at least
            // once in 40 tries. The scene list is emptied each round, so each try starts with one
            // toxic in it.
            for (int i = 0; i < 40; i++)
            {
                ToxicModel toxic = AddToxic(edge, y, new Vector2(1, 0));
                logic.updateMovementLogic();

                Assert.Equal(1, Math.Abs(toxic.movement.X) + Math.Abs(toxic.movement.Y));
                turned |= toxic.movement != new Vector2(1, 0);
                objects.Clear();
            }
            Assert.True(turned);

            ToxicModel walker = AddToxic(32, y, new Vector2(1, 0));
            // Seeded so the choice repeats; in open land the x step comes out as 1 divided by
            // 1.005, or as 0.
            GameplayScreen.rand = new Random(1);
            logic.updateMovementLogic();
            Assert.True(walker.movement.X == 1 / 1.005f || walker.movement.X == 0);

            // A step back past the zero edge comes out at the far edge.
            ToxicModel wrapping = AddToxic(0.1f, 0.1f, new Vector2(-1, -1));
            // 0.1 - 1 = -0.9, which wraps by the terrain width 64 to 63.9 on both axes.
            wrapping.updateMovement();
            Assert.Equal(63.9f, wrapping.X, 3);
            Assert.Equal(63.9f, wrapping.Y, 3);
        }
    }
}
