/*
 * Builds a spherical planet from a heightmap and draws it in three modes: lit and textured with
 * animated water, coloured by per-field pollution, and in flat picking colours. The constructor
 * runs a fixed chain. Heights are read first, then grid vertices are wrapped onto a sphere by ball
 * and raised along the outward direction, and indices and normals follow. After that come the sea,
 * picking and pollution meshes, and finally the GPU buffers. Pollution quads are laid out in the
 * same order as picking quads, which lets both share pickingIndices. The public getters map grid
 * coordinates back to surface positions, normals, heights and pollution levels.
 */
namespace SaveUs
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using System;
    using System.Collections.Generic;

    public class Planet
    {
        /// <summary>
        /// Radius of the bare sphere in world units. ball scales its unit direction by it, and
        /// terrain texture coordinates divide grid positions by it, so column 120 samples at 2.4
        /// and repeats under the wrap sampler set in drawPlanet.
        /// </summary>
        public const float PLANET_RADIUS = 50;
        public const float CUT_ANGLE = 20;
        /// <summary>
        /// Angle in radians left open at each pole when ball is called with useCutAngle. Terrain
        /// rows span angles from π/2 + 0.3 to just under 3π/2 - 0.3 instead of running pole to
        /// pole.
        /// </summary>
        public const float PLANET_CUT_ANGLE = 0.3f;
        
        /// <summary>
        /// Serves both as the height a sea vertex is raised along the outward direction and as the
        /// land threshold. Any cell whose heightData is at least 5 counts as a field for picking,
        /// pollution and the pollution lookup.
        /// </summary>
        public const float SEA_LEVEL = 5;
        public const int SEA_NUMBER_OF_VERTEX = 50;
        public const float SEA_CUT_ANGLE = 0;

        private int terrainWidth;
        private int terrainHeight;
        /// <summary>
        /// Indexed [x, y] and filled from the heightmap's green channel divided by 15, so values
        /// run from 0 to 17.
        /// </summary>
        private float[,] heightData;
        /// <summary>
        /// The caller's array, shared by reference. setUpPickingVertices marks cells with a height
        /// of at least 6 as true and never resets any cell, so the array must be at least
        /// terrainWidth by terrainHeight.
        /// </summary>
        private bool[,] fields;

        private GraphicsDevice device;
        private VertexDeclaration myVertexDeclaration;
        private VertexDeclaration myPickingVertexDeclaration;
        private VertexDeclaration waterVertexDeclaration;

        private VertexBuffer waterVertexBuffer;
        private IndexBuffer waterIndexBuffer;

        private VertexBuffer planetVertexBuffer;
        private IndexBuffer planetIndexBuffer;
        private int planetVertexBufLength;
        private int planetIndicesBufLength;

        private VertexBuffer pickingVertexBuffer;
        private IndexBuffer pickingIndexBuffer;
        private int pickingVertexBufLength;
        private int pickingIndicesBufLength;

        private int[] indices;
        private VertexPositionNormalTexture[] vertices;

        private int[] seaIndices;
        private VertexPositionNormalTexture[] seaVertices;

        private int[] pickingIndices;
        private VertexPositionColor[] pickingVertices;
        private int[] pickingSeaIndices;
        private VertexPositionColor[] pickingSeaVertices;

        private VertexPositionColor[] polutionVertices;
        /// <summary>
        /// Per-cell pollution level: a random 0 to 4 on land at start, and -1 on sea cells until
        /// setPolutionToOneField writes over it.
        /// </summary>
        private int[,] polution;
        /// <summary>
        /// For each land cell, the index of the first of its four vertices in polutionVertices; -1
        /// for sea cells, which have no quad.
        /// </summary>
        private int[,] polutionLookUptable;

        private Texture2D grass;

        private Texture2D water;
        private Texture2D waterBumps;
        private Model skyboxReflectionModel;
        private TextureCube skyboxReflectionTexture;
        private Effect oceanFx;

        /// <summary>
        /// Grid size of the animated water mesh. CreateWaterIndices and the strip draw in
        /// drawPlanet both derive their counts from these two values.
        /// </summary>
        private int waterWidth = 128;
        private int waterHeight = 128;

        public int TerrainWidth
        {
            get { return terrainWidth; }
        }

        public int TerrainHeight
        {
            get { return terrainHeight; }
        }

        public List<FieldModel> farms = new List<FieldModel>();
        public List<ToxicModel> toxici = new List<ToxicModel>();

        /// <summary>
        /// Grid size of the sea and sea-picking meshes, independent of the heightmap size.
        /// </summary>
        int width=50, height=50;

        public Planet(GraphicsDevice graphics, 
                    Texture2D heightMap,
                    Texture2D grassTexture,
                    Texture2D waterTexture,
                    ref bool[,] fields,
                    Model skyBoxMod,
                    TextureCube skyBoxCube,
                    Texture2D bumpMap,
                    Effect efx)
        {
            // Only the reference is kept, so cells set later by setUpPickingVertices appear in the
            // caller's array.
            this.fields = fields;
            device = graphics;

            grass = grassTexture;

            water = waterTexture;
            waterBumps = bumpMap;

            skyboxReflectionModel = skyBoxMod;
            skyboxReflectionTexture = skyBoxCube;
            oceanFx = efx;

            // Each step reads what the one before produced: vertices need heightData and the
            // terrain size, and the picking and pollution quads copy terrain vertex positions.
            LoadHeightData(heightMap);
            SetUpVertices();
            SetUpIndices();
           
            
            // Needs both vertices and indices, so it must follow SetUpIndices.
            CreateNormals();
            setUpSeaVertices();
            setUpSeaIndices();
            CreateSeaNormals();

            // setUpPickingIndices sizes itself from pickingVertices, so it must follow
            // setUpPickingVertices.
            setUpPickingVertices();
            setUpPickingIndices();
            setUpPickingSeaVertices();
            setUpPickingSeaIndices();

            // Pollution levels must exist before their quads are coloured. The quads follow the
            // same land test and loop order as the picking quads, which drawPlanetPolution relies
            // on when it reuses pickingIndices.
            setUpPolution();
            setUpPolutionVertices();

            VertexPositionTextureRotation[] ver = CreateWaterVertices();
            int[] ind = CreateWaterIndices();

            CreateBuffers(ver, ind);

            // CopyToPickingBuffers releases pickingVertices after upload, so nothing after it may
            // read that array.
            CopyToPlanetBuffers();
            CopyToPickingBuffers();

        }

        /// <summary>
        /// Lays a waterWidth by waterHeight grid over the whole sphere, with no pole cut, at
        /// SEA_LEVEL above the bare radius. Each vertex also carries the rows of a rotation that
        /// turns its outward direction onto +Y, for the ocean shader to read through the extra
        /// vertex elements. The method also creates the vertex declaration drawPlanet uses for the
        /// water.
        /// </summary>
        private VertexPositionTextureRotation[] CreateWaterVertices()
        {
            VertexPositionTextureRotation[] waterVertices = new VertexPositionTextureRotation[waterWidth * waterHeight];
            int i = 0;
            for (int y = 0; y < waterHeight; y++)
            {
                for (int x = 0; x < waterWidth; x++)
                {
                    Vector3[] pos = ball(x, y, waterWidth, waterHeight, false);

                    Vector2 texCoord = new Vector2(x / PLANET_RADIUS, y / PLANET_RADIUS);

                    // The angle is the angle between the unit outward direction and +Y. Rotating
                    // by it about their cross product carries the direction onto +Y.
                    float angle = Vector3.Dot(pos[1], new Vector3(0, 1, 0));
                    angle = (float)Math.Acos(angle);
                    Vector3 axis = Vector3.Cross(pos[1], new Vector3(0, 1, 0));
                    axis.Normalize();
                    Matrix rotation = Matrix.CreateFromAxisAngle(axis, angle);

                    // pos[1] has unit length and pos[0] is pos[1] times PLANET_RADIUS, so the
                    // vertex sits 55 units from the centre.
                    waterVertices[i].Position = pos[0] + pos[1] * SEA_LEVEL;
                    waterVertices[i].texCoord = texCoord;
                    waterVertices[i].row1 = new Vector3(rotation.M11, rotation.M12, rotation.M13);
                    waterVertices[i].row2 = new Vector3(rotation.M21, rotation.M22, rotation.M23);
                    waterVertices[i].normal = pos[1];
                    waterVertices[i++].row3 = new Vector3(rotation.M31, rotation.M32, rotation.M33);
                }
            }

            waterVertexDeclaration = new VertexDeclaration(device, VertexPositionTextureRotation.VertexElements);
            return waterVertices;
        }

        /// <summary>
        /// Builds one serpentine triangle strip. Rows y and y + 1 are joined left to right, then
        /// rows y + 1 and y + 2 right to left, so consecutive bands link without restarting the
        /// strip.
        /// </summary>
        private int[] CreateWaterIndices()
        {
            // Each band between two rows takes 2 * waterWidth indices, and there are waterHeight -
            // 1 bands: 2 * 128 * 127 = 32512 with the defaults.
            int[] waterIndices = new int[waterWidth * 2 * (waterHeight - 1)];
            int index = 0;
            for (int y = 0; y < waterHeight - 1; y++)
            {
                for (int x = 0; x < waterWidth; x++)
                {
                    waterIndices[index++] = x + y * waterWidth;
                    waterIndices[index++] = x + (y + 1) * waterWidth;
                }
                // Together with the loop's own increment, this advances two rows per pass. With
                // waterHeight 128, the last pass starts at y = 126 and writes the band for rows
                // 126 and 127. y then becomes 127, the reverse band is skipped, and the array is
                // exactly full.
                y++;
                if (y == waterHeight - 1) continue;

                for (int x = waterWidth - 1; x >= 0; x--)
                {
                    waterIndices[index++] = x + (y + 1) * waterWidth;
                    waterIndices[index++] = x + (y) * waterWidth;
                }
            }

            return waterIndices;
        }

        /// <summary>
        /// Adds each triangle's unit face normal, negated, to its three corners, so each sea vertex
        /// ends with the sum of the normals of the triangles that touch it.
        /// </summary>
        private void CreateSeaNormals()
        {
            for (int i = 0; i < seaVertices.Length; i++)
            {
                seaVertices[i].Normal = Vector3.Zero;
            }

            for (int i = 0; i < seaIndices.Length / 3; i++)
            {
                int index1 = seaIndices[i * 3];
                int index2 = seaIndices[i * 3 + 1];
                int index3 = seaIndices[i * 3 + 2];

                Vector3 side1 = seaVertices[index1].Position - seaVertices[index3].Position;
                Vector3 side2 = seaVertices[index1].Position - seaVertices[index2].Position;

                Vector3 normal = Vector3.Cross(side1, side2);
                normal.Normalize();
                normal = Vector3.Negate(normal);

                seaVertices[index1].Normal += normal;
                seaVertices[index2].Normal += normal;
                seaVertices[index3].Normal += normal;
            }
            
        }

        /// <summary>
        /// Two triangles per cell of the width by height sea grid, with no closing quad across the
        /// seam: 49 * 49 * 6 = 14406 indices for the 50 by 50 grid.
        /// </summary>
        private void setUpSeaIndices()
        {
            seaIndices = new int[(width - 1) * (height - 1) * 6];
            int counter = 0;
            for (int y = 0; y < height - 1; y++){
                for (int x = 0; x < width - 1; x++){
                    int lowerLeft = x + y * width;
                    int lowerRight = (x + 1) + y * width;
                    int topLeft = x + (y + 1) * width;
                    int topRight = (x + 1) + (y + 1) * width;

                    seaIndices[counter++] = lowerLeft;
                    seaIndices[counter++] = topLeft;
                    seaIndices[counter++] = lowerRight;

                    seaIndices[counter++] = topLeft;
                    seaIndices[counter++] = topRight;
                    seaIndices[counter++] = lowerRight;
                }
            }
        }

        /// <summary>
        /// Same layout as setUpSeaIndices, built for pickingSeaVertices. drawPlanetPolution and
        /// drawPlanetForPicking draw the sea with this array.
        /// </summary>
        private void setUpPickingSeaIndices()
        {
            pickingSeaIndices = new int[(width - 1) * (height - 1) * 6];
            int counter = 0;
            for (int y = 0; y < height - 1; y++)
            {
                for (int x = 0; x < width - 1; x++)
                {
                    int lowerLeft = x + y * width;
                    int lowerRight = (x + 1) + y * width;
                    int topLeft = x + (y + 1) * width;
                    int topRight = (x + 1) + (y + 1) * width;

                    pickingSeaIndices[counter++] = lowerLeft;
                    pickingSeaIndices[counter++] = topLeft;
                    pickingSeaIndices[counter++] = lowerRight;

                    pickingSeaIndices[counter++] = topLeft;
                    pickingSeaIndices[counter++] = topRight;
                    pickingSeaIndices[counter++] = lowerRight;
                }
            }
        }

        /// <summary>
        /// Sea shell at radius PLANET_RADIUS + SEA_LEVEL over the whole sphere, stored as x + y *
        /// width to match the sea index layout.
        /// </summary>
        private void setUpSeaVertices()
        {
            seaVertices = new VertexPositionNormalTexture[width * height];
                for (int x = 0; x < width; x++)
                {
                    for (int y = 0; y < height; y++)
                    {
                        Vector3[] vl = ball(x, y, width, height, false);
                        Vector3 res = vl[0] + vl[1] * SEA_LEVEL;
                        seaVertices[x + y * width].Position.X = res.X;
                        seaVertices[x + y * width].Position.Y = res.Y;
                        seaVertices[x + y * width].Position.Z = res.Z;

                        // Texture coordinates repeat every 4 grid steps, 12.5 times across the
                        // 50-vertex grid.
                        seaVertices[x + y * width].TextureCoordinate.X = x / 4f;
                        seaVertices[x + y * width].TextureCoordinate.Y = y / 4f;
                    }
                }
 
        }

        /// <summary>
        /// Places one terrain vertex per heightmap cell, using ball with the pole cut, and raises
        /// it along the outward direction by that cell's height. Vertices are stored as x + y *
        /// terrainWidth, the layout SetUpIndices and every later copy use. Normals are filled in
        /// later by CreateNormals.
        /// </summary>
        private void SetUpVertices()
        {
            vertices = new VertexPositionNormalTexture[terrainWidth * terrainHeight];
            

            for (int x = 0; x < terrainWidth; x++)
            {
                for (int y = 0; y < terrainHeight; y++)
                {
                    Vector3[] vl = ball(x, y, terrainWidth, terrainHeight, true);
                    // A cell with height 10 sits 60 units from the centre, and a height of 0
                    // leaves the vertex on the bare radius of 50.
                    Vector3 res = vl[0] + vl[1] * heightData[x, y];
                    vertices[x + y * terrainWidth].Position.X = res.X;
                    vertices[x + y * terrainWidth].Position.Y = res.Y;
                    vertices[x + y * terrainWidth].Position.Z = res.Z;

                    vertices[x + y * terrainWidth].TextureCoordinate.X = x / PLANET_RADIUS;
                    vertices[x + y * terrainWidth].TextureCoordinate.Y = y / PLANET_RADIUS;

                }
            }
            myVertexDeclaration = new VertexDeclaration(device, VertexPositionNormalTexture.VertexElements);
        }

        /// <summary>
        /// Uses the same grid, placement and vertex order as setUpSeaVertices, but every vertex is
        /// black, so the whole sea renders as one colour in both the picking and pollution views.
        /// </summary>
        private void setUpPickingSeaVertices()
        {
            pickingSeaVertices = new VertexPositionColor[width * height];
                for (int x = 0; x < width; x++)
                {
                    for (int y = 0; y < height; y++)
                    {
                        Vector3[] vl = ball(x, y, width, height, false);
                        Vector3 res = vl[0] + vl[1] * SEA_LEVEL;
                        pickingSeaVertices[x + y * width].Position.X = res.X;
                        pickingSeaVertices[x + y * width].Position.Y = res.Y;
                        pickingSeaVertices[x + y * width].Position.Z = res.Z;

                        pickingSeaVertices[x + y * width].Color = Color.Black;
                    }
                }

        }

        /// <summary>
        /// Seeds every land cell with a random level from 0 to 4 and marks sea cells with -1. The
        /// bound passed to Random.Next is exclusive, so 5 is never drawn.
        /// </summary>
        private void setUpPolution()
        {

            polution = new int[terrainWidth, terrainHeight];
            Random rand = new Random();
                for (int x = 0; x < terrainWidth; x++)
                {
                    for (int y = 0; y < terrainHeight; y++)
                    {
                        if (heightData[x, y] >= Planet.SEA_LEVEL)
                        {
                            polution[x, y] = rand.Next(5);
                        }
                        else{
                            polution[x, y] = -1;
                        }
                    }
                }
        }

        /// <summary>
        /// Each land field becomes a four-vertex quad in its own picking colour, taken from a
        /// SceneObject named "field" + x + "," + y. Vertex order is (x,y), (x+1,y), (x,y+1),
        /// (x+1,y+1). setUpPickingIndices depends on that order. x + 1 wraps round the ring as the
        /// terrain's closing quads do, and y + 1 stops at the last row, which has no row below it.
        /// </summary>
        private void setUpPickingVertices()
        {
            // Sized for the case where every cell is land. The filled part is copied into a
            // right-sized array once lastIndex is known.
            VertexPositionColor[] pickingVertices1 = new VertexPositionColor[terrainHeight * terrainWidth * 4];
            SceneObject obj = null;
            Color clr;
            int lastIndex = 0;
            for (int x = 0; x < terrainWidth; x++)
            {
                for (int y = 0; y < terrainHeight; y++)
                {
                    if (heightData[x, y] >= Planet.SEA_LEVEL)
                    {
                        obj = new SceneObject(new Vector2(x, y), "field" + x + "," + y);
                        // A height of 6 or more (green 90 and up) marks the cell in the shared
                        // fields array. Cells from 5 up to below 6 still get a picking quad but
                        // are not marked here.
                        if (heightData[x, y] >= 6)
                            fields[x, y] = true;
                        clr = new Color(obj.PickingColor);
                        int nextX = (x + 1) % terrainWidth;
                        int nextY = Math.Min(y + 1, terrainHeight - 1);

                        pickingVertices1[lastIndex].Position = vertices[x + y * terrainWidth].Position;
                        pickingVertices1[lastIndex++].Color = clr;

                        pickingVertices1[lastIndex].Position = vertices[nextX + y * terrainWidth].Position;
                        pickingVertices1[lastIndex++].Color = clr;

                        pickingVertices1[lastIndex].Position = vertices[x + nextY * terrainWidth].Position;
                        pickingVertices1[lastIndex++].Color = clr;

                        pickingVertices1[lastIndex].Position = vertices[nextX + nextY * terrainWidth].Position;
                        pickingVertices1[lastIndex++].Color = clr;
                    }
                }
            }
            // lastIndex is four times the number of land cells, and setUpPickingIndices divides by
            // 4 to get back the quad count.
            pickingVertices = new VertexPositionColor[lastIndex];
            for (int i = 0; i < lastIndex; i++)
                pickingVertices[i] = pickingVertices1[i];
            pickingVertices1 = null;
            myPickingVertexDeclaration = new VertexDeclaration(device, VertexPositionColor.VertexElements);

        }

        /// <summary>
        /// Builds one coloured quad per land cell in the same order and with the same land test as
        /// setUpPickingVertices. Quad n here therefore lines up with quad n there, and
        /// pickingIndices can draw these vertices. It also records where each cell's quad starts,
        /// for setPolutionToOneField.
        /// </summary>
        private void setUpPolutionVertices()
        {
            VertexPositionColor[] polutionVertices1 = new VertexPositionColor[terrainHeight * terrainWidth * 4];
            polutionLookUptable = new int[terrainWidth, terrainHeight];
            Color clr;
            int lastIndex = 0;
            for (int x = 0; x < terrainWidth; x++)
            {
                for (int y = 0; y < terrainHeight; y++)
                {
                    if (heightData[x, y] >= Planet.SEA_LEVEL)
                    {
                            // The colour ramps from green to red with the level: 0 gives (0, 243,
                            // 0), 4 gives (108, 135, 0) and 9 gives (243, 0, 0). Levels outside 0
                            // to 9 push red or green past the byte range, and the byte casts keep
                            // only the low eight bits.
                            clr = new Color((byte)(27 * polution[x, y]), (byte) (243 - 27 * polution[x, y]), (byte)0);
                            // Recorded before lastIndex advances, so it points at the quad's first
                            // vertex.
                            polutionLookUptable[x, y] = lastIndex;
                            int nextX = (x + 1) % terrainWidth;
                            int nextY = Math.Min(y + 1, terrainHeight - 1);
                            polutionVertices1[lastIndex].Position = vertices[x + y * terrainWidth].Position;
                            polutionVertices1[lastIndex++].Color = clr;
                            polutionVertices1[lastIndex].Position = vertices[nextX + y * terrainWidth].Position;
                            polutionVertices1[lastIndex++].Color = clr;
                            polutionVertices1[lastIndex].Position = vertices[x + nextY * terrainWidth].Position;
                            polutionVertices1[lastIndex++].Color = clr;
                            polutionVertices1[lastIndex].Position = vertices[nextX + nextY * terrainWidth].Position;
                            polutionVertices1[lastIndex++].Color = clr;
                    }
                    else
                    {
                        polutionLookUptable[x, y] = -1;
                    }
                }
            }
            polutionVertices = new VertexPositionColor[lastIndex];
            for (int i = 0; i < lastIndex; i++)
                polutionVertices[i] = polutionVertices1[i];
            polutionVertices1 = null;

        }

        /// <summary>
        /// Writes two triangles per four-vertex quad starting at k: (k + 2, k + 1, k) and (k + 2, k
        /// + 3, k + 1). With the vertex order from setUpPickingVertices these are (x, y+1), (x+1,
        /// y), (x, y) and (x, y+1), (x+1, y+1), (x+1, y), the same winding the terrain uses. For
        /// the second quad, k = 4 gives 6, 5, 4, 6, 7, 5.
        /// </summary>
        private void setUpPickingIndices()
        {
            // pickingVertices.Length is a multiple of 4, so this gives six indices per land cell.
            pickingIndices = new int[pickingVertices.Length / 4 * 6];
            int lastIndex = 0;
            for (int i = 0; i < pickingIndices.Length; )
            {
                int k = lastIndex;
                int currentIndexP1 = 1 + k;
                int currentIndexP2 = 2 + k;
                int currentIndexP3 = 3 + k;

                pickingIndices[i++] = currentIndexP2;
                pickingIndices[i++] = currentIndexP1;
                pickingIndices[i++] = k;

                pickingIndices[i++] = currentIndexP2;
                pickingIndices[i++] = currentIndexP3;
                pickingIndices[i++] = currentIndexP1;

                lastIndex += 4;
            }
        }

        /// <summary>
        /// Gives each terrain vertex the normalised sum of the face normals of the triangles around
        /// it, so shared vertices shade smoothly.
        /// </summary>
        private void CreateNormals()
        {
            for (int i = 0; i < vertices.Length; i++)
            {
                vertices[i].Normal = Vector3.Zero;
            }

            for (int i = 0; i < indices.Length / 3; i++)
            {
                int index1 = indices[i * 3];
                int index2 = indices[i * 3 + 1];
                int index3 = indices[i * 3 + 2];

                // Triangles whose running number modulo terrainWidth equals terrainWidth - 1 add
                // nothing. Each row has 2 * terrainWidth triangles, so two per row are passed
                // over. With terrainWidth 4 those are triangles 3 and 7 of each row, triangle 7
                // being the second triangle of the closing quad.
                if (i % terrainWidth == terrainWidth - 1) continue;

                Vector3 side1 = vertices[index1].Position - vertices[index3].Position;
                Vector3 side2 = vertices[index1].Position - vertices[index2].Position;

                Vector3 normal = Vector3.Cross(side1, side2);
                normal = Vector3.Negate(normal);
                normal.Normalize();

                vertices[index1].Normal += normal;
                vertices[index2].Normal += normal;
                vertices[index3].Normal += normal;
            }
            for (int i = 0; i < vertices.Length; i++)
                vertices[i].Normal.Normalize();


        }

        /// <summary>
        /// Each row of cells also gets one extra quad that joins its last column back to its first,
        /// closing the ring around the sphere. The array is sized to the (terrainHeight - 1) *
        /// terrainWidth * 6 entries that the loops fill.
        /// </summary>
        private void SetUpIndices()
        {
            indices = new int[terrainWidth * (terrainHeight - 1) * 6];
            int counter = 0;
            for (int y = 0; y < terrainHeight - 1; y++){
                // Corners of the row's first and last cells, captured inside the loop for the
                // closing quad built after it.
                int first_vertex=0;
                int first_vertex_down=0;
                int last_vertex=0;
                int last_vertex_down=0;
                for (int x = 0; x < terrainWidth - 1; x++){

                    int lowerLeft = x + y * terrainWidth;
                    int lowerRight = (x + 1) + y * terrainWidth;
                    int topLeft = x + (y + 1) * terrainWidth;
                    int topRight = (x + 1) + (y + 1) * terrainWidth;

                    indices[counter++] = topLeft;
                    indices[counter++] = lowerRight;
                    indices[counter++] = lowerLeft;

                    indices[counter++] = topLeft;
                    indices[counter++] = topRight;
                    indices[counter++] = lowerRight;
                    if (x == 0)
                    {
                        first_vertex = lowerLeft;
                        first_vertex_down = topLeft;
                    }
                    if (x == terrainWidth - 2)
                    {
                        last_vertex = lowerRight;
                        last_vertex_down = topRight;
                    }

                }
                // The closing quad treats column terrainWidth - 1 as its left side and column 0 as
                // its right. Both triangles are rotations of the regular pair under that mapping,
                // so they keep the same winding. With terrainWidth 1 the loop above never runs and
                // all six entries stay 0.
                indices[counter++] = first_vertex;
                indices[counter++] = last_vertex_down;
                indices[counter++] = first_vertex_down;

                indices[counter++] = first_vertex;
                indices[counter++] = last_vertex;
                indices[counter++] = last_vertex_down;
            }
        }

        /// <summary>
        /// Maps a grid point, fractional or not, to the sphere. [0] is the bare surface point at
        /// PLANET_RADIUS, and [1] is the unit outward direction (sin A, sin φ cos A, cos φ cos A),
        /// so callers add a height times [1] to [0]. X is the polar axis: A sets the angle from it
        /// and φ the position around the ring.
        /// </summary>
        private Vector3[] ball(float x, float y, int width, int height, bool useCutAngle)
        {
            float deltaStep = (float)(2 * Math.PI) / width;
            // φ = (x / width) * (2π + 2π / width), so the grid spreads slightly wider than one
            // turn. The last column lands at 2π(1 - 1/width²), about 0.9996 of a full turn for
            // width 50, almost on top of column 0.
            float moduleXY = (float)Math.Sin(x / width * 2 * Math.PI + deltaStep * (x / width));
            float firstAngleX = (float)Math.Cos(x / width * 2 * Math.PI + deltaStep * (x / width));
            Vector3 v = new Vector3(0, moduleXY, firstAngleX);

            float StepMoveUp, AngleMoveUp;
            // With the cut, rows are spread evenly over π - 0.6 radians starting 0.3 past π/2, so
            // neither pole is reached. Without it, row 0 sits on the +X pole.
            if (useCutAngle)
            {
                StepMoveUp = (1f / height) * ((float)Math.PI - 2 * PLANET_CUT_ANGLE);
                AngleMoveUp = (float)Math.PI / 2f + PLANET_CUT_ANGLE + y * StepMoveUp;
            }
            else
            {
                StepMoveUp = (1f / height) * (float)Math.PI;
                // The extra term stretches the rows. For width = height = 50, the last row y = 49
                // gets A ≈ π/2 + 3.079 + 0.123 = π/2 + 3.202, a little past the opposite pole at
                // π/2 + π.
                AngleMoveUp = (float)Math.PI / 2f + y * StepMoveUp + deltaStep*(y / height);
            }
            float secondAngleX = (float)Math.Sin(AngleMoveUp);
            float thirdAngleX = (float)Math.Cos(AngleMoveUp);
         
            Vector3 v2 = new Vector3(secondAngleX, 0, thirdAngleX);

            // res1 is res2 scaled by PLANET_RADIUS, and res2 has length 1 because sin²A + cos²A
            // (sin²φ + cos²φ) = 1.
            Vector3 res1 = new Vector3(v2.X * PLANET_RADIUS, v.Y * thirdAngleX * PLANET_RADIUS, v.Z * v2.Z * PLANET_RADIUS);
            Vector3 res2 = new Vector3(v2.X, v.Y * thirdAngleX, v.Z * v2.Z);

            
            Vector3[] ret = {res1, res2};
            return ret;
        }


        /// <summary>
        /// Returns the outward unit direction of the bare sphere at a grid coordinate, ignoring
        /// terrain height. Unlike getNormalFromRelative, it does not follow slopes.
        /// </summary>
        public Vector3 getSphereNormal(float x, float y)
        {
            return (ball(x, y, terrainWidth, TerrainHeight, true)[1]);
        }
                
        /// <summary>
        /// Fixes the terrain size to the heightmap's size, and every later array and index formula
        /// depends on these two values.
        /// </summary>
        private void LoadHeightData(Texture2D heightMap)
        {
            terrainWidth = heightMap.Width;
            terrainHeight = heightMap.Height;
            Color[] heightMapColors = new Color[terrainWidth * terrainHeight];
            heightMap.GetData<Color>(heightMapColors);

            // GetData fills colours row by row, so pixel (x, y) is at x + y * terrainWidth. Green
            // 75 reaches SEA_LEVEL and green 90 the field threshold of 6.
            heightData = new float[terrainWidth, terrainHeight];
            for (int x = 0; x < terrainWidth; x++)
                for (int y = 0; y < terrainHeight; y++)
                    heightData[x, y] = (heightMapColors[x + y * terrainWidth].G) / 15f;

        }

        

        /// <summary>
        /// Samples height at a fractional grid coordinate. It splits the cell along the diagonal
        /// from (x0, y0) to (x0 + 1, y0 + 1) and interpolates inside the half that holds the point.
        /// Whole-number coordinates return the stored value directly and are used as given, without
        /// wrapping.
        /// </summary>
        public float interpolateHeightData(float x, float y)
        {
            if (x % 1 == 0 && y % 1 == 0)
                return heightData[(int)x, (int)y];

            int x0 = (int)Math.Floor(x);
            int y0 = (int)Math.Floor(y);
            // x wraps round the ring, so the cell after the last column is column 0. y0 is kept
            // within 0 to height - 2, so that y0 + 1 stays inside the array.
            x0 = x0 % TerrainWidth;
            y0 = y0 % (TerrainHeight - 1);
            if (x0 < 0) x0 = 0;
            if (y0 < 0) y0 = 0;
            float deltaX=x-x0;
            float deltaY=y-y0;
            
            float v1, v2, delta1;
            // Points on the diagonal, where deltaX equals deltaY, take the second branch.
            if (deltaX > deltaY)
            {
                // v1 is where the ray from (x0, y0) through the point crosses column x0 + 1, at y0
                // + deltaY / deltaX. v2 is the height there, between rows y0 and y0 + 1.
                v1 = interpolate(y0, y, 1 / deltaX);
                v2 = interpolate(heightData[(x0 + 1) % TerrainWidth, y0], heightData[(x0 + 1) % TerrainWidth, y0 + 1], v1 - y0);
                // This ratio reduces to deltaX, so the result moves from the corner height toward
                // v2 by deltaX. For example, x = 2.5 and y = 3.25 give deltaX 0.5, deltaY 0.25 and
                // v1 = 3.5. v2 then lies halfway between heights [3, 3] and [3, 4], and the result
                // lies halfway from height [2, 3] to v2.
                delta1 = (float)Math.Sqrt(deltaX * deltaX + deltaY * deltaY) / (float)Math.Sqrt(1 + (v1 - y0) * (v1 - y0));
                return interpolate(heightData[x0, y0], v2, delta1);
            }
            else
            {
                // Mirror case: the ray crosses row y0 + 1 at x0 + deltaX / deltaY, and the ratio
                // below reduces to deltaY. When x is whole and y is not, deltaX is 0, so v1 = x0
                // and the result is a straight blend down column x0.
                v1 = interpolate(x0, x, 1 / deltaY);
                v2 = interpolate(heightData[x0, y0 + 1], heightData[(x0 + 1) % TerrainWidth, y0 + 1], v1 - x0);
                delta1 = (float)Math.Sqrt(deltaX * deltaX + deltaY * deltaY) / (float)Math.Sqrt((v1 - x0) * (v1 - x0) + 1);
                return interpolate(heightData[x0, y0], v2, delta1);
            }
        }

        /// <summary>
        /// Linear blend. koef is not clamped, so values outside 0 to 1 extrapolate.
        /// </summary>
        private float interpolate(float val1, float val2, float koef)
        {
            return val1 + (val2 - val1) * koef;

        }

        /// <summary>
        /// Returns the surface point at a fractional grid position. It wraps both coordinates,
        /// samples the interpolated height and raises the matching sphere point by it. Float %
        /// keeps the sign of its left operand, so negative inputs stay negative.
        /// </summary>
        public Vector3 getPositionFromRelative(float x, float y)
        {
            x = x % terrainWidth;
            y = y % terrainHeight;
            float z = interpolateHeightData(x, y);
            Vector3[] vl = ball(x, y, terrainWidth, terrainHeight, true);
            Vector3 res = vl[0] + vl[1] * z;
            return res;
        }

        /// <summary>
        /// Returns the stored normal of the vertex at the truncated coordinates, with no blending
        /// between vertices. Casting toward zero means 2.9 uses vertex 2.
        /// </summary>
        public Vector3 getNormalFromRelative(float x, float y)
        {
            int x0 = (int)x;
            int y0 = (int)y;
            x0 = x0 % terrainWidth;
            y0 = y0 % terrainHeight;
            return vertices[x0 + y0 * terrainWidth].Normal;
        }

        /// <summary>
        /// Stores the level and, for land cells, recolours all four vertices of that cell's quad
        /// with the same ramp as setUpPolutionVertices. drawPlanetPolution passes polutionVertices
        /// on each call, so the change shows on the next draw. For a sea cell the level replaces
        /// -1, but there is no quad to recolour.
        /// </summary>
        public void setPolutionToOneField(int x, int y, int value)
        {
            x = x % terrainWidth;
            y = y % terrainHeight;
            polution[x, y] = value;
            int index = polutionLookUptable[x, y];
            if (index == -1) return;
            Color clr = new Color((byte)(27 * polution[x, y]), (byte)(243 - 27 * polution[x, y]), (byte)0);
            polutionVertices[index++].Color = clr;
            polutionVertices[index++].Color = clr;
            polutionVertices[index++].Color = clr;
            polutionVertices[index].Color = clr;


        }

        /// <summary>
        /// Only x is wrapped, so y must already be in range. Sea cells return -1 unless a level was
        /// written to them.
        /// </summary>
        public int getPolutionInOnField(int x, int y)
        {
            x = x % terrainWidth;
            return polution[x, y];
        }

        /// <summary>
        /// Only x is wrapped, so y must already be in range.
        /// </summary>
        public float getHeightFromXY(int x, int y)
        {
            x = x % terrainWidth;
            return heightData[x, y];
        }

        /// <summary>
        /// Draws the textured, lit terrain from its GPU buffers, then the animated water mesh over
        /// it with the ocean effect. A new BasicEffect is created and disposed on each call. The
        /// water ignores worldMatrix and uses its own world transform.
        /// </summary>
        public void drawPlanet(Matrix worldMatrix, Matrix viewMatrix, Matrix projectionMatrix, Vector3 sunDirection, Vector3 position, GameTime gameTime)
        {
            BasicEffect theEffect = new BasicEffect(device, null);
            theEffect.Alpha = 1.0f;
            theEffect.AmbientLightColor = new Vector3(0.5f, 0.5f, 0.5f);
            theEffect.TextureEnabled = true;
            theEffect.Texture = grass;
            theEffect.LightingEnabled = true;
            theEffect.Projection = projectionMatrix;
            theEffect.World = worldMatrix;
            theEffect.View = viewMatrix;


            theEffect.DirectionalLight0.Enabled = true;
            theEffect.DirectionalLight0.Direction = sunDirection;
            theEffect.DirectionalLight0.DiffuseColor = Color.White.ToVector3();

            // Terrain texture coordinates run past 1, up to (terrainWidth - 1) / 50, so wrapping
            // makes the grass repeat across the surface.
            device.SamplerStates[0].AddressU = TextureAddressMode.Wrap;
            device.SamplerStates[0].AddressV = TextureAddressMode.Wrap;

            theEffect.Begin();

            foreach (EffectPass pass in theEffect.CurrentTechnique.Passes)
            {
                pass.Begin();

                device.VertexDeclaration = myVertexDeclaration;

                device.Indices = planetIndexBuffer;
                device.Vertices[0].SetSource(planetVertexBuffer, 0, VertexPositionNormalTexture.SizeInBytes);
                // The last argument counts triangles, not indices, so it is indices / 3.
                device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, planetVertexBufLength, 0, planetIndicesBufLength / 3);


                pass.End();
            }
            theEffect.End();
            theEffect.Dispose();



            //sea part

            Effect effect = oceanFx;

            // Depth testing and writing stay on, so the water and the terrain hide each other
            // where one lies in front of the other.
            device.RenderState.DepthBufferWriteEnable = true;
            device.RenderState.DepthBufferEnable = true;

            // Elapsed game time in seconds drives the wave animation in the shader.
            float totalGameTime = (float)gameTime.TotalGameTime.TotalMilliseconds / 1000.0f;

            // Four wave components; each vector entry belongs to the wave with the same number in
            // waveDirs, and the directions are normalised before upload.
            Vector4 waveSpeeds = new Vector4(1f, 2f, 0.5f, 1.5f);
            Vector4 waveHeights = new Vector4(0.03f, 0.04f, 0.02f, 0.03f);
            Vector4 waveLengths = new Vector4(10.0f, 5.0f, 15.0f, 7.0f);
            Vector2[] waveDirs = new Vector2[] { new Vector2(-1, 0), new Vector2(-1, .5f), new Vector2(-1, .7f), new Vector2(-1, -.5f) };

            for (int i = 0; i < 4; i++)
                waveDirs[i].Normalize();

            // The technique and parameter names must match those declared in the effect, or the
            // lookups fail.
            effect.CurrentTechnique = effect.Techniques["OceanWater"];
            // Half a turn about Y, applied to the water in place of worldMatrix.
            effect.Parameters["xWorld"].SetValue(Matrix.Identity*Matrix.CreateRotationY((float)Math.PI));
            effect.Parameters["xView"].SetValue(viewMatrix);
            effect.Parameters["xBumpMap"].SetValue(waterBumps);
            effect.Parameters["xProjection"].SetValue(projectionMatrix);
            effect.Parameters["xBumpStrength"].SetValue(0.5f);
            effect.Parameters["xCubeMap"].SetValue(skyboxReflectionTexture);
            effect.Parameters["xTexStretch"].SetValue(4f);
            effect.Parameters["xCameraPos"].SetValue(position);

            effect.Parameters["xTime"].SetValue(totalGameTime);
            effect.Parameters["xWaveSpeeds"].SetValue(waveSpeeds);
            effect.Parameters["xWaveHeights"].SetValue(waveHeights);
            effect.Parameters["xWaveLengths"].SetValue(waveLengths);
            effect.Parameters["xWaveDir0"].SetValue(waveDirs[0]);
            effect.Parameters["xWaveDir1"].SetValue(waveDirs[1]);
            effect.Parameters["xWaveDir2"].SetValue(waveDirs[2]);
            effect.Parameters["xWaveDir3"].SetValue(waveDirs[3]);

            effect.Begin();

            foreach (EffectPass pass in effect.CurrentTechnique.Passes)
            {
                pass.Begin();
                device.Vertices[0].SetSource(waterVertexBuffer, 0, VertexPositionTextureRotation.SizeInBytes);

                device.Indices = waterIndexBuffer;
                device.VertexDeclaration = waterVertexDeclaration;
                // A strip of n indices yields n - 2 triangles: 32512 - 2 = 32510 with the
                // defaults.
                device.DrawIndexedPrimitives(PrimitiveType.TriangleStrip, 0, 0,
                    waterWidth * waterHeight, 0, waterWidth * 2 * (waterHeight - 1) - 2);

                pass.End();
            }
            effect.End();
        }

        /// <summary>
        /// Draws each land cell in its pollution colour, then the black sea shell, both unlit and
        /// from the CPU-side arrays. The land pass pairs polutionVertices with pickingIndices,
        /// which holds only while both vertex sets contain the same quads in the same order.
        /// </summary>
        public void drawPlanetPolution(Matrix worldMatrix, Matrix viewMatrix, Matrix projectionMatrix)
        {
            BasicEffect theEffect = new BasicEffect(device, null);
            theEffect.Alpha = 1.0f;
            theEffect.VertexColorEnabled = true;
            theEffect.LightingEnabled = false;
            theEffect.Projection = projectionMatrix;
            theEffect.World = worldMatrix;
            theEffect.View = viewMatrix;
            theEffect.Begin();

            foreach (EffectPass pass in theEffect.CurrentTechnique.Passes)
            {
                pass.Begin();

                device.VertexDeclaration = myPickingVertexDeclaration;
                // Both meshes are VertexPositionColor, so the picking declaration fits.
                device.DrawUserIndexedPrimitives(PrimitiveType.TriangleList, polutionVertices, 0, polutionVertices.Length, pickingIndices, 0, pickingIndices.Length / 3);
                pass.End();
            }
            theEffect.End();

            theEffect.Begin();
            foreach (EffectPass pass in theEffect.CurrentTechnique.Passes)
            {
                pass.Begin();
                device.VertexDeclaration = myPickingVertexDeclaration;

                device.DrawUserIndexedPrimitives<VertexPositionColor>(
                    PrimitiveType.TriangleList,
                    pickingSeaVertices, 0,
                    pickingSeaVertices.Length, pickingSeaIndices, 0,
                    pickingSeaIndices.Length / 3);


                pass.End();
            }
            theEffect.End();
            theEffect.Dispose();



        }

        /// <summary>
        /// Renders every land cell in its SceneObject picking colour and the sea in black, with
        /// lighting off so shading leaves the vertex colours unchanged. Land comes from the GPU
        /// buffers filled by CopyToPickingBuffers, and the sea from the CPU arrays.
        /// </summary>
        public void drawPlanetForPicking(Matrix worldMatrix, Matrix viewMatrix, Matrix projectionMatrix)
        {
            BasicEffect theEffect = new BasicEffect(device, null);
            theEffect.Alpha = 1.0f;
            theEffect.VertexColorEnabled = true;
            theEffect.LightingEnabled = false;
            theEffect.Projection = projectionMatrix;
            theEffect.World = worldMatrix;
            theEffect.View = viewMatrix;
            theEffect.Begin();

            foreach (EffectPass pass in theEffect.CurrentTechnique.Passes)
            {
                pass.Begin();

                device.VertexDeclaration = myPickingVertexDeclaration;
                device.Indices = pickingIndexBuffer;
                device.Vertices[0].SetSource(pickingVertexBuffer, 0, VertexPositionColor.SizeInBytes);
                device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, pickingVertexBufLength, 0, pickingIndicesBufLength / 3);
                pass.End();
            }
            theEffect.End();

            theEffect.Begin();
            foreach (EffectPass pass in theEffect.CurrentTechnique.Passes)
            {
                pass.Begin();
                device.VertexDeclaration = myPickingVertexDeclaration;

                device.DrawUserIndexedPrimitives<VertexPositionColor>(
                    PrimitiveType.TriangleList,
                    pickingSeaVertices, 0,
                    pickingSeaVertices.Length, pickingSeaIndices, 0,
                    pickingSeaIndices.Length / 3);


                pass.End();
            }
            theEffect.End();
            theEffect.Dispose();

        }

        /// <summary>
        /// Uploads the water mesh; the index buffer uses 32-bit int elements, matching the int
        /// array built by CreateWaterIndices.
        /// </summary>
        private void CreateBuffers(VertexPositionTextureRotation[] vertices, int[] indices)
        {
            waterVertexBuffer = new VertexBuffer(device, VertexPositionTextureRotation.SizeInBytes * vertices.Length, BufferUsage.WriteOnly);
            waterVertexBuffer.SetData<VertexPositionTextureRotation>(vertices);

            waterIndexBuffer = new IndexBuffer(device, typeof(int), indices.Length, BufferUsage.WriteOnly);
            waterIndexBuffer.SetData(indices);
        }

        /// <summary>
        /// Vertex layout for the water shader: position, texture coordinate, three rotation rows
        /// and the outward normal. The rows travel in the Tangent, Fog and Depth slots, so the
        /// shader has to read them under those usages. The field order must follow the offsets in
        /// VertexElements.
        /// </summary>
        public struct VertexPositionTextureRotation
        {
            public Vector3 Position;
            public Vector2 texCoord;
            public Vector3 row1;
            public Vector3 row2;
            public Vector3 row3;
            public Vector3 normal;
            /// <summary>
            /// 3 + 2 + 3 + 3 + 3 + 3 = 17 floats, or 68 bytes; this must change together with the
            /// fields and the element offsets.
            /// </summary>
            public static int SizeInBytes = 17 * sizeof(float);

            /// <summary>
            /// Each offset counts the floats before its field: 0, 3, 5, 8, 11 and 14.
            /// </summary>
            public static VertexElement[] VertexElements = new VertexElement[]
            {
                new VertexElement(0, 0, VertexElementFormat.Vector3,  VertexElementMethod.Default, VertexElementUsage.Position, 0),
                new VertexElement(0, sizeof(float) * 3, VertexElementFormat.Vector2,  VertexElementMethod.Default, VertexElementUsage.TextureCoordinate, 0),
                new VertexElement(0, sizeof(float) * 5, VertexElementFormat.Vector3, VertexElementMethod.Default,  VertexElementUsage.Tangent, 0),
                new VertexElement(0, sizeof(float) * 8, VertexElementFormat.Vector3, VertexElementMethod.Default,  VertexElementUsage.Fog, 0),
                new VertexElement(0, sizeof(float) * 11, VertexElementFormat.Vector3, VertexElementMethod.Default,  VertexElementUsage.Depth, 0),
                new VertexElement(0, sizeof(float) * 14, VertexElementFormat.Vector3, VertexElementMethod.Default,  VertexElementUsage.Normal, 0),
            };
        }

        /// <summary>
        /// Moves the terrain mesh to GPU buffers and records the counts drawPlanet passes to
        /// DrawIndexedPrimitives. The CPU vertices stay, since getNormalFromRelative reads them.
        /// </summary>
        private void CopyToPlanetBuffers()
        {
            planetVertexBuffer = new VertexBuffer(device, vertices.Length * VertexPositionNormalTexture.SizeInBytes, BufferUsage.WriteOnly);
            planetVertexBuffer.SetData<VertexPositionNormalTexture>(vertices);

            planetIndexBuffer = new IndexBuffer(device, typeof(int), indices.Length, BufferUsage.WriteOnly);
            planetIndexBuffer.SetData(indices);
            planetIndicesBufLength = indices.Length;
            planetVertexBufLength = vertices.Length;
        }

        /// <summary>
        /// Uploads the picking mesh and records its counts for drawPlanetForPicking.
        /// </summary>
        private void CopyToPickingBuffers()
        {
            pickingVertexBuffer = new VertexBuffer(device, pickingVertices.Length * VertexPositionColor.SizeInBytes, BufferUsage.WriteOnly);
            pickingVertexBuffer.SetData<VertexPositionColor>(pickingVertices);

            pickingIndexBuffer = new IndexBuffer(device, typeof(int), pickingIndices.Length, BufferUsage.WriteOnly);
            pickingIndexBuffer.SetData(pickingIndices);
            pickingIndicesBufLength = pickingIndices.Length;
            pickingVertexBufLength = pickingVertices.Length;
            // Only the GPU copy remains after this, so setUpPickingIndices and any other reader of
            // pickingVertices must run before it.
            pickingVertices = null;
        }
              
    }
}
