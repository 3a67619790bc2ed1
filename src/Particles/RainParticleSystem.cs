/*
 * Configures a rain particle system with up to 2400 particles lasting 4 seconds with duration
 * randomness 1. Particles get random velocities of -4 to 4 on both axes and are pulled by the
 * constructor's gravity times 30. They are white with alpha 10 to 40 and grow from 5-10 to 10-40
 * in size.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace SaveUs.Particles
{
    class RainParticleSystem : ParticleSystem
    {
        Vector3 gravity;
        public RainParticleSystem(Game game, ContentManager content,
            Vector3 Gravity)
            : base(game, content)
        {
            gravity = Gravity;
        }


        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "rain";

            settings.MaxParticles = 2400;

            settings.Duration = TimeSpan.FromSeconds(4);

            settings.DurationRandomness = 1;

            settings.MinHorizontalVelocity = -4;
            settings.MaxHorizontalVelocity = 4;

            settings.MinVerticalVelocity = -4;
            settings.MaxVerticalVelocity = 4;

            // Unlike the smoke, cloud and sun systems, gravity is used as given, not negated, so
            // (0, 0, 1) becomes (0, 0, 30).
            settings.Gravity = gravity * 30;

            settings.MinColor = new Color(255, 255, 255, 10);
            settings.MaxColor = new Color(255, 255, 255, 40);

            settings.MinStartSize = 5;
            settings.MaxStartSize = 10;

            settings.MinEndSize = 10;
            settings.MaxEndSize = 40;
            // SourceAlpha with One adds each drop's colour, scaled by its alpha, onto what is
            // already drawn, so overlapping drops brighten the image.
            settings.SourceBlend = Blend.SourceAlpha;
            settings.DestinationBlend = Blend.One;
        }
    }
}
