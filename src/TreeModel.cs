using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using SaveUs.Particles;

namespace SaveUs
{
    /// <summary>
    /// A tree stands on the planet at relative coordinates x, y. It ages once per updateModel call,
    /// absorbs pollution in a band around itself, and can burn or be watered. All trees share one
    /// static model.
    /// </summary>
    public class TreeModel : SaveUs.Models.DrawableSceneObject
    {
        const int maxHealth = 600;
        /// <summary>
        /// maxAge is counted in updateModel calls. It also sets the shape of the absorption band
        /// below.
        /// </summary>
        const int maxAge = 180;      
        const int deathTime = 300;
        /// <summary>
        /// RAIN_TIMEOUT is counted in draw calls, not update cycles.
        /// </summary>
        const int RAIN_TIMEOUT = 120;
        const int TREE_EDUCATION = 5;

        /// <summary>
        /// loadModel must be called before any tree is drawn, because both draw methods read this
        /// model.
        /// </summary>
        static Model model;

        float scale;
        public float x, y;
        public Planet planet;
        public int Age { get { return age; } }
        public int Health { get { return health; } }

        private int age;                    //current age of the tree in Update cycles
        int ageOfDeath;                     //age when the tree starts to die in Update cycles; other to 0
        int health;                         //tree health points
        Random random = new Random();
        bool burning;                       //checks if the tree is currently on fire

        FireParticleSystem fireParticles;
        SmokePlumeParticleSystem smokePlumeParticles;
        CloudParticleSystem cloudParticles;
        RainParticleSystem rainParticles;
        Game game;
        ContentManager content;

        Vector3 normal;
        int rainTimeout;

        public TreeModel(float scale, float x, float y, ref Planet pl, Game game, ContentManager content)
        {
            this.game = game;
            this.content = content;

            this.scale = 0.1f;
            this.x = x;
            this.y = y;
            this.planet = pl;
            burning = false;
            health = maxHealth;
            this.age = 0;
            ageOfDeath = 0;
            // The normal is turned 90 degrees about Z. The world matrix and the particle positions
            // get the same turn, so particles line up with the drawn tree.
            normal = Vector3.Transform(planet.getNormalFromRelative(x, y), Matrix.CreateRotationZ(MathHelper.ToRadians(90)));
            rainTimeout = RAIN_TIMEOUT;


            // Any toxic closer than TREE_EDUCATION (5) in relative units gets its first skill set
            // when the tree is planted. A toxic exactly 5 away is not taught.
            Vector2 toPos = new Vector2(x, y);
            //foreach toxic on planet, get skill
            for (int i = 0; i < planet.toxici.Count; i++)
            {
                ToxicModel currentToxic = planet.toxici[i];
                Vector2 currentToxicPos = new Vector2(currentToxic.X, currentToxic.Y);
                if (Vector2.Distance(currentToxicPos, toPos) < TREE_EDUCATION)
                {
                    //learn!
                    currentToxic.Skills[0] = true;
                }
            }

        }  

        //burning tree
        public bool isBurning()
        {
            return burning;
        }

        //load tree model
        public static void loadModel(Model model)
        {
            TreeModel.model = model;
        }

        //sets the x,y position
        public void setPosition(float x, float y)
        {
            this.x = x;
            this.y = y;
            normal = Vector3.Transform(planet.getNormalFromRelative(x, y), Matrix.CreateRotationZ(MathHelper.ToRadians(90)));
        }

        //updates the tree every cycle, aging,etc
        public bool updateModel()
        {
            // A return of true means the tree should be removed. Burning costs 7 health per call,
            // so full health of 600 runs out after 86 calls.
            age++;
            //do i want to die?
            if (ageOfDeath <= 0)
            {
                if (health <= 0 || age >= maxAge)
                {
                    // The tree goes, and its particle systems leave the game with it.
                    game.Components.Remove(fireParticles);
                    game.Components.Remove(smokePlumeParticles);
                    game.Components.Remove(rainParticles);
                    game.Components.Remove(cloudParticles);
                    return true;
                }
                if (burning) health -= 7;
            }
            else
            {
                //if tree is burnt, after death time, the tree disappears
                if (age >= ageOfDeath + deathTime) return true;
            }


            //Walk trough the whole segment
            int posX = 0;
            int posY = 0;

            int spread = 10;

            posX = (int)x - spread;
            
            // Adding -posX sets a negative start to 0. This clamps the scan to the left map edge.
            if (posX < 0) posX += -posX;
            for (; posX < x + spread && posX < planet.TerrainWidth; posX++)
            {

                // 180 / 20 is integer division and gives 9. That maps the 20 columns onto 0 to 180
                // degrees, so the band traces half a sine. At posX = x the angle is 90 degrees and
                // delta is 10; at the edges delta is 0.
                float y_axis = (float)Math.Sin(MathHelper.ToRadians((posX - x + spread) * (maxAge / (spread * 2))));

                y_axis = y_axis * spread;

                int delta = (int)Math.Round(y_axis);

                posY = (int)y - delta;
                //if tree is on the upper bounds of the map, shift tree down
                if (posY < 0) posY += -posY;
                // Rows run from y - delta up to, but not including, y + delta, clamped to the map.
                // Delta 0 scans no rows.
                for (; posY < y + delta && posY < planet.TerrainHeight; posY++)
                {
                    int polutionValue;
                    if ((polutionValue = planet.getPolutionInOnField(posX, posY)) != 0)
                    {
                        planet.setPolutionToOneField(posX, posY, 0);
                        health -= polutionValue;
                        // Only the first polluted field in each column is cleared per call. Its
                        // pollution value is taken off health.
                        break;
                    }
                }
            }
            return false;
        }

        //fires emanates from tree
        private void UpdateFire()
        {
            Vector3 pos = planet.getPositionFromRelative(x, y);

            // Seven fire particles and one smoke particle are added per draw call. Emission
            // therefore follows the frame rate, not tree updates.
            for (int i = 0; i < 7; ++i)
            {
                fireParticles.AddParticle(
                                pointOnTree(pos),
                                Vector3.Zero);
            }

            smokePlumeParticles.AddParticle(
                                pointOnTree(pos),
                                Vector3.Zero);

        }

        //pointOnTree with the center at x,y
        private Vector3 pointOnTree(Vector3 pos)
        {
            pos = Vector3.Transform(pos, Matrix.CreateRotationZ(MathHelper.ToRadians(90)));
            // The particles start 7 units against the rotated normal from the tree's position.
            pos -= normal*7;
            return pos;
        }

        //starts watering tree; rain comes from clouds
        public void waterTree()
        {
            //put out the fire
            burning = false;
            // Watering puts out the fire and restores full health.
            health = maxHealth;
            //destroy fire if on fire
            game.Components.Remove(fireParticles);
            game.Components.Remove(smokePlumeParticles);
            fireParticles = null;
            smokePlumeParticles = null;
            //start rain and clouds, in place of any that still run
            game.Components.Remove(rainParticles);
            game.Components.Remove(cloudParticles);
            rainParticles = new RainParticleSystem(game, content, normal);
            cloudParticles = new CloudParticleSystem(game, content, new Vector3(0, 0, 0));
            // Clouds (600) draw after fire (500), and both draw after rain and smoke (200). A
            // higher DrawOrder draws later.
            cloudParticles.DrawOrder = 600;
            rainParticles.DrawOrder = 200;
            game.Components.Add(rainParticles);
            game.Components.Add(cloudParticles);
        }

        //burns the tree
        public void burnTree()
        {
            burning = true;
            //initalize fire particles and smoke, in place of any that still burn
            game.Components.Remove(fireParticles);
            game.Components.Remove(smokePlumeParticles);
            fireParticles = new FireParticleSystem(game, content, normal);
            smokePlumeParticles = new SmokePlumeParticleSystem(game, content, normal);
            smokePlumeParticles.DrawOrder = 200;
            fireParticles.DrawOrder = 500;
            game.Components.Add(fireParticles);
            game.Components.Add(smokePlumeParticles);
        }

        //Updates the rainparticles, called in DRAW inside of models
        private void updateRain()
        {
            Vector3 pos = planet.getPositionFromRelative(x, y);

            //add particles
            for (int i = 0; i < 15; i++)
            {
                rainParticles.AddParticle(RandomPointInCloud(pos), Vector3.Zero);
            }

            //clouds keeps moving
            cloudParticles.AddParticle(RandomPointInCloud(pos), Vector3.Zero);
        }

        //Calulates a point in simulated cloud
        private Vector3 RandomPointInCloud(Vector3 pos)
        {
            //generates cloud position
            double angle = random.NextDouble() * Math.PI * 2;
            float x = (float)Math.Cos(angle) * 5;
            float z = (float)Math.Sin(angle) * 5;
            Vector3 item = new Vector3(x, 1, z);
            pos = Vector3.Transform(pos, Matrix.CreateRotationZ(MathHelper.ToRadians(90)));
            // The cloud point sits 30 units out along the rotated normal's opposite, farther from
            // the tree than the fire's 7, moved by the random offset on a circle of radius 5.
            pos -= normal*30f;
            pos += item;
            return pos;
        }

        //Drawing the Trees for the Scene
        public void draw(Matrix viewMatrix, Matrix projectionMatrix, Vector3 sunDirection)
        {
            // draw particles
            if (fireParticles != null)
            {
                UpdateFire();
            }
            if (rainParticles != null)
            {
                updateRain();
                // Rain runs for 120 draw calls after watering. After that the rain and cloud
                // systems leave the game's components and the timer is reset.
                if (rainTimeout > 0) rainTimeout--;
                else { rainTimeout = RAIN_TIMEOUT; game.Components.Remove(rainParticles); game.Components.Remove(cloudParticles); rainParticles = null; cloudParticles = null; }
            }


            //Calculate Rotation
            Vector3 Pos = planet.getPositionFromRelative(x, y);
            // This local normal is the unrotated one, used only to tilt the model. It hides the
            // field of the same name.
            Vector3 normal = planet.getNormalFromRelative(x, y);            
           
            // Vector representing the model normal
            Vector3 modelNormal = new Vector3(0, -1, 0);            
            normal.Normalize();
            // Vector describing the axis of rotation (i.e. Zhe cross product of the two normals)
            float dot = Vector3.Dot(modelNormal, normal);
            // The model's up axis (0, -1, 0) is turned onto the surface normal. The axis is their
            // cross product, and the angle is the arc cosine of their dot product.
            Vector3 crossProduct = Vector3.Cross(modelNormal, normal);
            // Angle of rotation: The arc cosine of the dot product of the two normals
            float angle = (float)Math.Acos(dot);
            crossProduct.Normalize();

            //static tree
            Matrix[] transforms = new Matrix[model.Bones.Count];
            // The order matters: scale, tilt onto the surface, move to the position, then turn the
            // whole tree 90 degrees about Z.
            Matrix world =
                Matrix.CreateScale(scale, scale, scale) *
                Matrix.CreateFromAxisAngle(crossProduct, angle) *
                Matrix.CreateTranslation(Pos) *
                Matrix.CreateRotationZ(MathHelper.ToRadians(90));
            model.CopyAbsoluteBoneTransformsTo(transforms);

            //SET CAMERA FOR EMITTERS
            if (fireParticles != null)
            {
                fireParticles.SetCamera(viewMatrix, projectionMatrix);
            }
            if (smokePlumeParticles != null)
            {
                smokePlumeParticles.SetCamera(viewMatrix, projectionMatrix);
            }
            if (rainParticles != null)
            {
                rainParticles.SetCamera(viewMatrix, projectionMatrix);
            }
            if (cloudParticles != null)
            {
                cloudParticles.SetCamera(viewMatrix, projectionMatrix);
            }              
            
            //SETUP LIGHT EFFECT
            sunDirection = Vector3.Negate(sunDirection);
            sunDirection.Normalize();


            //FOR EVERY MESH IN MODEL
            foreach (ModelMesh mesh in model.Meshes)
            {
                //FOR EVERY EFFECT FOUND IN MESH
                foreach (Effect effect in mesh.Effects)
                {
                    //SET MATRICES
                    effect.Parameters["World"].SetValue(transforms[mesh.ParentBone.Index] * world);
                    effect.Parameters["View"].SetValue(viewMatrix);
                    effect.Parameters["Projection"].SetValue(projectionMatrix);
                    effect.Parameters["LightVector"].SetValue(sunDirection);
                                        
                    // Meshes whose parent bone index is above 13 get the green colour, and the
                    // rest get the brown one. This depends on the bone order in the loaded model.
                    if (mesh.ParentBone.Index > 13)
                    {
                        effect.Parameters["SceneColor"].SetValue(new Color(80, 119, 24).ToVector4());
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
                //Drawing the Trees for the Map
        public void drawForPicking(Matrix viewMatrix, Matrix projectionMatrix, Vector3 PickingColor)
        {
            //Draw an .x-Model

            //Calculate Rotation
            Vector3 Pos = planet.getPositionFromRelative(x, y);
            Vector3 normal = planet.getNormalFromRelative(x, y);            
           
            // Vector representing the model normal
            Vector3 modelNormal = new Vector3(0, -1, 0);
            normal.Normalize();

            // Vector describing the axis of rotation (i.e. Zhe cross product of the two normals)
            float dot = Vector3.Dot(modelNormal, normal);
            Vector3 crossProduct = Vector3.Cross(modelNormal, normal);

            // Angle of rotation: The arc cosine of the dot product of the two normals
            float angle = (float)Math.Acos(dot);

            crossProduct.Normalize();

            //static tree
            Matrix[] transforms = new Matrix[model.Bones.Count];
            // The world matrix is built exactly as in draw, so the picked shape matches the tree
            // shown on screen.
            Matrix world =
                Matrix.CreateScale(scale, scale, scale) *
                Matrix.CreateFromAxisAngle(crossProduct, angle) *
                Matrix.CreateTranslation(Pos) *
                Matrix.CreateRotationZ(MathHelper.ToRadians(90));
            
            model.CopyAbsoluteBoneTransformsTo(transforms);

            //FOR EVERY MESH IN MODEL
            foreach (ModelMesh mesh in model.Meshes)
            {
                //FOR EVERY EFFECT FOUND IN MESH
                foreach (Effect effect in mesh.Effects)
                {
                    //SET MATRICES
                    effect.Parameters["World"].SetValue(transforms[mesh.ParentBone.Index] * world);
                    effect.Parameters["View"].SetValue(viewMatrix);
                    effect.Parameters["Projection"].SetValue(projectionMatrix);
                    // The Picking technique gets PickingColor as a flat colour with alpha fixed at
                    // 1. No light vector is set here.
                    effect.Parameters["Color"].SetValue(new Vector4(PickingColor.X, PickingColor.Y, PickingColor.Z, 1.0f));
                    effect.CurrentTechnique = effect.Techniques["Picking"];
                }
                mesh.Draw();
            }
        }
    }
}
