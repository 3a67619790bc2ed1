/*
 * Draws a sky box: a model rendered with a custom effect that samples a cube texture. The
 * constructor creates its own ContentManager on the game's services and loads the model, effect
 * and cube texture at once, so all three asset names must load when the object is built. Each Draw
 * copies the static world, view and projection matrices from GameplayScreen into the effect,
 * assigns that effect to every mesh part, and draws every mesh.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
 
namespace SaveUs
{
    public class SkyBox : Microsoft.Xna.Framework.DrawableGameComponent
    {
        private Model skyboxMesh;
        public Vector3 myPosition;
        public Quaternion myRotation;
        public Vector3 myScale;
        public TextureCube environ;
        private Effect shader;
        private string modelAsset, shaderAsset, textureAsset;
        private ContentManager content;
     
        public SkyBox(Game game, string modelAsset, string shaderAsset, string textureAsset)
            : base(game)
        {
            // A private ContentManager, separate from the game's own, holds these three assets.
            content = new ContentManager(game.Services);
            this.modelAsset = modelAsset;
            this.shaderAsset = shaderAsset;
            this.textureAsset = textureAsset;
            myPosition = new Vector3(0, 0, 0); 
            myRotation = new Quaternion(0, 0, 0, 1);
            myScale = new Vector3(55, 55, 55); 
            // Loading runs from the constructor, so the assets are in memory before the component
            // is added to the game.
            LoadGraphicsContent(true);
            
        }
     
        protected override void LoadGraphicsContent(bool loadAllContent)
        {
            skyboxMesh = content.Load<Model>(modelAsset);
            shader = content.Load<Effect>(shaderAsset);
            environ = content.Load<TextureCube>(textureAsset);
            base.LoadGraphicsContent(loadAllContent);
        }
     
        public override void Draw(GameTime gameTime)
        {
            shader.Parameters["World"].SetValue(GameplayScreen.worldMatrix);
            shader.Parameters["View"].SetValue(GameplayScreen.viewMatrix);
            shader.Parameters["Projection"].SetValue(GameplayScreen.projectionMatrix);
            shader.Parameters["surfaceTexture"].SetValue(environ);
            // EyePosition is fixed at the origin regardless of the camera.
            shader.Parameters["EyePosition"].SetValue(new Vector3(0f, 0f, 0f));
            // Every mesh is drawn once per pass of the current technique, so a one-pass technique
            // draws the sky box once.
            for (int pass = 0; pass < shader.CurrentTechnique.Passes.Count; pass++)
            {
                    for (int i = 0; i < skyboxMesh.Meshes.Count; i++)
                    {
                        ModelMesh mesh = skyboxMesh.Meshes[i];
                        // Every mesh part is pointed at the sky box effect before drawing,
                        // replacing the effect the model was loaded with.
                        for (int j = 0; j < mesh.MeshParts.Count; j++) 
                            mesh.MeshParts[j].Effect = this.shader; //muzete zmenit na efekt jaky chcete
                        mesh.Draw();
                    }
            }
            base.Draw(gameTime);
        }
     
    }
}
