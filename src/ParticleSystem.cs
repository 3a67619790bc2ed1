using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace SaveUs
{
    /// <summary>
    /// A game component that keeps its particles in a ring of MaxParticles, moves them on the
    /// graphics card from their birth time and retires them on the CPU once they are too old.
    /// Each derived system fills in its ParticleSettings.
    /// </summary>
    public abstract class ParticleSystem : DrawableGameComponent
    {
        #region Fields

        ParticleSettings settings = new ParticleSettings();

        ContentManager content;
        Effect particleEffect;
        Texture2D texture;
        VertexDeclaration vertexDeclaration;

        /// <summary>
        /// Live particles run from firstActiveParticle up to, but not including,
        /// firstFreeParticle, wrapping at the end of the array. One slot always stays free, so
        /// equal indices mean an empty ring.
        /// </summary>
        ParticleVertex[] particles;
        int firstActiveParticle;
        int firstFreeParticle;

        float currentTime;

        Matrix view = Matrix.Identity;
        Matrix projection = Matrix.Identity;

        static Random random = new Random();

        #endregion

        #region Initialization

        protected ParticleSystem(Game game, ContentManager content)
            : base(game)
        {
            this.content = content;
        }

        /// <summary>
        /// The settings are read here, not in the constructor, so a derived constructor has set
        /// its own fields first.
        /// </summary>
        public override void Initialize()
        {
            InitializeSettings(settings);

            particles = new ParticleVertex[settings.MaxParticles + 1];

            base.Initialize();
        }

        protected abstract void InitializeSettings(ParticleSettings settings);

        protected override void LoadContent()
        {
            texture = content.Load<Texture2D>(@"Textures\" + settings.TextureName);
            particleEffect = content.Load<Effect>(@"Effects\particles");
            vertexDeclaration = new VertexDeclaration(GraphicsDevice, ParticleVertex.VertexElements);

            EffectParameterCollection parameters = particleEffect.Parameters;

            parameters["Duration"].SetValue((float)settings.Duration.TotalSeconds);
            parameters["DurationRandomness"].SetValue(settings.DurationRandomness);
            parameters["Gravity"].SetValue(settings.Gravity);
            parameters["EndVelocity"].SetValue(settings.EndVelocity);
            parameters["MinColor"].SetValue(settings.MinColor.ToVector4());
            parameters["MaxColor"].SetValue(settings.MaxColor.ToVector4());
            parameters["RotateSpeed"].SetValue(
                new Vector2(settings.MinRotateSpeed, settings.MaxRotateSpeed));
            parameters["StartSize"].SetValue(
                new Vector2(settings.MinStartSize, settings.MaxStartSize));
            parameters["EndSize"].SetValue(
                new Vector2(settings.MinEndSize, settings.MaxEndSize));
            parameters["Texture"].SetValue(texture);

            particleEffect.CurrentTechnique = particleEffect.Techniques["Particles"];
        }

        #endregion

        #region Update and Draw

        /// <summary>
        /// Retires the particles at the front of the ring that have outlived their duration.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            currentTime += (float)gameTime.ElapsedGameTime.TotalSeconds;

            while (firstActiveParticle != firstFreeParticle &&
                   currentTime - particles[firstActiveParticle].Time >=
                   Lifetime(particles[firstActiveParticle]))
            {
                firstActiveParticle = (firstActiveParticle + 1) % particles.Length;
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// DurationRandomness shortens a particle's life by its first random byte.
        /// </summary>
        float Lifetime(ParticleVertex particle)
        {
            return (float)settings.Duration.TotalSeconds /
                   (1 + settings.DurationRandomness * particle.Random.R / 255f);
        }

        public override void Draw(GameTime gameTime)
        {
            if (firstActiveParticle == firstFreeParticle)
                return;

            GraphicsDevice device = GraphicsDevice;

            particleEffect.Parameters["View"].SetValue(view);
            particleEffect.Parameters["Projection"].SetValue(projection);
            particleEffect.Parameters["ViewportHeight"].SetValue(device.Viewport.Height);
            particleEffect.Parameters["CurrentTime"].SetValue(currentTime);

            device.RenderState.PointSpriteEnable = true;
            device.RenderState.AlphaBlendEnable = true;
            device.RenderState.SourceBlend = settings.SourceBlend;
            device.RenderState.DestinationBlend = settings.DestinationBlend;
            device.RenderState.DepthBufferWriteEnable = false;
            device.VertexDeclaration = vertexDeclaration;

            particleEffect.Begin();

            foreach (EffectPass pass in particleEffect.CurrentTechnique.Passes)
            {
                pass.Begin();

                if (firstActiveParticle < firstFreeParticle)
                {
                    device.DrawUserPrimitives(PrimitiveType.PointList, particles,
                                              firstActiveParticle,
                                              firstFreeParticle - firstActiveParticle);
                }
                else
                {
                    // The live run wraps: draw the end of the array, then its start.
                    device.DrawUserPrimitives(PrimitiveType.PointList, particles,
                                              firstActiveParticle,
                                              particles.Length - firstActiveParticle);

                    if (firstFreeParticle > 0)
                    {
                        device.DrawUserPrimitives(PrimitiveType.PointList, particles, 0,
                                                  firstFreeParticle);
                    }
                }

                pass.End();
            }

            particleEffect.End();

            device.RenderState.PointSpriteEnable = false;
            device.RenderState.DepthBufferWriteEnable = true;
        }

        #endregion

        #region Public Methods

        public void SetCamera(Matrix view, Matrix projection)
        {
            this.view = view;
            this.projection = projection;
        }

        /// <summary>
        /// Adds a particle at the position; its velocity gets the settings' random horizontal and
        /// vertical speeds. When the ring is full the new particle is dropped.
        /// </summary>
        public void AddParticle(Vector3 position, Vector3 velocity)
        {
            int nextFreeParticle = (firstFreeParticle + 1) % particles.Length;

            if (nextFreeParticle == firstActiveParticle)
                return;

            float horizontalVelocity = MathHelper.Lerp(settings.MinHorizontalVelocity,
                                                       settings.MaxHorizontalVelocity,
                                                       (float)random.NextDouble());

            double horizontalAngle = random.NextDouble() * MathHelper.TwoPi;

            velocity.X += horizontalVelocity * (float)Math.Cos(horizontalAngle);
            velocity.Z += horizontalVelocity * (float)Math.Sin(horizontalAngle);

            velocity.Y += MathHelper.Lerp(settings.MinVerticalVelocity,
                                          settings.MaxVerticalVelocity,
                                          (float)random.NextDouble());

            // The shader reads these as its random values for colour, rotation and size.
            Color randomValues = new Color((byte)random.Next(256), (byte)random.Next(256),
                                           (byte)random.Next(256), (byte)random.Next(256));

            particles[firstFreeParticle].Position = position;
            particles[firstFreeParticle].Velocity = velocity;
            particles[firstFreeParticle].Random = randomValues;
            particles[firstFreeParticle].Time = currentTime;

            firstFreeParticle = nextFreeParticle;
        }

        #endregion
    }
}
