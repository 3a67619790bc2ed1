// Stand-in for the XNA Framework 3.1 (see README.md): the 3D half of the graphics device, which
// draws nothing. Buffers and vertex declarations take their arguments; render and sampler states
// are only stored; the draw calls paint nothing; Effect.Parameters and Techniques answer any
// name; a loaded model is one root bone and no meshes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.Graphics
{
    #region Enums

    public enum VertexElementFormat
    {
        Single = 0,
        Vector2 = 1,
        Vector3 = 2,
        Color = 4
    }

    public enum VertexElementMethod
    {
        Default = 0
    }

    public enum VertexElementUsage
    {
        Position = 0,
        Normal = 3,
        TextureCoordinate = 5,
        Tangent = 6,
        Color = 10,
        Fog = 11,
        Depth = 12
    }

    [Flags]
    public enum BufferUsage
    {
        WriteOnly = 8
    }

    public enum PrimitiveType
    {
        PointList = 1,
        TriangleList = 4,
        TriangleStrip = 5
    }

    public enum TextureAddressMode
    {
        Wrap = 1
    }

    public enum Blend
    {
        Zero = 1,
        One = 2,
        SourceAlpha = 5,
        InverseSourceAlpha = 6
    }

    #endregion

    #region Vertices and buffers

    public struct VertexElement
    {
        /// <summary>
        /// The arguments are dropped, and the struct has no members to read them back; XNA's
        /// VertexElement keeps the stream, offset, format, method, usage and usage index as
        /// properties.
        /// </summary>
        public VertexElement(short stream, short offset, VertexElementFormat elementFormat,
                             VertexElementMethod elementMethod, VertexElementUsage elementUsage,
                             byte usageIndex)
        {
        }
    }

    public class VertexDeclaration
    {
        public VertexDeclaration(GraphicsDevice graphicsDevice, VertexElement[] elements)
        {
        }
    }

    public class VertexBuffer
    {
        public VertexBuffer(GraphicsDevice graphicsDevice, int sizeInBytes, BufferUsage usage)
        {
        }

        /// <summary>
        /// Keeps nothing and checks nothing against sizeInBytes, whereas XNA copies the array into
        /// the buffer.
        /// </summary>
        public void SetData<T>(T[] data) where T : struct
        {
        }
    }

    public class IndexBuffer
    {
        public IndexBuffer(GraphicsDevice graphicsDevice, Type indexType, int elementCount, BufferUsage usage)
        {
        }

        /// <summary>
        /// Keeps nothing and checks no count or index type, whereas XNA copies the indices into the
        /// buffer.
        /// </summary>
        public void SetData<T>(T[] data) where T : struct
        {
        }
    }

    public struct VertexPositionNormalTexture
    {
        public Vector3 Position;
        public Vector3 Normal;
        public Vector2 TextureCoordinate;

        public static readonly VertexElement[] VertexElements =
        {
            new VertexElement(0, 0, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Position, 0),
            new VertexElement(0, 12, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Normal, 0),
            new VertexElement(0, 24, VertexElementFormat.Vector2, VertexElementMethod.Default, VertexElementUsage.TextureCoordinate, 0)
        };

        public static int SizeInBytes
        {
            get { return 32; }
        }
    }

    public struct VertexPositionColor
    {
        public Vector3 Position;
        public Color Color;

        public static readonly VertexElement[] VertexElements =
        {
            new VertexElement(0, 0, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Position, 0),
            new VertexElement(0, 12, VertexElementFormat.Color, VertexElementMethod.Default, VertexElementUsage.Color, 0)
        };

        public static int SizeInBytes
        {
            get { return 16; }
        }
    }

    #endregion

    #region Device states

    /// <summary>Render states, only stored. The defaults are XNA's.</summary>
    public class RenderState
    {
        internal RenderState()
        {
            DepthBufferEnable = true;
            DepthBufferWriteEnable = true;
            SourceBlend = Blend.One;
            DestinationBlend = Blend.Zero;
        }

        public bool DepthBufferEnable { get; set; }
        public bool DepthBufferWriteEnable { get; set; }
        public bool AlphaBlendEnable { get; set; }
        public Blend SourceBlend { get; set; }
        public Blend DestinationBlend { get; set; }
        public bool PointSpriteEnable { get; set; }
    }

    public class SamplerState
    {
        internal SamplerState()
        {
            AddressU = TextureAddressMode.Wrap;
            AddressV = TextureAddressMode.Wrap;
        }

        public TextureAddressMode AddressU { get; set; }
        public TextureAddressMode AddressV { get; set; }
    }

    public class SamplerStateCollection
    {
        SamplerState[] states = new SamplerState[16];

        internal SamplerStateCollection()
        {
            for (int i = 0; i < states.Length; i++)
                states[i] = new SamplerState();
        }

        public SamplerState this[int index]
        {
            get { return states[index]; }
        }
    }

    public class VertexStream
    {
        internal VertexStream()
        {
        }

        /// <summary>
        /// Keeps no reference to vb, offset or stride, whereas XNA binds the buffer as this
        /// stream's source for the following draw calls.
        /// </summary>
        public void SetSource(VertexBuffer vb, int offsetInBytes, int vertexStride)
        {
        }
    }

    public class VertexStreamCollection
    {
        VertexStream[] streams = new VertexStream[16];

        internal VertexStreamCollection()
        {
            for (int i = 0; i < streams.Length; i++)
                streams[i] = new VertexStream();
        }

        public VertexStream this[int index]
        {
            get { return streams[index]; }
        }
    }

    public partial class GraphicsDevice
    {
        RenderState renderState = new RenderState();
        SamplerStateCollection samplerStates = new SamplerStateCollection();
        VertexStreamCollection vertices = new VertexStreamCollection();

        public RenderState RenderState
        {
            get { return renderState; }
        }

        public SamplerStateCollection SamplerStates
        {
            get { return samplerStates; }
        }

        public VertexStreamCollection Vertices
        {
            get { return vertices; }
        }

        public IndexBuffer Indices { get; set; }
        public VertexDeclaration VertexDeclaration { get; set; }

        /// <summary>Draws nothing.</summary>
        public void DrawIndexedPrimitives(PrimitiveType primitiveType, int baseVertex, int minVertexIndex,
                                          int numVertices, int startIndex, int primitiveCount)
        {
        }

        /// <summary>Draws nothing.</summary>
        public void DrawUserIndexedPrimitives<T>(PrimitiveType primitiveType, T[] vertexData, int vertexOffset,
                                                 int numVertices, int[] indexData, int indexOffset,
                                                 int primitiveCount) where T : struct
        {
        }

        /// <summary>Draws nothing.</summary>
        public void DrawUserPrimitives<T>(PrimitiveType primitiveType, T[] vertexData, int vertexOffset,
                                          int primitiveCount) where T : struct
        {
        }
    }

    #endregion

    #region Effects

    public class EffectPool
    {
    }

    public class EffectParameter
    {
        internal EffectParameter()
        {
        }

        /// <summary>
        /// Every SetValue overload drops its value and there is no getter, so nothing set here can
        /// be read back; XNA stores the value in the effect for its shaders.
        /// </summary>
        public void SetValue(float value) { }
        public void SetValue(int value) { }
        public void SetValue(Vector2 value) { }
        public void SetValue(Vector3 value) { }
        public void SetValue(Vector4 value) { }
        public void SetValue(Matrix value) { }
        public void SetValue(Texture value) { }
    }

    /// <summary>Any name gives a parameter: the same object for the same name.</summary>
    public class EffectParameterCollection
    {
        Dictionary<string, EffectParameter> parameters = new Dictionary<string, EffectParameter>();

        internal EffectParameterCollection()
        {
        }

        /// <summary>
        /// An unknown name gives null in XNA; here it makes and keeps a new parameter, so a
        /// misspelt name raises no error and reads as a working parameter.
        /// </summary>
        public EffectParameter this[string name]
        {
            get
            {
                EffectParameter parameter;
                if (!parameters.TryGetValue(name, out parameter))
                {
                    parameter = new EffectParameter();
                    parameters.Add(name, parameter);
                }
                return parameter;
            }
        }
    }

    public class EffectPass
    {
        internal EffectPass()
        {
        }

        /// <summary>
        /// Begin and End do nothing here; in XNA, Begin applies this pass's shaders and states to
        /// the device.
        /// </summary>
        public void Begin()
        {
        }

        public void End()
        {
        }
    }

    public class EffectPassCollection : IEnumerable<EffectPass>
    {
        List<EffectPass> passes;

        internal EffectPassCollection(params EffectPass[] passes)
        {
            this.passes = new List<EffectPass>(passes);
        }

        public int Count
        {
            get { return passes.Count; }
        }

        public IEnumerator<EffectPass> GetEnumerator()
        {
            return passes.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>A technique of one pass.</summary>
    public class EffectTechnique
    {
        EffectPassCollection passes = new EffectPassCollection(new EffectPass());

        internal EffectTechnique()
        {
        }

        public EffectPassCollection Passes
        {
            get { return passes; }
        }
    }

    /// <summary>Any name gives a technique: the same object for the same name.</summary>
    public class EffectTechniqueCollection
    {
        Dictionary<string, EffectTechnique> techniques = new Dictionary<string, EffectTechnique>();

        internal EffectTechniqueCollection()
        {
        }

        /// <summary>
        /// As with parameters, XNA gives null for a name the effect does not define; here any name
        /// gives a one-pass technique.
        /// </summary>
        public EffectTechnique this[string name]
        {
            get
            {
                EffectTechnique technique;
                if (!techniques.TryGetValue(name, out technique))
                {
                    technique = new EffectTechnique();
                    techniques.Add(name, technique);
                }
                return technique;
            }
        }
    }

    public class Effect : IDisposable
    {
        EffectParameterCollection parameters = new EffectParameterCollection();
        EffectTechniqueCollection techniques = new EffectTechniqueCollection();
        EffectTechnique currentTechnique;

        /// <summary>
        /// The starting technique is whatever name the caller passes, created on the spot; XNA's
        /// effect starts on the first technique compiled into it.
        /// </summary>
        internal Effect(string firstTechnique)
        {
            currentTechnique = techniques[firstTechnique];
        }

        public EffectParameterCollection Parameters
        {
            get { return parameters; }
        }

        public EffectTechniqueCollection Techniques
        {
            get { return techniques; }
        }

        public EffectTechnique CurrentTechnique
        {
            get { return currentTechnique; }
            set { currentTechnique = value; }
        }

        /// <summary>
        /// Does nothing; in XNA, Begin starts the current technique on the device, so its passes
        /// can be applied.
        /// </summary>
        public void Begin()
        {
        }

        public void End()
        {
        }

        /// <summary>The stand-in's effect holds no device resource, so there is nothing to release.</summary>
        public void Dispose()
        {
        }
    }

    public class BasicDirectionalLight
    {
        internal BasicDirectionalLight()
        {
            Direction = new Vector3(0, 0, -1);
            DiffuseColor = new Vector3(1, 1, 1);
        }

        public bool Enabled { get; set; }
        public Vector3 Direction { get; set; }
        public Vector3 DiffuseColor { get; set; }
    }

    public class BasicEffect : Effect
    {
        BasicDirectionalLight directionalLight0 = new BasicDirectionalLight();

        public BasicEffect(GraphicsDevice device, EffectPool effectPool)
            : base("BasicEffect")
        {
            Alpha = 1f;
            World = Matrix.Identity;
            View = Matrix.Identity;
            Projection = Matrix.Identity;
        }

        public float Alpha { get; set; }
        public Vector3 AmbientLightColor { get; set; }
        public bool TextureEnabled { get; set; }
        public Texture2D Texture { get; set; }
        public bool LightingEnabled { get; set; }
        public bool VertexColorEnabled { get; set; }
        public Matrix World { get; set; }
        public Matrix View { get; set; }
        public Matrix Projection { get; set; }

        public BasicDirectionalLight DirectionalLight0
        {
            get { return directionalLight0; }
        }
    }

    #endregion

    #region Models

    public class ModelBone
    {
        internal ModelBone(int index, ModelBone parent, Matrix transform)
        {
            Index = index;
            Parent = parent;
            Transform = transform;
        }

        public int Index { get; private set; }
        public ModelBone Parent { get; private set; }

        /// <summary>Relative to the parent bone.</summary>
        public Matrix Transform { get; set; }
    }

    public sealed class ModelBoneCollection : ReadOnlyCollection<ModelBone>
    {
        internal ModelBoneCollection(IList<ModelBone> bones)
            : base(bones)
        {
        }
    }

    public class ModelMeshPart
    {
        internal ModelMeshPart()
        {
        }

        public Effect Effect { get; set; }
    }

    public sealed class ModelMeshPartCollection : ReadOnlyCollection<ModelMeshPart>
    {
        internal ModelMeshPartCollection(IList<ModelMeshPart> parts)
            : base(parts)
        {
        }
    }

    public sealed class ModelEffectCollection : ReadOnlyCollection<Effect>
    {
        internal ModelEffectCollection(IList<Effect> effects)
            : base(effects)
        {
        }
    }

    public class ModelMesh
    {
        ModelMeshPartCollection meshParts;

        internal ModelMesh(ModelBone parentBone, IList<ModelMeshPart> meshParts)
        {
            ParentBone = parentBone;
            this.meshParts = new ModelMeshPartCollection(meshParts);
        }

        public ModelBone ParentBone { get; private set; }

        public ModelMeshPartCollection MeshParts
        {
            get { return meshParts; }
        }

        /// <summary>The parts' effects, each once.</summary>
        public ModelEffectCollection Effects
        {
            get
            {
                List<Effect> effects = new List<Effect>();
                foreach (ModelMeshPart part in meshParts)
                {
                    if (part.Effect != null && !effects.Contains(part.Effect))
                        effects.Add(part.Effect);
                }
                return new ModelEffectCollection(effects);
            }
        }

        /// <summary>
        /// Draws nothing; XNA's ModelMesh.Draw renders every part with the part's effect.
        /// </summary>
        public void Draw()
        {
        }
    }

    public sealed class ModelMeshCollection : ReadOnlyCollection<ModelMesh>
    {
        internal ModelMeshCollection(IList<ModelMesh> meshes)
            : base(meshes)
        {
        }
    }

    /// <summary>A loaded placeholder model: one root bone (index 0, Identity) and no meshes.</summary>
    public class Model
    {
        ModelBoneCollection bones;
        ModelMeshCollection meshes;

        internal Model()
        {
            ModelBone root = new ModelBone(0, null, Matrix.Identity);
            bones = new ModelBoneCollection(new List<ModelBone> { root });
            meshes = new ModelMeshCollection(new List<ModelMesh>());
        }

        public ModelBoneCollection Bones
        {
            get { return bones; }
        }

        public ModelMeshCollection Meshes
        {
            get { return meshes; }
        }

        /// <summary>Each bone's transform times its parents', into destinationBoneTransforms.</summary>
        public void CopyAbsoluteBoneTransformsTo(Matrix[] destinationBoneTransforms)
        {
            for (int i = 0; i < bones.Count; i++)
            {
                ModelBone bone = bones[i];
                destinationBoneTransforms[i] = bone.Parent == null
                    ? bone.Transform
                    : bone.Transform * destinationBoneTransforms[bone.Parent.Index];
            }
        }
    }

    #endregion
}
