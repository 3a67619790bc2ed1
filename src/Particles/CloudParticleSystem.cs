/*
 * Configures a particle system that uses the cloud texture. It allows up to 600 particles, each
 * living 3 seconds, with random horizontal speed 0 to 5 and vertical speed -5 to 5, random spin,
 * and sizes growing from 5-10 to 30-70. The gravity vector given to the constructor is turned
 * around and scaled by 20 before use.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace SaveUs.Particles
{
    /// <summary>
    /// Custom particle system for creating the Cloud plume effect.
    /// </summary>
    class CloudParticleSystem : ParticleSystem
    {
        Vector3 gravity;

        public CloudParticleSystem(Game game, ContentManager content,
            Vector3 Gravity)
            : base(game, content)
        {
            gravity = Gravity;
        }


        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "cloud";

            settings.MaxParticles = 600;

            settings.Duration = TimeSpan.FromSeconds(3);

            settings.MinHorizontalVelocity = 0;
            settings.MaxHorizontalVelocity = 5;

            settings.MinVerticalVelocity = -5;
            settings.MaxVerticalVelocity = 5;

            // Negation rewrites the stored field in place, so each further call to this method
            // flips it again. For an input of (0, 0, 1), the settings receive (0, 0, -20).
            gravity = Vector3.Negate(gravity);

            // Set gravity upside down, so the clouds will 'fall' upward.
            settings.Gravity = gravity * 20;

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
