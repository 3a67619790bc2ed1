using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SaveUs
{
    /// <summary>
    /// Something on the planet that a click can find: a model, or a Vector2 for a land field.
    /// Every new one takes the next picking colour above black, so black stays the sea.
    /// </summary>
    public class SceneObject
    {
        static int lastColor = 0;
        static Dictionary<int, SceneObject> objectsByColor = new Dictionary<int, SceneObject>();

        public object model;
        public string name;

        /// <summary>
        /// The colour the object is drawn with in the picking pass, each channel from 0 to 1.
        /// </summary>
        public Vector3 PickingColor;

        public SceneObject(object model, string name)
        {
            this.model = model;
            this.name = name;

            lastColor++;
            PickingColor = new Vector3((lastColor >> 16 & 255) / 255f,
                                       (lastColor >> 8 & 255) / 255f,
                                       (lastColor & 255) / 255f);
            objectsByColor[lastColor] = this;
        }

        /// <summary>
        /// The object drawn in the picked colour, or null (black: the sea, or nothing).
        /// </summary>
        public static SceneObject FromPickingColor(Color color)
        {
            SceneObject sceneObject;
            objectsByColor.TryGetValue(color.R << 16 | color.G << 8 | color.B, out sceneObject);
            return sceneObject;
        }
    }
}
