/*
 * Represents a farm field standing on a planet at relative coordinates (x, y). The constructor
 * adds the field to planet.farms and flags nearby toxics as able to farm. Each updateField call
 * ages the field, and once it is too old or out of food it takes itself off the planet and drops
 * its particle systems. waterField refills the food and starts a rain and cloud pair that draw
 * feeds with particles every call until a countdown ends. draw and drawForPicking share one world
 * transform built from the planet surface, and both need the static model set through loadModel
 * first.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using SaveUs.Particles;
using Microsoft.Xna.Framework.Content;
using SaveUs.Models;

namespace SaveUs
{
    public class FieldModel : DrawableSceneObject
    {
        /// <summary>
        /// Food a field starts with and gets back from waterField; updateField removes the field
        /// once food reaches 0 or below.
        /// </summary>
        private const int maxFood = 25;
        /// <summary>
        /// Life span counted in updateField calls: age starts at 0 and is raised before the check,
        /// so the 300th call removes the field.
        /// </summary>
        private const int maxAge = 300;
        /// <summary>
        /// Rain length counted in draw calls, not seconds: from 120 the countdown reaches 0 after
        /// 120 draws and the 121st draw tears the rain down, so particles are added on 121 draws.
        /// </summary>
        private const int RAIN_TIMEOUT = 120;
        /// <summary>
        /// Distance limit in the planet's relative (x, y) space; a toxic must be strictly closer
        /// than 5 to be taught.
        /// </summary>
        private const int FARM_EDUCATION = 5;

        private int age;
        public float x;
        public float y;
        public Planet planet;
        /// <summary>
        /// Shared by every field; it stays null until loadModel is called.
        /// </summary>
        private static Model model;
        private float scale;
        private CloudParticleSystem cloudParticles;
        private RainParticleSystem rainParticles;
        private Game game;
        private ContentManager content;
        /// <summary>
        /// Surface normal rotated 90° about Z, the same rotation RandomPointInCloud applies to
        /// positions; it is the rain system's direction and the cloud offset.
        /// </summary>
        private Vector3 normal;
        private int rainTimeout;

        public int Age
        {
            get { return age; }
            set { age = value; }
        }

        public int Food
        {
            get { return food; }
            set { food = value; }
        }

        /// <summary>
        /// The initializer runs before the constructor body, so every new field starts with full
        /// food.
        /// </summary>
        private int food = maxFood;

        public FieldModel(float scale, float x, float y, ref Planet pl, Game game, ContentManager content)
        {
            this.game = game;
            this.content = content;
            this.scale = scale;
            this.x = x;
            this.y = y;
            planet = pl;
            // Registration happens here and is undone only by updateField when the field expires.
            planet.farms.Add(this);
            age = 0;
            // Computed once, so later changes to the public x or y do not move the rain direction.
            normal = Vector3.Transform(planet.getNormalFromRelative(x, y), Matrix.CreateRotationZ(MathHelper.PiOver2));
            rainTimeout = RAIN_TIMEOUT;

            // Toxics close to the field learn how to farm
            Vector2 fieldPosition = new Vector2(x, y);
            Vector2 toxicPosition;
            foreach (ToxicModel toxic in planet.toxici)
            {
                toxicPosition = new Vector2(toxic.X, toxic.Y);
                if (Vector2.Distance(toxicPosition, fieldPosition) < FARM_EDUCATION)
                {
                    // Only ever sets this flag to true; nothing in this class clears it again.
                    toxic.Skills[1] = true;
                }
            }
        }

        /// <summary>
        /// Must be called before any field is drawn, because both draw methods read the model's
        /// bones and meshes.
        /// </summary>
        public static void loadModel(Model model)
        {
            FieldModel.model = model;
        }

        /// <summary>
        /// Ages the field; returns true when the field is exhausted and removed.
        /// </summary>
        public bool updateField()
        {
            age++;
            // Either limit ends the field, whichever comes first.
            if (age >= maxAge || food <= 0)
            {
                planet.farms.Remove(this);
                game.Components.Remove(rainParticles);
                game.Components.Remove(cloudParticles);
                // True tells the caller the field is already off planet.farms and its particle
                // systems are gone from the game components.
                return true;
            }
            return false;
        }

        public void waterField()
        {
            food = maxFood;
            // Every call builds and registers a fresh pair of particle systems, in place of any
            // pair that still rains.
            game.Components.Remove(rainParticles);
            game.Components.Remove(cloudParticles);
            // Rain gets the stored normal; the cloud system gets a zero vector.
            rainParticles = new RainParticleSystem(game, content, normal);
            cloudParticles = new CloudParticleSystem(game, content, new Vector3(0f, 0f, 0f));
            // With components drawn in ascending DrawOrder, the rain (200) is drawn before the
            // clouds (600).
            cloudParticles.DrawOrder = 600;
            rainParticles.DrawOrder = 200;
            game.Components.Add(rainParticles);
            game.Components.Add(cloudParticles);
        }

        private void updateRain()
        {
            Vector3 position = planet.getPositionFromRelative(x, y);
            // Each draw call adds 15 rain particles and one cloud particle.
            for (int i = 0; i < 15; i++)
            {
                rainParticles.AddParticle(RandomPointInCloud(position), Vector3.Zero);
            }
            cloudParticles.AddParticle(RandomPointInCloud(position), Vector3.Zero);
        }

        private Vector3 RandomPointInCloud(Vector3 pos)
        {
            // Gives one fixed point for a given pos: it rotates pos 90° about Z and steps 30 units
            // against the normal, so every particle from one call starts at the same place.
            pos = Vector3.Transform(pos, Matrix.CreateRotationZ(MathHelper.PiOver2));
            pos -= normal * 30f;
            return pos;
        }

        public void draw(Matrix viewMatrix, Matrix projectionMatrix, Vector3 sunDirection)
        {
            // Rain is active exactly while rainParticles is not null.
            if (rainParticles != null)
            {
                updateRain();
                if (rainTimeout > 0)
                {
                    rainTimeout--;
                }
                else
                {
                    // The countdown is reset only here, so watering during rain keeps the running
                    // count rather than restarting it.
                    rainTimeout = RAIN_TIMEOUT;
                    game.Components.Remove(rainParticles);
                    game.Components.Remove(cloudParticles);
                    rainParticles = null;
                    cloudParticles = null;
                }
            }

            // Finds the rotation that turns the model's up axis (0, -1, 0) onto the surface
            // normal: the cross product gives the axis and the arccosine of the dot product gives
            // an angle between 0 and π.
            Vector3 position = planet.getPositionFromRelative(x, y);
            Vector3 surfaceNormal = planet.getNormalFromRelative(x, y);
            Vector3 up = new Vector3(0f, -1f, 0f);
            surfaceNormal.Normalize();
            float dot = Vector3.Dot(up, surfaceNormal);
            // When the normal equals up or its opposite, the cross product is zero and the axis
            // has no defined direction.
            Vector3 axis = Vector3.Cross(up, surfaceNormal);
            float angle = (float)Math.Acos(dot);
            axis.Normalize();

            // Scale first, then tilt onto the surface, move to the surface point, and finally turn
            // the whole result 90° about Z, the same turn applied to the normal and the cloud
            // point.
            Matrix world = Matrix.CreateScale(scale, scale, scale)
                * Matrix.CreateFromAxisAngle(axis, angle)
                * Matrix.CreateTranslation(position)
                * Matrix.CreateRotationZ(MathHelper.ToRadians(90f));

            Matrix[] transforms = new Matrix[model.Bones.Count];
            model.CopyAbsoluteBoneTransformsTo(transforms);

            if (rainParticles != null)
            {
                rainParticles.SetCamera(viewMatrix, projectionMatrix);
            }
            if (cloudParticles != null)
            {
                cloudParticles.SetCamera(viewMatrix, projectionMatrix);
            }

            // The shader's LightVector gets the reversed, unit-length sun direction.
            sunDirection = Vector3.Negate(sunDirection);
            sunDirection.Normalize();

            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (Effect effect in mesh.Effects)
                {
                    effect.Parameters["World"].SetValue(transforms[mesh.ParentBone.Index] * world);
                    effect.Parameters["View"].SetValue(viewMatrix);
                    effect.Parameters["Projection"].SetValue(projectionMatrix);
                    effect.Parameters["LightVector"].SetValue(sunDirection);
                    // Meshes whose parent bone index is above 13 are tinted yellow; all others get
                    // the brown (102, 51, 0).
                    if (mesh.ParentBone.Index > 13)
                    {
                        effect.Parameters["SceneColor"].SetValue(Color.Yellow.ToVector4());
                    }
                    else
                    {
                        effect.Parameters["SceneColor"].SetValue(new Color(102, 51, 0).ToVector4());
                    }
                    effect.CurrentTechnique = effect.Techniques["Scene"];
                }
                mesh.Draw();
            }
        }

        public void drawForPicking(Matrix viewMatrix, Matrix projectionMatrix, Vector3 PickingColor)
        {
            // Builds exactly the same world transform as draw, so the picking silhouette matches
            // the visible model.
            Vector3 position = planet.getPositionFromRelative(x, y);
            Vector3 surfaceNormal = planet.getNormalFromRelative(x, y);
            Vector3 up = new Vector3(0f, -1f, 0f);
            surfaceNormal.Normalize();
            float dot = Vector3.Dot(up, surfaceNormal);
            Vector3 axis = Vector3.Cross(up, surfaceNormal);
            float angle = (float)Math.Acos(dot);
            axis.Normalize();

            Matrix world = Matrix.CreateScale(scale, scale, scale)
                * Matrix.CreateFromAxisAngle(axis, angle)
                * Matrix.CreateTranslation(position)
                * Matrix.CreateRotationZ(MathHelper.ToRadians(90f));

            Matrix[] transforms = new Matrix[model.Bones.Count];
            model.CopyAbsoluteBoneTransformsTo(transforms);

            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (Effect effect in mesh.Effects)
                {
                    effect.Parameters["World"].SetValue(transforms[mesh.ParentBone.Index] * world);
                    effect.Parameters["View"].SetValue(viewMatrix);
                    effect.Parameters["Projection"].SetValue(projectionMatrix);
                    // The picking color is written with full alpha, so the whole mesh is filled
                    // with that one color.
                    effect.Parameters["Color"].SetValue(new Vector4(PickingColor.X, PickingColor.Y, PickingColor.Z, 1f));
                    effect.CurrentTechnique = effect.Techniques["Picking"];
                }
                mesh.Draw();
            }
        }
    }
}
