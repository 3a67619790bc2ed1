/*
 * Configures a particle system that uses the fire texture. It allows up to 600 particles lasting 3
 * seconds, with random horizontal speed 0 to 5, vertical speed -5 to 5 and spin, growing from 5-10
 * to 30-70. The gravity vector passed in is reversed and multiplied by 20.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace SaveUs.Particles
{
    /// <summary>
    /// Custom particle system for creating the sun effect.
    /// </summary>
    class SunParticleSystem : ParticleSystem
    {
        Vector3 gravity;
        public SunParticleSystem(Game game, ContentManager content, 
            Vector3 Gravity)
            : base(game, content)
        {
            gravity = Gravity;
        }


        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "fire";

            settings.MaxParticles = 600;

            settings.Duration = TimeSpan.FromSeconds(3);

            settings.MinHorizontalVelocity = 0;
            settings.MaxHorizontalVelocity = 5;

            settings.MinVerticalVelocity = -5;
            settings.MaxVerticalVelocity = 5;

            // Negating the stored field means a second call would flip it back. Sun passes (0, 0,
            // 1), which yields settings gravity (0, 0, -20).
            gravity = Vector3.Negate(gravity);

            // Set gravity upside down, so the flames will 'fall' upward.
            settings.Gravity = gravity*20;

            settings.EndVelocity = .75f;

            settings.MinRotateSpeed = -1;
            settings.MaxRotateSpeed = 1;

            settings.MinStartSize = 5;
            settings.MaxStartSize = 10; 

            settings.MinEndSize = 30;
            settings.MaxEndSize = 70;
        }
    }
}
