/*
 * Holds a sun particle system built with gravity (0, 0, 1), which SunParticleSystem reverses and
 * scales to (0, 0, -20).
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.GamerServices;

namespace SaveUs
{
    class Sun
    {
        #region Fields

        private SaveUs.Particles.SunParticleSystem sunParticles;

        #endregion

        public Sun(Game game, ContentManager content)
        {

            // The game and content manager pass straight through to the particle system's base
            // constructor.
            sunParticles = new SaveUs.Particles.SunParticleSystem(game, content , new
                                   Vector3(0, 0, 1));

            }

        public void drawSun()
        {
        }
    }
}
