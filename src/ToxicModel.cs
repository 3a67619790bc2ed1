/*
 * Models one creature living on the planet. The constructor places it, rolls its health and
 * planting cooldowns from the shared GameplayScreen.rand, and registers full-sized creatures in
 * planet.toxici. Per tick, updateModel ages it, grows it, feeds it from nearby farms and applies
 * pollution damage, and on alternate ticks raises pollution near it; it returns true and removes
 * the creature from planet.toxici when it dies. updateMovement steps it across the terrain, and
 * plantTree and plantFarm hand back new scene objects when a skill and its cooldown allow. The
 * static models must be set through loadModel before draw or drawForPicking run, since both read
 * them.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna; 
using System.Collections.Generic;

using SaveUs.Models;

namespace SaveUs
{
    public class ToxicModel: DrawableSceneObject
    {
        public static int averageHealth = 540;
        /// <summary>
        /// Health is rolled in [450, 675) at construction, since Random.Next excludes its upper
        /// bound; waterToxic restores it to exactly 675.
        /// </summary>
        private const int maxHealth = 225 * 3;
        private const int minHealth = 150 * 3;
        public static float sexDistance = 2.0f;
        /// <summary>
        /// This is the per-axis distance of one updateMovement call at scale 1; it is multiplied by
        /// scale, so a creature at 0.5 moves 0.1.
        /// </summary>
        private const float step = 0.2f;
        /// <summary>
        /// This is the length of the mating countdown in updateModel ticks; sexAvailable counts
        /// down from it only once scale has reached 1.0.
        /// </summary>
        private const int SEX_AVAILABLE_TIME = 90;

        /// <summary>
        /// A farm feeds this creature only when Vector2.Distance between their positions is below
        /// this value.
        /// </summary>
        private const int foodAccesibility = 15;
        /// <summary>
        /// Both cooldowns are rolled in [30, 60) and decremented once per plantTree or plantFarm
        /// call while the matching skill is on.
        /// </summary>
        private const int treeCDmax = 60;
        private const int treeCDmin = 30;
        private const int farmCDmax = 60;
        private const int farmCDmin = 30;

        /// <summary>
        /// These models are shared by all creatures and assigned only through loadModel.
        /// </summary>
        private static Model model;
        private static Model modelPick;
        private static Model modelTree;
        private static Model modelFarm;
        private int sexAvailable;

        private Game game;
        private ContentManager content;

        float scale;
        float x, y;
        public Vector2 movement;

        public Planet planet;
        /// <summary>
        /// Index 0 enables tree planting and the tree flag; index 1 enables farm planting and the
        /// farm flag.
        /// </summary>
        private bool[] skills = {false, false, false};
        
        /// <summary>
        /// Flipped at the end of every surviving updateModel call, so pollution spreads on every
        /// other tick.
        /// </summary>
        private bool bobek = false;
        private int age = 0;
        private int health;
        /// <summary>
        /// Rises by 1 every tenth tick of age, up to 10; from 5 upward it drains extra health each
        /// tick.
        /// </summary>
        private int hungry;

        private int treeCountdown;
        private int farmCountdown;

        public int SexAvailable
        {
            get { return sexAvailable; }
            set { sexAvailable = value; }
        }

        public float X
        {
            // Reading X also folds the stored value back into the terrain width, so a creature
            // that walks off one edge wraps around. Adding the width before the second % wraps a
            // negative x to the far edge as well.
            get { return x = (x % planet.TerrainWidth + planet.TerrainWidth) % planet.TerrainWidth; }
            set { x = value; }
        }

        public float Y
        {
            // Wraps on read the same way as X.
            get { return y = (y % planet.TerrainHeight + planet.TerrainHeight) % planet.TerrainHeight; }
            set { y = value; }
        }

        public int Age
        {
            get { return age; }
        }

        public int Health
        {
            get { return health; }
            set { health = value; }
        }

        public int Hungry
        {
            get { return hungry; }
        }  

        public bool[] Skills
        {
            // The array itself is returned, so callers can switch single skills on without the
            // setter.
            get { return skills; }
            set { skills = value; }
        }
        
        /// <summary>
        /// Creatures built with scale above 0.9 are added to planet.toxici and can mate at once;
        /// smaller ones are not added here and start with the full mating countdown.
        /// </summary>
        public ToxicModel(float scale, float x, float y, ref Planet pl, Vector2 movement, Game game, ContentManager content)
        {
            this.game = game;
            this.content = content;
            treeCountdown = GameplayScreen.rand.Next(treeCDmin, treeCDmax);
            farmCountdown = GameplayScreen.rand.Next(farmCDmin, farmCDmax);

            skills[0] = false;
            skills[1] = false;
            skills[2] = false;

            this.scale = scale;
            this.x = x;
            this.y = y;
            planet = pl;
            if (scale > 0.9f)
            {
                planet.toxici.Add(this);
                sexAvailable = 0;
            }
            else
            {
                sexAvailable = SEX_AVAILABLE_TIME;
            }
            this.movement = movement;
            // Uses the shared Random, so creatures created in the same tick still get different
            // health.
            health = randomNumber(minHealth, maxHealth);
            age = 0;
            hungry = 0;
        }

        public static void loadModel(Model model, Model modelPick, Model farm, Model tree)
        {
            ToxicModel.model = model;
            ToxicModel.modelPick = modelPick;
            ToxicModel.modelFarm = farm;
            ToxicModel.modelTree = tree;
        }
        private int randomNumber(int min, int max)
        {
            // The shared Random, so creatures created in the same tick still get different health.
            return GameplayScreen.rand.Next(min, max);
        }
        /// <summary>
        /// This sets the raw coordinates without wrapping; they are folded into the terrain on the
        /// next read of X or Y.
        /// </summary>
        public void setPosition(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
        /// <summary>
        /// Restarts the full mating countdown.
        /// </summary>
        public void setNoSex()
        {
            SexAvailable = SEX_AVAILABLE_TIME;
        }
        /// <summary>
        /// Update - age, health, ...
        /// </summary>
        /// <returns>true == die</returns>
        public bool updateModel()
        {
            // A creature on terrain lower than 4.3 is removed and reported dead before it ages.
            if (planet.getHeightFromXY((int)x, (int)y) < 4.3f)
            {
                planet.toxici.Remove(this);
                return true;
            }
            age++;
            // A growing creature gains 0.03 scale per tick. While scale is above 0.96 the
            // countdown is held at its full value, so counting down starts only after growth ends.
            if (scale < 1.0f)
            {
                if (scale > 0.96f)
                {
                    sexAvailable = SEX_AVAILABLE_TIME;
                }
                scale += 0.03f;
            }
            else
            {
                if (sexAvailable > 0)
                {
                    sexAvailable--;
                }
            }

            // The check comes before this tick's losses, so a creature dies on the tick after its
            // health falls to 0 or below.
            if (health <= 0)
            {
                planet.toxici.Remove(this);
                return true;
            }
            health--;
            // With hungry at 7, a tick costs 1 + 3 = 4 health.
            if (hungry >= 5)
                health -= hungry - 4;
            if ((hungry < 10) && ((age % 10) == 0))
                hungry += 1;
            if (hungry > 0)
            {
                Vector2 pos = new Vector2(x, y);
                // Farms in range feed the creature in list order. A farm with enough food covers
                // the whole hunger, adds the same amount to its Age and ends the search. Otherwise
                // it is drained to 0 and the next farm is tried: with hungry 6, a farm holding 4
                // leaves hungry 2, and a next farm holding 5 is left with 3.
                foreach (FieldModel f in planet.farms)
                {
                    Vector2 fm = new Vector2(f.x, f.y);
                    if (Vector2.Distance(pos, fm) < foodAccesibility)
                    {
                        int food = f.Food;
                        if (food >= hungry)
                        {
                            f.Food -= hungry;
                            f.Age += hungry;
                            hungry = 0;
                            break;
                        }
                        else
                        {
                            hungry -= food;
                            f.Food = 0;
                        }
                    }
                }
            }
            // Pollution damage is weighted by 4 - 3 × scale, so young creatures suffer more:
            // pollution 4 costs 4 at scale 1.0 but (int)10 = 10 at scale 0.5.
            int polution = planet.getPolutionInOnField((int)x, (int)y);
            health -= (int)(polution * (4 - scale * 3));

            // On alternate ticks, two random cells within one step of the creature (offsets
            // -1..+1, since Next(3) yields 0..2) are set to their pollution plus 3, capped at 9,
            // times scale and truncated.
            if (bobek)
            {
                Random r = GameplayScreen.rand;
                int xx = (int)(x + 1 - r.Next(3));
                int yy = (int)(y + 1 - r.Next(3));
                int p = planet.getPolutionInOnField(xx, yy) + 3;
                if (p > 9)
                {
                    p = 9;
                }
                planet.setPolutionToOneField(xx, yy, (int)(p*scale));

                xx = (int)(x + 1 - r.Next(3));
                yy = (int)(y + 1 - r.Next(3));
                p = planet.getPolutionInOnField(xx, yy) + 3;
                if (p > 9)
                {
                    p = 9;
                }
                planet.setPolutionToOneField(xx, yy, (int)(p*scale));
            }
            bobek = !bobek;
            return false;
        }
        /// <summary>
        /// The cooldown ticks down only while the skill is on. After it expires, a tree is planted
        /// only on a call where this cell's pollution exceeds 7; that call rerolls the cooldown and
        /// returns a tree keyed by the integer coordinates. The returned object is not added to the
        /// scene here, and null means nothing was planted.
        /// </summary>
        public SceneObject plantTree()
        {
            if (skills[0])
            {
                if (treeCountdown <= 0)
                {
                    if (planet.getPolutionInOnField((int)x, (int)y) > 7)
                    {
                        this.treeCountdown = GameplayScreen.rand.Next(treeCDmin, treeCDmax);
                        TreeModel newTree = new TreeModel(0.001f, x, y, ref planet, game, content);
                        return new SceneObject(newTree, "tree" + (int)x + "," + (int)y);
                    }
                }
                else
                {
                    this.treeCountdown--;
                }
            }
            return null;
        }

        /// <summary>
        /// Works like plantTree, but once the cooldown expires the creature must be hungrier than 5
        /// before a farm keyed "pole" plus its coordinates is returned.
        /// </summary>
        public SceneObject plantFarm()
        {
            if (skills[1])
            {
                if (farmCountdown <= 0)
                {
                    if (this.hungry > 5)
                    {
                        this.farmCountdown = GameplayScreen.rand.Next(farmCDmin, farmCDmax);
                        FieldModel newFarm = new FieldModel(1.5f, x, y, ref planet, game, content);
                        return new SceneObject(newFarm, "pole" + (int)x + "," + (int)y);
                    }
                }
                else
                {
                    this.farmCountdown--;
                }
            }
            return null;
        }

        public void updateMovement()
        {
            // Only the sign of each movement component counts, so a diagonal moves fMove on both
            // axes and a zero vector stands still. Coordinates are not wrapped here; the X and Y
            // getters do that.
            float fMove = step * scale;
            if (movement.Equals(Vector2.Zero)){
            }
            else
            {
                if (movement.X > 0)
                {
                    x += fMove;
                }

                else if (movement.X < 0)
                {
                    x -= fMove;
                }

                if (movement.Y > 0)
                {
                    y += fMove;
                }

                else if (movement.Y < 0)
                {
                    y -= fMove;
                }
            }
        }
        public void waterToxic()
        {
            health = maxHealth;
        }

        /// <summary>
        /// Helper method that computes the proper world matrix for a model
        /// </summary>
        /// <returns>Resulting world matrix for the model</returns>
        public Matrix WorldMatrix(float x, float y, float desiredCompassHeadingOfObject)
        {
            // The basis is built with Up set to the terrain normal. The reference for left or
            // right depends on whether the normal lies within 45° of straight up, within 45° of
            // straight down, or in between. Forward is then rebuilt from the normal and Right to
            // keep the axes perpendicular.
            Matrix worldMatrix = Matrix.Identity;

            Vector3 terrainPosition = planet.getPositionFromRelative(x, y);
            Vector3 terrainNormal = planet.getNormalFromRelative(x, y);

            worldMatrix.Up = terrainNormal;

            // Project the right vector of the object onto the terrain, so we know
            // where right is relative to the terrain
            if (Vector3.Dot(Vector3.Up, terrainNormal) < -0.707f)
            {
                Vector3 flatBack = Vector3.Normalize(new Vector3(terrainNormal.X, 0, terrainNormal.Z));
                worldMatrix.Left = Vector3.Normalize(Vector3.Cross(flatBack, terrainNormal));
            }
            else if (Vector3.Dot(Vector3.Up, terrainNormal) > 0.707f)
            {
                Vector3 flatFront = Vector3.Normalize(new Vector3(terrainNormal.X, 0, terrainNormal.Z));
                worldMatrix.Left = Vector3.Normalize(Vector3.Cross(terrainNormal, flatFront));
            }
            else
            {
                worldMatrix.Right = Vector3.Normalize(Vector3.Cross(Vector3.Down, terrainNormal));
            }

            worldMatrix.Forward = Vector3.Normalize(Vector3.Cross(terrainNormal, worldMatrix.Right));
            // The heading rotation turns the object about the normal. The translation is set
            // afterwards, so the rotation does not move the position.
            worldMatrix *= Matrix.CreateFromAxisAngle(terrainNormal, desiredCompassHeadingOfObject);
            worldMatrix.Translation = terrainPosition;

            // And return the newly computed world matrix.
            return worldMatrix;   
        }

        public void draw(Matrix viewMatrix, Matrix projectionMatrix, Vector3 sunDirection)
        {
            // XNA composes left to right, so the model is scaled, flipped 180° about X, placed on
            // the terrain and finally turned 90° about Z.
            Matrix world = Matrix.CreateScale(scale) * Matrix.CreateRotationX(MathHelper.ToRadians(180)) * WorldMatrix(x, y, 0) * Matrix.CreateRotationZ(MathHelper.ToRadians(90));

            // The skill flags get the creature's own world matrix, so they follow its position and
            // orientation.
            drawSkillFlags(world, viewMatrix, projectionMatrix);

            Matrix[] transforms = new Matrix[model.Bones.Count];
            model.CopyAbsoluteBoneTransformsTo(transforms);

            // BasicEffect takes the direction light travels, so the incoming vector is negated and
            // normalized before use.
            sunDirection = Vector3.Negate(sunDirection);
            sunDirection.Normalize();

            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.World = transforms[mesh.ParentBone.Index] * world;
                    effect.View = viewMatrix;
                    effect.Projection = projectionMatrix;
                    // Meshes are lit in three bands of parent bone index, 0–2, 3–28 and 29 or
                    // more, each with its own diffuse colour.
                    if ((mesh.ParentBone.Index > -1) && (mesh.ParentBone.Index <= 2))
                    {
                        effect.LightingEnabled = true;
                        effect.DirectionalLight0.Enabled = true;
                        effect.DirectionalLight0.Direction = sunDirection;
                        effect.DirectionalLight0.DiffuseColor = new Color(0, 122, 30).ToVector3();
                    }
                    if ((mesh.ParentBone.Index > 2) && (mesh.ParentBone.Index < 29))
                    {
                        effect.LightingEnabled = true;
                        effect.DirectionalLight0.Enabled = true;
                        effect.DirectionalLight0.Direction = sunDirection;
                        effect.DirectionalLight0.DiffuseColor = new Color(127,71, 8).ToVector3();
                    }
                    if (mesh.ParentBone.Index >= 29)
                    {
                        effect.LightingEnabled = true;
                        effect.DirectionalLight0.Enabled = true;
                        effect.DirectionalLight0.Direction = sunDirection;
                        effect.DirectionalLight0.DiffuseColor = Color.White.ToVector3();
                    }
                }
                mesh.Draw();
            }
        }

        private void drawSkillFlags(Matrix world, Matrix view, Matrix proj)
        {
            if (skills[0])
            {
                // The tree flag is shrunk to 0.01 and offset by (2, 3, 2) in the creature's local
                // space before the world transform.
                Matrix worldTree = Matrix.CreateScale(0.01f) * Matrix.CreateTranslation(new Vector3(2, 3, 2)) * world;

                Matrix[] transforms = new Matrix[modelTree.Bones.Count];
                modelTree.CopyAbsoluteBoneTransformsTo(transforms);

                foreach (ModelMesh mesh in modelTree.Meshes)
                {
                    foreach (Effect effect in mesh.Effects)
                    {
                        effect.Parameters["World"].SetValue(transforms[mesh.ParentBone.Index] * worldTree);
                        effect.Parameters["View"].SetValue(view);
                        effect.Parameters["Projection"].SetValue(proj);
                        effect.Parameters["Color"].SetValue(Color.LightGreen.ToVector4());
                        effect.CurrentTechnique = effect.Techniques["Picking"];
                    }
                    mesh.Draw();
                }
            }

            if (skills[1])
            {
                {
                    // The tree flag above has already used world, so overwriting it here affects
                    // only the farm flag.
                    world = Matrix.CreateScale(0.2f) * Matrix.CreateTranslation(new Vector3(2, 3, 0)) * world;
                    Matrix[] transforms = new Matrix[modelFarm.Bones.Count];
                    modelFarm.CopyAbsoluteBoneTransformsTo(transforms);

                    foreach (ModelMesh mesh in modelFarm.Meshes)
                    {
                        foreach (Effect effect in mesh.Effects)
                        {
                            effect.Parameters["World"].SetValue(transforms[mesh.ParentBone.Index] * world);
                            effect.Parameters["View"].SetValue(view);
                            effect.Parameters["Projection"].SetValue(proj);
                            effect.Parameters["Color"].SetValue(Color.Yellow.ToVector4());
                            effect.CurrentTechnique = effect.Techniques["Picking"];
                        }
                        mesh.Draw();
                    }
                }
            }
        }

        public void drawForPicking(Matrix viewMatrix, Matrix projectionMatrix, Vector3 PickingColor)
        {
            // This uses the same world transform as draw, so the picking silhouette lines up with
            // the visible creature. Each mesh is drawn in the flat PickingColor with alpha 1
            // through the "Picking" technique, and the skill flags are left out.
            Matrix world = Matrix.CreateScale(scale) * Matrix.CreateRotationX(MathHelper.ToRadians(180)) * WorldMatrix(x, y, 0) * Matrix.CreateRotationZ(MathHelper.ToRadians(90));
            
            Matrix[] transforms = new Matrix[modelPick.Bones.Count];
            modelPick.CopyAbsoluteBoneTransformsTo(transforms);

            foreach (ModelMesh mesh in modelPick.Meshes)
            {
                foreach (Effect effect in mesh.Effects)
                {
                    effect.Parameters["World"].SetValue(transforms[mesh.ParentBone.Index] * world);
                    effect.Parameters["View"].SetValue(viewMatrix);
                    effect.Parameters["Projection"].SetValue(projectionMatrix);
                    effect.Parameters["Color"].SetValue(new Vector4(PickingColor.X, PickingColor.Y, PickingColor.Z, 1f));
                    effect.CurrentTechnique = effect.Techniques["Picking"];                    
                }

                mesh.Draw();
            }
        }
    }
}
