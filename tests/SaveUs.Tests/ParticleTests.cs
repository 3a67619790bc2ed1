/*
 * Checks the game's particle systems by reading their private ring state: the particles array and
 * the indices of the first active and first free particle, declared on ParticleSystem. Join starts
 * a game, builds a system with content from the Content folder and adds it as a component, and Age
 * runs one Update over a chosen span. One test reaches the systems through a level, where watering
 * and burning clicks add and remove them. The others feed particles in directly and check
 * capacity, lifetime and starting speeds.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using SaveUs.Particles;
using Xunit;

namespace SaveUs.Tests
{
    public class ParticleTests
    {
        static int LiveParticles(ParticleSystem system)
        {
            // Passes ParticleSystem, the base of every system tested here, as the type to read the
            // field from.
            int length = TestGame.Get<ParticleVertex[]>(system, "particles", typeof(ParticleSystem)).Length;
            int first = TestGame.Get<int>(system, "firstActiveParticle", typeof(ParticleSystem));
            int free = TestGame.Get<int>(system, "firstFreeParticle", typeof(ParticleSystem));
            // The live count is the distance from first active to first free around the ring; with
            // length 1000, first 990 and free 10, (10 - 990 + 1000) % 1000 = 20.
            return (free - first + length) % length;
        }

        static ParticleVertex Particle(ParticleSystem system, int index)
        {
            return TestGame.Get<ParticleVertex[]>(system, "particles", typeof(ParticleSystem))[index];
        }

        /// <summary>
        /// A system of the game's own, joined to a running game's components.
        /// </summary>
        static T Join<T>(Func<Game, ContentManager, T> create) where T : ParticleSystem
        {
            // Each call starts its own game, so two systems joined in one test run in separate
            // games.
            TestGame game = TestGame.Start();
            T system = create(game, new ContentManager(game.Services, "Content"));
            game.Components.Add(system);
            return system;
        }

        static void Age(ParticleSystem system, double seconds)
        {
            TimeSpan elapsed = TimeSpan.FromSeconds(seconds);
            // Total and elapsed time both equal the span, so each call moves the system on by that
            // span alone.
            system.Update(new GameTime(elapsed, elapsed, elapsed, elapsed));
        }

        [Fact]
        public void WateringAndBurningStartParticleSystemsThatTakeAndRetireParticles()
        {
            TestGame game;
            GameplayScreen level = TestGame.InLevel(out game);
            game.Run(1.6);
            // A left click plants a tree at (32,32) and a right click builds a farm at (33,32),
            // which becomes the last scene object.
            level.ClickObject(new SceneObject(new Vector2(32, 32), "field32,32"), true);
            level.ClickObject(new SceneObject(new Vector2(33, 32), "field33,32"), false);
            SceneObject tree = TestGame.Get<System.Collections.Generic.List<SceneObject>>(level, "objects")
                .First(so => so.model is TreeModel);
            SceneObject farm = TestGame.Get<System.Collections.Generic.List<SceneObject>>(level, "objects").Last();

            // Watering the tree once and the farm twice, then burning the tree, leaves two rain
            // systems, two cloud systems, one fire and one smoke plume after a second, each with
            // live particles.
            level.ClickObject(tree, true);
            level.ClickObject(farm, true);
            level.ClickObject(farm, true);
            level.ClickObject(tree, false);
            game.Run(1, 1 / 60.0);

            ParticleSystem[] systems = game.Components.OfType<ParticleSystem>().ToArray();
            Assert.Equal(2, systems.OfType<RainParticleSystem>().Count());
            Assert.Equal(2, systems.OfType<CloudParticleSystem>().Count());
            Assert.Single(systems.OfType<FireParticleSystem>());
            Assert.Single(systems.OfType<SmokePlumeParticleSystem>());
            Assert.All(systems, system => Assert.True(LiveParticles(system) > 0));

            // The rain stops after 120 draws and its systems leave the game; the fire burns on.
            game.Run(2.5, 1 / 60.0);
            Assert.Equal(new[] { typeof(FireParticleSystem), typeof(SmokePlumeParticleSystem) },
                         game.Components.OfType<ParticleSystem>().Select(system => system.GetType()).OrderBy(t => t.Name));
            Assert.True(LiveParticles(systems.OfType<FireParticleSystem>().Single()) > 0);

            // Watering puts the fire out.
            level.ClickObject(tree, true);
            Assert.Empty(game.Components.OfType<FireParticleSystem>());
            Assert.Empty(game.Components.OfType<SmokePlumeParticleSystem>());
        }

        [Fact]
        public void AFullRingDropsNewParticles()
        {
            CloudParticleSystem clouds = Join((game, content) => new CloudParticleSystem(game, content, Vector3.Zero));

            // 700 adds against a limit of 600: the first 600 stay, at positions 0 to 599, and the
            // last 100 are dropped rather than overwriting the oldest.
            for (int i = 0; i < 700; i++)
                clouds.AddParticle(new Vector3(i, 0, 0), Vector3.Zero);

            Assert.Equal(600, LiveParticles(clouds));
            Assert.Equal(0, Particle(clouds, 0).Position.X);
            Assert.Equal(599, Particle(clouds, 599).Position.X);

            // After 3 seconds every particle has retired, so the next add is the only live one.
            Age(clouds, 3);
            clouds.AddParticle(Vector3.Zero, Vector3.Zero);
            Assert.Equal(1, LiveParticles(clouds));
        }

        [Fact]
        public void ParticlesRetireAfterTheirDurationShortenedByItsRandomness()
        {
            CloudParticleSystem clouds = Join((game, content) => new CloudParticleSystem(game, content, Vector3.Zero));
            RainParticleSystem rain = Join((game, content) => new RainParticleSystem(game, content, Vector3.Zero));
            for (int i = 0; i < 200; i++)
            {
                clouds.AddParticle(Vector3.Zero, Vector3.Zero);
                rain.AddParticle(Vector3.Zero, Vector3.Zero);
            }

            // At 2.9 s every cloud and at 1.9 s every drop is still live; rain's shortest life is
            // 4 / (1 + 255/255) = 2 s.
            Age(clouds, 2.9);
            Age(rain, 1.9);
            Assert.Equal(200, LiveParticles(clouds));
            Assert.Equal(200, LiveParticles(rain));

            // Clouds are all gone at 3 s. Rain, now at 3.05 s, keeps drops whose life 4 / (1 +
            // R/255) is above 3.05, that is, R below about 79.
            Age(clouds, 0.1);
            Age(rain, 1.15);
            Assert.Equal(0, LiveParticles(clouds));
            // Rain lives 4 s cut by up to half by its first random byte; the ring retires from its
            // front, up to the first drop that still has time left.
            int firstLeft = Enumerable.Range(0, 200).First(i => 4 / (1 + Particle(rain, i).Random.R / 255f) > 3.05f);
            Assert.Equal(200 - firstLeft, LiveParticles(rain));

            // At 4.05 s every drop is past the longest life, 4 s at R 0.
            Age(rain, 1);
            Assert.Equal(0, LiveParticles(rain));
        }

        [Fact]
        public void NewParticlesTakeTheSettingsRandomSpeeds()
        {
            SmokePlumeParticleSystem smoke = Join((game, content) => new SmokePlumeParticleSystem(game, content, Vector3.Zero));
            // Each particle is given (0,10,0); the settings add a horizontal part of length at
            // most 5 and move Y within 5 to 15. The 5.0001 bound allows for float rounding.
            for (int i = 0; i < 200; i++)
                smoke.AddParticle(Vector3.Zero, new Vector3(0, 10, 0));

            Vector3[] velocities = Enumerable.Range(0, 200).Select(i => Particle(smoke, i).Velocity).ToArray();
            Assert.All(velocities, velocity =>
            {
                Assert.InRange(new Vector2(velocity.X, velocity.Z).Length(), 0, 5.0001f);
                Assert.InRange(velocity.Y, 5, 15);
            });
            // The spread must really be used: some Y below 8, some above 12, and some horizontal
            // part longer than 3.
            Assert.Contains(velocities, velocity => velocity.Y < 8);
            Assert.Contains(velocities, velocity => velocity.Y > 12);
            Assert.Contains(velocities, velocity => new Vector2(velocity.X, velocity.Z).Length() > 3);
        }
    }
}
