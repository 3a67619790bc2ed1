/*
 * Configures a particle system that uses the smoke texture. It allows up to 600 particles lasting
 * 4 seconds, with random horizontal speed 0 to 5, vertical speed -5 to 5 and spin. They grow from
 * 5-10 to 50-200, the largest end size of the similar systems here. The constructor's gravity
 * vector is reversed and scaled by 20.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace SaveUs.Particles
{
    /// <summary>
    /// Custom particle system for creating the smoke plume effect.
    /// </summary>
    class SmokePlumeParticleSystem : ParticleSystem
    {
        Vector3 gravity;
        public SmokePlumeParticleSystem(Game game, ContentManager content,
            Vector3 Gravity)
            : base(game, content)
        {
            gravity = Gravity;
        }


        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "smoke";

            settings.MaxParticles = 600;

            settings.Duration = TimeSpan.FromSeconds(4);

            settings.MinHorizontalVelocity = 0;
            settings.MaxHorizontalVelocity = 5;

            settings.MinVerticalVelocity = -5;
            settings.MaxVerticalVelocity = 5;

            // The field is negated in place, so calling this method again flips it back. An input
            // of (0, 0, 1) ends up as (0, 0, -20) in the settings.
            gravity = Vector3.Negate(gravity);

            // Set gravity upside down, so the smoke will 'fall' upward.
            settings.Gravity = gravity*20;

            settings.EndVelocity = .75f;

            settings.MinRotateSpeed = -1;
            settings.MaxRotateSpeed = 1;

            settings.MinStartSize = 5;
            settings.MaxStartSize = 10;

            settings.MinEndSize = 50;
            settings.MaxEndSize = 200;
        }
    }
}
