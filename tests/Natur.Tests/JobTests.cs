/*
 * Drives the map editor through Editor.Run as a user would, with one test for each task the editor
 * offers. Each test clicks named HUD fields or screen points, releases keys and advances frames,
 * then checks the HUD windows, the current Map.Sector and editor values read by name through Get.
 * The steps inside a test depend on their order, because each click acts on whatever earlier
 * clicks selected, opened or chose. The first test checks that Run starts with one sector and no
 * entities, and the later tests build on that start. Files written by Save and Export are found
 * through SavedFile, keyed by container and file name.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using GameComponents;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content.Pipeline.Serialization.Intermediate;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Natur.MapManager;
using Xunit;

namespace Natur.Tests
{
    /// <summary>
    /// One test for each task the editor offers, through Run as a user drives it.
    /// </summary>
    public class JobTests
    {
        /// <summary>
        /// Reads the text of a named field in a window. The cast throws if the field is not a
        /// HUD.TextField, so a wrong field fails the test instead of yielding some other value.
        /// </summary>
        private static string Text( HUD.Window window, string field )
        {
            return ( (HUD.TextField)window[field] ).Text;
        }

        [Fact]
        public void StartShowsThePanelsOverAnEmptySectorAndUpdatesTheGCFigure()
        {
            Editor.Run( editor =>
            {
                HUD top = editor.Hud( "hudMapManager" );
                // All six buttons must be present as field names of the Main window; their order
                // is not checked.
                foreach( string button in new[] { "Load", "Save", "Export", "About", "Exit", "Help" } )
                {
                    Assert.Contains( button, top["Main"].FieldNames );
                }
                Assert.True( editor.Hud( "hudView" ).IsVisible && editor.Hud( "hudConstruction" ).IsVisible && editor.Hud( "hudTexture" ).IsVisible );
                Assert.True( editor.Hud( "hudTransform" ).IsVisible );
                Assert.Equal( 1, editor.Map.SectorCount );
                Assert.Empty( editor.Sector.Entities );
                // A frame runs before the GC figure is read so the Simulation window has been
                // refreshed. int.Parse throws on an empty or non-numeric text, which also fails
                // the test.
                editor.Frame();
                Assert.True( int.Parse( Text( top["Simulation"], "GC" ) ) > 0 );
            } );
        }

        [Fact]
        public void LookingAroundMovesTheViewAndShiftFliesUp()
        {
            Editor.Run( editor =>
            {
                Player camera = editor.Get<Player>( "camera" );
                Vector3 start = camera.Position;
                // Stride and Turn only set input; the half-second frame after them applies both at
                // once.
                camera.Stride( 1f );
                camera.Turn( 1f );
                editor.Frame( 0.5f );
                // Projecting the displacement onto Vector3.Forward measures only the forward
                // travel, so any sideways drift from the turn does not count toward the 0.5
                // needed.
                Assert.True( Vector3.Dot( camera.Position - start, Vector3.Forward ) > 0.5f );
                // Vector3.Forward is (0, 0, -1), so a negative X after a positive Turn means the
                // view swung toward -X.
                Assert.True( camera.Forward.X < 0 );
                Assert.Equal( camera.LookAt, editor.Get<Matrix>( "viewMat" ) );
                // Fly is checked in a second frame, after MovementType is set to Fly, and must
                // raise Y by more than half a unit from the start.
                camera.MovementType = MoveType.Fly;
                camera.Fly( 1f );
                editor.Frame( 0.5f );
                Assert.True( camera.Position.Y > start.Y + 0.5f );
            } );
        }

        [Fact]
        public void SaveWritesTheFirstFreeMapFile()
        {
            Editor.Run( editor =>
            {
                // The Save button and a released F8 both save. The first save takes Map_0.xml, and
                // the second finds that name in use and writes Map_1.xml.
                editor.Click( "hudMapManager", "Main", "Save" );
                editor.Release( Keys.F8 );
                Assert.True( File.Exists( editor.SavedFile( "Maps", "Map_0.xml" ) ) );
                Assert.True( File.Exists( editor.SavedFile( "Maps", "Map_1.xml" ) ) );
            } );
        }

        [Fact]
        public void LoadListsTheSavedMapsAndOkBringsTheMapBack()
        {
            Editor.Run( editor =>
            {
                // The File window is held so its visibility can be checked after each step.
                HUD.Window file = editor.Hud( "hudMapManager" )["File"];
                // F5 opens the File list before any map has been saved, and Ok still closes it.
                editor.Release( Keys.F5 );
                editor.Click( "hudMapManager", "File", "Ok" );
                Assert.False( file.IsVisible );
                // A light and a spawn are saved with F8 and then deleted from the sector, so the
                // single light and spawn found later can only have come back through the load.
                editor.Click( "hudConstruction", "Main", "AddLight" );
                editor.Click( "hudConstruction", "Main", "AddSpawn" );
                editor.Release( Keys.F8 );
                editor.Sector.DeleteObject( editor.Sector.Entities.ToArray() );
                editor.Release( Keys.F5 );
                Assert.True( file.IsVisible );
                // The saved maps are listed as fields named after their files; clicking one sets
                // currentFile.
                editor.Click( "hudMapManager", "File", "Map_0.xml" );
                Assert.Equal( "Map_0.xml", editor.Get<string>( "currentFile" ) );
                editor.Click( "hudMapManager", "File", "Ok" );
                Assert.False( file.IsVisible );
                Assert.Single( editor.Sector.Lights );
                Assert.Single( editor.Sector.Spawns );
                // The Load button opens the same File window, and Cancel closes it.
                editor.Click( "hudMapManager", "Main", "Load" );
                editor.Click( "hudMapManager", "File", "Cancel" );
                Assert.False( file.IsVisible );
            } );
        }

        [Fact]
        public void ExportSplitsStaticAndAnimatedVertices()
        {
            Editor.Run( editor =>
            {
                // Eight vertices for a plain structure, five for one that joins an animation and
                // three for an interactive structure, all sharing the indices 0, 1, 2.
                CustomVD[] cube = new CustomVD[8];
                short[] indices = { 0, 1, 2 };
                editor.Sector.AddStructure( cube, indices, Vector3.Zero, Vector3.Forward, Vector3.Up, Vector2.Zero, Vector2.One, 1, 1, 1 );
                MapEntity moving = editor.Sector.AddStructure( new CustomVD[5], indices, Vector3.One, Vector3.Forward, Vector3.Up, Vector2.Zero, Vector2.One, 1, 1, 1 );
                ( (Animation)editor.Sector.AddAnimation() ).AddObject( moving );
                editor.Sector.AddInteractiveStructure( new CustomVD[3], indices, Vector3.Zero, Vector3.Forward, Vector3.Up, Vector2.Zero, Vector2.One, 1, 1, 1, BoundType.Box );
                editor.Click( "hudMapManager", "Main", "Export" );
                MapData data;
                using( XmlReader reader = XmlReader.Create( editor.SavedFile( "Exports", "Exported_0.xml" ) ) )
                {
                    data = IntermediateSerializer.Deserialize<MapData>( reader, null );
                }
                // Vertices holds only the plain structure's 8; DVertices holds the animated 5 plus
                // the interactive 3, also 8.
                Assert.Equal( 8, data.arySectorData[0].Vertices.Length );
                Assert.Equal( 8, data.arySectorData[0].DVertices.Length );
                // Each dynamic structure's indices are offset by its start in DVertices: the
                // animated one keeps 0, 1, 2, and the interactive one, starting at vertex 5,
                // becomes 5, 6, 7.
                Assert.Equal( new short[] { 0, 1, 2, 5, 6, 7 }, data.arySectorData[0].DIndices );
                // Structures[2] is the interactive one. Its start vertex 5 and start index 3 come
                // right after the animated structure's 5 vertices and 3 indices.
                StructureData interactive = data.arySectorData[0].Structures[2];
                Assert.Equal( new[] { 5, 3 }, new[] { interactive.StartVertex, interactive.StartIndex } );

                // No storage device (the selector cancelled): Export, Save and Load do nothing
                editor.Set( "storageDevice", null );
                editor.Click( "hudMapManager", "Main", "Export" );
                editor.Release( Keys.F8 );
                editor.Release( Keys.F5 );
                editor.Click( "hudMapManager", "File", "Ok" );
                // Only Exported_0.xml is in the export folder, so the second Export wrote nothing.
                Assert.Single( Directory.GetFiles( Path.GetDirectoryName( editor.SavedFile( "Exports", "Exported_0.xml" ) ) ) );
            } );
        }

        [Fact]
        public void AboutHelpAndTheQuickGuideToggle()
        {
            Editor.Run( editor =>
            {
                HUD top = editor.Hud( "hudMapManager" );
                // About toggles its window: the first click shows it and the second hides it.
                editor.Click( "hudMapManager", "Main", "About" );
                Assert.True( top["About"].IsVisible );
                editor.Click( "hudMapManager", "Main", "About" );
                Assert.False( top["About"].IsVisible );
                // Help opens the Guide window, and a released F12 opens QuickGuide.
                editor.Click( "hudMapManager", "Main", "Help" );
                Assert.True( top["Guide"].IsVisible );
                editor.Release( Keys.F12 );
                Assert.True( top["QuickGuide"].IsVisible );
            } );
        }

        [Fact]
        public void ExitAsksFirstAndCancelStays()
        {
            Editor.Run( editor =>
            {
                HUD.Window message = editor.Hud( "hudMapManager" )["Message"];
                // Exit does not quit at once. It shows the Message window with a question and
                // stores ExitNatur as callbackConfirm, so quitting waits on the message's answer.
                editor.Click( "hudMapManager", "Main", "Exit" );
                Assert.True( message.IsVisible );
                Assert.Equal( "Are you sure you want to quit?", Text( message, "Text" ) );
                Assert.Equal( "ExitNatur", editor.Get<Delegate>( "callbackConfirm" ).Method.Name );
                editor.Click( "hudMapManager", "Message", "Cancel" );
                Assert.False( message.IsVisible );
                // menuState is read as an object and compared through ToString, because only its
                // name is checked.
                Assert.Equal( "Normal", editor.Get<object>( "menuState" ).ToString() );
            } );
        }

        [Fact]
        public void SectorsAreAddedSteppedHiddenAndCountTheirVertices()
        {
            Editor.Run( editor =>
            {
                HUD.Window sectors = editor.Hud( "hudMapManager" )["Sectors"];
                // NewSector adds a second sector and makes it current, and the Current field shows
                // its index 1.
                editor.Click( "hudMapManager", "Sectors", "NewSector" );
                Assert.Equal( 2, editor.Map.SectorCount );
                Assert.Equal( "1", Text( sectors, "Current" ) );
                // Stepping stops at both ends instead of wrapping. Next on sector 1 of 2 keeps 1,
                // and two Previous clicks go 1 → 0 → 0.
                editor.Click( "hudMapManager", "Sectors", "Next" );
                Assert.Equal( 1, editor.Get<int>( "currentSector" ) );
                editor.Click( "hudMapManager", "Sectors", "Previous" );
                editor.Click( "hudMapManager", "Sectors", "Previous" );
                Assert.Equal( "0", Text( sectors, "Current" ) );
                // IsVisible toggles the current sector; the second click shows it again before the
                // sphere is added.
                editor.Click( "hudMapManager", "Sectors", "IsVisible" );
                Assert.False( editor.Sector.IsVisible );
                editor.Click( "hudMapManager", "Sectors", "IsVisible" );

                editor.Click( "hudConstruction", "Main", "AddStructure" );
                editor.Click( "hudCreateStructure", "BaseType", "Sphere" );
                editor.Click( "hudCreateStructure", "Confirmation", "Ok" );
                // A frame runs before each read of the Vertices field so the figure reflects the
                // sphere just added or deleted.
                editor.Frame();
                Assert.Equal( "0.01", Text( sectors, "Vertices" ) );
                // The new sphere is still selected after Ok, so Delete removes it. Its vertices
                // leave the sector, and the figure falls to 0.
                editor.Release( Keys.Delete );
                editor.Frame();
                Assert.Empty( editor.Sector.Vertices );
                Assert.Equal( "0", Text( sectors, "Vertices" ) );
            } );
        }

        [Fact]
        public void TheViewPanelChoosesTheLayerAndTogglesPanels()
        {
            Editor.Run( editor =>
            {
                HUD view = editor.Hud( "hudView" );
                // The chosen layer's button is drawn White and the others Gray.
                editor.Click( "hudView", "Main", "Bound" );
                Assert.Equal( LayerType.Bound, editor.Get<LayerType>( "currentLayer" ) );
                Assert.Equal( Color.White, view["Main"]["Bound"].DrawColor );
                Assert.Equal( Color.Gray, view["Main"]["Construction"].DrawColor );
                // showBounds starts true, and one click turns it off.
                editor.Click( "hudView", "Main", "VisibleBound" );
                Assert.False( editor.Get<bool>( "showBounds" ) );

                // hudConstruction's top is recorded before the view window is hidden; the panel
                // below then moves up.
                int constructionTop = editor.Hud( "hudConstruction" ).Rect.Y;
                editor.Click( "hudView", "System", "ToggleWindow" );
                Assert.False( view["Main"].IsVisible );
                Assert.True( editor.Hud( "hudConstruction" ).Rect.Y < constructionTop );

                // After these three toggles the animation and trigger panels are visible and
                // hudView as a whole is hidden.
                editor.Click( "hudMapManager", "System", "ToggleAnimations" );
                editor.Click( "hudMapManager", "System", "ToggleTrigger" );
                editor.Click( "hudMapManager", "System", "ToggleVCT" );
                Assert.True( editor.Hud( "hudAnimation" ).IsVisible && editor.Hud( "hudTrigger" ).IsVisible );
                Assert.False( view.IsVisible );
            } );
        }

        [Fact]
        public void CreateStructureAddsTheChosenShapeWithItsBoundPinned()
        {
            Editor.Run( editor =>
            {
                editor.Click( "hudConstruction", "Main", "AddStructure" );
                // Cube, axis X and Convex fill the preview array aryCustomVerts with 24 vertices
                // and set the Amount field to 55 before anything is added.
                editor.Click( "hudCreateStructure", "BaseType", "Cube" );
                editor.Click( "hudCreateStructure", "Axis", "X" );
                editor.Click( "hudCreateStructure", "Protrusion", "Convex" );
                Assert.Equal( 24, editor.Get<CustomVD[]>( "aryCustomVerts" ).Length );
                Assert.Equal( "55", Text( editor.Hud( "hudCreateStructure" )["Protrusion"], "Amount" ) );
                // Ok adds one structure and one BoundBox, pins them together and selects the
                // resulting PinnedStructure, which has two parts.
                editor.Click( "hudCreateStructure", "Confirmation", "Ok" );
                Assert.Single( editor.Sector.Structures );
                Assert.IsType<BoundBox>( Assert.Single( editor.Sector.Bounds ) );
                PinnedStructure group = Assert.IsType<PinnedStructure>( Assert.Single( editor.Selected ) );
                Assert.Equal( 2, group.Pinned.Length );

                editor.Click( "hudConstruction", "Main", "AddStructure" );
                // Cancel leaves the sector with its one structure.
                editor.Click( "hudCreateStructure", "Confirmation", "Cancel" );
                Assert.Single( editor.Sector.Structures );
            } );
        }

        [Fact]
        public void AddButtonsPlaceTheirObjectsAndSelectThem()
        {
            Editor.Run( editor =>
            {
                // The bound shape starts as a box; the Sphere button switches later bounds and
                // locations to spheres.
                editor.Click( "hudConstruction", "Main", "AddBound" );
                Assert.IsType<BoundBox>( Assert.Single( editor.Selected ) );
                editor.Click( "hudConstruction", "Main", "Sphere" );
                editor.Click( "hudConstruction", "Main", "AddBound" );
                Assert.IsType<BoundSphere>( Assert.Single( editor.Selected ) );
                editor.Click( "hudConstruction", "Main", "AddLocation" );
                Assert.IsType<LocationSphere>( Assert.Single( editor.Selected ) );
                // Each Add button replaces the selection with its new object, so only the light is
                // selected at the end. Six entities exist: two bounds, a location, a spawn, a
                // relay and the light.
                editor.Click( "hudConstruction", "Main", "AddSpawn" );
                editor.Click( "hudConstruction", "Main", "AddRelay" );
                editor.Click( "hudConstruction", "Main", "AddLight" );
                Light light = Assert.IsType<Light>( Assert.Single( editor.Selected ) );
                // The light is placed at structPosition, the placement point the Add buttons use.
                Assert.Equal( editor.Get<Vector3>( "structPosition" ), light.Position );
                Assert.Equal( 6, editor.Sector.Entities.Count );
                // A click at (1250, 300) empties the selection, as
                // AClickInTheViewPicksOnTheCurrentLayer checks.
                editor.Click( 1250, 300 );
                editor.Click( "hudConstruction", "Main", "Box" );
                editor.Click( "hudConstruction", "Main", "AddStructure" );
                editor.Click( "hudCreateStructure", "BaseType", "Wall" );
                editor.Click( "hudCreateStructure", "Confirmation", "Ok" );
                // With the Box shape chosen, the location is a LocationBox whose DRadius is twice
                // the wall's, compared to three decimals.
                editor.Click( "hudConstruction", "Main", "AddLocation" );
                LocationBox room = Assert.IsType<LocationBox>( Assert.Single( editor.Selected ) );
                Assert.Equal( 2 * editor.Sector.Structures[0].DRadius, room.DRadius, 3 );
                // AddInteractive adds nothing and shows a message instead.
                editor.Click( "hudConstruction", "Main", "AddInteractive" );
                Assert.Equal( "Interactive Structures have been temporarily disabled.", Text( editor.Hud( "hudMapManager" )["Message"], "Text" ) );
            } );
        }

        [Fact]
        public void AClickInTheViewPicksOnTheCurrentLayer()
        {
            Editor.Run( editor =>
            {
                editor.Click( "hudConstruction", "Main", "AddStructure" );
                editor.Click( "hudCreateStructure", "BaseType", "Cube" );
                editor.Click( "hudCreateStructure", "Confirmation", "Ok" );
                // A fresh empty list replaces lstSelected so the next click starts with nothing
                // selected.
                editor.Set( "lstSelected", new System.Collections.Generic.List<MapEntity>() );
                // (640, 360) hits the cube. On the Construction layer the pick returns the cube's
                // pinned group, not the structure alone.
                editor.Click( 640, 360 );
                Assert.IsType<PinnedStructure>( Assert.Single( editor.Selected ) );
                // The Location layer has nothing under that point, so the click leaves the
                // selection empty.
                editor.Click( "hudView", "Main", "Location" );
                editor.Click( 640, 360 );
                Assert.Empty( editor.Selected );
                // On the Bound layer the cube's pinned box is hit, and the selection again holds
                // the group.
                editor.Click( "hudView", "Main", "Bound" );
                editor.Click( 640, 360 );
                Assert.IsType<PinnedStructure>( Assert.Single( editor.Selected ) );
                editor.Click( 1250, 300 );
                Assert.Empty( editor.Selected );
            } );
        }

        [Fact]
        public void TheSelectionIsScaledPaintedPinnedAndDeleted()
        {
            Editor.Run( editor =>
            {
                // Ok without picking a BaseType still adds a structure, and the test uses it as
                // Structures[0].
                editor.Click( "hudConstruction", "Main", "Box" );
                editor.Click( "hudConstruction", "Main", "AddStructure" );
                editor.Click( "hudCreateStructure", "Confirmation", "Ok" );
                StaticStructure wall = editor.Sector.Structures[0];
                float height = wall.HRadius;
                // IncreaseHeight and a released OemPlus each add 0.25 to HRadius, so two steps
                // give height + 0.5.
                editor.Click( "hudTransform", "Main", "IncreaseHeight" );
                Assert.Equal( height + 0.25f, wall.HRadius, 3 );
                editor.Release( Keys.OemPlus );
                Assert.Equal( height + 0.5f, wall.HRadius, 3 );
                // ActiveTex selects tile (0.125, 0), and Paint copies it to the selected wall's
                // TexStart.
                editor.Click( "hudTexture", "Main", "ActiveTex" );
                editor.Click( "hudConstruction", "Main", "Paint" );
                Assert.Equal( new Vector2( 0.125f, 0 ), wall.TexStart );

                editor.Click( "hudConstruction", "Main", "AddRelay" );
                MapEntity relay = editor.Selected[0];
                // AddSelected is called by name with one MapEntity array argument, and it adds the
                // wall to the relay already selected.
                editor.Call( "AddSelected", new object[] { new MapEntity[] { wall } } );
                // Pin with two objects selected sets the wall's IsPinned; Unpin clears it.
                editor.Click( "hudConstruction", "Main", "Pin" );
                Assert.True( wall.IsPinned );
                editor.Click( "hudConstruction", "Main", "Unpin" );
                Assert.False( wall.IsPinned );
                editor.Click( "hudConstruction", "Main", "VertexSnap" );
                Assert.False( editor.Get<bool>( "vSnap" ) );

                // The crate is added after the wall, so its vertices and indices sit behind the
                // wall's in the sector arrays.
                InteractiveStructure crate = (InteractiveStructure)editor.Sector.AddInteractiveStructure( new CustomVD[3], new short[] { 0, 1, 2 },
                    Vector3.Zero, Vector3.Forward, Vector3.Up, Vector2.Zero, Vector2.One, 1, 1, 1, BoundType.Box );
                editor.Call( "AddSelected", new object[] { new MapEntity[] { wall, relay } } );
                // Deleting the wall and relay compacts the arrays: the crate's start vertex and
                // start index drop to 0, and Indices holds only its triangle.
                editor.Release( Keys.Delete );
                Assert.Empty( editor.Sector.Structures );
                Assert.Empty( editor.Sector.Relays );
                Assert.Equal( new[] { 0, 0 }, new[] { crate.StartVertex, crate.StartIndex } );
                Assert.Equal( new short[] { 0, 1, 2 }, editor.Sector.Indices );
                editor.Call( "AddSelected", new object[] { new MapEntity[] { crate } } );
                editor.Release( Keys.Delete );
                Assert.Empty( editor.Sector.Interactives );
                Assert.Empty( editor.Sector.Vertices );
            } );
        }

        [Fact]
        public void BakeLightColoursTheVerticesNearALight()
        {
            Editor.Run( editor =>
            {
                editor.Click( "hudConstruction", "Main", "Box" );
                editor.Click( "hudConstruction", "Main", "AddStructure" );
                editor.Click( "hudCreateStructure", "Confirmation", "Ok" );
                // A white light is placed at (0, 0, 1) near the box before BakeLight runs.
                editor.Sector.AddLight( new Vector3( 0, 0, 1 ), Vector3.Forward, Vector3.Up, Color.White, 1f, 0f );
                editor.Click( "hudConstruction", "Main", "BakeLight" );
                // No vertex keeps the Gray light colour, and at least one gets a red channel above
                // 30 from the light.
                Assert.All( editor.Sector.Vertices, vertex => Assert.NotEqual( Color.Gray, vertex.LightColor ) );
                Assert.Contains( editor.Sector.Vertices, vertex => vertex.LightColor.R > 30 );
            } );
        }

        [Fact]
        public void TheTextureTileStepsAndThePaletteFollowsTheArrows()
        {
            Editor.Run( editor =>
            {
                editor.Click( "hudTexture", "Main", "ActiveTex" );
                Assert.Equal( new Vector2( 0.125f, 0 ), editor.Get<Vector2>( "structTexStart" ) );
                // Clicking with the extra true flag steps the tile backward. Two such steps from
                // (0.125, 0) pass (0, 0) and wrap to the last tile, (0.875, 0.875).
                editor.Click( "hudTexture", "Main", "ActiveTex", true );
                editor.Click( "hudTexture", "Main", "ActiveTex", true );
                Assert.Equal( new Vector2( 0.875f, 0.875f ), editor.Get<Vector2>( "structTexStart" ) );
                Rectangle palette = editor.Hud( "hudTexture" )["Main"]["TexPreview"].DrawRect;
                // The tile is the click's fraction of the preview, rounded down to eighths. At 3/8
                // of the width and 5/8 of the height plus one pixel, the click lands inside the
                // cell that starts at (0.375, 0.625).
                editor.Click( palette.X + palette.Width * 3 / 8 + 1, palette.Y + palette.Height * 5 / 8 + 1 );
                Assert.Equal( new Vector2( 0.375f, 0.625f ), editor.Get<Vector2>( "structTexStart" ) );
                // The palette buttons put one of aryTextures into the sector effect's baseTexture,
                // and the test checks which by reference.
                editor.Click( "hudTexture", "Main", "NextPalette" );
                Texture2D[] textures = editor.Get<Texture2D[]>( "aryTextures" );
                Assert.Same( textures[44], editor.Sector.SectorEffect.Parameters["baseTexture"].GetValueTexture2D() );
                editor.Click( "hudTexture", "Main", "PreviousPalette" );
                Assert.Same( textures[30], editor.Sector.SectorEffect.Parameters["baseTexture"].GetValueTexture2D() );
            } );
        }

        [Fact]
        public void ThePropertiesWindowEditsTheSelectedObjectWithinItsBounds()
        {
            Editor.Run( editor =>
            {
                editor.Click( "hudConstruction", "Main", "AddBound" );
                Bound bound = (Bound)editor.Selected[0];
                // The properties are floats changed by repeated steps, so they are compared to
                // three decimals.
                editor.Click( "hudMapManager", "ObjectInfo", "IncreaseE" );
                Assert.Equal( 0.15f, bound.Elasticity, 3 );
                for( int i = 0; i < 4; i++ )
                {
                    editor.Click( "hudMapManager", "ObjectInfo", "LessenE" );
                }
                Assert.Equal( 0.05f, bound.Elasticity, 3 );
                editor.Click( "hudMapManager", "ObjectInfo", "IncreaseF" );
                Assert.Equal( 1f, bound.Friction, 3 );
                editor.Click( "hudMapManager", "ObjectInfo", "IsLadder" );
                Assert.True( bound.IsLadder );

                // On a new spawn, one click each gives SpawnID 1, Count 0 and Delay 5.25.
                editor.Click( "hudConstruction", "Main", "AddSpawn" );
                Spawn spawn = (Spawn)editor.Selected[0];
                editor.Click( "hudMapManager", "ObjectInfo", "IncreaseSpawn" );
                editor.Click( "hudMapManager", "ObjectInfo", "LessenSpawnCount" );
                editor.Click( "hudMapManager", "ObjectInfo", "IncreaseSpawnDelay" );
                Assert.Equal( new object[] { 1, 0, 5.25f }, new object[] { spawn.SpawnID, spawn.Count, spawn.Delay } );

                // A timed trigger with no target, a 5-second delay and 0 occurrences is selected
                // together with the spawn.
                Trigger trigger = (Trigger)editor.Sector.AddTimedTrigger( null, 5, 0 );
                editor.Call( "AddSelected", new object[] { new MapEntity[] { spawn, trigger } } );
                // IncreaseOccurrences takes the count from 0 to 1, and LessenDelay takes the delay
                // from 5 to 4.75, one step of 0.25. After CommitTarget the trigger still has no
                // target.
                editor.Click( "hudMapManager", "ObjectInfo", "IncreaseOccurrences" );
                editor.Click( "hudMapManager", "ObjectInfo", "LessenDelay" );
                editor.Click( "hudMapManager", "ObjectInfo", "CommitTarget" );
                Assert.Equal( 1, trigger.Occurences );
                Assert.Equal( 4.75f, ( (TimedTrigger)trigger ).Delay );
                Assert.Null( trigger.TargetObject );

                Animation animation = (Animation)editor.Sector.AddAnimation();
                editor.Call( "AddSelected", new object[] { new MapEntity[] { animation } } );
                // Backward sets PlayMode, and Repeat switches repeating on.
                editor.Click( "hudMapManager", "ObjectInfo", "Backward" );
                editor.Click( "hudMapManager", "ObjectInfo", "Repeat" );
                Assert.Equal( PlayMode.Backward, animation.PlayMode );
                Assert.True( animation.Repeat );
            } );
        }

        [Fact]
        public void AnAnimationRecordsFramesAndPlaysItsObjectsThroughThem()
        {
            Editor.Run( editor =>
            {
                HUD panel = editor.Hud( "hudAnimation" );
                editor.Click( "hudMapManager", "System", "ToggleAnimations" );
                editor.Click( "hudConstruction", "Main", "AddRelay" );
                Relay relay = (Relay)editor.Selected[0];
                Vector3 start = relay.Position;
                // The relay selected by AddRelay is linked by LinkStructure, and NewFrame records
                // its first frame.
                editor.Click( "hudAnimation", "AnimationControl", "NewAnimation" );
                Animation animation = Assert.Single( editor.Sector.Animations );
                editor.Click( "hudAnimation", "AnimationControl", "LinkStructure" );
                editor.Click( "hudAnimation", "AnimationControl", "NewFrame" );
                // The timeline spans the 5-second duration, so its centre is 2.5. IncreaseTime
                // later adds 0.25 to reach 5.25.
                Rectangle timeline = panel["FrameSelect"].WndRect;
                editor.Click( timeline.Center.X, timeline.Center.Y );
                Assert.Equal( 2.5f, animation.PlayPosition, 1 );
                // The relay moves 2 units right, and ApplyState records a second frame at 2.5,
                // listed as field F1.
                editor.Sector.ModifyObject( 2 * Vector3.Right, relay );
                editor.Click( "hudAnimation", "AnimationControl", "ApplyState" );
                Assert.Equal( 2, animation.Frames.Length );
                Assert.Contains( "F1", panel["FrameSelect"].FieldNames );
                // Stop puts the relay back at its start and the ticker at the left edge of the
                // timeline.
                editor.Click( "hudAnimation", "AnimationControl", "Stop" );
                Assert.Equal( start, relay.Position );
                Assert.Equal( timeline.X, panel["FrameSelect"]["Ticker"].DrawRect.X );

                editor.Click( "hudAnimation", "AnimationControl", "Play" );
                // Half of frame 1's time puts the relay halfway along its 2-unit move, at start.X
                // + 1.
                editor.Frame( animation.Frames[1].TimePosition / 2 );
                Assert.Equal( start.X + 1, relay.Position.X, 3 );
                editor.Click( "hudAnimation", "AnimationControl", "Pause" );
                Assert.False( animation.IsActive );
                editor.Click( "hudTransform", "System", "ToggleWindow" );
                editor.Click( "hudAnimation", "TimeControl", "IncreaseTime" );
                Assert.Equal( 5.25f, animation.Duration );
                // A third frame is made. F1 selects frame 1, AddSelected adds frame 2, and
                // DeleteFrame removes both, leaving one.
                editor.Click( "hudAnimation", "AnimationControl", "NewFrame" );
                editor.Click( "hudAnimation", "FrameSelect", "F1" );
                Assert.Contains( animation.Frames[1], editor.Selected );
                editor.Call( "AddSelected", new object[] { new MapEntity[] { animation.Frames[2] } } );
                editor.Click( "hudAnimation", "AnimationControl", "DeleteFrame" );
                Assert.Single( animation.Frames );
                // Deleting the animation also removes its Forward field from ObjectInfo.
                editor.Click( "hudAnimation", "AnimationControl", "DeleteAnimation" );
                Assert.Empty( editor.Sector.Animations );
                Assert.DoesNotContain( "Forward", editor.Hud( "hudMapManager" )["ObjectInfo"].FieldNames );
            } );
        }

        [Fact]
        public void NewTriggerAddsTheChosenKindToTheListAndTheIconDeletesIt()
        {
            Editor.Run( editor =>
            {
                HUD panel = editor.Hud( "hudTrigger" );
                editor.Click( "hudMapManager", "System", "ToggleTrigger" );
                // NewTrigger opens CreateTrigger. Timed then Ok adds a TimedTrigger, listed as
                // field "0" with the text T0.
                editor.Click( "hudTrigger", "Main", "NewTrigger" );
                Assert.True( panel["CreateTrigger"].IsVisible );
                editor.Click( "hudTrigger", "CreateTrigger", "Timed" );
                editor.Click( "hudTrigger", "CreateTrigger", "Ok" );
                Assert.False( panel["CreateTrigger"].IsVisible );
                Assert.IsType<TimedTrigger>( Assert.Single( editor.Sector.Triggers ) );
                Assert.Equal( "T0", ( (HUD.CustomField)panel["TriggerSelect"]["0"] ).Text );
                editor.Click( "hudTrigger", "Main", "NewTrigger" );
                // Cancel closes the window without adding a trigger.
                editor.Click( "hudTrigger", "CreateTrigger", "Cancel" );
                Assert.Single( editor.Sector.Triggers );

                editor.Click( 1250, 300 );
                // The list entry "0" selects its trigger, and DeleteTrigger removes the trigger,
                // its list entry and its fields in ObjectInfo.
                editor.Click( "hudTrigger", "TriggerSelect", "0" );
                Assert.Same( editor.Sector.Triggers[0], Assert.Single( editor.Selected ) );
                editor.Click( "hudTrigger", "Main", "DeleteTrigger" );
                Assert.Empty( editor.Sector.Triggers );
                Assert.DoesNotContain( "0", panel["TriggerSelect"].FieldNames );
                Assert.DoesNotContain( "IncreaseOccurrences", editor.Hud( "hudMapManager" )["ObjectInfo"].FieldNames );
                // Ok without a chosen kind followed by DeleteTrigger still ends with no triggers.
                editor.Click( "hudTrigger", "Main", "NewTrigger" );
                editor.Click( "hudTrigger", "CreateTrigger", "Ok" );
                editor.Click( "hudTrigger", "Main", "DeleteTrigger" );
                Assert.Empty( editor.Sector.Triggers );
            } );
        }

        [Fact]
        public void TheSimulationWalksOnBoundsFiresTriggersAndEscapePutsThingsBack()
        {
            Editor.Run( editor =>
            {
                Player camera = editor.Get<Player>( "camera" );
                Vector3 start = camera.Position;
                // Two box bounds. After the walk the camera rests at Y ≈ -1 and is held near Z =
                // 1, in front of the bound at the origin.
                editor.Sector.AddBound( new Vector3( 0, -2, 3 ), Vector3.Forward, Vector3.Up, 5, 0.5f, 5 );
                editor.Sector.AddBound( Vector3.Zero, Vector3.Forward, Vector3.Up, 5, 5, 0.5f );
                Animation animation = (Animation)editor.Sector.AddAnimation();
                // The timed trigger fires the animation once after 0.5 seconds once the simulation
                // has started.
                editor.Sector.AddTimedTrigger( animation, 0.5f, 1 );
                Vector3 forward = camera.Forward;
                // Start switches the camera to Walk.
                editor.Click( "hudMapManager", "Simulation", "Start" );
                Assert.Equal( MoveType.Walk, camera.MovementType );
                for( int i = 0; i < 120; i++ )
                {
                    camera.Stride( 1f );
                    editor.Frame();
                }
                // Walking moves the camera but never turns it.
                Assert.Equal( forward, camera.Forward );
                Assert.Equal( -1f, camera.Position.Y, 1 );
                Assert.InRange( camera.Position.Z, 0.9f, 1.1f );
                Assert.True( animation.IsActive );
                Assert.InRange( animation.PlayPosition, 1f, 2f );

                // Escape ends the simulation. The camera returns to Float at its starting
                // position, and the animation is reset and stopped.
                editor.Release( Keys.Escape );
                Assert.Equal( MoveType.Float, camera.MovementType );
                Assert.Equal( start, camera.Position );
                Assert.Equal( 0f, animation.PlayPosition );
                Assert.False( animation.IsActive );
                forward = camera.Forward;
                // After the simulation ends, moving the mouse and releasing F1 before a frame
                // leaves the view direction unchanged.
                Mouse.SetPosition( 100, 100 );
                editor.Release( Keys.F1 );
                editor.Frame();
                Assert.Equal( forward, camera.Forward );
            } );
        }

        [Fact]
        public void ClicksPlayClickAndSavingPlaysDing()
        {
            Editor.Run( editor =>
            {
                SoundEffect[] sounds = editor.Get<SoundEffect[]>( "arySounds" );
                // The framework's internal pool of playing instances and each instance's _effect
                // field are read through reflection, to tell which SoundEffect is playing.
                Type pool = typeof( SoundEffect ).Assembly.GetType( "Microsoft.Xna.Framework.Audio.SoundEffectInstancePool" );
                IList playing = (IList)pool.GetField( "_playingInstances", BindingFlags.NonPublic | BindingFlags.Static ).GetValue( null );
                FieldInfo effect = typeof( SoundEffectInstance ).GetField( "_effect", BindingFlags.NonPublic | BindingFlags.Instance );
                // Clicking About plays sounds[0] but not sounds[1], and saving with F8 plays
                // sounds[1].
                editor.Click( "hudMapManager", "Main", "About" );
                Assert.Contains( playing.Cast<object>(), instance => effect.GetValue( instance ) == sounds[0] );
                Assert.DoesNotContain( playing.Cast<object>(), instance => effect.GetValue( instance ) == sounds[1] );
                editor.Release( Keys.F8 );
                Assert.Contains( playing.Cast<object>(), instance => effect.GetValue( instance ) == sounds[1] );
            } );
        }
    }
}
