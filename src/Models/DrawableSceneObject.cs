/*
 * Contract for scene objects drawn both lit by a sun direction and as a flat color for picking.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace SaveUs.Models
{
    interface DrawableSceneObject
    {
        void draw(Matrix viewMatrix, Matrix projectionMatrix, Vector3 sunDirection);

        void drawForPicking(Matrix viewMatrix, Matrix projectionMatrix, Vector3 PickingColor);
    }
}
