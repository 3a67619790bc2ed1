/*
 * Vertex layout for one particle: start position, velocity, a random color and a time value,
 * packed into 32 bytes as the layout below describes.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SaveUs
{
    struct ParticleVertex
    {
        /// <summary>
        /// 12 bytes of position plus 12 of velocity plus 4 of color plus 4 of time is 32.
        /// </summary>
        public const int SizeInBytes = 32;

        public Vector3 Position;
        
        /// <summary>
        /// Velocity of particle
        /// </summary>
        public Vector3 Velocity;
        
        public Color Random;
        
        public float Time;

        /// <summary>
        /// Required for rendering code
        /// </summary>
        public static readonly VertexElement[] VertexElements = new VertexElement[]
        {
            new VertexElement( 0, 0, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Position, 0 ), 
            new VertexElement( 0, sizeof(float) * 3, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Normal, 0 ),
            new VertexElement( 0, sizeof(float) * 6, VertexElementFormat.Color, VertexElementMethod.Default, VertexElementUsage.Color, 0 ),
            new VertexElement( 0, sizeof(float) * 7, VertexElementFormat.Single, VertexElementMethod.Default, VertexElementUsage.TextureCoordinate, 0 ),
        };
    }
}
