using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace SaveUs.Particles
{
    /// <summary>
    /// The flames of a burning tree: the sun's flames, added onto what lies behind them.
    /// </summary>
    class FireParticleSystem : SunParticleSystem
    {
        public FireParticleSystem(Game game, ContentManager content, Vector3 Gravity)
            : base(game, content, Gravity)
        {
        }

        protected override void InitializeSettings(ParticleSettings settings)
        {
            base.InitializeSettings(settings);

            settings.SourceBlend = Blend.SourceAlpha;
            settings.DestinationBlend = Blend.One;
        }
    }
}
