using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SaveUs
{
    /// <summary>
    /// What a particle system's InitializeSettings fills in: its texture, how many particles it
    /// keeps, how long they live and how they move, grow and blend.
    /// </summary>
    public class ParticleSettings
    {
        public string TextureName = null;

        public int MaxParticles = 100;

        public TimeSpan Duration = TimeSpan.FromSeconds(1);

        /// <summary>
        /// 0 lets every particle live the whole Duration; 1 lets some live only half of it.
        /// </summary>
        public float DurationRandomness = 0;

        public float MinHorizontalVelocity = 0;
        public float MaxHorizontalVelocity = 0;

        public float MinVerticalVelocity = 0;
        public float MaxVerticalVelocity = 0;

        public Vector3 Gravity = Vector3.Zero;

        /// <summary>
        /// The share of its starting speed that a particle keeps at the end of its life.
        /// </summary>
        public float EndVelocity = 1;

        public Color MinColor = Color.White;
        public Color MaxColor = Color.White;

        public float MinRotateSpeed = 0;
        public float MaxRotateSpeed = 0;

        public float MinStartSize = 100;
        public float MaxStartSize = 100;

        public float MinEndSize = 100;
        public float MaxEndSize = 100;

        public Blend SourceBlend = Blend.SourceAlpha;
        public Blend DestinationBlend = Blend.InverseSourceAlpha;
    }
}
