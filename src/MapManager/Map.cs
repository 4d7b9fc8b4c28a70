/*
 * Keeps a map as a list of sectors and gives an editor its tools to build, change, draw and store
 * them. Each Sector keeps all of its geometry in one vertex list and one index list. Every
 * structure owns a contiguous run of vertices and indices in those lists, and the editing methods
 * move, rotate, scale, retexture, copy and delete entities by rewriting those runs in place. Every
 * entity sits in Entities and in one typed list. The outer Map loads sectors from MapData, writes
 * them back with SaveMap or ExportMap, draws sector geometry with helper models, and forwards
 * collision and per-frame updates to each sector. The static GridSize and aryBoundingPlanes are
 * shared by all instances. The Map constructor sets the plane normals, so it must run before
 * Sector.Collision uses them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using System.Windows.Forms;
using MessageBox = System.Windows.Forms.MessageBox;

namespace Natur.MapManager
{
    //==================
    // Structure Element
    //==================
    public class Map
    {
        #region Constant Values and Static Attributes

        const float THRESH_BOUNCE = 0.01f;
        /// <summary>
        /// Lowest intensity that ModifyObject lets a light keep. A change that would bring the
        /// intensity to this value or below sets it to exactly this value.
        /// </summary>
        const float THRESH_INTENSITY = 0.01f;
        /// <summary>
        /// Fraction of the light-to-vertex distance used by BakeLights. A structure hit nearer than
        /// this fraction shades the vertex; a hit farther along does not. For example, with the
        /// vertex 10 units from the light, a hit at 8 passes because 8 &gt; 7.5, so the light still
        /// reaches the vertex.
        /// </summary>
        const float THRESH_OVERLAP = 0.75f;

        /// <summary>
        /// Static, so every Map constructor overwrites it for all maps and sectors. Scaling rejects
        /// sizes below it, and GetDimensionedStructure uses it as the default half-size for
        /// entities that have no dimensions.
        /// </summary>
        public static float GridSize = 0.01f;

        public const int MAX_WALLS = 128;
        const float STEADY_GROUND = 0.5f;

        /// <summary>
        /// Slots in aryModels. MODEL_COUNT sets the array length, so a new model needs a new slot
        /// below the count and a raised count.
        /// </summary>
        const int MODEL_SPHERE = 0;
        const int MODEL_CUBE = 1;
        const int MODEL_CYLINDER = 2;
        const int MODEL_COUNT = 3;

        /// <summary>
        /// Slots in aryEffects. Draw sets view and projection on every slot up to EFFECT_COUNT, so
        /// each slot must be filled by the constructor before Draw runs.
        /// </summary>
        const int EFFECT_LIGHT = 0;
        const int EFFECT_BOUND = 1;
        const int EFFECT_LOCATION = 2;
        const int EFFECT_SPAWN = 3;
        const int EFFECT_RELAY = 4;
        const int EFFECT_COUNT = 5;

        /// <summary>
        /// Indices into aryBoundingPlanes. Collision picks one by the box face the collider lies
        /// beyond; Forward is local -Z and Backward is local +Z, as in XNA.
        /// </summary>
        const int PLANE_FORWARD = 0;
        const int PLANE_BACKWARD = 1;
        const int PLANE_LEFT = 2;
        const int PLANE_RIGHT = 3;
        const int PLANE_UP = 4;
        const int PLANE_DOWN = 5;

        /// <summary>
        /// Shared by every Map and Sector. The constructor sets the six unit normals with D = 1,
        /// and Sector.Collision rewrites all six D values from the box under test before it reads
        /// one.
        /// </summary>
        static Plane[] aryBoundingPlanes = new Plane[6];

        #endregion

        #region Sub-Structure

        /// <summary>
        /// One region of the map. Its shared vertex and index lists plus the typed entity lists are
        /// what every editing method works on, and structures address the shared lists through
        /// StartVertex/VertexCount and StartIndex/IndexCount ranges.
        /// </summary>
        public class Sector
        {
            #region Attributes

            /// <summary>
            /// Single vertex store for every structure in the sector. The constructor hooks
            /// FlagVertices to its FlagEvent, so raised events queue a ModifiedVertices flag for
            /// TakeFlags.
            /// </summary>
            public FlagList<CustomVD> Vertices;
            /// <summary>
            /// Holds absolute vertex positions, not per-structure local ones. The Add methods add
            /// StartVertex to each incoming index, and removing vertices means lowering every later
            /// index.
            /// </summary>
            public List<short> Indices;
            public Effect SectorEffect;
            public Location DrawLocation;

            /// <summary>
            /// Sphere enclosing all Bounds, built by CreateCollisionSphere. It keeps its default
            /// value until a bound is added.
            /// </summary>
            BoundingSphere bound;

            /// <summary>
            /// Carried through unchanged into SaveMap and ExportMap output and read back by
            /// LoadMap.
            /// </summary>
            public int TextureIndex;
            /// <summary>
            /// Pending change flags, drained by TakeFlags. Each raised vertex event adds one more
            /// entry, so one tick can hold repeats.
            /// </summary>
            List<SectorFlag> lstFlags;

            /// <summary>
            /// Update applies Gravity * Down * t² as a force to each dynamic updatable every tick.
            /// For example, 60 at t = 0.016 gives about 0.0154 downward.
            /// </summary>
            public float Gravity = 60;

            /// <summary>
            /// Draw skips the whole sector, including its helper models, while this is false.
            /// </summary>
            public bool IsVisible = true;

            /// <summary>
            /// Master list that IdentifyEntity, SelectObject and BakeLights walk. Each Add method
            /// appends to it as well as to one typed list, and DeleteObject removes from both.
            /// </summary>
            List<MapEntity> lstEntities;

            List<Animation> lstAnimations;
            List<Trigger> lstTriggers;

            // Structures with connected pinned faces
            List<PinnedStructure> lstPinned;

            List<Bound> lstBounds;
            List<InteractiveStructure> lstInteractives;

            List<Light> lstLights;
            List<Location> lstLocations;
            List<Relay> lstRelays;
            List<Spawn> lstSpawns;
            List<StaticStructure> lstStructures;


            // Speed lists that reference updatable, collidable
            // entities already in the entity list
            List<MapEntity> lstCollidables;
            /// <summary>
            /// Entries are added by ActivateObject and removed by DeactivateObject, or by Update
            /// once an entry reports itself inactive.
            /// </summary>
            List<MapEntity> lstUpdatables;

            
            #endregion

            #region Public Get Attributes

            /// <summary>
            /// BoundingSphere is a value type, so callers receive a copy; changing it has no effect
            /// on the sector.
            /// </summary>
            public BoundingSphere Bound
            {
                get { return bound; }
            }

            /// <summary>
            /// This getter and the list getters after it hand out the live lists. Adding through
            /// them skips the typed-list pairing and the speed lists that the Add methods keep.
            /// </summary>
            public List<MapEntity> Entities
            {
                get { return lstEntities; }
            }

            public List<Animation> Animations
            {
                get { return lstAnimations; }
            }

            public List<Trigger> Triggers
            {
                get { return lstTriggers; }
            }

            public List<PinnedStructure> PinnedStructures
            {
                get { return lstPinned; }
            }

            public List<Bound> Bounds
            {
                get { return lstBounds; }
            }

            public List<InteractiveStructure> Interactives
            {
                get { return lstInteractives; }
            }

            public List<Light> Lights
            {
                get { return lstLights; }
            }

            public List<Location> Locations
            {
                get { return lstLocations; }
            }

            public List<Relay> Relays
            {
                get { return lstRelays; }
            }

            public List<Spawn> Spawns
            {
                get { return lstSpawns; }
            }

            public List<StaticStructure> Structures
            {
                get { return lstStructures; }
            }


            #endregion

            #region Constructor

            public Sector(Effect newEffect, int newTextureIndex)
            {
                Vertices = new FlagList<CustomVD>(4800);
                // The two counts here are starting capacities; the lists grow past them. Vertex
                // positions must stay below 32768 because indices are stored as short.
                Indices = new List<short>(7200);

                SectorEffect = newEffect;
                TextureIndex = newTextureIndex;
                // Subscribed before any geometry is added, so later vertex events from loading and
                // editing reach lstFlags.
                Vertices.FlagEvent += new ThrowFlag(FlagVertices);

                // Capacity of two is only a starting size; more flags simply grow the list.
                lstFlags = new List<SectorFlag>(2);

                IsVisible = true;

                lstEntities = new List<MapEntity>(300);

                lstAnimations = new List<Animation>(10);
                lstBounds = new List<Bound>(100);
                lstCollidables = new List<MapEntity>();
                lstInteractives = new List<InteractiveStructure>(50);
                lstLights = new List<Light>(10);
                lstLocations = new List<Location>(10);
                lstPinned = new List<PinnedStructure>(50);
                lstRelays = new List<Relay>();
                lstSpawns = new List<Spawn>(10);
                lstStructures = new List<StaticStructure>(100);
                lstTriggers = new List<Trigger>(1);
                lstUpdatables = new List<MapEntity>();
            }

            #endregion

            #region Private Methods

            /// <summary>
            /// Moves an entity to an absolute pose. For an IObject it records the old pose as
            /// relMat and writes the new position (and forward/up if IOriented). It then carries
            /// the entity's vertices from the old pose to the new one, and finally places each
            /// pinned child by adding its offset from the parent's old position to the new
            /// position, recursing so whole pin trees follow. SetAnimation and SetAnimationState
            /// drive it with states taken from an Animation.
            /// </summary>
            void ApplyState(MapEntity fromSelectable, ObjectState newState)
            {
                Matrix relMat = Matrix.Identity;
                // Target world matrix. The vertices end up expressed relative to this pose.
                Matrix newMat = Matrix.CreateWorld(newState.Position, newState.Forward, newState.Up);
                
                if (fromSelectable is IObject)
                {
                    // An object that is not IOriented keeps the default forward and up here, so
                    // relMat is then a pure translation.
                    ObjectState objState = new ObjectState(
                        ((IObject)fromSelectable).Position,
                        Vector3.Forward,
                        Vector3.Up);
                    ((IObject)fromSelectable).Position = newState.Position;
                    
                    // Orientation is read before being overwritten, so objState keeps the old axes
                    // for relMat.
                    if (fromSelectable is IOriented)
                    {
                        objState.Forward = ((IOriented)fromSelectable).Forward;
                        objState.Up = ((IOriented)fromSelectable).Up;
                        ((IOriented)fromSelectable).Forward = newState.Forward;
                        ((IOriented)fromSelectable).Up = newState.Up;
                    }

                    // Old world matrix. Its inverse is applied to the vertices below to bring them
                    // back to local space.
                    relMat = Matrix.CreateWorld(
                        objState.Position,
                        objState.Forward,
                        objState.Up);
                }

                // Runs after the object fields are updated but uses relMat, so it needs the old
                // pose captured above. If the entity is not IObject, relMat stays identity and the
                // vertices are taken as already local.
                if (fromSelectable is IVertexed)
                {
                    for (int i = ((IVertexed)fromSelectable).StartVertex;
                        i < ((IVertexed)fromSelectable).StartVertex + ((IVertexed)fromSelectable).VertexCount;
                        i++)
                    {
                        CustomVD newVD = Vertices[i];
                        // Invert(old world) takes the vertex to local space, and the new world
                        // places it again. In XNA's row-vector order the left matrix applies
                        // first.
                        newVD.Position = Vector3.Transform(
                            newVD.Position, 
                            Matrix.Invert(relMat) * newMat);
                        // Normals take the same matrix through TransformNormal, which drops the
                        // translation part.
                        newVD.Normal = Vector3.TransformNormal(
                            newVD.Normal, 
                            Matrix.Invert(relMat) * newMat);
                        Vertices[i] = newVD;
                    }
                }

                // Pinned children are placed after the parent's vertices, so a failure partway
                // still leaves the parent fully moved.
                if (fromSelectable is IPin)
                {
                    MapEntity[] aryPinned = ((IPin)fromSelectable).Pinned;
                    Vector3 oldPosition = Vector3.Zero;

                    if (fromSelectable is IObject)
                    {
                        // Translation of relMat is the parent's position before this call; it
                        // stays zero when the parent is not IObject.
                        oldPosition = relMat.Translation;
                    }

                    for (int i = 0; i < aryPinned.Length; i++)
                    {
                        // Each child starts from the parent's new state, so it takes the parent's
                        // forward and up, with only its position adjusted.
                        ObjectState pinnedState = newState;
                        if (aryPinned[i] is IObject)
                        {
                            // Keeps the child's offset from its parent. For example, a parent
                            // moving from (0,0,0) to (5,0,0) with a child at (1,0,0) sends the
                            // child to (6,0,0).
                            pinnedState.Position = newState.Position + (((IObject)aryPinned[i]).Position - oldPosition);
                        }

                        // Recursion sends grandchildren through the same rule, using this child's
                        // old position as their reference.
                        ApplyState(aryPinned[i], pinnedState);

                    }
                }

            }

            /// <summary>
            /// Remaps a structure's texture coordinates from its current atlas rectangle to a new
            /// one, then stores the new rectangle on the structure.
            /// </summary>
            void ModifyTexCoords(PalettedStructure modStruct, 
                Vector2 newTexStart, Vector2 newTexDimension)
            {
                // Walks only this structure's vertex run, so other structures sharing the list
                // keep their coordinates.
                for (int i = modStruct.StartVertex;
                    i < modStruct.StartVertex + modStruct.VertexCount;
                    i++)
                {
                    CustomVD vertData = Vertices[i];
                    Vector2 vTexCoord = vertData.TexCoord;
                    // Normalises into the old rectangle. For example, start 0.5 and size 0.25 turn
                    // u = 0.625 into 0.5. Old TexDimension components must be non-zero for this
                    // division.
                    vTexCoord.X = (vTexCoord.X - modStruct.TexStart.X) / modStruct.TexDimension.X;
                    vTexCoord.Y = (vTexCoord.Y - modStruct.TexStart.Y) / modStruct.TexDimension.Y;
                    // Scales into the new rectangle. Continuing the example, start 0 and size 0.5
                    // turn 0.5 into 0.25.
                    vTexCoord.X = newTexStart.X + (vTexCoord.X * newTexDimension.X);
                    vTexCoord.Y = newTexStart.Y + (vTexCoord.Y * newTexDimension.Y);
                    vertData.TexCoord = vTexCoord;

                    Vertices[i] = vertData;
                }
                // Stored after the loop, because the loop needs the old rectangle; the next call
                // then normalises against these values.
                modStruct.TexStart = newTexStart;
                modStruct.TexDimension = newTexDimension;
            }

            /// <summary>
            /// Cuts a structure's vertex and index runs out of the sector and closes the gap. Every
            /// run after it moves down by the removed counts, and indices that pointed past the cut
            /// drop by VertexCount. Work is done on copies and written back at the end.
            /// </summary>
            void RemoveStructure(PalettedStructure removeStruct)
            {
                int removeIndex = -1;
                // Copies are edited so that Vertices changes only once, in the final
                // Clear/AddRange.
                FlagList<CustomVD> copyVert = new FlagList<CustomVD>(Vertices);
                List<short> copyInd = new List<short>(Indices);
                // Removes VertexCount vertices at StartVertex. For example, removing vertices
                // 10..19 moves vertex 25 to slot 15.
                copyVert.RemoveRange(removeStruct.StartVertex, removeStruct.VertexCount);
                copyInd.RemoveRange(removeStruct.StartIndex, removeStruct.IndexCount);
                // Starts at StartIndex of the shortened copy, which now holds the indices that
                // followed the removed run. It relies on those indices pointing past the removed
                // vertices, which holds because the Add methods append vertices and indices in the
                // same order.
                for (int indIndex = removeStruct.StartIndex; indIndex < copyInd.Count; indIndex++)
                {
                    copyInd[indIndex] -= (short)removeStruct.VertexCount;
                }

                // The removed static structure is found by its StartVertex. Entries after it lose
                // the removed vertex and index counts, and entries before it keep their ranges.
                for (int structIndex = 0; structIndex < Structures.Count; structIndex++)
                {
                    PalettedStructure loopStruct = Structures[structIndex];
                    // Matching on StartVertex instead of reference also finds the entry when the
                    // caller holds the same object through another list.
                    if (loopStruct.StartVertex == removeStruct.StartVertex)
                    {
                        removeIndex = structIndex;
                    }
                    else if (loopStruct.StartVertex > removeStruct.StartVertex)
                    {
                        // Relies on structures later in vertex order also coming later in index
                        // order, which follows from appending both at once.
                        loopStruct.StartVertex -= removeStruct.VertexCount;
                        loopStruct.StartIndex -= removeStruct.IndexCount;
                    }
                }

                // Interactive structures share the same lists, so their ranges move the same way.
                // Strict > leaves the removed one's own range alone.
                for (int intIndex = 0; intIndex < Interactives.Count; intIndex++)
                {
                    if (Interactives[intIndex].StartVertex > removeStruct.StartVertex)
                    {
                        Interactives[intIndex].StartVertex -= removeStruct.VertexCount;
                        Interactives[intIndex].StartIndex -= removeStruct.IndexCount;
                    }
                }

                // Interactives are removed by reference; static structures are removed by the
                // position found above.
                if (removeStruct is InteractiveStructure)
                    Interactives.Remove((InteractiveStructure)removeStruct);
                else
                    Structures.RemoveAt(removeIndex);
                // Refilling the same FlagList keeps the FlagVertices subscription and every
                // outside reference to Vertices pointing at live data.
                Vertices.Clear(); Vertices.AddRange(copyVert);
                // Indices becomes a new list object, so a reference obtained earlier through the
                // field still shows the old indices.
                Indices = copyInd;
            }

            /// <summary>
            /// Rotates an entity about the pivot in transMat, turning its position, axes and
            /// vertices. It recurses into pinned children with the same pivot, so a pin group turns
            /// as one body around the first object's position.
            /// </summary>
            void RotateObject(MapEntity fromSelectable, Matrix rotMat, Matrix transMat)
            {
                // Transform the SelectableObject in place
                if (fromSelectable is IObject)
                {
                    ((IObject)fromSelectable).Position = Vector3.Transform(
                        ((IObject)fromSelectable).Position,
                        Matrix.Invert(transMat) * rotMat * transMat);
                }

                // Transform the SelectableObject's direction vectors
                if (fromSelectable is IOriented)
                {
                    ((IOriented)fromSelectable).Forward = Vector3.TransformNormal(
                        ((IOriented)fromSelectable).Forward,
                        rotMat);
                    ((IOriented)fromSelectable).Up = Vector3.TransformNormal(
                        ((IOriented)fromSelectable).Up,
                        rotMat);
                }

                // Transform and vertices of the SelectableObject
                if (fromSelectable is IVertexed)
                {
                    // Each vertex goes through Invert(transMat) * rotMat * transMat: it is moved
                    // to the pivot, rotated, and moved back. For example, with pivot (2,0,0),
                    // point (3,0,0) and a 90° Y rotation, the point goes to (2,0,-1).
                    for (int i = ((IVertexed)fromSelectable).StartVertex;
                        i < ((IVertexed)fromSelectable).StartVertex + ((IVertexed)fromSelectable).VertexCount;
                        i++)
                    {
                        CustomVD newVD = Vertices[i];
                        newVD.Position = Vector3.Transform(
                            newVD.Position,
                            Matrix.Invert(transMat) * rotMat * transMat);
                        // Normals take only rotMat, since a pivot translation does not change a
                        // direction.
                        newVD.Normal = Vector3.TransformNormal(
                            newVD.Normal,
                            rotMat);
                        Vertices[i] = newVD;
                    }
                }

                // A pinned child's position is turned by the same pivoted matrix, so it orbits the
                // parent's position, while the root's own position maps to itself.
                if (fromSelectable is IPin)
                {
                    MapEntity[] aryPinned = ((IPin)fromSelectable).Pinned;

                    for (int i = 0; i < aryPinned.Length; i++)
                    {
                        // transMat is passed down unchanged; children do not rotate about their
                        // own centres.
                        RotateObject(aryPinned[i], rotMat, transMat);
                    }
                }
            }

            #endregion

            #region Internal Methods

            /// <summary>
            /// Activates entities and registers them in the speed lists Update and Collision use.
            /// Only entities that are inactive IActivatables are touched, so calling it twice does
            /// not add duplicate entries.
            /// </summary>
            public void ActivateObject(params MapEntity[] fromSelected)
            {
                for (int i = 0; i < fromSelected.Length; i++)
                {
                    // Checking IsActive first keeps lstCollidables and lstUpdatables free of
                    // repeats.
                    if (fromSelected[i] is IActivatable
                        && !((IActivatable)fromSelected[i]).IsActive)
                    {
                        ((IActivatable)fromSelected[i]).Activate();

                        // One entity may join both lists when it is both collidable and updatable.
                        if (fromSelected[i] is ICollidable)
                        {
                            lstCollidables.Add(fromSelected[i]);
                        }

                        if (fromSelected[i] is IUpdatable)
                        {
                            lstUpdatables.Add(fromSelected[i]);
                        }
                    }
                }
            }

            /// <summary>
            /// Creates an empty animation owned by this sector. It starts deactivated, so it is not
            /// updated until passed to ActivateObject.
            /// </summary>
            public MapEntity AddAnimation()
            {
                // FlagAnimation is the handler the animation receives; the other constructor
                // argument is passed as it stands.
                Animation newAnimation = new Animation(5, FlagAnimation);
                newAnimation.Deactivate();

                Animations.Add(newAnimation);
                Entities.Add(newAnimation);

                // Returns the entry just appended, which is newAnimation itself.
                return Animations[Animations.Count - 1];
            }

            /// <summary>
            /// Adds a spherical bound and rebuilds the sector's enclosing sphere, so each add costs
            /// a pass over all bounds.
            /// </summary>
            public MapEntity AddBound(Vector3 newPos, float newRadius)
            {
                BoundSphere newBound = new BoundSphere(newPos, newRadius);
                Bounds.Add(newBound);
                Entities.Add(newBound);
                // Must run after the bound is in Bounds, because CreateCollisionSphere reads only
                // that list.
                CreateCollisionSphere();
                return newBound;
            }

            /// <summary>
            /// Box variant of AddBound. Arguments are position, forward, up and the three
            /// half-sizes, and the enclosing sphere is rebuilt as above.
            /// </summary>
            public MapEntity AddBound(Vector3 newPos, Vector3 newForward, Vector3 newUp, float newW, float newH, float newD)
            {
                BoundBox newBound = new BoundBox(newPos, newForward, newUp, newW, newH, newD);
                Entities.Add(newBound);
                Bounds.Add(newBound);
                CreateCollisionSphere();
                return newBound;
            }

            /// <summary>
            /// Adds a trigger that carries a command number. Unlike AddProximityTrigger and
            /// AddTimedTrigger, this method does not call Deactivate.
            /// </summary>
            public MapEntity AddCommandTrigger(MapEntity newTarget, int newCommand, int newOccurrences)
            {
                CommandTrigger newTrigger = new CommandTrigger(newTarget, newCommand, newOccurrences);
                Triggers.Add(newTrigger);
                Entities.Add(newTrigger);
                return newTrigger;
            }

            /// <summary>
            /// Appends geometry for an interactive structure after all existing vertices and
            /// indices and records its ranges. aryInds holds 0-based positions into aryVerts, and
            /// they are stored shifted by the new StartVertex.
            /// </summary>
            public MapEntity AddInteractiveStructure(CustomVD[] aryVerts,
                               short[] aryInds,
                               Vector3 newPosition,
                               Vector3 newForward,
                               Vector3 newUp,
                               Vector2 newTexStart,
                               Vector2 newTexDimension,
                               float newWRadius,
                               float newHRadius,
                               float newDRadius,
                               BoundType newBoundType)
            {
                // StartVertex and StartIndex are the current list lengths, taken before anything
                // is appended, so the new ranges begin exactly where the appended data lands.
                InteractiveStructure newStruct = new InteractiveStructure(
                    newPosition, newForward, newUp,
                    newWRadius, newHRadius, newDRadius,
                    Vertices.Count, aryVerts.Length,
                    Indices.Count, aryInds.Length,
                    newTexStart, newTexDimension,
                    newBoundType);

                for (int i = 0; i < aryVerts.Length; i++)
                {
                    Vertices.Add(aryVerts[i]);
                }

                for (int i = 0; i < aryInds.Length; i++)
                {
                    // Converts local to absolute indices. With 100 vertices already present, local
                    // index 2 is stored as 102. The short cast holds only while the sum stays
                    // below 32768.
                    Indices.Add((short)(newStruct.StartVertex + aryInds[i]));
                }

                Entities.Add(newStruct);
                Interactives.Add(newStruct);

                return newStruct;
            }

            /// <summary>
            /// Static counterpart of AddInteractiveStructure: same appending and index shift, but
            /// the entry goes to Structures instead of Interactives.
            /// </summary>
            public MapEntity AddStructure(CustomVD[] aryVerts,
                               short[] aryInds,
                               Vector3 newPosition,
                               Vector3 newForward,
                               Vector3 newUp,
                               Vector2 newTexStart,
                               Vector2 newTexDimension,
                               float newWRadius,
                               float newHRadius,
                               float newDRadius)
            {
                // Ranges are fixed from the counts before the loops below, so the order of these
                // statements matters.
                StaticStructure newStruct = new StaticStructure(
                    newPosition, newForward, newUp,
                    newWRadius, newHRadius, newDRadius,
                    Vertices.Count, aryVerts.Length,
                    Indices.Count, aryInds.Length,
                    newTexStart, newTexDimension);
                
                for(int i = 0; i < aryVerts.Length; i++)
                {
                    Vertices.Add(aryVerts[i]);
                }

                for (int i = 0; i < aryInds.Length; i++)
                {
                    // Same local-to-absolute shift as in AddInteractiveStructure.
                    Indices.Add((short)(newStruct.StartVertex + aryInds[i]));
                }

                Entities.Add(newStruct);
                Structures.Add(newStruct);

                return newStruct;
            }

            /// <summary>
            /// Adds a light to Entities and Lights. Vertex colours change only when BakeLights
            /// runs.
            /// </summary>
            public MapEntity AddLight(Vector3 newPosition, Vector3 newForward, Vector3 newUp, Color newColor, float newIntesity, float newRange)
            {
                Light newLight = new Light(newPosition, newForward, newUp, newColor, newIntesity, newRange);
                Entities.Add(newLight);
                Lights.Add(newLight);
                return newLight;
            }

            /// <summary>
            /// Spherical location. LoadMap also takes this path when a saved location has zero
            /// height and depth.
            /// </summary>
            public MapEntity AddLocation(Vector3 newPos, float newRadius)
            {
                LocationSphere newLocation = new LocationSphere(newPos, newRadius);
                Entities.Add(newLocation);
                Locations.Add(newLocation);
                return newLocation;
            }

            /// <summary>
            /// Box location with an orientation and three half-sizes.
            /// </summary>
            public MapEntity AddLocation(Vector3 newPos, Vector3 newForward, Vector3 newUp, float newW, float newH, float newD)
            {
                LocationBox newLocation = new LocationBox(newPos, newForward, newUp, newW, newH, newD);
                Entities.Add(newLocation);
                Locations.Add(newLocation);
                return newLocation;
            }

            /// <summary>
            /// Adds copies of the passed objects to the maps
            /// </summary>
            /// <param name="fromSelected">The list of objects you wish to copy into the map.</param>
            public MapEntity[] AddObject(params MapEntity[] fromSelected)
            {
                // The result holds one copy per copied input, in input order. Inputs of types not
                // handled below add nothing, so the result can be shorter than the input and
                // positions then no longer line up.
                List<MapEntity> lstSelected = new List<MapEntity>(fromSelected.Length);

                for (int i = 0; i < fromSelected.Length; i++)
                {
                    // Each case reads the source's fields and calls the matching Add method, so
                    // copies get their own entity and typed-list entries.
                    switch (fromSelected[i].Type)
                    {
                        case ObjectType.Bound:
                            // A Bound that is not a BoundBox is taken to be a BoundSphere.
                            BoundBox tempBoundB = fromSelected[i] as BoundBox;
                            if (tempBoundB != null)
                            {
                                lstSelected.Add(AddBound(
                                    tempBoundB.Position,
                                    tempBoundB.Forward,
                                    tempBoundB.Up,
                                    tempBoundB.WRadius,
                                    tempBoundB.HRadius,
                                    tempBoundB.DRadius));
                            }
                            else
                            {
                                BoundSphere tempBoundS = fromSelected[i] as BoundSphere;
                                lstSelected.Add(AddBound(
                                    tempBoundS.Position,
                                    tempBoundS.Radius));
                            }
                            break;
                        case ObjectType.Light:
                            Light tempLight = fromSelected[i] as Light;
                            lstSelected.Add(AddLight(
                                tempLight.Position,
                                tempLight.Forward,
                                tempLight.Up,
                                tempLight.Color,
                                tempLight.Intensity,
                                tempLight.Range));
                            break;
                        case ObjectType.Location:
                            LocationBox tempLocationB = fromSelected[i] as LocationBox;
                            if (tempLocationB != null)
                            {
                                lstSelected.Add(AddLocation(
                                    tempLocationB.Position,
                                    tempLocationB.Forward,
                                    tempLocationB.Up,
                                    tempLocationB.WRadius,
                                    tempLocationB.HRadius,
                                    tempLocationB.DRadius));
                            }
                            else
                            {
                                LocationSphere tempLocationS = fromSelected[i] as LocationSphere;
                                lstSelected.Add(AddLocation(
                                    tempLocationS.Position,
                                    tempLocationS.Radius));
                            }
                            break;
                        case ObjectType.Pinned:
                            PinnedStructure tempPinned = fromSelected[i] as PinnedStructure;
                            // Children are copied first, one by one, so the new pin can group the
                            // copies instead of the originals.
                            List<MapEntity> lstPinnedCopies = new List<MapEntity>(tempPinned.Pinned.Length);

                            for (int j = 0; j < tempPinned.Pinned.Length; j++)
                            {
                                // Each recursive call copies a single entity; [0] picks its copy.
                                lstPinnedCopies.Add(AddObject(tempPinned.Pinned[j])[0]);
                            }

                            // PinObjects averages the copies' poses, so the new pin's pose is
                            // recomputed instead of copied.
                            lstSelected.Add(PinObjects(lstPinnedCopies.ToArray()));
                            break;
                        case ObjectType.Relay:
                            Relay tempRelay = fromSelected[i] as Relay;
                            lstSelected.Add(AddRelay(
                                tempRelay.Position));
                            break;
                        case ObjectType.Spawn:
                            Spawn tempSpawn = fromSelected[i] as Spawn;
                            lstSelected.Add(AddSpawn(
                                tempSpawn.Position,
                                tempSpawn.SpawnID,
                                tempSpawn.Count,
                                tempSpawn.Delay));
                            break;
                        // Copies a structure's geometry out of the shared lists and appends it
                        // again as a new static structure.
                        case ObjectType.Structure:
                            PalettedStructure tempStructure = fromSelected[i] as PalettedStructure;

                            // Make copies
                            CustomVD[] aryVertices = new CustomVD[tempStructure.VertexCount];
                            short[] aryIndices = new short[tempStructure.IndexCount];
                            // Copies exactly this structure's runs from the shared lists into
                            // fresh arrays.
                            Vertices.CopyTo(tempStructure.StartVertex, aryVertices, 0, aryVertices.Length);
                            Indices.CopyTo(tempStructure.StartIndex, aryIndices, 0, aryIndices.Length);

                            // Compensate for subtraction of vertex offset from index values
                            for (int j = 0; j < aryIndices.Length; j++)
                            {
                                // Turns absolute indices back into local ones, because
                                // AddStructure adds the new StartVertex. For example, StartVertex
                                // 40 and stored 43 give 3, which lands as 123 if the copy starts
                                // at 120.
                                aryIndices[j] -= (short)tempStructure.StartVertex;
                            }

                            // Add to sector
                            lstSelected.Add(AddStructure(aryVertices,
                                aryIndices,
                                tempStructure.Position,
                                tempStructure.Forward,
                                tempStructure.Up,
                                tempStructure.TexStart,
                                tempStructure.TexDimension,
                                tempStructure.WRadius,
                                tempStructure.HRadius,
                                tempStructure.DRadius));

                            break;
                    }

                }

                // Copies appear in the same order as the handled inputs.
                return lstSelected.ToArray();
            }

            /// <summary>
            /// The trigger is tied to a Location and starts deactivated, so it is not in the speed
            /// lists until activated.
            /// </summary>
            public MapEntity AddProximityTrigger(MapEntity newTarget, Location newLocation, int newOccurrences)
            {
                ProximityTrigger newTrigger = new ProximityTrigger(newTarget, newLocation, newOccurrences);
                newTrigger.Deactivate();
                Triggers.Add(newTrigger);
                Entities.Add(newTrigger);

                return newTrigger;
            }

            /// <summary>
            /// this.lstRelays is the same list the Relays property returns.
            /// </summary>
            public MapEntity AddRelay(Vector3 newPos)
            {
                Relay newRelay = new Relay(newPos);
                Entities.Add(newRelay);
                this.lstRelays.Add(newRelay);
                return newRelay;
            }

            /// <summary>
            /// Stores a spawn point with its spawn number, count and delay as given.
            /// </summary>
            public MapEntity AddSpawn(Vector3 newPos, int newSpawnID, int newCount, float newDelay)
            {
                Spawn newSpawn = new Spawn(newPos, newSpawnID, newCount, newDelay);
                Entities.Add(newSpawn);
                this.Spawns.Add(newSpawn);
                return newSpawn;
            }

            /// <summary>
            /// Timed variant; it also starts deactivated.
            /// </summary>
            public MapEntity AddTimedTrigger(MapEntity newTarget, float newDelay, int newOccurrences)
            {
                TimedTrigger newTrigger = new TimedTrigger(newTarget, newDelay, newOccurrences);
                newTrigger.Deactivate();
                Triggers.Add(newTrigger);
                Entities.Add(newTrigger);

                return newTrigger;
            }

            /// <summary>
            /// Resets the color of all vertices based on current lights.
            /// </summary>
            public void BakeLights()
            {
                // Recomputes vertex light colours from the lights. Each vertex starts at this
                // ambient colour, so repeated bakes do not stack. Every light then pulls the
                // colour toward white by an inverse-square amount, unless a nearer static
                // structure blocks the ray.
                Color colAmbient = new Color(30, 30, 30);

                // Only IVertexed entities own vertices. Interactive structures are included here;
                // pins and lights are not.
                for (int i = 0; i < Entities.Count; i++)
                {
                    if (Entities[i] is IVertexed)
                    {
                        for (int j = ((IVertexed)Entities[i]).StartVertex;
                            j < ((IVertexed)Entities[i]).StartVertex + ((IVertexed)Entities[i]).VertexCount;
                            j++)
                        {
                            CustomVD vertData = Vertices[j];
                            // Resetting before the light loop makes the result depend only on the
                            // current lights.
                            vertData.LightColor = colAmbient;

                            // Lights are applied in list order, each blending from the colour left
                            // by the previous one.
                            for (int k = 0; k < Lights.Count; k++)
                            {
                                // Direction from the light to the vertex, used as the shadow ray.
                                Vector3 vLightDir = Vector3.Normalize(vertData.Position - Lights[k].Position);
                                float distFromLight = Vector3.Distance(vertData.Position, Lights[k].Position);
                                // Inverse-square falloff. For example, intensity 50 at distance 10
                                // gives 0.5, which blends halfway toward white.
                                float lightIntensity = Lights[k].Intensity / (distFromLight * distFromLight);

                                Ray lightRay = new Ray(Lights[k].Position, vLightDir);

                                MapEntity collisionEntity = null;
                                // Tests only the boxes of static structures, not triangles or
                                // interactives. It returns the nearest hit distance with its
                                // entity, or -1 and null.
                                float distToObject = IntersectsStructure(lightRay, out collisionEntity);

                                // Lit when nothing was hit, when the hit box belongs to this
                                // vertex's own entity, or when the hit lies past 75% of the way to
                                // the vertex.
                                if (collisionEntity == null || Entities[i] == collisionEntity ||
                                    distToObject > distFromLight * THRESH_OVERLAP)
                                {
                                    Color lightResult = vertData.LightColor;

                                    // Two lights of amount 0.5 take ambient halfway to white and
                                    // then three quarters of the way.
                                    lightResult = Color.Lerp(lightResult, Color.White, lightIntensity);

                                    vertData.LightColor = lightResult;
                                }
                            }

                            // The changed vertex is written back to its slot after all lights are
                            // applied.
                            Vertices[j] = vertData;
                        }
                    }
                }
            }

            /// <summary>
            /// Checks for collisions in the structure with bounding boxes. Reacts within the same sector
            /// and signals a reaction outside the sector it the reaction level is too high.
            /// </summary>
            /// <param name="searchSphere">The collider. Usually an arbitrary choice for debug purposes.</param>
            /// <param name="sphereVelocity">The collider's velocity.</param>
            /// <param name="sphereFriction">The collider's friction with surface.</param>
            /// <param name="accessToTiggers">Do these collisions have access to Triggers.</param>
            public CollisionData Collision(BoundingSphere searchSphere, Vector3 sphereVelocity, float sphereFriction, bool accessToTiggers, MapEntity referenceEntity)
            {
                // Tests a sphere against the sector's box bounds and returns one contact per box
                // face it is found beyond, with depth, elasticity and friction. With trigger
                // access it also updates every location's IsInside. isColliding is set on any box
                // overlap, even when no face is chosen.
                bool isColliding = false;
                // These four lists run in parallel: entry k of each describes the same contact.
                List<Vector3> colDir = new List<Vector3>(3);
                List<float?> colRayDist = new List<float?>(3);
                List<float> colElas = new List<float>(3);
                List<float> colFric = new List<float>(3);

                // A zero velocity normalises to NaN components; that only affects the ray
                // direction, which the depth at 844 does not use.
                Vector3 veloDirection = Vector3.Normalize(sphereVelocity);

                // First Find bounding boxes, handle collision
                for (int i = 0; i < Bounds.Count; i++)
                {
                    // Skipping referenceEntity keeps a collider from hitting its own bound.
                    if (Bounds[i] != referenceEntity)
                    {
                        Vector3 vClosestFacet = Vector3.Zero;
                        float? distFromVolume = 0;

                        // Use overlap method
                        BoundBox compareBox = Bounds[i] as BoundBox;
                        // Only BoundBox entries are tested here; sphere bounds in Bounds are
                        // passed over.
                        if (compareBox != null)
                        {
                            // Box world frame from its pose; its inverse brings the collider into
                            // the box's axis-aligned local space.
                            Matrix mat = Matrix.CreateWorld(compareBox.Position, compareBox.Forward, compareBox.Up);
                            // The overlap test at 778 is done in this local frame.
                            Vector3 localPos = Vector3.Transform(searchSphere.Center, Matrix.Invert(mat));
                            Vector3 localVec = Vector3.TransformNormal(veloDirection, Matrix.Invert(mat));
                            BoundingSphere transSearch = new BoundingSphere(localPos, searchSphere.Radius);

                            // The check casts CollisionBound to BoundingBox and compares it with
                            // the collider moved into the box's local frame.
                            if (transSearch.Intersects((BoundingBox)compareBox.CollisionBound))
                            {
                                isColliding = true;

                                // Stays -1 when no face qualifies, and then no contact is recorded
                                // for this box.
                                int planeIndex = -1;
                                // Since localPos - r * (-n) equals localPos + r * n, where n
                                // points from the box centre to the sphere centre, this is the
                                // sphere's surface point farthest from the box centre.
                                Vector3 relativePos = localPos - searchSphere.Radius * -Vector3.Normalize(localPos);
                                // Dividing by the half-sizes makes a value above 1 mean the point
                                // lies beyond that face. For example, half-sizes (2,1,2), centre
                                // (2.5,0,0) and radius 1 give (1.75,0,0), which selects the right
                                // face.
                                relativePos.X /= compareBox.WRadius;
                                relativePos.Y /= compareBox.HRadius;
                                relativePos.Z /= compareBox.DRadius;

                                // The face is chosen by the axis whose normalised value is largest
                                // in magnitude and over 1. Equal magnitudes on two axes pick no
                                // face, and a centre exactly at the box origin gives NaN, which
                                // fails every comparison.
                                if (Math.Abs(relativePos.X) > 1.0f && Math.Abs(relativePos.X) > Math.Abs(relativePos.Y) &&
                                    Math.Abs(relativePos.X) > Math.Abs(relativePos.Z))
                                {
                                    // The sign of the dominant component picks which of the two
                                    // opposite faces is hit.
                                    if (relativePos.X > 0)
                                    {
                                        vClosestFacet = compareBox.Right;
                                        planeIndex = PLANE_RIGHT;
                                    }
                                    else if (relativePos.X < 0)
                                    {
                                        vClosestFacet = compareBox.Left;
                                        planeIndex = PLANE_LEFT;
                                    }
                                }
                                else if (Math.Abs(relativePos.Y) > 1.0f && Math.Abs(relativePos.Y) > Math.Abs(relativePos.X) &&
                                    Math.Abs(relativePos.Y) > Math.Abs(relativePos.Z))
                                {
                                    // Negative local Y is below the box, so Down is recorded.
                                    if (relativePos.Y < 0)
                                    {
                                        vClosestFacet = compareBox.Down;
                                        planeIndex = PLANE_DOWN;
                                    }
                                    else if (relativePos.Y > 0)
                                    {
                                        vClosestFacet = compareBox.Up;
                                        planeIndex = PLANE_UP;
                                    }
                                }
                                else if (Math.Abs(relativePos.Z) > 1.0f && Math.Abs(relativePos.Z) > Math.Abs(relativePos.X) &&
                                    Math.Abs(relativePos.Z) > Math.Abs(relativePos.Y))
                                {
                                    // In XNA, forward is -Z, so positive local Z is the backward
                                    // face and negative local Z the forward face.
                                    if (relativePos.Z > 0)
                                    {
                                        vClosestFacet = compareBox.Backward;
                                        planeIndex = PLANE_BACKWARD;
                                    }
                                    else if (relativePos.Z < 0)
                                    {
                                        vClosestFacet = compareBox.Forward;
                                        planeIndex = PLANE_FORWARD;
                                    }
                                }

                                // Reset planes after use only if collision changes
                                if (planeIndex != -1)
                                {
                                    isColliding = true;
                                    // Setting D to the negative half-size puts each plane n·p + D
                                    // = 0 on its face. All six are reset here for the current box
                                    // before plane planeIndex is read.
                                    aryBoundingPlanes[PLANE_UP].D = -compareBox.HRadius;
                                    aryBoundingPlanes[PLANE_DOWN].D = -compareBox.HRadius;
                                    aryBoundingPlanes[PLANE_LEFT].D = -compareBox.WRadius;
                                    aryBoundingPlanes[PLANE_RIGHT].D = -compareBox.WRadius;
                                    aryBoundingPlanes[PLANE_FORWARD].D = -compareBox.DRadius;
                                    aryBoundingPlanes[PLANE_BACKWARD].D = -compareBox.DRadius;

                                    // Ray starts at the sphere point deepest through the chosen
                                    // face and points against the motion; only its Position is
                                    // used below.
                                    Ray collisionRay = new Ray(transSearch.Center + transSearch.Radius * -aryBoundingPlanes[planeIndex].Normal,
                                        -localVec);
                                    // Equals half-size minus n·p, the depth of that point inside
                                    // the face. For example, half-width 2, centre x 2.5 and radius
                                    // 1 give point x 1.5 and depth 0.5.
                                    distFromVolume = -Vector3.Dot(
                                        Vector3.Normalize(aryBoundingPlanes[planeIndex].Normal), collisionRay.Position)
                                        - aryBoundingPlanes[planeIndex].D;
                                    if (distFromVolume != null)
                                    {
                                        // Appends the face direction, depth, elasticity and
                                        // friction at one shared index.
                                        colDir.Add(vClosestFacet);
                                        colRayDist.Add(distFromVolume);
                                        colElas.Add(compareBox.Elasticity);
                                        colFric.Add(compareBox.Friction);
                                    }
                                }
                            }
                        }
                    }
                }

                // With trigger access, every location's IsInside is overwritten on each call, so
                // it reflects only the latest collider tested.
                if (accessToTiggers)
                {
                    for (int i = 0; i < Locations.Count; i++)
                    {
                        LocationBox lBox = Locations[i] as LocationBox;
                        if (lBox != null)
                        {
                            // Box locations are tested in their own frame, like box bounds.
                            Matrix mat = lBox.World;
                            BoundingSphere transSearch = new BoundingSphere(
                                Vector3.Transform(searchSphere.Center, Matrix.Invert(mat)),
                                searchSphere.Radius);
                            if (((BoundingBox)Locations[i].Bounds).Intersects(transSearch))
                            {
                                Locations[i].IsInside = true;
                            }
                            else
                            {
                                Locations[i].IsInside = false;
                            }
                        }
                        else
                        {
                            LocationSphere lSphere = Locations[i] as LocationSphere;
                            if (lSphere != null)
                            {
                                // Sphere locations are compared in world space without a
                                // transform.
                                if (((BoundingSphere)Locations[i].Bounds).Intersects(searchSphere))
                                {
                                    Locations[i].IsInside = true;
                                }
                                else
                                {
                                    Locations[i].IsInside = false;
                                }
                            }
                        }
                    }
                }

                // Arrays are built from the lists, so their order matches the order of the bounds
                // that produced contacts.
                return new CollisionData(isColliding,
                    colDir.ToArray(),
                    colRayDist.ToArray(),
                    colElas.ToArray(),
                    colFric.ToArray());
            }

            /// <summary>
            /// Rebuilds the sector's enclosing sphere by merging one sphere per bound. A box
            /// contributes a sphere at its position with radius Max.Length(); for example, a Max of
            /// (3,4,0) gives 5. With no bounds the previous sphere is kept.
            /// </summary>
            public void CreateCollisionSphere()
            {
                if (Bounds.Count > 0)
                {
                    // The first bound seeds the sphere, so later bounds can merge into a real
                    // volume rather than the default one.
                    BoundBox checkBox = (Bounds[0] as BoundBox);
                    if (checkBox != null)
                    {
                        bound = new BoundingSphere(checkBox.Position, checkBox.Max.Length());
                    }
                    else
                    {
                        BoundSphere checkSphere = (Bounds[0] as BoundSphere);
                        if (checkSphere != null)
                        {
                            bound = (BoundingSphere)checkSphere.CollisionBound;
                        }
                    }

                    // Starts at 1 because entry 0 seeded the sphere above.
                    for (int i = 1; i < Bounds.Count; i++)
                    {
                        checkBox = (Bounds[i] as BoundBox);
                        if (checkBox != null)
                        {
                            // The merged sphere encloses both inputs, so the result grows
                            // monotonically through the loop.
                            bound = BoundingSphere.CreateMerged(
                                bound,
                                new BoundingSphere(checkBox.Position, checkBox.Max.Length()));
                        }
                        else
                        {
                            BoundSphere checkSphere = (Bounds[i] as BoundSphere);
                            if (checkSphere != null)
                            {
                                bound = BoundingSphere.CreateMerged(
                                    bound,
                                    (BoundingSphere)checkSphere.CollisionBound);
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Reverse of ActivateObject. Only active IActivatables are touched, and each is
            /// removed from the speed lists it qualifies for.
            /// </summary>
            public void DeactivateObject(params MapEntity[] fromSelected)
            {
                for (int i = 0; i < fromSelected.Length; i++)
                {
                    // Inactive entries are skipped, so repeated calls are harmless to the speed
                    // lists.
                    if (fromSelected[i] is IActivatable
                        && ((IActivatable)fromSelected[i]).IsActive)
                    {
                        ((IActivatable)fromSelected[i]).Deactivate();

                        if (fromSelected[i] is ICollidable)
                        {
                            lstCollidables.Remove(fromSelected[i]);
                        }

                        if (fromSelected[i] is IUpdatable)
                        {
                            lstUpdatables.Remove(fromSelected[i]);
                        }
                    }
                }
            }

            /// <summary>
            /// Fully deletes entities. It unpins each one from its parent, removes it from
            /// animations, drops it from its typed list (deleting a pin's children and compacting a
            /// structure's geometry), deactivates it, and finally removes it from Entities.
            /// </summary>
            public void DeleteObject(params MapEntity[] fromSelected)
            {
                for (int i = 0; i < fromSelected.Length; i++)
                {
                    // Detaching first means the parent pin no longer lists the entity before it is
                    // removed.
                    if (fromSelected[i] is IPinnable)
                    {
                        if (((IPinnable)fromSelected[i]).IsPinned)
                        {
                            ((IPinnable)fromSelected[i]).IsPinned = false;
                            ((IPin)((IPinnable)fromSelected[i]).Pin).RemovePinned(fromSelected[i]);
                        }
                    }

                    // Every animation is asked to drop the entity, since the entity does not
                    // record which animation holds it.
                    if (fromSelected[i] is IAnimatable)
                    {
                        if (((IAnimatable)fromSelected[i]).IsAnimated)
                        {
                            for (int j = 0; j < Animations.Count; j++)
                            {
                                Animations[j].RemoveObject(fromSelected[i]);
                            }
                        }
                    }

                    switch (fromSelected[i].Type)
                    {
                        case ObjectType.Animation:
                            Animation tempAnimation = fromSelected[i] as Animation;
                            // Objects are released from the animation before it leaves the list.
                            tempAnimation.ClearObjects();
                            this.Animations.Remove(tempAnimation);
                            break;
                        case ObjectType.Bound:
                            this.Bounds.Remove(fromSelected[i] as Bound);
                            break;
                        case ObjectType.Light:
                            this.Lights.Remove(fromSelected[i] as Light);
                            break;
                        case ObjectType.Location:
                            this.Locations.Remove(fromSelected[i] as Location);
                            break;
                        case ObjectType.Pinned:
                            // IsPinned is cleared before each recursive call, so the child does
                            // not try to remove itself from this pin through RemovePinned.
                            for (int j = 0; j < ((IPin)fromSelected[i]).Pinned.Length; j++)
                            {
                                ((IPinnable)((IPin)fromSelected[i]).Pinned[j]).IsPinned = false;
                                DeleteObject(((IPin)fromSelected[i]).Pinned[j]);
                            }
                            // The pin itself leaves lstPinned after its children are gone.
                            lstPinned.Remove(fromSelected[i] as PinnedStructure);
                            break;
                        case ObjectType.Relay:
                            this.lstRelays.Remove(fromSelected[i] as Relay);
                            break;
                        case ObjectType.Spawn:
                            this.Spawns.Remove(fromSelected[i] as Spawn);
                            break;
                        case ObjectType.Structure:
                            // After this call every later structure's StartVertex and StartIndex
                            // are smaller, so cached ranges become stale.
                            RemoveStructure(fromSelected[i] as PalettedStructure);
                            break;
                        case ObjectType.Trigger:
                            this.Triggers.Remove(fromSelected[i] as Trigger);
                            break;
                    }

                    // Deactivation keeps the speed lists from holding a deleted entity.
                    if (fromSelected[i] is IActivatable
                    && ((IActivatable)fromSelected[i]).IsActive)
                    {
                        DeactivateObject(fromSelected[i]);
                    }

                    // Entities removal comes last, after all typed bookkeeping.
                    Entities.Remove(fromSelected[i]);
                }
            }

            /// <summary>
            /// Callback given to each Animation made by AddAnimation and LoadMap.
            /// </summary>
            public void FlagAnimation(object sender, FlagArg flagArg)
            {

            }

            void FlagVertices(object sender, FlagArg flagArg)
            {
                // Each event adds a new entry, so TakeFlags can return ModifiedVertices more than
                // once.
                lstFlags.Add(SectorFlag.ModifiedVertices);
            }

            /// <summary>
            /// Linear search by ID that returns the first match, or null when no entity has it.
            /// LoadMap relies on it to rebuild links between entities from saved IDs.
            /// </summary>
            public MapEntity IdentifyEntity(int searchID)
            {
                MapEntity foundEntity = null;
                for (int i = 0; i < Entities.Count; i++)
                {
                    if (Entities[i].ID == searchID)
                    {
                        foundEntity = Entities[i];
                        break;
                    }
                }
                return foundEntity;
            }

            /// <summary>
            /// Overlap test between two selectable objects. The first object's shape is a box from
            /// -Max to Max in its own frame, or a world-space sphere. The second object is moved
            /// into the first's frame when the first is a box.
            /// </summary>
            public bool Intersects(SelectableObject firstObject, SelectableObject secondObject)
            {
                bool isIntersecting = false;

                if (firstObject is IDimensioned)
                {
                    // Box built symmetrically around the local origin from Max.
                    BoundingBox fBox = new BoundingBox(-((IDimensioned)firstObject).Max, ((IDimensioned)firstObject).Max);
                    Matrix fworld = Matrix.Identity;
                    if (firstObject is IOriented)
                    {
                        fworld = ((IOriented)firstObject).World;
                    }
                    if (secondObject is IDimensioned)
                    {
                        BoundingBox sBox = new BoundingBox(-((IDimensioned)secondObject).Max, ((IDimensioned)secondObject).Max);
                        Matrix sWorld = Matrix.Identity;
                        if (secondObject is IOriented)
                        {
                            sWorld = ((IOriented)secondObject).World;
                        }
                    }
                    else if (secondObject is IRadial)
                    {
                        // The second sphere's centre goes into the first box's local frame, so the
                        // local box can be used directly.
                        BoundingSphere secondSphere = new BoundingSphere(
                            Vector3.Transform(secondObject.Position, Matrix.Invert(fworld)),
                            ((IRadial)secondObject).Radius);

                        if (secondSphere.Intersects(fBox))
                        {
                            isIntersecting = true;
                        }
                    }
                }
                else if (firstObject is IRadial)
                {
                    // A radial first object is tested in world space unless the second is a box.
                    BoundingSphere firstSphere = new BoundingSphere(firstObject.Position, ((IRadial)firstObject).Radius);
                    if (secondObject is IDimensioned)
                    {
                        BoundingBox sBox = new BoundingBox(-((IDimensioned)secondObject).Max, ((IDimensioned)secondObject).Max);
                        Matrix sWorld = Matrix.Identity;
                        if (secondObject is IOriented)
                        {
                            sWorld = ((IOriented)secondObject).World;
                        }

                        // The sphere is moved into the second box's frame before the test.
                        firstSphere.Center = Vector3.Transform(firstSphere.Center, Matrix.Invert(sWorld));
                        if (sBox.Intersects(firstSphere))
                        {
                            isIntersecting = true;
                        }
                    }
                    else if (secondObject is IRadial)
                    {
                        // Two spheres are compared in world space.
                        BoundingSphere secondSphere = new BoundingSphere(secondObject.Position, ((IRadial)secondObject).Radius);
                        if (secondSphere.Intersects(firstSphere))
                        {
                            isIntersecting = true;
                        }
                    }
                }

                // Returns false for objects that are neither dimensioned nor radial.
                return isIntersecting;
            }
            
            /// <summary>
            /// Casts a ray against the boxes of static structures and returns the nearest hit
            /// distance with its entity, or -1 with a null entity when nothing is hit. BakeLights
            /// uses it for shadows.
            /// </summary>
            public float IntersectsStructure(Ray searchRay, out MapEntity hitEntity)
            {
                // modRay is overwritten per structure from the untouched searchRay, so each test
                // starts from the world ray.
                Ray modRay = searchRay;

                float sectorCollisionDist = 0;
                float closestCollisionDist = -1;
                hitEntity = null;

                for (int i = 0; i < Structures.Count; i++)
                {
                    PalettedStructure loopStruct = Structures[i];
                    // Box spans the half-sizes around the local origin.
                    BoundingBox volume = new BoundingBox(
                        new Vector3(-loopStruct.WRadius, -loopStruct.HRadius, -loopStruct.DRadius), 
                        new Vector3(loopStruct.WRadius, loopStruct.HRadius, loopStruct.DRadius));
                    // Inverse world puts the ray into the structure's local frame; distances match
                    // world ones as long as that matrix carries no scale.
                    Matrix tStruct = Matrix.Invert(Matrix.CreateWorld(loopStruct.Position, loopStruct.Forward, loopStruct.Up));
                    modRay.Position = Vector3.Transform(searchRay.Position, tStruct);
                    modRay.Direction = Vector3.TransformNormal(searchRay.Direction, tStruct);

                    // The intersection is computed twice: once here to test for a value and again
                    // below to read it.
                    if (modRay.Intersects(volume).HasValue)
                    {
                        sectorCollisionDist = modRay.Intersects(volume).Value;

                        // -1 marks "no hit yet", so the first hit is taken whatever its distance.
                        if (sectorCollisionDist < closestCollisionDist || closestCollisionDist == -1)
                        {
                            closestCollisionDist = sectorCollisionDist;
                            hitEntity = Structures[i];
                        }
                    }

                }

                // Stays -1 when no structure was hit.
                return closestCollisionDist;
            }

            /// <summary>
            /// Links every selected relay to every other selected relay by calling LinkRelay both
            /// ways. Three relays give six calls.
            /// </summary>
            public void LinkObjects(params MapEntity[] fromSelected)
            {
                // Other entity types in the input are ignored.
                List<Relay> lstSelectedRelays = new List<Relay>();

                for (int i = 0; i < fromSelected.Length; i++)
                {
                    switch (fromSelected[i].Type)
                    {
                        case ObjectType.Relay:
                            lstSelectedRelays.Add(fromSelected[i] as Relay);
                            break;
                    }
                }

                // Visiting both (i, j) and (j, i) gives links in each direction.
                for (int i = 0; i < lstSelectedRelays.Count; i++)
                {
                    for (int j = 0; j < lstSelectedRelays.Count; j++)
                    {
                        if (i != j)
                        {
                            lstSelectedRelays[i].LinkRelay(lstSelectedRelays[j]);
                        }
                    }
                }
            }

            /// <summary>
            /// Texture overload. It remaps every paletted structure in the input and recurses
            /// through pins so each member structure gets the same new rectangle.
            /// </summary>
            public void ModifyObject(Vector2 newTexStart, Vector2 newTexDimension, params MapEntity[] fromSelected)
            {
                for (int i = 0; i < fromSelected.Length; i++)
                {
                    // Pins are handled first because a pin carries no texture of its own.
                    PinnedStructure tempPinned = fromSelected[i] as PinnedStructure;
                    if (tempPinned != null)
                    {
                        for (int j = 0; j < tempPinned.Pinned.Length; j++)
                        {
                            ModifyObject(newTexStart, newTexDimension, tempPinned.Pinned[j]);
                        }
                    }
                    else
                    {
                        PalettedStructure tempStructure = fromSelected[i] as PalettedStructure;
                        if (tempStructure != null)
                        {
                            ModifyTexCoords(tempStructure, newTexStart, newTexDimension);
                        }
                    }
                }
            }

            /// <summary>
            /// For lights it changes intensity, or range when specialMod is true. Every other
            /// entity is sent to the scale overload with the same amount on all three axes.
            /// </summary>
            public void ModifyObject(float intensityAmount, bool specialMod, params MapEntity[] fromSelected)
            {
                for (int i = 0; i < fromSelected.Length; i++)
                {
                    Light tempLight = fromSelected[i] as Light;
                    if (tempLight != null)
                    {
                        // Intensity step: intensity is raised by the amount, with THRESH_INTENSITY
                        // as the floor. For example, 0.5 - 0.6 gives -0.1, which is stored as
                        // 0.01.
                        if(!specialMod)
                        {
                            // Added as given; a negative amount lowers the intensity.
                            float newIntensity = tempLight.Intensity + intensityAmount;
                            if (newIntensity > THRESH_INTENSITY)
                            {
                                tempLight.Intensity = newIntensity;
                            }
                            else
                            {
                                tempLight.Intensity = THRESH_INTENSITY;
                            }

                        }
                        else
                        {
                            // Range step runs opposite to the amount and is clamped to [-1, 1].
                            // For example, range 0.8 with amount -0.5 gives 1.3, which is stored
                            // as 1.
                            float newRange = tempLight.Range + -intensityAmount;
                            if (newRange > 1)
                            {
                                newRange = 1;
                            }
                            else if (newRange < -1)
                            {
                                newRange = -1;
                            }
                            tempLight.Range = newRange;
                        }
                    }
                    else
                    {
                        // Non-lights are scaled by the same amount on each axis.
                        ModifyObject(intensityAmount, intensityAmount, intensityAmount, fromSelected[i]);
                    }
                }
            }

            // Used for Translating
            public void ModifyObject(Vector3 shiftPositions, params MapEntity[] fromSelected)
            {
                // Shifts each entity's position and every one of its vertices by the same vector,
                // and recurses into pinned children so groups move together.
                for (int i = 0; i < fromSelected.Length; i++)
                {
                    if (fromSelected[i] is IObject)
                    {
                        ((IObject)fromSelected[i]).Position += shiftPositions;
                    }

                    // Vertices are moved directly by the offset; no matrix is needed for a pure
                    // translation.
                    if (fromSelected[i] is IVertexed)
                    {
                        for (int j = 0; j < ((IVertexed)fromSelected[i]).VertexCount; j++)
                        {
                            CustomVD vertexData = Vertices[((IVertexed)fromSelected[i]).StartVertex + j];
                            vertexData.Position += shiftPositions;
                            Vertices[((IVertexed)fromSelected[i]).StartVertex + j] = vertexData;
                        }
                    }

                    // Children are shifted through this same method, so nested pins move too.
                    if (fromSelected[i] is IPin)
                    {
                        for (int j = 0; j < ((IPin)fromSelected[i]).Pinned.Length; j++)
                        {
                            ModifyObject(shiftPositions,((IPin)fromSelected[i]).Pinned[j]);
                        }
                    }
                }
            }

            // Used for Rotating
            public void ModifyObject(Matrix rotationMatrix, params MapEntity[] fromSelected)
            {
                // Each selected object rotates about its own position, so several selected objects
                // turn in place instead of around a shared centre.
                for (int i = 0; i < fromSelected.Length; i++)
                {
                    // Only SelectableObjects are rotated; others are skipped.
                    SelectableObject fromObject = fromSelected[i] as SelectableObject;
                    if (fromObject != null)
                    {
                        // Position is read through IObject, so rotated objects must implement it.
                        Matrix transMat = Matrix.CreateTranslation(((IObject)fromSelected[i]).Position);
                        RotateObject(fromObject, rotationMatrix, transMat);
                    }
                }
            }

            // Used for Scaling
            public void ModifyObject(float intensityWidth, float intensityHeight, float intensityDepth, params MapEntity[] fromSelected)
            {
                // Grows or shrinks entities by absolute amounts per axis, rejecting any resulting
                // size below GridSize, and scales their vertices about their own pose to match.
                // Pinned children get the same absolute amounts, each about its own centre.
                for (int i = 0; i < fromSelected.Length; i++)
                {
                    if (fromSelected[i] is IDimensioned)
                    {
                        float initW = ((IDimensioned)fromSelected[i]).WRadius;
                        float initH = ((IDimensioned)fromSelected[i]).HRadius;
                        float initD = ((IDimensioned)fromSelected[i]).DRadius;
                        // Ratio of new to old size. For example, WRadius 2 with +0.5 gives 1.25. A
                        // zero starting size divides by zero here.
                        float normW = (initW + intensityWidth) / initW;
                        float normH = (initH + intensityHeight) / initH;
                        float normD = (initD + intensityDepth) / initD;
                        initW *= normW;
                        initH *= normH;
                        initD *= normD;
                        // A new size below GridSize is rejected, and the old size is kept for that
                        // axis.
                        if (initW >= GridSize)
                        {
                            ((IDimensioned)fromSelected[i]).WRadius = initW;
                        }
                        if (initH >= GridSize)
                        {
                            ((IDimensioned)fromSelected[i]).HRadius = initH;
                        }
                        if (initD >= GridSize)
                        {
                            ((IDimensioned)fromSelected[i]).DRadius = initD;
                        }

                        // Only axes whose new size was accepted are applied to the vertices below,
                        // so geometry and dimensions stay in step.
                        if (fromSelected[i] is IVertexed)
                        {
                            Matrix mTrans = Matrix.Identity;
                            Matrix mScale = Matrix.Identity;
                            Vector3 vTrans = Vector3.Zero;
                            Vector3 vForward = Vector3.Forward;
                            Vector3 vUp = Vector3.Up;

                            if (fromSelected[i] is IObject)
                            {
                                vTrans = ((IObject)fromSelected[i]).Position;
                            }
                            if (fromSelected[i] is IOriented)
                            {
                                vForward = ((IOriented)fromSelected[i]).Forward;
                                vUp = ((IOriented)fromSelected[i]).Up;
                            }
                            
                            // Scaling is done in the entity's own frame, so its local axes are
                            // stretched.
                            mTrans = Matrix.CreateWorld(vTrans, vForward, vUp);
                            // The same GridSize test as above decides which axes enter mScale.
                            if (initW >= GridSize)
                            {
                                mScale *= Matrix.CreateScale(normW, 1, 1);
                            }
                            if (initH >= GridSize)
                            {
                                mScale *= Matrix.CreateScale(1, normH, 1);
                            }
                            if (initD >= GridSize)
                            {
                                mScale *= Matrix.CreateScale(1, 1, normD);
                            }

                            for (int j = ((IVertexed)fromSelected[i]).StartVertex; 
                                j < ((IVertexed)fromSelected[i]).StartVertex + ((IVertexed)fromSelected[i]).VertexCount;
                                j++)
                            {
                                CustomVD newVD = Vertices[j];
                                // Invert(mTrans) moves the vertex to local space, mScale stretches
                                // it, and mTrans puts it back. With a ratio of 1.25, a vertex 2
                                // units along local X ends up 2.5 units along.
                                newVD.Position = Vector3.Transform(newVD.Position, Matrix.Invert(mTrans) * mScale * mTrans);
                                Vertices[j] = newVD;
                            }
                        }
                    }

                    // Radial entities use the mean of the three amounts. For example, radius 1
                    // with amounts of 0.3 each gives 1.3.
                    if (fromSelected[i] is IRadial)
                    {
                        float initR = ((IRadial)fromSelected[i]).Radius;
                        float normR = (initR + ((intensityWidth + intensityHeight + intensityDepth) / 3)) / initR;
                        initR *= normR;
                        // Here the new radius must be strictly greater than GridSize to be
                        // accepted.
                        if (initR > GridSize)
                        {
                            ((IRadial)fromSelected[i]).Radius = initR;
                        }

                        if (fromSelected[i] is IVertexed)
                        {
                            Matrix mTrans = Matrix.Identity;
                            Matrix mScale = Matrix.Identity;
                            Vector3 vTrans = Vector3.Zero;
                            Vector3 vForward = Vector3.Forward;
                            Vector3 vUp = Vector3.Up;

                            if (fromSelected[i] is IObject)
                            {
                                vTrans = ((IObject)fromSelected[i]).Position;
                            }
                            if (fromSelected[i] is IOriented)
                            {
                                vForward = ((IOriented)fromSelected[i]).Forward;
                                vUp = ((IOriented)fromSelected[i]).Up;
                            }

                            // Same local-frame scaling as the dimensioned case, but uniform.
                            mTrans = Matrix.CreateWorld(vTrans, vForward, vUp);
                            if (initR > GridSize)
                            {
                                mScale *= Matrix.CreateScale(normR);
                            }

                            for (int j = ((IVertexed)fromSelected[i]).StartVertex;
                                j < ((IVertexed)fromSelected[i]).StartVertex + ((IVertexed)fromSelected[i]).VertexCount;
                                j++)
                            {
                                CustomVD newVD = Vertices[j];
                                newVD.Position = Vector3.Transform(newVD.Position, Matrix.Invert(mTrans) * mScale * mTrans);
                                Vertices[j] = newVD;
                            }
                        }
                    }

                    // Passing the raw amounts, not the ratios, means each child grows by the same
                    // absolute size.
                    if (fromSelected[i] is IPin)
                    {
                        for (int j = 0; j < ((IPin)fromSelected[i]).Pinned.Length; j++)
                        {
                            ModifyObject(intensityWidth, intensityHeight, intensityDepth, (((IPin)fromSelected[i]).Pinned[j]));
                        }
                    }
                }
            }

            /// <summary>
            /// Groups the pinnable inputs under a new PinnedStructure whose pose is the average of
            /// theirs. If no input is pinnable, it returns a bare MapEntity that is added to no
            /// list.
            /// </summary>
            public MapEntity PinObjects(params MapEntity[] fromSelected)
            {
                List<MapEntity> pinList = new List<MapEntity>();
                // Placeholder returned when nothing could be pinned.
                MapEntity newPinned = new MapEntity();
                for (int i = 0; i < fromSelected.Length; i++)
                {
                    // Entities that are not IPinnable are dropped from the group.
                    if (fromSelected[i] is IPinnable)
                    {
                        pinList.Add(fromSelected[i]);
                    }
                }

                if (pinList.Count > 0)
                {
                    PinnedStructure newPin = new PinnedStructure();
                    Vector3 pos = Vector3.Zero;
                    Vector3 forward = Vector3.Zero;
                    Vector3 up = Vector3.Zero;

                    // Each member is marked pinned to the new pin, so SelectObject and
                    // DeleteObject can walk up to it.
                    for (int i = 0; i < pinList.Count; i++)
                    {
                        if (pinList[i] is IObject)
                        {
                            pos += ((IObject)pinList[i]).Position;
                        }
                        if (pinList[i] is IOriented)
                        {
                            forward += ((IOriented)pinList[i]).Forward;
                            up += ((IOriented)pinList[i]).Up;
                        }
                        ((IPinnable)pinList[i]).Pin = newPin;
                        ((IPinnable)pinList[i]).IsPinned = true;
                        newPin.AddPinned(pinList[i]);
                    }

                    // Every member counts in the divisor, including members without a position.
                    newPin.Position = pos / pinList.Count;
                    // Averaged axes are not normalised. For example, forward (0,0,-1) and (1,0,0)
                    // average to (0.5,0,-0.5), of length about 0.71.
                    newPin.Forward = forward / pinList.Count;
                    newPin.Up = up / pinList.Count;

                    Entities.Add(newPin);
                    PinnedStructures.Add(newPin);

                    // Only here does the return value become the real pin.
                    newPinned = newPin;
                }

                return newPinned;
            }

            /// <summary>
            /// Returns entities to their starting state. Interactive structures carry their
            /// vertices from the pre-reset pose to the reset pose. Other entities are treated as
            /// IActivatable, reset, and then reapplied: animations at their play position, and
            /// triggers by resetting their target too.
            /// </summary>
            public void ResetObject(params MapEntity[] fromSelected)
            {
                for (int i = 0; i < fromSelected.Length; i++)
                {
                    InteractiveStructure interactive = fromSelected[i] as InteractiveStructure;
                    if (interactive != null)
                    {
                        // World matrix captured before Reset, so the vertices can follow the
                        // change.
                        Matrix prevWorld = interactive.World;
                        interactive.Reset();
                        // Old-to-new transform: undo the old pose, then apply the new one.
                        Matrix worldConvert = Matrix.Invert(prevWorld) * interactive.World;
                        for (int j = interactive.StartVertex; j < interactive.StartVertex + interactive.VertexCount; j++)
                        {
                            CustomVD vertData = Vertices[j];
                            vertData.Position = Vector3.Transform(vertData.Position, worldConvert);
                            vertData.Normal = Vector3.TransformNormal(vertData.Normal, worldConvert);
                            Vertices[j] = vertData;
                        }
                    }
                    else
                    {
                        ((IActivatable)fromSelected[i]).Reset();

                        // Reset runs first, so these follow-ups see the reset values.
                        switch (fromSelected[i].Type)
                        {
                            case ObjectType.Animation:
                                // Reapplies the frame at the current PlayPosition to the animated
                                // objects.
                                SetAnimation((fromSelected[i] as Animation).PlayPosition, fromSelected[i]);
                                break;
                            case ObjectType.Trigger:
                                Trigger tempTrigger = fromSelected[i] as Trigger;
                                // Recursion resets whatever the trigger fires.
                                if (tempTrigger.TargetObject != null) ResetObject(tempTrigger.TargetObject);
                                break;
                        }
                    }

                }
            }

            /// <summary>
            /// Picks the nearest entity hit by a ray on one editor layer. Boxes are tested in their
            /// local frame and spheres in world space. Unless overridePin is set, a hit on a pinned
            /// member climbs to its top-level pin.
            /// </summary>
            public MapEntity SelectObject(LayerType searchLayer, Ray searchRay, bool overridePin)
            {
                Ray modRay = searchRay;

                float sectorCollisionDist = 0;
                float closestCollisionDist = -1;
                MapEntity hitEntity = null;

                // Relays and spawns share the Location layer; only IObject entities can be picked.
                for (int i = 0; i < Entities.Count; i++)
                {
                    // Check for visibility, if not, skip
                    if ((Entities[i] is IObject) &&
                        ((Entities[i].Type == ObjectType.Bound && searchLayer == LayerType.Bound) ||
                        (Entities[i].Type == ObjectType.Light && searchLayer == LayerType.Light) ||
                        (Entities[i].Type == ObjectType.Location && searchLayer == LayerType.Location) ||
                        (Entities[i].Type == ObjectType.Relay && searchLayer == LayerType.Location) ||
                        (Entities[i].Type == ObjectType.Spawn && searchLayer == LayerType.Location) ||
                        (Entities[i].Type == ObjectType.Structure && searchLayer == LayerType.Construction)))
                    {
                        // The entity's position is the centre for both box and sphere tests.
                        Vector3 pos = ((IObject)Entities[i]).Position;

                        // Transform ray to test local space if it's dimensioned
                        if (Entities[i] is IDimensioned)
                        {
                            // Half-sizes come from the entity, so the hit box matches what Draw
                            // shows.
                            float width = (Entities[i] as IDimensioned).WRadius;
                            float height = (Entities[i] as IDimensioned).HRadius;
                            float depth = (Entities[i] as IDimensioned).DRadius;
                            Vector3 forward = Vector3.Forward;
                            Vector3 up = Vector3.Up;

                            if (Entities[i] is IOriented)
                            {
                                forward = (Entities[i] as IOriented).Forward;
                                up = (Entities[i] as IOriented).Up;
                            }

                            BoundingBox hitBox = new BoundingBox(
                                new Vector3(-width, -height, -depth),
                                new Vector3(width, height, depth));

                            // Unoriented entities use default axes, giving an axis-aligned box at
                            // pos.
                            Matrix localMatrix = Matrix.Invert(Matrix.CreateWorld(pos, forward, up));
                            modRay.Position = Vector3.Transform(searchRay.Position, localMatrix);

                            modRay.Direction = Vector3.TransformNormal(searchRay.Direction, localMatrix);

                            // The nearest hit across all entities wins; -1 marks none yet.
                            if (modRay.Intersects(hitBox).HasValue)
                            {
                                sectorCollisionDist = modRay.Intersects(hitBox).Value;

                                if (sectorCollisionDist < closestCollisionDist || closestCollisionDist == -1)
                                {
                                    closestCollisionDist = sectorCollisionDist;
                                    hitEntity = Entities[i];
                                }
                            }
                        }
                        else if (Entities[i] is IRadial)
                        {
                            // Sphere tests use the world ray directly.
                            BoundingSphere hitSphere = new BoundingSphere(pos, (Entities[i] as IRadial).Radius);
                            if (searchRay.Intersects(hitSphere).HasValue)
                            {
                                sectorCollisionDist = searchRay.Intersects(hitSphere).Value;
                                if (sectorCollisionDist < closestCollisionDist || closestCollisionDist == -1)
                                {
                                    closestCollisionDist = sectorCollisionDist;
                                    hitEntity = Entities[i];
                                }
                            }
                        }
                    }
                }

                // overridePin lets the editor pick a single member of a group.
                if (hitEntity != null && !overridePin)
                {
                    // Recursively nab first parent if child, to the end
                    bool foundParent = false;
                    // Climbs Pin links until reaching an entity that is not pinned or not
                    // pinnable, so nested groups return the outermost pin.
                    while (hitEntity is IPinnable && !foundParent)
                    {
                        if (((IPinnable)hitEntity).IsPinned)
                        {
                            hitEntity = ((IPinnable)hitEntity).Pin;
                        }
                        else
                        {
                            foundParent = true;
                        }
                    }
                }

                return hitEntity;
            }

            /// <summary>
            /// Applies an animation's pose at a time to all of its objects. The first Animation
            /// among the inputs is used, and its PlayPosition is set. Object i gets state i, so
            /// frame states must follow AnimatedObjects order.
            /// </summary>
            public void SetAnimation(float timePosition, params MapEntity[] fromSelected)
            {
                Animation refAnimation = null;

                // Only the first animation in the inputs is used; the rest are ignored.
                for (int i = 0; i < fromSelected.Length; i++)
                {
                    if (fromSelected[i].Type == ObjectType.Animation)
                    {
                        refAnimation = fromSelected[i] as Animation;
                        break;
                    }
                }

                if (refAnimation != null)
                {
                    MapEntity[] aryAniObjs = refAnimation.AnimatedObjects;

                    // PlayPosition is stored before the states are applied, so ResetObject and
                    // Update can reapply the same time.
                    refAnimation.PlayPosition = timePosition;

                    for (int i = 0; i < aryAniObjs.Length; i++)
                    {
                        // ApplyState also moves pinned children of each object.
                        ApplyState(aryAniObjs[i], refAnimation.GetState(i, timePosition));
                    }
                }
            }

            /// <summary>
            /// Like SetAnimation, but only for the inputs that the first input animation contains,
            /// and it leaves PlayPosition unchanged.
            /// </summary>
            public void SetAnimationState(float timePosition, params MapEntity[] fromSelected)
            {
                Animation refAnimation = null;
                for (int i = 0; i < fromSelected.Length; i++)
                {
                    if (fromSelected[i].Type == ObjectType.Animation)
                    {
                        refAnimation = fromSelected[i] as Animation;
                        break;
                    }
                }

                if (refAnimation != null)
                {
                    for (int i = 0; i < fromSelected.Length; i++)
                    {
                        // -1 means the entity is not part of this animation and is skipped.
                        int refIndex = refAnimation.GetStateIndex(fromSelected[i]);

                        if (refIndex != -1)
                        {
                            ApplyState(fromSelected[i], refAnimation.GetState(refIndex, timePosition));
                        }
                    }
                }
            }

            /// <summary>
            /// Returns and clears the pending flags, so each flag is reported once.
            /// </summary>
            public SectorFlag[] TakeFlags()
            {
                // Copied before Clear, so the returned array keeps the entries.
                SectorFlag[] aryFlags = lstFlags.ToArray();
                lstFlags.Clear();
                return aryFlags;
            }

            /// <summary>
            /// Dissolves pin groups. Members lose their pin link and stay in the sector as free
            /// entities; the pin is removed from PinnedStructures and then from Entities.
            /// </summary>
            public void UnpinObjects(params MapEntity[] fromSelected)
            {
                List<SelectableObject> lstObjects = new List<SelectableObject>(fromSelected.Length);

                for (int i = 0; i < fromSelected.Length; i++)
                {
                    PinnedStructure unpinStruct = fromSelected[i] as PinnedStructure;
                    // Inputs that are not pins are ignored.
                    if (unpinStruct != null)
                    {
                        for (int j = 0; j < unpinStruct.Pinned.Length; j++)
                        {
                            ((IPinnable)unpinStruct.Pinned[j]).IsPinned = false;
                            ((IPinnable)unpinStruct.Pinned[j]).Pin = null;
                        }

                        // Removal from Entities happens in a second pass.
                        PinnedStructures.Remove(unpinStruct);
                        lstObjects.Add(unpinStruct);
                    }
                }

                for (int i = 0; i < lstObjects.Count; i++)
                {
                    Entities.Remove(lstObjects[i]);
                }
            }

            /// <summary>
            /// Advances every updatable by tSeconds. Dynamic selectable objects take gravity,
            /// update, and have their vertices moved by the frame's WorldVelocity matrix. Other
            /// updatables return an action that reapplies an animation or activates a trigger's
            /// target. Entries that end up inactive are then removed.
            /// </summary>
            public void Update(float tSeconds)
            {
                // Count is read every pass, so entities activated by a trigger during the loop are
                // updated in the same tick.
                for (int i = 0; i < lstUpdatables.Count; i++)
                {
                    SelectableObject dynamicTest = lstUpdatables[i] as SelectableObject;
                    if (dynamicTest != null)
                    {
                        // Selectable objects that are not IDynamic get no update here apart from
                        // the removal check below.
                        if (dynamicTest is IDynamic)
                        {
                            ((IDynamic)dynamicTest).ApplyForce(Gravity * Vector3.Down * tSeconds * tSeconds);
                            ((IUpdatable)dynamicTest).Update(tSeconds);

                            // Read after Update, so it reflects this tick's movement.
                            Matrix transMat = ((IDynamic)dynamicTest).WorldVelocity;

                            if (dynamicTest is ICollidable)
                            {
                                switch (((ICollidable)dynamicTest).BoundType)
                                {
                                    case BoundType.Box:
                                        break;
                                    case BoundType.Sphere:
                                        break;
                                }
                            }

                            if (dynamicTest is IVertexed)
                            {
                                for (int j = ((IVertexed)dynamicTest).StartVertex; 
                                    j < ((IVertexed)dynamicTest).StartVertex + ((IVertexed)dynamicTest).VertexCount;
                                    j++)
                                {
                                    CustomVD vertData = Vertices[j];
                                    // Applied to the current vertices, so WorldVelocity acts as a
                                    // per-tick delta, not an absolute pose.
                                    vertData.Position = Vector3.Transform(vertData.Position, transMat);
                                    vertData.Normal = Vector3.TransformNormal(vertData.Normal, transMat);
                                    Vertices[j] = vertData;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Non-selectable updatables report what happened this tick, or null.
                        ActionType? returnType = ((IUpdatable)lstUpdatables[i]).Update(tSeconds);

                        if (returnType != null)
                        {
                            // Animation reapplies its current PlayPosition; Trigger activates its
                            // target so the target joins the speed lists.
                            switch (returnType.Value)
                            {
                                case ActionType.Animation:
                                    SetAnimation((lstUpdatables[i] as Animation).PlayPosition, lstUpdatables[i]);
                                    break;
                                case ActionType.Trigger:
                                    ActivateObject((lstUpdatables[i] as Trigger).TargetObject);
                                    break;
                            }
                        }

                    }

                    // Checked after the update so an entry that finished this tick is dropped at
                    // once.
                    if (lstUpdatables[i] is IActivatable
                        && !(lstUpdatables[i] as IActivatable).IsActive)
                    {
                        // Stepping i back makes the loop's i++ revisit this index, which now holds
                        // the next entry; for example, after removing index 3 the old index 4 is
                        // handled next.
                        lstUpdatables.RemoveAt(i);
                        i--;
                    }
                }
            }

            #endregion
        }

        #endregion

        #region Graphics Element

        /// <summary>
        /// Device whose RasterizerState Draw swaps for sector geometry; the bound pass uses the
        /// drawDevice argument instead.
        /// </summary>
        GraphicsDevice mapDevice;
        /// <summary>
        /// Content manager owned by this map; Unload releases what it loaded.
        /// </summary>
        ContentManager mapManager;

        /// <summary>
        /// Helper meshes drawn for lights, locations, relays, spawns and bounds. Draw assigns the
        /// part's effect before each draw, so the last effect assigned stays on the model.
        /// </summary>
        Model[] aryModels = new Model[MODEL_COUNT];
        Effect[] aryEffects = new Effect[EFFECT_COUNT];

        /// <summary>
        /// Made in the constructor and disposed in Unload.
        /// </summary>
        RasterizerState stateWireframe;
        RasterizerState stateNoCull;

        #endregion

        /// <summary>
        /// LoadMap replaces this list with a new one.
        /// </summary>
        List<Sector> lstSectors = new List<Sector>(1);

        #region Constructor

        /// <summary>
        /// Prepares drawing resources and the shared collision planes. It also sets the static
        /// GridSize for every map.
        /// </summary>
        public Map(GraphicsDevice newDevice, IServiceProvider contentServices, float newGridSize)
        {
            mapDevice = newDevice;
            // Its own manager rooted at "Content", so Unload here does not unload content owned
            // elsewhere.
            mapManager = new ContentManager(contentServices, "Content");
            // Written to the static field, so the latest Map constructed decides the grid size for
            // all.
            GridSize = newGridSize;
            

            // Define Render States
            stateWireframe = new RasterizerState();
            stateWireframe.FillMode = FillMode.WireFrame;
            stateNoCull = new RasterizerState();
            stateNoCull.CullMode = CullMode.None;

            // Make Models
            aryModels[MODEL_SPHERE] = mapManager.Load<Model>("Models\\Sphere");
            aryModels[MODEL_CUBE] = mapManager.Load<Model>("Models\\Cube");
            aryModels[MODEL_CYLINDER] = mapManager.Load<Model>("Models\\Cylinder");

            // Make Effects for models
            aryEffects[EFFECT_LIGHT] = mapManager.Load<Effect>("Effects\\mapLight");
            aryEffects[EFFECT_BOUND] = mapManager.Load<Effect>("Effects\\mapBound");
            aryEffects[EFFECT_LOCATION] = mapManager.Load<Effect>("Effects\\mapColorObject");
            // Spawns and relays clone the location effect so each can hold its own objectColor.
            aryEffects[EFFECT_SPAWN] = aryEffects[EFFECT_LOCATION].Clone();
            aryEffects[EFFECT_RELAY] = aryEffects[EFFECT_LOCATION].Clone();
            // Each effect gets its colour once here, so Draw only sets matrices.
            aryEffects[EFFECT_BOUND].Parameters["objectColor"].SetValue(new Vector4(1, 0, 0, 0.35f));
            aryEffects[EFFECT_LOCATION].Parameters["objectColor"].SetValue(new Vector4(0, 0, 1, 0.35f));
            aryEffects[EFFECT_SPAWN].Parameters["objectColor"].SetValue(new Vector4(1, 1, 0, 0.6f));
            aryEffects[EFFECT_RELAY].Parameters["objectColor"].SetValue(new Vector4(0.75f, 0, 0.75f, 0.6f));

            // Unit normals pointing out of each face. D is overwritten in Sector.Collision before
            // use.
            aryBoundingPlanes[PLANE_FORWARD] = new Plane(Vector3.Forward, 1);
            aryBoundingPlanes[PLANE_BACKWARD] = new Plane(Vector3.Backward, 1);
            aryBoundingPlanes[PLANE_LEFT] = new Plane(Vector3.Left, 1);
            aryBoundingPlanes[PLANE_RIGHT] = new Plane(Vector3.Right, 1);
            aryBoundingPlanes[PLANE_UP] = new Plane(Vector3.Up, 1);
            aryBoundingPlanes[PLANE_DOWN] = new Plane(Vector3.Down, 1);
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// No bounds check; bad indices throw from the list.
        /// </summary>
        public Animation GetAnimation(int sectorIndex, int animationIndex)
        {
            return lstSectors[sectorIndex].Animations[animationIndex];
        }

        /// <summary>
        /// Returns an array copy; the animations inside are the live objects.
        /// </summary>
        public Animation[] GetAnimations(int sectorIndex)
        {
            return lstSectors[sectorIndex].Animations.ToArray();
        }

        /// <summary>
        /// Describes an entity's pose and half-sizes as an Empty-typed structure. For a pin, the
        /// size is the box around all member extents in the pin's frame. For other entities it is
        /// their own half-sizes, their radius on all axes, or GridSize on each axis.
        /// </summary>
        public static DimensionedStructure GetDimensionedStructure(MapEntity fromSelected)
        {
            // Defaults used for entities without a position or orientation.
            Vector3 vPos = Vector3.Zero;
            Vector3 vForward = Vector3.Forward;
            Vector3 vUp = Vector3.Up;
            float dimensionW = GridSize;
            float dimensionH = GridSize;
            float dimensionD = GridSize;

            if (fromSelected is IObject)
            {
                vPos = ((IObject)fromSelected).Position;
            }
            if (fromSelected is IOriented)
            {
                vForward = ((IOriented)fromSelected).Forward;
                vUp = ((IOriented)fromSelected).Up;
            }
            // Pins get their size from their members.
            if (fromSelected is IPin)
            {
                // Copied list, so expanding nested pins leaves the pin's own array intact.
                List<MapEntity> aryPinned = new List<MapEntity>(((IPin)fromSelected).Pinned);

                bool isFinished = false;
                // Nested pins are replaced by their members, which are appended so the same pass
                // reaches them. The loop stops after a pass that meets any non-pin entry.
                while (!isFinished && aryPinned.Count > 0)
                {
                    for (int j = 0; j < aryPinned.Count; j++)
                    {
                        bool popping = false;
                        if (aryPinned[j] is IPin)
                        {
                            aryPinned.AddRange(((IPin)aryPinned[j]).Pinned);
                            aryPinned.Remove(aryPinned[j]);
                            popping = true;
                        }

                        if (!popping)
                        {
                            isFinished = true;
                        }
                    }
                }

                // Members are measured in the pin's frame.
                Matrix refMat = Matrix.CreateWorld(vPos, vForward, vUp);
                // Both extremes start at the origin, so the measured box always contains the pin's
                // own position.
                Vector3 vMax = Vector3.Zero;
                Vector3 vMin = Vector3.Zero;

                for (int i = 0; i < aryPinned.Count; i++)
                {
                    if (aryPinned[i] is IObject)
                    {
                        // Member centre in pin-local coordinates.
                        Vector3 vTest = Vector3.Transform(((IObject)aryPinned[i]).Position, Matrix.Invert(refMat));
                        Vector3 vOppo = vTest;

                        if (aryPinned[i] is IDimensioned)
                        {
                            // Max is added and subtracted to get the member's far corners.
                            vTest += ((IDimensioned)aryPinned[i]).Max;
                            vOppo += -((IDimensioned)aryPinned[i]).Max;
                        }
                        else if (aryPinned[i] is IRadial)
                        {
                            vTest += ((IRadial)aryPinned[i]).Max;
                            vOppo += -((IRadial)aryPinned[i]).Max;
                        }
                        // If pinned is not dimensioned, then then vMax = Vector3.Zero for comparison

                        if (vTest.X > vMax.X)
                        {
                            // Widening only: the extremes grow outward and never shrink.
                            vMax.X = vTest.X;
                        }
                        if (vTest.Y > vMax.Y)
                        {
                            vMax.Y = vTest.Y;
                        }
                        if (vTest.Z > vMax.Z)
                        {
                            vMax.Z = vTest.Z;
                        }

                        if (vOppo.X < vMin.X)
                        {
                            vMin.X = vOppo.X;
                        }
                        if (vOppo.Y < vMin.Y)
                        {
                            vMin.Y = vOppo.Y;
                        }
                        if (vOppo.Z < vMin.Z)
                        {
                            vMin.Z = vOppo.Z;
                        }


                    }
                }


                // Half of the span. For example, members reaching from x = -4 to x = 2 give W = 3,
                // while the returned centre stays at the pin's position.
                dimensionW = (vMax.X - vMin.X) / 2;
                dimensionH = (vMax.Y - vMin.Y) / 2;
                dimensionD = (vMax.Z - vMin.Z) / 2;
            }
            else
            {
                // Entities that are not pins use their own size.
                if (fromSelected is IDimensioned)
                {
                    dimensionW = ((IDimensioned)fromSelected).WRadius;
                    dimensionH = ((IDimensioned)fromSelected).HRadius;
                    dimensionD = ((IDimensioned)fromSelected).DRadius;
                }
                else if (fromSelected is IRadial)
                {
                    dimensionW = ((IRadial)fromSelected).Radius;
                    dimensionH = ((IRadial)fromSelected).Radius;
                    dimensionD = ((IRadial)fromSelected).Radius;
                }
            }

            // Type Empty marks the result as a description, not a map entity.
            return new DimensionedStructure(
                ObjectType.Empty, vPos, vForward, vUp, dimensionW, dimensionH, dimensionD);
        }

        /// <summary>
        /// Live Sector; edits through it change the map.
        /// </summary>
        public Sector this[int sectorIndex]
        {
            get { return lstSectors[sectorIndex]; }
        }

        /// <summary>
        /// Number of sectors, for looping with the indexer.
        /// </summary>
        public int SectorCount
        {
            get { return lstSectors.Count; }
        }

        public Effect GetSectorEffect(int sectorIndex)
        {
            return lstSectors[sectorIndex].SectorEffect;
        }

        /// <summary>
        /// Returns the index the new sector has in the indexer.
        /// </summary>
        public int AddSector(int newTextureIndex, Effect newEffect)
        {
            lstSectors.Add(new Sector(newEffect, newTextureIndex));
            return lstSectors.Count - 1;
        }

        /// <summary>
        /// Checks for collisions in the structure with bounding boxes. Reacts within the same sector
        /// and signals a reaction outside the sector it the reaction level is too high.
        /// </summary>
        /// <param name="searchSphere">The collider. Usually an arbitrary choice for debug purposes.</param>
        /// <param name="sphereVelocity">The collider's velocity.</param>
        /// <param name="sphereFriction">The collider's friction with surface.</param>
        /// <param name="accessToTiggers">Do these collisions have access to Triggers.</param>
        public CollisionData[] Collision(BoundingSphere searchSphere, Vector3 sphereVelocity, float sphereFriction, bool accessToTiggers, SelectableObject referenceEntity)
        {
            // Only sectors reporting a collision are kept, so array positions do not match sector
            // indices.
            List<CollisionData> arySectorData = new List<CollisionData>(2);

            for (int i = 0; i < lstSectors.Count; i++)
            {
                CollisionData sectorData = lstSectors[i].Collision(searchSphere, sphereVelocity, sphereFriction, accessToTiggers, referenceEntity);
                // The sector also updates its locations' IsInside when trigger access is on.
                if (sectorData.Collision)
                {
                    arySectorData.Add(sectorData);
                }
            }
            return arySectorData.ToArray();
        }

        /// <summary>
        /// Renders all visible sectors.
        /// </summary>
        /// <param name="drawDevice">GraphicsDevice being used to draw all objects</param>
        /// <param name="viewMat">Camera's viewMat</param>
        /// <param name="projMat">Camera's projMat</param>
        /// <param name="cameraDirection">Camera's current direction</param>
        /// <param name="showBounds">Determines whether bounding boxes appear</param>
        /// <param name="showConstruction">Determines whether structure appears</param>
        /// <param name="showLights">Determines whether light source effects appear</param>
        /// <param name="showLocation">Determines whether logical location appears</param>
        public void Draw(GraphicsDevice drawDevice, Matrix viewMat, Matrix projMat, Vector3 cameraDirection, 
            bool showBounds, bool showConstruction, bool showLights, bool showLocation)
        {
            // Helper effects take the camera matrices once per frame, before any sector is drawn.
            for (int i = 0; i < aryEffects.Length; i++)
            {
                aryEffects[i].Parameters["view"].SetValue(viewMat);
                aryEffects[i].Parameters["projection"].SetValue(projMat);
            }

            // Order per visible sector: light spheres, geometry, locations with relays and spawns,
            // then wireframe bounds.
            for (int i = 0; i < lstSectors.Count; i++)
            {
                // Hidden sectors draw nothing at all.
                if (lstSectors[i].IsVisible)
                {
                    //============
                    // Get Sectors
                    //============

                    lstSectors[i].SectorEffect.Parameters["view"].SetValue(viewMat);
                    lstSectors[i].SectorEffect.Parameters["projection"].SetValue(projMat);
                    // Vertices are stored in world space, so the sector's world matrix is
                    // identity.
                    lstSectors[i].SectorEffect.Parameters["world"].SetValue(Matrix.Identity);
                    lstSectors[i].SectorEffect.Parameters["cameraDirection"].SetValue(cameraDirection);

                    //============
                    // Get Lights
                    //============

                    if (showLights)
                    {
                        // Each light draws the sphere model scaled by its Radius and posed by its
                        // axes.
                        for (int j = 0; j < lstSectors[i].Lights.Count; j++)
                        {
                            // Obtain Data
                            Light light = lstSectors[i].Lights[j];
                            // Scale first, then world, so the sphere is sized before being placed.
                            aryEffects[EFFECT_LIGHT].Parameters["lightWorld"].SetValue(
                                Matrix.CreateScale(light.Radius) * Matrix.CreateWorld(light.Position, light.Forward, light.Up));
                            aryEffects[EFFECT_LIGHT].Parameters["lightColor"].SetValue(light.Color.ToVector4());
                            aryEffects[EFFECT_LIGHT].Parameters["lightDirection"].SetValue(light.Forward);
                            aryEffects[EFFECT_LIGHT].Parameters["lightRange"].SetValue(light.Range);

                            // Apply Effect
                            aryModels[MODEL_SPHERE].Meshes[0].MeshParts[0].Effect = aryEffects[EFFECT_LIGHT];

                            // Draw Model
                            aryModels[MODEL_SPHERE].Meshes[0].Draw();
                        }
                    }

                    //=======================
                    // Draw Sectors direct to Graphics
                    //=======================

                    if (showConstruction)
                    {
                        // Save Render Quality
                        RasterizerState previousState = mapDevice.RasterizerState;

                        // Apply Alternative Render Quality
                        mapDevice.RasterizerState = stateNoCull;

                        // Commit to Draw
                        if (lstSectors[i].Vertices.Count > 0)
                        {
                            // Only the first pass of the current technique is applied.
                            lstSectors[i].SectorEffect.CurrentTechnique.Passes[0].Apply();
                            // Whole lists are copied to arrays each frame; the triangle count is
                            // Indices.Count / 3, so Indices must hold whole triangles.
                            mapDevice.DrawUserIndexedPrimitives<CustomVD>
                                (
                                PrimitiveType.TriangleList,
                                lstSectors[i].Vertices.ToArray(),
                                0,
                                lstSectors[i].Vertices.Count,
                                lstSectors[i].Indices.ToArray(),
                                0,
                                lstSectors[i].Indices.Count / 3
                                );
                        }

                        // Restore Render Quality
                        mapDevice.RasterizerState = previousState;
                    }

                    //===================
                    // Get Location Boxes
                    //===================

                    if (showLocation)
                    {
                        // Locations
                        for (int j = 0; j < lstSectors[i].Locations.Count; j++)
                        {
                            // Obtain Data
                            LocationBox locationObject = lstSectors[i].Locations[j] as LocationBox;
                            // Box locations draw the cube model stretched by their half-sizes; the
                            // rest draw as spheres.
                            if (locationObject != null)
                            {
                                // Cube scaled per axis and then posed in the location's frame.
                                aryEffects[EFFECT_LOCATION].Parameters["world"].SetValue(
                                    Matrix.CreateScale(locationObject.WRadius, locationObject.HRadius, locationObject.DRadius) * 
                                    Matrix.CreateWorld(locationObject.Position, locationObject.Forward, locationObject.Up));
                                aryModels[MODEL_CUBE].Meshes[0].MeshParts[0].Effect = aryEffects[EFFECT_LOCATION];

                                // Draw Model
                                aryModels[MODEL_CUBE].Meshes[0].Draw();
                            }
                            else
                            {
                                LocationSphere locationSphere = lstSectors[i].Locations[j] as LocationSphere;
                                if (locationSphere != null)
                                {
                                    aryEffects[EFFECT_LOCATION].Parameters["world"].SetValue(
                                        Matrix.CreateScale(locationSphere.Radius) * Matrix.CreateTranslation(locationSphere.Position));
                                    aryModels[MODEL_SPHERE].Meshes[0].MeshParts[0].Effect = aryEffects[EFFECT_LOCATION];

                                    // Draw Model
                                    aryModels[MODEL_SPHERE].Meshes[0].Draw();
                                }
                            }
                        }

                        // Relays
                        Relay[] aryRelays = lstSectors[i].Relays.ToArray();
                        // Copied to an array so the loop works on a fixed set.
                        for (int j = 0; j < aryRelays.Length; j++)
                        {
                            // Relay marker: unit sphere at the relay position.
                            aryEffects[EFFECT_RELAY].Parameters["world"].SetValue(
                                Matrix.CreateScale(1) * Matrix.CreateTranslation(aryRelays[j].Position));
                            aryModels[MODEL_SPHERE].Meshes[0].MeshParts[0].Effect = aryEffects[EFFECT_RELAY];

                            // Draw Model
                            aryModels[MODEL_SPHERE].Meshes[0].Draw();

                            // Each link becomes a thin cube at the midpoint, facing from child to
                            // relay, with length set from half the distance. Links stored both
                            // ways draw twice.
                            Relay[] aryChildren = aryRelays[j].Relays;

                            for (int k = 0; k < aryChildren.Length; k++)
                            {
                                // Draw Connecting
                                aryEffects[EFFECT_RELAY].Parameters["world"].SetValue(
                                    Matrix.CreateScale(0.25f, 0.25f, Vector3.Distance(aryRelays[j].Position, aryChildren[k].Position) * 0.5f)
                                    * Matrix.CreateWorld(Vector3.Lerp(aryRelays[j].Position, aryChildren[k].Position, 0.5f), 
                                    Vector3.Normalize(aryRelays[j].Position - aryChildren[k].Position), Vector3.Up));
                                // The same relay effect is reused; only its world matrix changes
                                // per link.
                                aryModels[MODEL_CUBE].Meshes[0].MeshParts[0].Effect = aryEffects[EFFECT_RELAY];
                                aryModels[MODEL_CUBE].Meshes[0].Draw();
                            }
                        }

                        // Spawns
                        for (int j = 0; j < lstSectors[i].Spawns.Count; j++)
                        {
                            // Obtain Data

                            aryEffects[EFFECT_SPAWN].Parameters["world"].SetValue(
                                Matrix.CreateScale(2) * Matrix.CreateTranslation(lstSectors[i].Spawns[j].Position));
                            aryModels[MODEL_SPHERE].Meshes[0].MeshParts[0].Effect = aryEffects[EFFECT_SPAWN];

                            // Draw Model
                            aryModels[MODEL_SPHERE].Meshes[0].Draw();
                        }
                    }

                    //==================
                    // Get Bounding Boxes
                    //==================

                    // Save Render Quality
                    RasterizerState normalState = drawDevice.RasterizerState;

                    // Apply Alternative Render Quality
                    drawDevice.RasterizerState = stateWireframe;

                    // Draw Bounding Boxes
                    if (showBounds)
                    {
                        // Runs under the wireframe state set just above; the state is swapped even
                        // when showBounds is false and then restored.
                        for (int j = 0; j < lstSectors[i].Bounds.Count; j++)
                        {
                            BoundBox boundObject = lstSectors[i].Bounds[j] as BoundBox;
                            if (boundObject != null)
                            {
                                aryEffects[EFFECT_BOUND].Parameters["world"].SetValue(
                                    Matrix.CreateScale(boundObject.WRadius, boundObject.HRadius, boundObject.DRadius) * 
                                    Matrix.CreateWorld(boundObject.Position, boundObject.Forward, boundObject.Up));
                                aryModels[MODEL_CUBE].Meshes[0].MeshParts[0].Effect = aryEffects[EFFECT_BOUND];

                                // Draw Model
                                aryModels[MODEL_CUBE].Meshes[0].Draw();
                            }
                            else
                            {
                                BoundSphere boundSphere = lstSectors[i].Bounds[j] as BoundSphere;
                                if (boundSphere != null)
                                {
                                    aryEffects[EFFECT_BOUND].Parameters["world"].SetValue(
                                        Matrix.CreateScale(boundSphere.Radius) * Matrix.CreateTranslation(boundSphere.Position));
                                    aryModels[MODEL_SPHERE].Meshes[0].MeshParts[0].Effect = aryEffects[EFFECT_BOUND];

                                    // Draw Model
                                    aryModels[MODEL_SPHERE].Meshes[0].Draw();
                                }
                            }
                        }
                    }

                    // Restore original render state
                    drawDevice.RasterizerState = normalState;
                }
            }
        }

        /// <summary>
        /// Checks whether the map collides with a provided bounding volume.
        /// </summary>
        /// <param name="searchSphere">The provided volume</param>
        /// <returns>Whether an intersect occured</returns>
        public bool Intersects(BoundingSphere searchSphere)
        {
            // True if the sphere meets any bound in any sector. The loop does not stop at the
            // first hit.
            bool intersectCheck = false;
            for (int i = 0; i < lstSectors.Count; i++)
                for (int j = 0; j < lstSectors[i].Bounds.Count; j++)
                {
                    // Fresh copy per bound, so one box's transform does not carry into the next
                    // test.
                    BoundingSphere modSphere = searchSphere;

                    BoundBox boundObject = lstSectors[i].Bounds[j] as BoundBox;
                    if (boundObject != null)
                    {
                        Matrix localMatrix = Matrix.CreateWorld(boundObject.Position, boundObject.Forward, boundObject.Up);
                        // The sphere centre goes into the box's local frame for an axis-aligned
                        // test.
                        modSphere.Center = Vector3.Transform(modSphere.Center, Matrix.Invert(localMatrix));

                        if (modSphere.Intersects((BoundingBox)boundObject.CollisionBound))
                        {
                            intersectCheck = true;
                        }
                    }
                    else
                    {
                        BoundSphere boundSphere = lstSectors[i].Bounds[j] as BoundSphere;
                        // Sphere bounds are compared in world space.
                        if (boundSphere != null)
                        {
                            if (modSphere.Intersects((BoundingSphere)boundSphere.CollisionBound))
                            {
                                intersectCheck = true;
                            }
                        }
                    }

                }
            return intersectCheck;
        }

        /// <summary>
        /// Loads the elements from the MapData object into the Structure object.
        /// </summary>
        /// <param name="newData">The information containing the structure. Captured from LoadStructure.</param>
        /// <param name="newSectorEffect">The effect that will be used when rendering</param>
        public void LoadMap(MapData newData, Effect newSectorEffect)
        {
            // Replaces all sectors with new ones built from newData. Geometry for every sector is
            // loaded first. Then each sector gets lights, locations, relays, spawns, bounds and
            // structures, followed by pins, animations, triggers and relay links, because those
            // last steps find earlier entities by saved ID. OverrideID restores each saved ID.
            lstSectors = new List<Sector>(newData.arySectorData.Length);

            // The same effect is given to every loaded sector.
            for (int i = 0; i < newData.arySectorData.Length; i++)
            {
                Sector newSector = new Sector(newSectorEffect, newData.arySectorData[i].TextureIndex);

                // Copies are taken so the loaded lists do not share storage with newData.
                FlagList<CustomVD> listVertices = new FlagList<CustomVD>(newData.arySectorData[i].Vertices);
                List<short> listIndices = new List<short>(newData.arySectorData[i].Indices);

                // Refilling keeps the Vertices object created by the constructor, so its
                // FlagVertices subscription stays.
                newSector.Vertices.Clear(); newSector.Vertices.AddRange(listVertices);
                newSector.Indices = listIndices;

                lstSectors.Add(newSector);
            }

            // Insert Objects
            for (int i = 0; i < lstSectors.Count; i++)
            {
                // Insert Lights
                for (int j = 0; j < newData.arySectorData[i].Lights.Length; j++)
                {
                    LightData newLight = newData.arySectorData[i].Lights[j];
                    // OverrideID is called on the returned entity so later links can find it by
                    // the saved ID.
                    lstSectors[i].AddLight(
                        newLight.Position, newLight.Forward, newLight.Up,
                        newLight.Color, newLight.Intensity,
                        newLight.Range).OverrideID(newLight.ID);
                }

                // Insert Locations
                for (int j = 0; j < newData.arySectorData[i].Locations.Length; j++)
                {
                    LocationData newLocation = newData.arySectorData[i].Locations[j];
                    // Zero height and depth mark a spherical location, with DimensionRoW as its
                    // radius.
                    if (newLocation.DimensionH == 0 && newLocation.DimensionD == 0)
                    {
                        lstSectors[i].AddLocation(
                            newLocation.Position,
                            newLocation.DimensionRoW).OverrideID(newLocation.ID);
                    }
                    else
                    {
                        lstSectors[i].AddLocation(
                            newLocation.Position, newLocation.Forward, newLocation.Up,
                            newLocation.DimensionRoW, newLocation.DimensionH, newLocation.DimensionD).OverrideID(newLocation.ID);
                    }
                }

                // Insert Relays
                if (newData.arySectorData[i].Relays != null)
                {
                    // Relays may be missing from older data, hence the null check.
                    for (int j = 0; j < newData.arySectorData[i].Relays.Length; j++)
                    {
                        RelayData newRelay = newData.arySectorData[i].Relays[j];
                        // Relays are created here; their links are made after all entities exist.
                        lstSectors[i].AddRelay(newRelay.Position).OverrideID(newRelay.ID);
                    }
                }

                // Insert Spawns
                for (int j = 0; j < newData.arySectorData[i].Spawns.Length; j++)
                {
                    SpawnData newSpawn = newData.arySectorData[i].Spawns[j];
                    lstSectors[i].AddSpawn(newSpawn.Position, newSpawn.SpawnID,
                        newSpawn.Count, newSpawn.Delay).OverrideID(newSpawn.ID);
                }

                // Insert Bounds
                for (int j = 0; j < newData.arySectorData[i].Bounds.Length; j++)
                {
                    BoundData newBound = newData.arySectorData[i].Bounds[j];
                    // One dimension means a sphere radius, three mean box half-sizes.
                    if (newBound.aryDimensions.Length == 1)
                    {
                        // Editing Radius rather than dimension
                        lstSectors[i].AddBound(
                            newBound.Position,
                            newBound.aryDimensions[0]).OverrideID(newBound.ID);
                    }
                    else if (newBound.aryDimensions.Length == 3)
                    {
                        lstSectors[i].AddBound(
                            newBound.Position,
                            newBound.Forward,
                            newBound.Up,
                            newBound.aryDimensions[0],
                            newBound.aryDimensions[1],
                            newBound.aryDimensions[2]).OverrideID(newBound.ID);
                    }
                    // Sets IsLadder on the bound just added.
                    lstSectors[i].Bounds[lstSectors[i].Bounds.Count - 1].IsLadder = newBound.IsLadder;
                }

                // Insert Structures
                for (int j = 0; j < newData.arySectorData[i].Structures.Length; j++)
                {
                    StructureData newStructure = newData.arySectorData[i].Structures[j];
                    // Structures are rebuilt directly from saved ranges rather than through the
                    // Add methods, because their geometry and absolute indices are already in the
                    // loaded lists.
                    if (newStructure.IsInteractive)
                    {
                        // Saved StartVertex and StartIndex must match the loaded vertex and index
                        // lists.
                        InteractiveStructure newInteractive = new InteractiveStructure(
                            newStructure.Position,
                            newStructure.Forward,
                            newStructure.Up,
                            newStructure.WRadius,
                            newStructure.HRadius,
                            newStructure.DRadius,
                            newStructure.StartVertex,
                            newStructure.VertexCount,
                            newStructure.StartIndex,
                            newStructure.IndexCount,
                            newStructure.TexStart,
                            newStructure.TexDimension,
                            newStructure.BoundType);

                        // Interactives go to their own list plus Entities, matching
                        // AddInteractiveStructure.
                        lstSectors[i].Interactives.Add(newInteractive);
                        lstSectors[i].Entities.Add(newInteractive);
                        // The ID is restored after insertion, before pins and animations look it
                        // up.
                        newInteractive.OverrideID(newStructure.ID);
                    }
                    else
                    {
                        StaticStructure newStatic = new StaticStructure(
                            newStructure.Position,
                            newStructure.Forward,
                            newStructure.Up,
                            newStructure.WRadius,
                            newStructure.HRadius,
                            newStructure.DRadius,
                            newStructure.StartVertex,
                            newStructure.VertexCount,
                            newStructure.StartIndex,
                            newStructure.IndexCount,
                            newStructure.TexStart,
                            newStructure.TexDimension);

                        lstSectors[i].Structures.Add(newStatic);
                        lstSectors[i].Entities.Add(newStatic);
                        newStatic.OverrideID(newStructure.ID);
                    }
                }

                // Insert Pinned Structures
                for (int j = 0; j < newData.arySectorData[i].PinnedStructures.Length; j++)
                {
                    // Pins are made after all structures and markers so member IDs can be found.
                    PinnedData newPData = newData.arySectorData[i].PinnedStructures[j];
                    List<MapEntity> lstPinnedResult = new List<MapEntity>(newPData.PinnedObjects.Length);
                    for (int k = 0; k < newPData.PinnedObjects.Length; k++)
                    {
                        // A missing member is reported with a message box and left out of the pin.
                        MapEntity foundEntity = lstSectors[i].IdentifyEntity(newPData.PinnedObjects[k]);
                        if (foundEntity != null)
                        {
                            lstPinnedResult.Add(foundEntity);
                        }
                        else
                        {
                            MessageBox.Show("Pinned Object not found during load.");
                        }
                    }

                    // PinObjects recomputes the pin's pose from its members; the saved pose is not
                    // used.
                    lstSectors[i].PinObjects(lstPinnedResult.ToArray()).OverrideID(newPData.ID);
                }

                // Insert Animations
                for (int j = 0; j < newData.arySectorData[i].Animations.Length; j++)
                {
                    AnimationData newAData = newData.arySectorData[i].Animations[j];
                    // The saved play mode integer is cast back to PlayMode.
                    Animation newAnimation = new Animation(newAData.Duration, newAData.Speed,
                        (PlayMode)newAData.PlayMode, lstSectors[i].FlagAnimation);
                    newAnimation.Repeat = newAData.Repeat;
                    newAnimation.OverrideID(newAData.ID);
                    AnimationFrame[] arFrames = new AnimationFrame[newAData.aryFrames.Length];
                    // Objects are added in saved order, which matches the order of each frame's
                    // states.
                    for (int k = 0; k < newAData.SelectedObjects.Length; k++)
                    {
                        MapEntity foundEntity = lstSectors[i].IdentifyEntity(newAData.SelectedObjects[k]);
                        if (foundEntity != null)
                        {
                            newAnimation.AddObject(foundEntity);
                        }
                        else
                        {
                            MessageBox.Show("Animated Object not found during load.");
                        }

                    }

                    // Frames are rebuilt with states in the same order as SelectedObjects.
                    for (int k = 0; k < arFrames.Length; k++)
                    {
                        arFrames[k] = new AnimationFrame(newAData.aryFrames[k].TimePosition);
                        arFrames[k].OverrideID(newAData.aryFrames[k].ID);
                        for (int l = 0; l < newAData.aryFrames[k].aryStates.Length; l++)
                        {
                            StateData newState = newAData.aryFrames[k].aryStates[l];
                            // State l belongs to the l-th object added above.
                            arFrames[k].States.Add(new ObjectState(newState.Position, newState.Forward, newState.Up));
                        }
                    }

                    // The animation is added directly and not deactivated, unlike AddAnimation.
                    newAnimation.Frames = arFrames;
                    lstSectors[i].Animations.Add(newAnimation);
                    lstSectors[i].Entities.Add(newAnimation);
                }

                // Insert Triggers
                for (int j = 0; j < newData.arySectorData[i].Triggers.Length; j++)
                {
                    // A trigger's kind is the first field that is not -1, checked in the order
                    // command, location, delay.
                    TriggerData newTData = newData.arySectorData[i].Triggers[j];

                    // Target may be null when its ID is not found; the trigger is still made.
                    MapEntity tgtEntity = lstSectors[i].IdentifyEntity(newTData.TargetObject);

                    // Identify Command Trigger
                    if (newTData.CommandIndex != -1)
                    {
                        // Command trigger; CommandIndex is stored as given.
                        lstSectors[i].AddCommandTrigger(tgtEntity, newTData.CommandIndex, newTData.Occurrences).OverrideID(newTData.ID);
                    }
                    // Identify Proximity Trigger
                    else if (newTData.LocationIndex != -1)
                    {
                        // LocationIndex holds the location's entity ID, as SaveMap writes it.
                        MapEntity tempLocation = lstSectors[i].IdentifyEntity(newTData.LocationIndex);
                        // Only a Location entity can serve; anything else is reported and the
                        // trigger is skipped.
                        if (tempLocation is Location)
                        {
                            lstSectors[i].AddProximityTrigger(tgtEntity, (Location)tempLocation, newTData.Occurrences).OverrideID(newTData.ID);
                        }
                        else
                        {
                            MessageBox.Show("No Location for Proximity Trigger found during load.");
                        }
                    }
                    // Identify Timed Trigger
                    else if (newTData.Delay != -1)
                    {
                        // Timed trigger with its saved delay.
                        lstSectors[i].AddTimedTrigger(tgtEntity, newTData.Delay, newTData.Occurrences).OverrideID(newTData.ID);
                    }
                }

                // Linking runs after all relays in the sector exist, so forward links resolve.
                if (newData.arySectorData[i].Relays != null)
                {
                    for (int j = 0; j < newData.arySectorData[i].Relays.Length; j++)
                    {
                        // Looked up by the saved ID restored earlier.
                        Relay refRelay = lstSectors[i].IdentifyEntity(newData.arySectorData[i].Relays[j].ID) as Relay;

                        RelayData relayData = newData.arySectorData[i].Relays[j];
                        for (int k = 0; k < relayData.aryLinked.Length; k++)
                        {
                            // An unresolved link ID falls back to refRelay itself instead of null.
                            lstSectors[i].LinkObjects(refRelay, lstSectors[i].IdentifyEntity(relayData.aryLinked[k]) ?? refRelay);
                        }
                    }
                }

                // Rebuilt once per sector after all bounds are in.
                lstSectors[i].CreateCollisionSphere();
            }
        }

        /// <summary>
        /// Saves the current Structure information to MapData for LevelManager operations.
        /// </summary>
        /// <returns>Data that represents the current Structure.</returns>
        public MapData SaveMap()
        {
            // Writes each sector's live state to MapData. Vertices and indices are copied as they
            // are, and no animated geometry is written. Interactive structures are reset before
            // their entries are written, which also moves their live vertices.
            MapData newMapData = new MapData();
            // One SectorData per sector, in the same order as lstSectors.
            SectorData[] newSectorData = new SectorData[lstSectors.Count];
            for(int outIndex = 0; outIndex < newSectorData.Length; outIndex++)
            {
                Sector loopSector = lstSectors[outIndex];
                AnimationData[] newAnimData = new AnimationData[loopSector.Animations.Count];
                TriggerData[] newTriggerData = new TriggerData[loopSector.Triggers.Count];
                LightData[] newLightData = new LightData[loopSector.Lights.Count];
                LocationData[] newLocationData = new LocationData[loopSector.Locations.Count];
                RelayData[] newRelayData = new RelayData[loopSector.Relays.Count];
                SpawnData[] newSpawnData = new SpawnData[loopSector.Spawns.Count];
                BoundData[] newBoundData = new BoundData[loopSector.Bounds.Count];
                // Static structures fill the front of this array and interactives the back, marked
                // by the last StructureData argument.
                StructureData[] newStructData = new StructureData[loopSector.Structures.Count + loopSector.Interactives.Count];
                PinnedData[] newPinnedData = new PinnedData[loopSector.PinnedStructures.Count];
                
                // Animated objects are written as IDs, so LoadMap can look them up again.
                for (int i = 0; i < lstSectors[outIndex].Animations.Count; i++)
                {
                    Animation tempAnim = lstSectors[outIndex].Animations[i];
                    MapEntity[] aryAnimated = tempAnim.AnimatedObjects;
                    int[] aryAniIndices = new int[aryAnimated.Length];
                    AnimationFrame[] aryFrames = tempAnim.Frames;
                    FrameData[] aryFData = new FrameData[aryFrames.Length];
                    for (int j = 0; j < aryAnimated.Length; j++)
                    {
                        aryAniIndices[j] = aryAnimated[j].ID;
                    }
                    for (int j = 0; j < aryFrames.Length; j++)
                    {
                        // One state per animated object. Each frame's States list must hold at
                        // least that many.
                        StateData[] aryState = new StateData[aryAnimated.Length];
                        for (int k = 0; k < aryState.Length; k++)
                        {
                            // State k pairs with aryAnimated[k], the order LoadMap uses when
                            // reading back.
                            aryState[k] = new StateData(aryFrames[j].States[k].Position,
                                aryFrames[j].States[k].Forward,
                                aryFrames[j].States[k].Up);
                        }
                        aryFData[j] = new FrameData(aryFrames[j].ID, aryFrames[j].TimePosition, aryState);
                    }

                    newAnimData[i] = new AnimationData(tempAnim.ID, (int)tempAnim.PlayMode, tempAnim.Duration, tempAnim.Speed, tempAnim.Repeat, aryAniIndices, aryFData);
                }

                // Each trigger writes -1 in the fields that do not apply, which LoadMap uses to
                // tell the kinds apart.
                for (int i = 0; i < newTriggerData.Length; i++)
                {
                    Trigger tempTrigger = loopSector.Triggers[i];
                    // -1 stays when the trigger has no target.
                    int tempTarget = -1;
                    int tempCom = -1;
                    int tempLoc = -1;
                    float tempDelay = -1;

                    if (tempTrigger.TargetObject != null)
                    {
                        tempTarget = tempTrigger.TargetObject.ID;
                    }

                    if (tempTrigger is CommandTrigger)
                    {
                        tempCom = (tempTrigger as CommandTrigger).CommandIndex;
                    }
                    else if (tempTrigger is ProximityTrigger)
                    {
                        if ((tempTrigger as ProximityTrigger).Location != null) tempLoc = (tempTrigger as ProximityTrigger).Location.ID;
                    }
                    else if (tempTrigger is TimedTrigger)
                    {
                        tempDelay = (tempTrigger as TimedTrigger).Delay;
                    }

                    // Occurrences are written from the trigger's Occurences property.
                    newTriggerData[i] = new TriggerData(tempTrigger.ID, tempTarget, tempTrigger.Occurences, tempCom, tempLoc, tempDelay);
                }

                for (int i = 0; i < newLightData.Length; i++)
                {
                    newLightData[i] = new LightData(loopSector.Lights[i].ID,
                        loopSector.Lights[i].Position,
                        loopSector.Lights[i].Forward,
                        loopSector.Lights[i].Up,
                        loopSector.Lights[i].Color, loopSector.Lights[i].Intensity, loopSector.Lights[i].Range);
                }

                for (int i = 0; i < newLocationData.Length; i++)
                {
                    // A location that is not a box is written as a sphere.
                    LocationBox tempRect = loopSector.Locations[i] as LocationBox;
                    if (tempRect != null)
                    {
                        newLocationData[i] = new LocationData(tempRect.ID, tempRect.Position, tempRect.Forward, tempRect.Up,
                            tempRect.WRadius, tempRect.HRadius, tempRect.DRadius);
                    }
                    else
                    {
                        // The sphere constructor overload writes only the radius.
                        newLocationData[i] = new LocationData(loopSector.Locations[i].ID, loopSector.Locations[i].Position,
                            (loopSector.Locations[i] as LocationSphere).Radius);
                    }
                }

                for (int i = 0; i < newRelayData.Length; i++)
                {
                    Relay[] tempRelayData = loopSector.Relays[i].Relays;
                    int[] tempRelayIndex = new int[tempRelayData.Length];

                    for (int j = 0; j < tempRelayData.Length; j++)
                    {
                        tempRelayIndex[j] = tempRelayData[j].ID;
                    }
                    newRelayData[i] = new RelayData(loopSector.Relays[i].ID, loopSector.Relays[i].Position, tempRelayIndex);
                }

                for (int i = 0; i < newSpawnData.Length; i++)
                {
                    newSpawnData[i] = new SpawnData(loopSector.Spawns[i].ID, loopSector.Spawns[i].SpawnID, loopSector.Spawns[i].Position, 
                        loopSector.Spawns[i].Count, loopSector.Spawns[i].Delay);
                }

                for (int i = 0; i < newBoundData.Length; i++)
                {
                    // Boxes write three half-sizes, spheres one radius, matching the dimension
                    // counts LoadMap checks.
                    BoundBox tempBox = loopSector.Bounds[i] as BoundBox;
                    if (tempBox != null)
                    {
                        newBoundData[i] = new BoundData(tempBox.ID, tempBox.Position,
                            tempBox.Forward, tempBox.Up, tempBox.IsLadder, tempBox.WRadius, tempBox.HRadius, tempBox.DRadius);
                    }
                    else
                    {
                        newBoundData[i] = new BoundData(loopSector.Bounds[i].ID, loopSector.Bounds[i].Position, loopSector.Bounds[i].IsLadder,
                            (loopSector.Bounds[i] as BoundSphere).Radius);
                    }
                }

                // Saved ranges point into the same full vertex and index arrays written below.
                for (int i = 0; i < loopSector.Structures.Count; i++)
                {
                    StaticStructure tempStruct = loopSector.Structures[i];
                    newStructData[i] = new StructureData(tempStruct.ID, tempStruct.Position, tempStruct.Forward, tempStruct.Up,
                        tempStruct.WRadius, tempStruct.HRadius, tempStruct.DRadius,
                        tempStruct.StartVertex, tempStruct.VertexCount, tempStruct.StartIndex, tempStruct.IndexCount,
                        tempStruct.TexStart, tempStruct.TexDimension, BoundType.Null, false);
                }

                // Interactive structures follow the static ones in the array.
                for (int i = 0; i < loopSector.Interactives.Count; i++)
                {
                    InteractiveStructure tempInteractive = loopSector.Interactives[i];
                    // Reset before writing, so the saved data holds each interactive's reset pose.
                    loopSector.ResetObject(tempInteractive);
                    // The last argument true marks the entry as interactive for LoadMap.
                    newStructData[loopSector.Structures.Count + i] = new StructureData(tempInteractive.ID, tempInteractive.Position, tempInteractive.Forward, tempInteractive.Up,
                        tempInteractive.WRadius, tempInteractive.HRadius, tempInteractive.DRadius,
                        tempInteractive.StartVertex, tempInteractive.VertexCount, tempInteractive.StartIndex, tempInteractive.IndexCount,
                        tempInteractive.TexStart, tempInteractive.TexDimension, tempInteractive.BoundType, true);
                }

                // Members are written by ID, so LoadMap rebuilds the group with PinObjects.
                for (int i = 0; i < newPinnedData.Length; i++)
                {
                    PinnedStructure tempStruct = loopSector.PinnedStructures[i];
                    MapEntity[] pinned = tempStruct.Pinned;
                    int[] indexArray = new int[pinned.Length];
                    for (int j = 0; j < indexArray.Length; j++)
                    {
                        indexArray[j] = pinned[j].ID;
                    }

                    newPinnedData[i] = new PinnedData(tempStruct.ID, tempStruct.Position, tempStruct.Forward, tempStruct.Up, indexArray);
                }

                // The two nulls leave the animated vertex and index arrays empty.
                newSectorData[outIndex] = new SectorData(loopSector.Vertices.ToArray(), loopSector.Indices.ToArray(), 
                    null, null, lstSectors[outIndex].TextureIndex, 
                    newAnimData, newTriggerData, newLightData, newLocationData, newRelayData, newSpawnData, newBoundData, newStructData, newPinnedData);
            }
            // Map data holds the sectors in lstSectors order.
            newMapData.arySectorData = newSectorData;
            return newMapData;
        }

        /// <summary>
        /// Same as SaveMap, except geometry is split. Non-animated static structures go to the main
        /// arrays; animated statics and all interactives go to the animated arrays. Each
        /// structure's ranges are rewritten to its new place in whichever array it landed in.
        /// </summary>
        public MapData ExportMap()
        {
            // Entity data is written exactly as in SaveMap; only the structure and geometry
            // handling differ.
            MapData newMapData = new MapData();
            SectorData[] newSectorData = new SectorData[lstSectors.Count];
            for(int outIndex = 0; outIndex < newSectorData.Length; outIndex++)
            {
                Sector loopSector = lstSectors[outIndex];
                // Output lists for unmoving geometry.
                List<CustomVD> listVerts = new List<CustomVD>(loopSector.Vertices.Count);
                List<short> listInds = new List<short>(loopSector.Indices.Count);
                // Output lists for geometry that can move.
                List<CustomVD> listAniVerts = new List<CustomVD>(loopSector.Vertices.Count);
                List<short> listAniInds = new List<short>(loopSector.Indices.Count);

                AnimationData[] newAnimData = new AnimationData[loopSector.Animations.Count];
                TriggerData[] newTriggerData = new TriggerData[loopSector.Triggers.Count];
                LightData[] newLightData = new LightData[loopSector.Lights.Count];
                LocationData[] newLocationData = new LocationData[loopSector.Locations.Count];
                RelayData[] newRelayData = new RelayData[loopSector.Relays.Count];
                SpawnData[] newSpawnData = new SpawnData[loopSector.Spawns.Count];
                BoundData[] newBoundData = new BoundData[loopSector.Bounds.Count];
                StructureData[] newStructData = new StructureData[loopSector.Structures.Count + loopSector.Interactives.Count];
                PinnedData[] newPinnedData = new PinnedData[loopSector.PinnedStructures.Count];
                
                for (int i = 0; i < lstSectors[outIndex].Animations.Count; i++)
                {
                    Animation tempAnim = lstSectors[outIndex].Animations[i];
                    MapEntity[] aryAnimated = tempAnim.AnimatedObjects;
                    int[] aryAniIndices = new int[aryAnimated.Length];
                    AnimationFrame[] aryFrames = tempAnim.Frames;
                    FrameData[] aryFData = new FrameData[aryFrames.Length];
                    for (int j = 0; j < aryAnimated.Length; j++)
                    {
                        aryAniIndices[j] = aryAnimated[j].ID;
                    }
                    for (int j = 0; j < aryFrames.Length; j++)
                    {
                        StateData[] aryState = new StateData[aryAnimated.Length];
                        for (int k = 0; k < aryState.Length; k++)
                        {
                            aryState[k] = new StateData(aryFrames[j].States[k].Position,
                                aryFrames[j].States[k].Forward,
                                aryFrames[j].States[k].Up);
                        }
                        aryFData[j] = new FrameData(aryFrames[j].ID, aryFrames[j].TimePosition, aryState);
                    }

                    newAnimData[i] = new AnimationData(tempAnim.ID, (int)tempAnim.PlayMode, tempAnim.Duration, tempAnim.Speed, tempAnim.Repeat, aryAniIndices, aryFData);
                }

                for (int i = 0; i < newTriggerData.Length; i++)
                {
                    Trigger tempTrigger = loopSector.Triggers[i];
                    int tempTarget = -1;
                    int tempCom = -1;
                    int tempLoc = -1;
                    float tempDelay = -1;

                    if (tempTrigger.TargetObject != null)
                    {
                        tempTarget = tempTrigger.TargetObject.ID;
                    }

                    if (tempTrigger is CommandTrigger)
                    {
                        tempCom = (tempTrigger as CommandTrigger).CommandIndex;
                    }
                    else if (tempTrigger is ProximityTrigger)
                    {
                        if ((tempTrigger as ProximityTrigger).Location != null) tempLoc = (tempTrigger as ProximityTrigger).Location.ID;
                    }
                    else if (tempTrigger is TimedTrigger)
                    {
                        tempDelay = (tempTrigger as TimedTrigger).Delay;
                    }

                    newTriggerData[i] = new TriggerData(tempTrigger.ID, tempTarget, tempTrigger.Occurences, tempCom, tempLoc, tempDelay);
                }

                for (int i = 0; i < newLightData.Length; i++)
                {
                    newLightData[i] = new LightData(loopSector.Lights[i].ID,
                        loopSector.Lights[i].Position,
                        loopSector.Lights[i].Forward,
                        loopSector.Lights[i].Up,
                        loopSector.Lights[i].Color, loopSector.Lights[i].Intensity, loopSector.Lights[i].Range);
                }

                for (int i = 0; i < newLocationData.Length; i++)
                {
                    LocationBox tempRect = loopSector.Locations[i] as LocationBox;
                    if (tempRect != null)
                    {
                        newLocationData[i] = new LocationData(tempRect.ID, tempRect.Position, tempRect.Forward, tempRect.Up,
                            tempRect.WRadius, tempRect.HRadius, tempRect.DRadius);
                    }
                    else
                    {
                        newLocationData[i] = new LocationData(loopSector.Locations[i].ID, loopSector.Locations[i].Position,
                            (loopSector.Locations[i] as LocationSphere).Radius);
                    }
                }

                for (int i = 0; i < newRelayData.Length; i++)
                {
                    Relay[] tempRelayData = loopSector.Relays[i].Relays;
                    int[] tempRelayIndex = new int[tempRelayData.Length];

                    for (int j = 0; j < tempRelayData.Length; j++)
                    {
                        tempRelayIndex[j] = tempRelayData[j].ID;
                    }
                    newRelayData[i] = new RelayData(loopSector.Relays[i].ID, loopSector.Relays[i].Position, tempRelayIndex);
                }

                for (int i = 0; i < newSpawnData.Length; i++)
                {
                    newSpawnData[i] = new SpawnData(loopSector.Spawns[i].ID, loopSector.Spawns[i].SpawnID, loopSector.Spawns[i].Position, 
                        loopSector.Spawns[i].Count, loopSector.Spawns[i].Delay);
                }

                for (int i = 0; i < newBoundData.Length; i++)
                {
                    BoundBox tempBox = loopSector.Bounds[i] as BoundBox;
                    if (tempBox != null)
                    {
                        newBoundData[i] = new BoundData(tempBox.ID, tempBox.Position,
                            tempBox.Forward, tempBox.Up, tempBox.IsLadder, tempBox.WRadius, tempBox.HRadius, tempBox.DRadius);
                    }
                    else
                    {
                        newBoundData[i] = new BoundData(loopSector.Bounds[i].ID, loopSector.Bounds[i].Position, loopSector.Bounds[i].IsLadder,
                            (loopSector.Bounds[i] as BoundSphere).Radius);
                    }
                }

                // Both offsets are set in every branch before use.
                int vertexOffset;
                int indexOffset;
                // Each structure is appended at the current end of its target list, and that
                // position becomes its saved start.
                for (int i = 0; i < loopSector.Structures.Count; i++)
                {
                    StaticStructure tempStruct = loopSector.Structures[i];
                    // Animated statics go to the animated arrays.
                    if (!tempStruct.IsAnimated)
                    {
                        vertexOffset = listVerts.Count;
                        indexOffset = listInds.Count;
                        // CopyGeometry rebases the indices onto the copied vertices.
                        CopyGeometry(loopSector, tempStruct, listVerts, listInds);
                    }
                    else
                    {
                        // Offsets are taken from the animated lists, since the copy goes there.
                        vertexOffset = listAniVerts.Count;
                        indexOffset = listAniInds.Count;
                        CopyGeometry(loopSector, tempStruct, listAniVerts, listAniInds);
                    }

                    newStructData[i] = new StructureData(tempStruct.ID, tempStruct.Position, tempStruct.Forward, tempStruct.Up,
                        tempStruct.WRadius, tempStruct.HRadius, tempStruct.DRadius,
                        vertexOffset, tempStruct.VertexCount, indexOffset, tempStruct.IndexCount,
                        tempStruct.TexStart, tempStruct.TexDimension, BoundType.Null, false);
                }

                // Interactives always go to the animated arrays.
                for (int i = 0; i < loopSector.Interactives.Count; i++)
                {
                    InteractiveStructure tempInteractive = loopSector.Interactives[i];
                    // Reset before copying, so exported geometry is in the reset pose.
                    loopSector.ResetObject(tempInteractive);
                    // Offset read before CopyGeometry appends.
                    vertexOffset = listAniVerts.Count;
                    indexOffset = listAniInds.Count;
                    CopyGeometry(loopSector, tempInteractive, listAniVerts, listAniInds);
                    newStructData[loopSector.Structures.Count + i] = new StructureData(tempInteractive.ID, tempInteractive.Position, tempInteractive.Forward, tempInteractive.Up,
                        tempInteractive.WRadius, tempInteractive.HRadius, tempInteractive.DRadius,
                        vertexOffset, tempInteractive.VertexCount, indexOffset, tempInteractive.IndexCount,
                        tempInteractive.TexStart, tempInteractive.TexDimension, tempInteractive.BoundType, true);
                }

                for (int i = 0; i < newPinnedData.Length; i++)
                {
                    PinnedStructure tempStruct = loopSector.PinnedStructures[i];
                    MapEntity[] pinned = tempStruct.Pinned;
                    int[] indexArray = new int[pinned.Length];
                    for (int j = 0; j < indexArray.Length; j++)
                    {
                        indexArray[j] = pinned[j].ID;
                    }

                    newPinnedData[i] = new PinnedData(tempStruct.ID, tempStruct.Position, tempStruct.Forward, tempStruct.Up, indexArray);
                }

                // Both static and animated arrays are written, with TextureIndex carried over.
                newSectorData[outIndex] = new SectorData(listVerts.ToArray(), listInds.ToArray(),
                    listAniVerts.ToArray(), listAniInds.ToArray(), lstSectors[outIndex].TextureIndex,
                    newAnimData, newTriggerData, newLightData, newLocationData, newRelayData, newSpawnData, newBoundData, newStructData, newPinnedData);
            }
            newMapData.arySectorData = newSectorData;
            return newMapData;
        }

        /// <summary>
        /// Copies a structure's vertices and indices to the end of the lists, its indices moved onto the copied vertices.
        /// </summary>
        private static void CopyGeometry(Sector fromSector, PalettedStructure fromStruct, List<CustomVD> toVertices, List<short> toIndices)
        {
            // New start position of this structure's vertices in the target list.
            int vertexOffset = toVertices.Count;
            for (int j = fromStruct.StartVertex; j < fromStruct.StartVertex + fromStruct.VertexCount; j++)
            {
                toVertices.Add(fromSector.Vertices[j]);
            }
            for (int j = fromStruct.StartIndex; j < fromStruct.StartIndex + fromStruct.IndexCount; j++)
            {
                // Rebases each index. For example, a structure at StartVertex 50 copied into a
                // list holding 10 vertices turns stored index 52 into 52 + (10 - 50) = 12.
                toIndices.Add((short)(fromSector.Indices[j] + (vertexOffset - fromStruct.StartVertex)));
            }
        }

        /// <summary>
        /// Removes all content for the Content Manager being used for the structure.
        /// </summary>
        public void Unload()
        {
            // Releases the loaded models and effects.
            mapManager.Unload();
            // Clones and render states are not owned by the manager, so they are disposed here.
            // Draw must not run after this call.
            aryEffects[EFFECT_SPAWN].Dispose(); aryEffects[EFFECT_RELAY].Dispose();
            stateWireframe.Dispose(); stateNoCull.Dispose();
        }

        /// <summary>
        /// Advances every sector by the same time step.
        /// </summary>
        public void Update(float tSeconds)
        {
            // Sectors update in list order; visibility does not affect updating.
            for (int i = 0; i < lstSectors.Count; i++)
            {
                lstSectors[i].Update(tSeconds);
            }
        }

        #endregion
    }
}
