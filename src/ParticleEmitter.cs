/*
 * Spreads particles evenly in time along a moving source's path. Each Update call spends the frame
 * time plus any remainder from the last call on fixed intervals, adding one particle per interval
 * at the interpolated position. Leftover time carries over to the next call.
 */
using System;
using Microsoft.Xna.Framework;

namespace SaveUs
{
    public class ParticleEmitter
    {
        ParticleSystem particleSystem;

        float timeBetweenParticles;

        Vector3 previousPosition;
        float timeLeftOver;

        public ParticleEmitter(ParticleSystem particleSystem,
                        float particlesPerSecond, Vector3 initialPosition)
        {
            this.particleSystem = particleSystem;

            // A rate of 0 gives an infinite interval, so Update never emits.
            this.timeBetweenParticles = 1 / particlesPerSecond;

            this.previousPosition = initialPosition;
        }

        public void Update(GameTime gameTime, Vector3 newPosition)
        {
            if (gameTime == null)
            {
                throw new ArgumentNullException("gameTime");
            }

            float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;

            // A zero-length frame emits nothing and avoids dividing by zero, yet previousPosition
            // is still updated below.
            if (dt > 0)
            {
                // Every particle from this call gets the same average velocity over the frame.
                Vector3 velocity = (newPosition - previousPosition) / dt;

                float timeToSpend = timeLeftOver + dt;
                // Example: at 10 per second (interval 0.1) with dt 0.25 and no remainder,
                // particles come at 0.1 and 0.2 (mu 0.4 and 0.8), leaving 0.05; the next call
                // starts at -0.05, so its first particle falls 0.05 into that frame.
                float currentTime = -timeLeftOver;

                while (timeToSpend > timeBetweenParticles)
                {
                    currentTime += timeBetweenParticles;
                    timeToSpend -= timeBetweenParticles;

                    float mu = currentTime / dt;

                    Vector3 pos = Vector3.Lerp(previousPosition,
                                             newPosition, mu);

                    particleSystem.AddParticle(pos, velocity);
                }

                timeLeftOver = timeToSpend;
            }

            previousPosition = newPosition;
        }
    }
}
