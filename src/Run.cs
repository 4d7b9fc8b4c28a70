/*
 * Runs an XNA editor for building maps out of structures and drawing the map with HUD panels over
 * it. The constructor sets up the window. Initialize builds the cameras and the projection, and
 * its call to base.Initialize triggers LoadContent, which loads sounds, fonts, models and effects
 * and then creates the map with one sector. Draw picks what to render from gameState and
 * menuState. The selection list lstSelected is shared by AddSelected, ClearSelected, IsSelected
 * and ClearStructs. ClearStructs fills the struct* fields, and BuildCustomVertices turns those
 * fields into a vertex and index set taken from one of the loaded base models.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Serialization.Intermediate;
using GameComponents;
using System.Xml.Linq;

#endregion

namespace Natur
{
    // This is the main type for your game
    public partial class Run : Microsoft.Xna.Framework.Game
    {
        #region Constants

        #region Rendering Constants

        /// <summary>
        /// Near and far clip distances passed to CreatePerspectiveFieldOfView in Initialize.
        /// </summary>
        private const float PLANE_NEAR = 0.01f;
        private const float PLANE_FAR = 10000f;

        /// <summary>
        /// BuildCustomVertices rounds each scaled vertex coordinate to a multiple of GRID_MINOR;
        /// for example, 0.12345 becomes Floor(0.5 + 123.45) * 0.001 = 0.123. GRID_MAJOR is passed
        /// to the Map constructor in LoadContent.
        /// </summary>
        private const float GRID_MINOR = 0.001f;
        private const float GRID_MAJOR = 0.25f;

        private const int MAP_SET_COUNT = 1;

        /// <summary>
        /// Passed as an argument to the editing camera's Player constructor; the preview camera
        /// passes a literal 30f in the same position.
        /// </summary>
        private const float JOYSTICK_SPEED = 20f;

        /// <summary>
        /// ClearStructs places a new structure 2.5 * CAMERA_RADIUS = 3.75 units in front of the
        /// camera when nothing is selected.
        /// </summary>
        private const float CAMERA_RADIUS = 1.5f;

        /// <summary>
        /// DEFAULT_ROT_SPEED is the starting value of rotateSpeed. DEFAULT_DIMENSION is the
        /// starting W/H/D of a structure and the size ClearStructs uses for cone, cube and sphere
        /// bases.
        /// </summary>
        private const float DEFAULT_ROT_SPEED = 0.19634938f;
        private const float DEFAULT_DIMENSION = 1.75f;
        private const float DEFAULT_INTENSITY = 1f;

        #endregion
        #region Palette Constants

        /// <summary>
        /// GetPaletteIndex accepts palette slots 0 and 1 and maps them to texture indices.
        /// </summary>
        private const int PALETTE_COUNT = 2;

        #endregion
        #region Sound Constants

        /// <summary>
        /// Indices into arySounds; SND_COUNT sets the array length, so a new sound needs a new
        /// index below it and a larger count.
        /// </summary>
        private const int SND_CLICK = 0;
        private const int SND_DING = 1;

        private const int SND_COUNT = 2;

        #endregion
        #region Font Constants

        /// <summary>
        /// Indices into aryFonts, which LoadContent fills from Tiny up to Large.
        /// </summary>
        private const int FONTS_TINY = 0;
        private const int FONTS_SMALL = 1;
        private const int FONTS_MEDIUM = 2;
        private const int FONTS_LARGE = 3;

        private const int FONTS_COUNT = 4;

        #endregion
        #region Model Constants

        /// <summary>
        /// Indices into aryModels. BuildCustomVertices maps each BaseType to one of these, and the
        /// Wall and Cube bases both use MODEL_CUBE.
        /// </summary>
        private const int MODEL_SPHERE = 0;
        private const int MODEL_CONE = 1;
        private const int MODEL_CUBE = 2;
        private const int MODEL_CYLINDER = 3;
        private const int MODEL_PLANE = 4;
        private const int MODEL_COUNT = 5;

        #endregion
        #region Menu Constants

        /// <summary>
        /// Indices into aryTextures. The values are not in declaration order, and MENU_COUNT must
        /// stay greater than the highest index (55) or the array access will be out of range.
        /// </summary>
        private const int MENU_DARK_PURPLE = 0;
        private const int MENU_DARK_GRAY = 1;
        private const int MENU_LIGHT_GRAY = 2;
        private const int MENU_MEDIUM_BLUE = 3;
        private const int MENU_BLUE_GRAY = 4;
        private const int MENU_ANIMATION = 5;
        private const int MENU_ANIMATION_FRAME = 6;
        private const int MENU_ANIMATION_STRUCTURE = 7;
        private const int MENU_ADD_LOCATION = 24;
        private const int MENU_ADD_SPAWN = 50;
        private const int MENU_ADD_RELAY = 52;
        private const int MENU_PAINT = 34;
        private const int MENU_PIN = 33;
        private const int MENU_UNPIN = 40;
        private const int MENU_VERTEX_SNAP = 20;
        private const int MENU_LINK_RELAY = 53;
        private const int MENU_BOUND_BOX = 35;
        private const int MENU_BOUND_SPHERE = 36;
        private const int MENU_ADD_BOUND = 43;
        private const int MENU_ADD_STRUCTURE = 8;
        private const int MENU_ADD_INTERACTIVE = 46;
        private const int MENU_BASE_BOX = 37;
        private const int MENU_BASE_CONE = 45;
        private const int MENU_BASE_CYLINDER = 12;
        private const int MENU_BASE_SPHERE = 38;
        private const int MENU_BASE_WALL = 11;
        private const int MENU_ADD_LIGHT = 9;
        private const int MENU_ADD_DIRECT_LIGHT = 41;
        private const int MENU_BAKE_LIGHT = 10;
        private const int MENU_SCALE = 13;
        private const int MENU_ARROW_UP = 14;
        private const int MENU_ARROW_DOWN = 15;
        private const int MENU_ARROW_LEFT = 16;
        private const int MENU_ARROW_RIGHT = 17;
        private const int MENU_MINUS = 18;
        private const int MENU_PLUS = 19;
        private const int MENU_CONTINUOUS = 21;
        private const int MENU_COMMAND = 22;
        private const int MENU_PROXIMITY = 23;
        private const int MENU_LAYER_CONSTRUCTION = 25;
        private const int MENU_LAYER_LOCATION = 26;
        private const int MENU_LAYER_BOUND = 32;
        private const int MENU_LAYER_LIGHT = 42;
        private const int MENU_EYE = 27;
        private const int MENU_WND_ARROW_RIGHT = 28;
        private const int MENU_WND_ARROW_DOWN = 29;
        private const int MENU_DELETE = 31;
        private const int MENU_GUIDE = 51;
        private const int MENU_QUICK_GUIDE = 39;
        private const int MENU_PALETTE_1 = 30;
        private const int MENU_PALETTE_2 = 44;
        private const int MENU_PLAY = 47;
        private const int MENU_PAUSE = 48;
        private const int MENU_STOP = 49;
        private const int MENU_ABOUT = 55;

        private const int MENU_COUNT = 56;

        #endregion
        #region Render Targets

        /// <summary>
        /// Slots in aryRenderTargets, with RENDER_COUNT as the array length.
        /// </summary>
        private const int RENDER_ACTIVE_TEX = 0;
        private const int RENDER_CREATE_STRUCTURE = 1;
        private const int RENDER_COUNT = 2;

        #endregion
        #region Effects

        /// <summary>
        /// Slots in aryEffects; LoadContent loads each one and sets a technique on two of them.
        /// </summary>
        private const int EFFECT_BASIC = 0;
        private const int EFFECT_TEX_HIGHLIGHT = 1;
        private const int EFFECT_SECTOR_BASIC = 2;
        private const int EFFECT_COUNT = 3;

        #endregion

        #endregion
        #region Fields

        /// <summary>
        /// Stays null until the storage selector started in LoadContent completes, which is why
        /// ExportMap checks for null before using it.
        /// </summary>
        StorageDevice storageDevice;
        object storageState = null;
        /// <summary>
        /// Completion callback handed to StorageDevice.BeginShowSelector; EndShowSelector returns
        /// the device the user chose.
        /// </summary>
        public void GetStorageDevice(IAsyncResult syncResult)
        {
            storageDevice = StorageDevice.EndShowSelector(syncResult);
        }

        MessageConfirm callbackConfirm = null;

        SoundEffect[] arySounds = new SoundEffect[SND_COUNT];
        SpriteFont[] aryFonts = new SpriteFont[FONTS_COUNT];
        GraphicsDeviceManager graphicsManager;
        ContentManager mainMenuManager;
        SpriteBatch spriteBatch;
        Rectangle safeArea;
        DepthStencilState stateNoDepth;
        Model[] aryModels = new Model[MODEL_COUNT];
        Effect[] aryEffects = new Effect[EFFECT_COUNT];
        /// <summary>
        /// Output of BuildCustomVertices; both arrays stay null until it first runs, and each run
        /// replaces them.
        /// </summary>
        MapManager.CustomVD[] aryCustomVerts = null;
        short[] aryCustomInds = null;
        /// <summary>
        /// Sized by MENU_COUNT and indexed with the MENU_ constants; LoadContent reads the palette
        /// texture from it.
        /// </summary>
        Texture2D[] aryTextures = new Texture2D[MENU_COUNT];
        RenderTarget2D[] aryRenderTargets = new RenderTarget2D[RENDER_COUNT];
        HUD hudMapManager;
        HUD hudView;
        HUD hudConstruction;
        HUD hudTexture;
        HUD hudTransform;
        HUD hudAnimation;
        HUD hudCreateStructure;
        HUD hudTrigger;

        Matrix viewMat = Matrix.Identity;
        Matrix projMat = Matrix.Identity;
        Matrix worldMat = Matrix.Identity;

        MapManager.Map mainMap = null;

        /// <summary>
        /// gameState selects the Draw branch; menuState decides which extra panel Draw adds in the
        /// Normal state.
        /// </summary>
        GameState gameState = GameState.Normal;
        MenuState menuState = MenuState.Normal;

        /// <summary>
        /// First keyboard and mouse snapshots, taken at the end of LoadContent.
        /// </summary>
        KeyboardState baseKey;
        MouseState baseMouse;

        String currentFile = null;
        MapManager.LayerType currentLayer = MapManager.LayerType.Construction;
        Boolean showConstruction = true;
        Boolean showBounds = true;
        Boolean showLocations = true;
        Boolean showLights = true;

        Player camera;
        Player previewCamera;

        String currentButtonName = null;
        Int32 currentSector = 0;
        /// <summary>
        /// Entities added through AddSelected appear at most once and never with type Empty; the
        /// constructor argument only sets the starting capacity.
        /// </summary>
        List<MapManager.MapEntity> lstSelected = new List<MapManager.MapEntity>(5);
        Boolean autoState = true;
        Boolean vSnap = true;
        String structTriggerType = "Command";
        Boolean structInteractive = false;
        MapManager.BoundType structBound = MapManager.BoundType.Box;
        BaseType structBase = BaseType.Wall;
        /// <summary>
        /// These flags decide which of structW, structH and structD absorb the largest protrusion
        /// at the end of BuildCustomVertices.
        /// </summary>
        Boolean affectX = true, affectY = true, affectZ = true;
        /// <summary>
        /// Slider values in 0..100 scale. A protrusion of 50 gives a zero offset in
        /// BuildCustomVertices, values above 50 push vertices outward and values below pull them
        /// inward.
        /// </summary>
        float structProtrusion = 50f, structRoughness = 50f;
        /// <summary>
        /// Position and orientation fed to Matrix.CreateWorld in BuildCustomVertices; ClearStructs
        /// sets them from the selection or from the camera.
        /// </summary>
        Vector3 structPosition = Vector3.Zero, structForward = Vector3.Forward, structUp = Vector3.Up;
        float structW = DEFAULT_DIMENSION, structH = DEFAULT_DIMENSION, structD = DEFAULT_DIMENSION;
        Int32 structPalette = 0;
        Vector2 structTexStart = Vector2.Zero;
        /// <summary>
        /// Sub-rectangle of the texture that a structure's UVs are squeezed into. For example, with
        /// a start of (0.25, 0) and a size of 1/8, UV (1, 1) becomes (0.375, 0.125).
        /// </summary>
        Vector2 structTexDimension = new Vector2(1f / 8f, 1f / 8f);
        float shiftSpeed = 0.25f;
        float scaleSpeed = 0.25f;
        float rotateSpeed = DEFAULT_ROT_SPEED;

        #endregion

        #region Constructor

        /// <summary>
        /// Asks for a 1280x720 back buffer synced to vertical retrace, loads content from "Content"
        /// and shows the mouse cursor.
        /// </summary>
        public Run()
        {
            graphicsManager = new GraphicsDeviceManager(this);

            Content.RootDirectory = "Content";

            graphicsManager.PreferredBackBufferWidth = 1280;
            graphicsManager.PreferredBackBufferHeight = 720;
            graphicsManager.SynchronizeWithVerticalRetrace = true;

            this.IsMouseVisible = true;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Adds each entity that is not already selected and is not of type Empty. Animation and
        /// trigger views refresh once after the loop, and only if an entity of that kind was added.
        /// Object properties refresh on every call, even when nothing was added.
        /// </summary>
        private void AddSelected(params MapManager.MapEntity[] newSelected)
        {
            Boolean animationFlag = false, triggerFlag = false;
            for (Int32 i = 0; i < newSelected.Length; i++)
            {
                //Add icon if it is not already selected
                if (!lstSelected.Contains(newSelected[i]) && (newSelected[i].Type != MapManager.ObjectType.Empty))
                {
                    lstSelected.Add(newSelected[i]);
                    //Once the icon has been added, perform any required view updates
                    switch (newSelected[i].Type)
                    {
                        case MapManager.ObjectType.Animation:
                        case MapManager.ObjectType.Frame: animationFlag = true; break;
                        case MapManager.ObjectType.Trigger: triggerFlag = true; break;
                    }
                }
            }
            if (animationFlag) { UpdateAnimationView(); }
            if (triggerFlag) { UpdateTriggerView(); }
            UpdateObjectProperties();
        }
        /// <summary>
        /// Builds a structure's geometry from the first mesh part of the base model chosen by
        /// structBase. Each vertex is scaled by W/H/D, snapped to GRID_MINOR and pushed along its
        /// normal by a protrusion that depends on distance. Its UV is then remapped into the
        /// texture sub-rectangle, and the vertex is placed with the world matrix from
        /// structPosition, structForward and structUp. The models must already be loaded by
        /// LoadContent.
        /// </summary>
        private void BuildCustomVertices()
        {
            Boolean affectingX = false, affectingY = false, affectingZ = false;
            float maxProtrusion = 0f;
            Matrix scaleMat = Matrix.Identity, transformMat = Matrix.Identity;
            Int32 modelIndex = 0;

            switch (structBase)
            {
                case BaseType.Cone:
                    affectingY = true;
                    modelIndex = MODEL_CONE;
                    break;
                case BaseType.Cube:
                    affectingX = affectingY = affectingZ = true;
                    modelIndex = MODEL_CUBE;
                    break;
                case BaseType.Cylinder:
                    affectingY = true;
                    modelIndex = MODEL_CYLINDER;
                    break;
                case BaseType.Plane:
                    affectingX = affectingY = affectingZ = true;
                    modelIndex = MODEL_PLANE;
                    break;
                case BaseType.Sphere:
                    modelIndex = MODEL_SPHERE;
                    break;
                case BaseType.Wall:
                    affectingX = affectingY = affectingZ = true;
                    modelIndex = MODEL_CUBE;
                    break;
            }

            // Scaling is applied per vertex in model space before snapping; the world transform
            // comes after snapping and protrusion, so the grid applies to local coordinates.
            scaleMat = Matrix.CreateScale(structW, structH, structD);
            transformMat = Matrix.CreateWorld(structPosition, structForward, structUp);

            // Vertices are read as VertexPositionNormalTexture, so the model's vertex layout has
            // to match that type for GetData to succeed.
            VertexPositionNormalTexture[] aryVerts = new VertexPositionNormalTexture[aryModels[modelIndex].Meshes[0].MeshParts[0].VertexBuffer.VertexCount];
            aryCustomVerts = new MapManager.CustomVD[aryVerts.Length];
            aryModels[modelIndex].Meshes[0].MeshParts[0].VertexBuffer.GetData<VertexPositionNormalTexture>(aryVerts);
            for (Int32 i = 0; i < aryVerts.Length; i++)
            {
                MapManager.CustomVD currentVertex = new MapManager.CustomVD(aryVerts[i].Position, aryVerts[i].Normal, aryVerts[i].TextureCoordinate, Color.Gray);
                Vector3 position = currentVertex.Position;
                Vector3 finalPosition = position;
                Vector2 texCoord = currentVertex.TexCoord;
                // The offset uses the vertex's distance from the origin before scaling. With a
                // protrusion of 100 and a distance of 1 it is 0.002 * 50 / 1 = 0.1; at a distance
                // of 4 it is 0.1 / 2 = 0.05. At the origin the division is by zero, but the branch
                // below skips that vertex, so the value is never used.
                float maxProtrusionPotential = 0.002f * ((structProtrusion - 50f) / (float)Math.Sqrt(Vector3.Distance(position, Vector3.Zero)));
                // A vertex at the model origin is left unscaled, unsnapped and not pushed; it only
                // gets its UV remapped and the world transform.
                if (finalPosition != Vector3.Zero)
                {
                    position = Vector3.Transform(position, scaleMat);
                    if (affectingX) { position.X = (float)Math.Floor(0.5f + position.X / GRID_MINOR) * GRID_MINOR; }
                    else { position.X = (float)Math.Floor(0.5f + position.X / GRID_MINOR) * GRID_MINOR; }
                    if (affectingY) { position.Y = (float)Math.Floor(0.5f + position.Y / GRID_MINOR) * GRID_MINOR; }
                    else { position.Y = (float)Math.Floor(0.5f + position.Y / GRID_MINOR) * GRID_MINOR; }
                    if (affectingZ) { position.Z = (float)Math.Floor(0.5f + position.Z / GRID_MINOR) * GRID_MINOR; }
                    else { position.Z = (float)Math.Floor(0.5f + position.Z / GRID_MINOR) * GRID_MINOR; }

                    // maxProtrusion starts at 0, so only positive offsets raise it, and a
                    // protrusion below 50 never shrinks the recorded dimensions.
                    if (maxProtrusionPotential > maxProtrusion) { maxProtrusion = maxProtrusionPotential; }
                    finalPosition = position;
                    finalPosition += maxProtrusionPotential * currentVertex.Normal;
                }
                // Maps the model's UV range into structTexStart + uv * structTexDimension, so the
                // structure samples only that tile of the palette.
                texCoord.X = structTexStart.X + texCoord.X * structTexDimension.X;
                texCoord.Y = structTexStart.Y + texCoord.Y * structTexDimension.Y;
                currentVertex.TexCoord = texCoord;
                currentVertex.Position = Vector3.Transform(finalPosition, transformMat);
                // Normals take only the rotation of the world matrix through TransformNormal; the
                // earlier scale is not applied to them.
                currentVertex.Normal = Vector3.TransformNormal(currentVertex.Normal, transformMat);
                aryCustomVerts[i] = currentVertex;
            }
            // The largest offset is added to each dimension whose affect flag is on, so every call
            // grows those fields again from their current values.
            if (affectX) { structW += maxProtrusion; }
            if (affectY) { structH += maxProtrusion; }
            if (affectZ) { structD += maxProtrusion; }

            // Indices are copied as 16-bit values into a short array sized to the model's index
            // count, and they match the vertex order copied above.
            aryCustomInds = new short[aryModels[modelIndex].Meshes[0].MeshParts[0].IndexBuffer.IndexCount];
            aryModels[modelIndex].Meshes[0].MeshParts[0].IndexBuffer.GetData<short>(aryCustomInds);
        }
        /// <summary>
        /// Removes every selected entity whose type is not in aryPreserve; calling it with no
        /// arguments clears the whole selection. For example, with [Structure, Trigger, Frame]
        /// selected and Structure preserved, the Trigger and Frame entries are removed and both the
        /// animation and trigger views refresh.
        /// </summary>
        private void ClearSelected(params MapManager.ObjectType[] aryPreserve)
        {
            Boolean animationFlag = false, triggerFlag = false;
            for (Int32 i = 0; i < lstSelected.Count; i++)
            {
                Boolean canRemove = true;
                //Remove icons of the current type
                for (Int32 j = 0; j < aryPreserve.Length; j++)
                {
                    if (aryPreserve[j] == lstSelected[i].Type) { canRemove = false; break; }
                }
                if (canRemove)
                {
                    //Once the icon has been removed, perform any required view updates
                    switch (lstSelected[i].Type)
                    {
                        case MapManager.ObjectType.Animation:
                        case MapManager.ObjectType.Frame: animationFlag = true; break;
                        case MapManager.ObjectType.Trigger: triggerFlag = true; break;
                    }

                    lstSelected.RemoveAt(i);
                    // Steps the index back after RemoveAt so the element that slid into slot i is
                    // checked and not skipped.
                    i--;
                }
            }
            if (animationFlag) { UpdateAnimationView(); }
            if (triggerFlag) { UpdateTriggerView(); }
            UpdateObjectProperties();
        }
        /// <summary>
        /// With clearAll set, resets protrusion and roughness to 50 and moves their HUD tickers. It
        /// then loads the structure fields either from a selected entity or from defaults in front
        /// of the camera. hudCreateStructure must already exist, because its fields are indexed by
        /// name.
        /// </summary>
        private void ClearStructs(Boolean clearAll)
        {
            if (clearAll)
            {
                structProtrusion = 50f;
                hudCreateStructure["Protrusion"].ModifyField("Amount", structProtrusion.ToString());
                // Ticker x = line left + value / 100 * line width; for a line at X = 100 with a
                // width of 200, a value of 50 puts the ticker at 200. The ticker keeps its own Y.
                hudCreateStructure["Protrusion"].ModifyField("Ticker", new Vector2(hudCreateStructure["Protrusion"]["Line"].DrawRect.X + structProtrusion / 100f * hudCreateStructure["Protrusion"]["Line"].DrawRect.Width, hudCreateStructure["Protrusion"]["Ticker"].DrawRect.Y));
                structRoughness = 50f;
                hudCreateStructure["Roughness"].ModifyField("Amount", structRoughness.ToString());
                hudCreateStructure["Roughness"].ModifyField("Ticker", new Vector2(hudCreateStructure["Roughness"]["Line"].DrawRect.X + structRoughness / 100f * hudCreateStructure["Roughness"]["Line"].DrawRect.Width, hudCreateStructure["Roughness"]["Ticker"].DrawRect.Y));
            }
            if (lstSelected.Count > 0)
            {
                MapManager.DimensionedStructure structReference;
                // The reference structure is the first Pinned entity, then the first Structure,
                // and otherwise whichever entity was selected first.
                MapManager.MapEntity selectedPin = IsSelected(MapManager.ObjectType.Pinned);
                if (selectedPin != null)
                {
                    structReference = MapManager.Map.GetDimensionedStructure(selectedPin);
                }
                else
                {
                    MapManager.MapEntity selectedStruct = IsSelected(MapManager.ObjectType.Structure);
                    if (selectedStruct != null)
                    {
                        structReference = MapManager.Map.GetDimensionedStructure(selectedStruct);
                    }
                    else
                    {
                        structReference = MapManager.Map.GetDimensionedStructure(lstSelected[0]);
                    }
                }
                // Takes the radii and frame from the reference, so a following BuildCustomVertices
                // reproduces that structure's size and placement.
                structW = structReference.WRadius;
                structH = structReference.HRadius;
                structD = structReference.DRadius;
                structPosition = structReference.Position;
                structForward = structReference.Forward;
                structUp = structReference.Up;
            }
            else
            {
                // With nothing selected, the new structure sits in front of the camera with an
                // axis-aligned frame and a default size per base type, such as a thin 3.5 x 3.5 x
                // 0.18 slab for Wall.
                structPosition = camera.Position + camera.Forward * 2.5f * CAMERA_RADIUS;
                structForward = Vector3.Forward;
                structUp = Vector3.Up;
                switch (structBase)
                {
                    case BaseType.Cone:
                        structW = DEFAULT_DIMENSION;
                        structH = DEFAULT_DIMENSION;
                        structD = DEFAULT_DIMENSION;
                        break;
                    case BaseType.Cube:
                        structW = DEFAULT_DIMENSION;
                        structH = DEFAULT_DIMENSION;
                        structD = DEFAULT_DIMENSION;
                        break;
                    case BaseType.Cylinder:
                        structW = DEFAULT_DIMENSION;
                        structH = 3.5f;
                        structD = DEFAULT_DIMENSION;
                        break;
                    case BaseType.Plane:
                        structW = 3.5f;
                        structH = 3.5f;
                        structD = 1f;
                        break;
                    case BaseType.Sphere:
                        structW = DEFAULT_DIMENSION;
                        structH = DEFAULT_DIMENSION;
                        structD = DEFAULT_DIMENSION;
                        break;
                    case BaseType.Wall:
                        structW = 3.5f;
                        structH = 3.5f;
                        structD = 0.18f;
                        break;
                }
            }
        }
        private void ExitNatur()
        {
            this.Exit();
        }
        /// <summary>
        /// Does nothing unless a storage device has been chosen and is still connected; in that
        /// case no file is written and no sound plays. It opens the "Exports" container, blocking
        /// on the wait handle, and picks the first unused name Exported_0.xml, Exported_1.xml and
        /// so on. It then writes the map's export data as indented intermediate XML and plays the
        /// ding.
        /// </summary>
        private void ExportMap()
        {
            if (storageDevice != null && storageDevice.IsConnected)
            {
                String fileName = "Exported_";
                Int32 i = 0;
                IAsyncResult result = storageDevice.BeginOpenContainer("Exports", null, null);
                result.AsyncWaitHandle.WaitOne();
                StorageContainer storageContainer = storageDevice.EndOpenContainer(result);
                while (storageContainer.FileExists(fileName + i.ToString() + ".xml"))
                {
                    i++;
                }

                MapManager.MapData mapData = mainMap.ExportMap();
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Indent = true;
                Stream outputStream = storageContainer.CreateFile(fileName + i.ToString() + ".xml");
                using (XmlWriter writer = XmlWriter.Create(outputStream, settings))
                {
                    IntermediateSerializer.Serialize(writer, mapData, null);
                }

                // The stream is closed after the XmlWriter block has flushed it, and the container
                // is disposed after that.
                outputStream.Close();
                storageContainer.Dispose();

                arySounds[SND_DING].Play();
            }

        }
        /// <summary>
        /// Turns palette slot 0 or 1 into the aryTextures index of that palette; any other value
        /// returns -1, which must not be used as an index.
        /// </summary>
        private Int32 GetPaletteIndex(Int32 localValue)
        {
            Int32 globalValue = -1;
            switch (localValue)
            {
                case 0: globalValue = MENU_PALETTE_1; break;
                case 1: globalValue = MENU_PALETTE_2; break;
            }
            return globalValue;
        }

        /// <summary>
        /// Returns the first selected entity of the given type in selection order, or null if there
        /// is none.
        /// </summary>
        private MapManager.MapEntity IsSelected(MapManager.ObjectType searchType)
        {
            MapManager.MapEntity found = null;
            for (Int32 i = 0; i < lstSelected.Count; i++)
            {
                if (lstSelected[i].Type == searchType) { found = lstSelected[i]; break; }
            }
            return found;
        }
        /// <summary>
        /// Reports whether the given entity is in the current selection.
        /// </summary>
        private Boolean IsSelected(MapManager.MapEntity searchEntity)
        {
            Boolean found = false;
            for (Int32 i = 0; i < lstSelected.Count; i++)
            {
                if (lstSelected[i] == searchEntity) { found = true; break; }
            }
            return found;
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Runs before LoadContent, because base.Initialize, called last, triggers content loading
        /// in XNA. The cameras and matrices are therefore ready when content loads.
        /// </summary>
        protected override void Initialize()
        {
            safeArea = GraphicsDevice.Viewport.TitleSafeArea;

            stateNoDepth = new DepthStencilState();
            // Depth-off state that Draw switches to after drawing the map, so the HUD panels
            // always draw on top of the scene.
            stateNoDepth.DepthBufferEnable = false;

            camera = new Player("GalnoDor", 0, 3f * Vector3.Backward, Vector3.Forward, Vector3.Up, 4f, MoveType.Float, 30f, 40f, 1f, JOYSTICK_SPEED, 30f, 5f, 6f);
            // The camera's bounds are set before UpdateDimensions is called on it.
            camera.SetBound(2, new BoundingSphere(Vector3.Zero, 0.5f));
            camera.SetBound(3, new BoundingSphere(Vector3.Zero, 0.5f));
            camera.SetBound(1, new BoundingSphere(Vector3.Zero, 0.5f));
            camera.UpdateDimensions();
            previewCamera = new Player("GalnoDor", 0, 3f * Vector3.Backward, Vector3.Forward, Vector3.Up, 4f, MoveType.Float, 20f, 30f, 1f, 30f, 50f, 5f, 6f);
            viewMat = camera.LookAt;
            // The field of view is PiOver4 * 4/3, which is 60 degrees vertically, and uses the
            // viewport's aspect ratio.
            projMat = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4 * 4f / 3f, GraphicsDevice.Viewport.AspectRatio, PLANE_NEAR, PLANE_FAR);

            base.Initialize();
        }
        protected override void LoadContent()
        {
            // Starts the storage selector without waiting; storageDevice is filled in later by
            // GetStorageDevice.
            StorageDevice.BeginShowSelector(new AsyncCallback(GetStorageDevice), storageState);

            mainMenuManager = new ContentManager(Content.ServiceProvider, "Content");
            spriteBatch = new SpriteBatch(GraphicsDevice);

            #region Sounds

            arySounds[SND_CLICK] = this.Content.Load<SoundEffect>(@"Sounds\Click");
            arySounds[SND_DING] = this.Content.Load<SoundEffect>(@"Sounds\Ding");

            #endregion
            #region Fonts

            aryFonts[FONTS_TINY] = this.Content.Load<SpriteFont>(@"Fonts\Tiny");
            aryFonts[FONTS_SMALL] = this.Content.Load<SpriteFont>(@"Fonts\Small");
            aryFonts[FONTS_MEDIUM] = this.Content.Load<SpriteFont>(@"Fonts\Medium");
            aryFonts[FONTS_LARGE] = this.Content.Load<SpriteFont>(@"Fonts\Large");

            #endregion
            #region Models

            aryModels[MODEL_SPHERE] = Content.Load<Model>(@"Models\Sphere");
            aryModels[MODEL_CONE] = Content.Load<Model>(@"Models\Cone");
            aryModels[MODEL_CUBE] = Content.Load<Model>(@"Models\Cube");
            aryModels[MODEL_CYLINDER] = Content.Load<Model>(@"Models\Cylinder");
            aryModels[MODEL_PLANE] = Content.Load<Model>(@"Models\Plane");

            #endregion
            #region Effects

            aryEffects[EFFECT_BASIC] = Content.Load<Effect>(@"Effects\hudBasic");
            aryEffects[EFFECT_TEX_HIGHLIGHT] = Content.Load<Effect>(@"Effects\hudTexHighligh");
            // Seeds the highlight effect's texture window with the starting structTexStart and
            // structTexDimension.
            aryEffects[EFFECT_TEX_HIGHLIGHT].CurrentTechnique = aryEffects[EFFECT_TEX_HIGHLIGHT].Techniques["Basic"];
            aryEffects[EFFECT_TEX_HIGHLIGHT].Parameters["texStart"].SetValue(structTexStart);
            aryEffects[EFFECT_TEX_HIGHLIGHT].Parameters["texDimension"].SetValue(structTexDimension);
            // The sector effect is loaded through mainMenuManager rather than Content and becomes
            // the template for each sector's effect.
            aryEffects[EFFECT_SECTOR_BASIC] = mainMenuManager.Load<Effect>(@"Effects\SectorBasic");
            aryEffects[EFFECT_SECTOR_BASIC].CurrentTechnique = aryEffects[EFFECT_SECTOR_BASIC].Techniques["Basic"];

            #endregion

            LoadMainMenu();

            // Reads the palette texture from aryTextures only after LoadMainMenu has run.
            aryEffects[EFFECT_SECTOR_BASIC].Parameters["baseTexture"].SetValue(aryTextures[MENU_PALETTE_1]);

            mainMap = new MapManager.Map(graphicsManager.GraphicsDevice, Content.ServiceProvider, GRID_MAJOR);
            // Each sector gets its own clone of the template effect, so its parameters can change
            // without affecting the template or other sectors; the returned id becomes
            // currentSector.
            currentSector = mainMap.AddSector(0, aryEffects[EFFECT_SECTOR_BASIC].Clone());
            mainMap.GetSectorEffect(currentSector).Parameters["baseTexture"].SetValue(aryTextures[MENU_PALETTE_1]);

            // The first input snapshots are taken only after all loading is finished.
            baseKey = Keyboard.GetState();
            baseMouse = Mouse.GetState();
        }
        /// <summary>
        /// Saves the device's depth state and restores it before base.Draw. The Simulating state
        /// draws only the map. The Normal state also draws every HUD panel with depth testing off,
        /// plus the structure panel while menuState is Create_Structure. Any other state shows only
        /// the cleared background.
        /// </summary>
        protected override void Draw(GameTime gameTime)
        {
            DepthStencilState oldState = GraphicsDevice.DepthStencilState;

            GraphicsDevice.Clear(new Color(20, 20, 20, 255));
            switch(gameState)
            {
                case GameState.Simulating:
                {
                    mainMap.Draw(GraphicsDevice, viewMat, projMat, camera.Forward, showBounds, showConstruction, showLights, showLocations);
                    GraphicsDevice.DepthStencilState = stateNoDepth;
                    break;
                }
                case GameState.Normal:
                {
                    // Menu graphics are updated first, and the screen is cleared again after that
                    // before the map is drawn.
                    UpdateMenuGraphics();

                    GraphicsDevice.Clear(new Color(20, 20, 20, 255));
                    mainMap.Draw(GraphicsDevice, viewMat, projMat, camera.Forward, showBounds, showConstruction, showLights, showLocations);
                    GraphicsDevice.DepthStencilState = stateNoDepth;

                    hudView.Draw();
                    hudConstruction.Draw();
                    hudTexture.Draw();
                    hudTransform.Draw();
                    hudAnimation.Draw();
                    hudTrigger.Draw();
                    // The map manager panel is drawn after the other base panels, so it ends up on
                    // top of them.
                    hudMapManager.Draw();

                    switch(menuState)
                    {
                        case MenuState.Normal: break;
                        case MenuState.Create_Structure: hudCreateStructure.Draw(); break;
                        case MenuState.TriggerCreate: break;
                    }

                    break;
                }
            }
            // Restoring the saved state keeps the depth-off setting from carrying over into
            // base.Draw or the next frame.
            GraphicsDevice.DepthStencilState = oldState;

            base.Draw(gameTime);
        }
        #endregion
    }
}
