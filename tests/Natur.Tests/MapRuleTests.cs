/*
 * Checks the rules of Map and Map.Sector that the editor's tasks rest on: save and load round
 * trips, file numbering, triggers, animations, ray picking and pinned groups. Most tests build a
 * bare Map.Sector with a null effect and drive it directly through its Add, Modify, Activate and
 * Update methods. The save and numbering tests go through Editor.Run for a whole map and its
 * storage. The helpers build one-triangle structures and turn MapData into XML text, so two saves
 * can be compared as strings.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content.Pipeline.Serialization.Intermediate;
using Natur.MapManager;
using Xunit;

namespace Natur.Tests
{
    /// <summary>
    /// The rules of Map and its objects that the editor's tasks rest on.
    /// </summary>
    public class MapRuleTests
    {
        /// <summary>
        /// The single triangle over three corners used by every structure the helpers build.
        /// </summary>
        private static readonly short[] TRIANGLE = { 0, 1, 2 };

        /// <summary>
        /// Every corner gets an Up normal, a zero texture coordinate and a Gray colour, so the
        /// vertices differ only in position.
        /// </summary>
        private static CustomVD[] Corners( params Vector3[] positions )
        {
            return Array.ConvertAll( positions, position => new CustomVD( position, Vector3.Up, Vector2.Zero, Color.Gray ) );
        }

        /// <summary>
        /// The first corner equals position, so a test can follow the structure through
        /// sector.Vertices[0]. The texture size is 0.125 on both axes.
        /// </summary>
        private static StaticStructure Block( Map.Sector sector, Vector3 position )
        {
            return (StaticStructure)sector.AddStructure( Corners( position, position + Vector3.Up, position + Vector3.Right ), TRIANGLE,
                position, Vector3.Forward, Vector3.Up, Vector2.Zero, new Vector2( 0.125f ), 1, 1, 1 );
        }

        /// <summary>
        /// The writer is disposed before the text is read so all output is flushed. Two calls on
        /// equal data then give strings that can be compared exactly.
        /// </summary>
        private static string Xml( MapData data )
        {
            StringWriter text = new StringWriter();
            using( XmlWriter writer = XmlWriter.Create( text ) )
            {
                IntermediateSerializer.Serialize( writer, data, null );
            }
            return text.ToString();
        }

        /// <summary>
        /// One collision test of body against the sector, followed by an update of one sixtieth of
        /// a second unless another step is given.
        /// </summary>
        private static void Step( Map.Sector sector, BoundingSphere body, float seconds = 1f / 60f )
        {
            sector.Collision( body, Vector3.Forward, 1f, true, null );
            sector.Update( seconds );
        }

        [Fact]
        public void ASavedMapLoadsBackWithEveryObjectAndSettingAndLaterIDsStayUnique()
        {
            Editor.Run( editor =>
            {
                Map.Sector sector = editor.Sector;
                // One object of each kind, with settings that differ from the defaults, so a field
                // lost in the round trip would change the second save.
                StaticStructure wall = Block( sector, new Vector3( 1, 2, 3 ) );
                wall.TexStart = new Vector2( 0.25f, 0.5f );
                Bound box = (Bound)sector.AddBound( Vector3.One, Vector3.Right, Vector3.Up, 1, 2, 3 );
                ( (Bound)sector.AddBound( Vector3.Zero, 2 ) ).IsLadder = true;
                sector.PinObjects( wall, box );
                sector.AddInteractiveStructure( Corners( Vector3.Zero, Vector3.Up, Vector3.Right ), TRIANGLE, Vector3.Zero, Vector3.Forward, Vector3.Up,
                    Vector2.Zero, Vector2.One, 1, 1, 1, BoundType.Sphere );
                Location place = (Location)sector.AddLocation( Vector3.One, Vector3.Forward, Vector3.Up, 1, 2, 3 );
                sector.AddLocation( Vector3.Zero, 4 );
                sector.AddLight( Vector3.Up, Vector3.Down, Vector3.Forward, Color.Orange, 2, 0.5f );
                sector.LinkObjects( sector.AddRelay( Vector3.Zero ), sector.AddRelay( Vector3.One ) );
                sector.AddSpawn( Vector3.One, 3, 4, 1.5f );
                Animation animation = (Animation)sector.AddAnimation();
                animation.Repeat = true;
                animation.PlayMode = PlayMode.Backward;
                animation.AddObject( wall );
                animation.AddFrame( 1 );
                sector.AddCommandTrigger( animation, 2, 3 );
                sector.AddProximityTrigger( animation, place, 1 );
                sector.AddTimedTrigger( null, 2.5f, 0 );

                // Save to XML, read back, LoadMap, then save again: the two texts must match
                // exactly.
                string saved = Xml( editor.Map.SaveMap() );
                editor.Map.LoadMap( IntermediateSerializer.Deserialize<MapData>( XmlReader.Create( new StringReader( saved ) ), null ), sector.SectorEffect );
                Map.Sector loaded = editor.Map[0];
                Assert.Equal( saved, Xml( editor.Map.SaveMap() ) );
                Assert.Equal( 3, loaded.Triggers.Count );
                // Links and references come back as the same loaded objects: each relay has its
                // one link, the animated structure is Structures[0], and its Pin is the loaded
                // group.
                Assert.All( loaded.Relays, relay => Assert.Single( relay.Relays ) );
                Assert.Same( loaded.Structures[0], loaded.Animations[0].AnimatedObjects[0] );
                Assert.Same( loaded.PinnedStructures[0], loaded.Structures[0].Pin );

                // After a load and a further save, a new relay's ID exceeds every entity's and
                // frame's ID.
                loaded.AddProximityTrigger( null, null, 0 );
                editor.Map.SaveMap();
                int newest = loaded.Entities.Concat( loaded.Animations[0].Frames ).Max( entity => entity.ID );
                Assert.True( loaded.AddRelay( Vector3.Zero ).ID > newest );

                // Deleting a linked relay also removes the link from the other relay, so only its
                // first link survives the next round trip.
                Relay gone = (Relay)loaded.AddRelay( Vector3.One );
                loaded.LinkObjects( gone, loaded.Relays[0] );
                loaded.DeleteObject( gone );
                editor.Map.LoadMap( editor.Map.SaveMap(), sector.SectorEffect );
                Assert.Single( editor.Map[0].Relays[0].Relays );
            } );
        }

        [Fact]
        public void SaveAndExportTakeTheFirstFreeNumberOfTheirOwnContainers()
        {
            Editor.Run( editor =>
            {
                // Two saves give Map_0 and Map_1. After Map_0 is deleted, the next save fills that
                // gap instead of writing Map_2.
                editor.Click( "hudMapManager", "Main", "Save" );
                editor.Click( "hudMapManager", "Main", "Save" );
                File.Delete( editor.SavedFile( "Maps", "Map_0.xml" ) );
                editor.Click( "hudMapManager", "Main", "Save" );
                // Exports count separately from maps, so two exports give Exported_0 and
                // Exported_1.
                editor.Click( "hudMapManager", "Main", "Export" );
                editor.Click( "hudMapManager", "Main", "Export" );
                Assert.Equal( new[] { "Map_0.xml", "Map_1.xml" }, Directory.GetFiles( Path.GetDirectoryName( editor.SavedFile( "Maps", "Map_0.xml" ) ) ).Select( Path.GetFileName ).OrderBy( name => name ) );
                Assert.True( File.Exists( editor.SavedFile( "Exports", "Exported_1.xml" ) ) );
            } );
        }

        [Fact]
        public void TimedTriggersFireAfterTheirDelayForTheirOccurrences()
        {
            // Delay 1 and 2 occurrences. Each loop second the target is still idle after 0.5 and
            // fired after 1.0, and it is stopped again so the next firing shows.
            Map.Sector sector = new Map.Sector( null, 0 );
            Animation target = (Animation)sector.AddAnimation();
            Trigger twice = (Trigger)sector.AddTimedTrigger( target, 1f, 2 );
            Trigger always = (Trigger)sector.AddTimedTrigger( sector.AddAnimation(), 1f, 0 );
            sector.ResetObject( twice, always );
            sector.ActivateObject( twice, always );
            Assert.True( twice.IsActive );
            int fired = 0;
            for( int second = 0; second < 4; second++ )
            {
                sector.Update( 0.5f );
                Assert.False( target.IsActive );
                sector.Update( 0.5f );
                fired += target.IsActive ? 1 : 0;
                sector.DeactivateObject( target );
            }
            // Across four seconds the trigger fires only twice and then goes inactive; the trigger
            // with 0 occurrences stays active.
            Assert.Equal( 2, fired );
            Assert.False( twice.IsActive );
            Assert.True( always.IsActive );
            // Resetting a spent trigger leaves it inactive until it is activated again.
            sector.ResetObject( twice );
            Assert.False( twice.IsActive );

            // A fresh 1-second trigger has not fired after half a second.
            Trigger fresh = (Trigger)sector.AddTimedTrigger( target, 1f, 1 );
            sector.ActivateObject( fresh );
            sector.Update( 0.5f );
            Assert.False( target.IsActive );
        }

        [Fact]
        public void AProximityTriggerFiresOnEachEntryOnly()
        {
            Map.Sector sector = new Map.Sector( null, 0 );
            Animation target = (Animation)sector.AddAnimation();
            Location place = (Location)sector.AddLocation( Vector3.Zero, Vector3.Forward, Vector3.Up, 1, 1, 1 );
            Trigger trigger = (Trigger)sector.AddProximityTrigger( target, place, 0 );
            sector.ResetObject( trigger );
            sector.ActivateObject( trigger );
            BoundingSphere inside = new BoundingSphere( Vector3.Zero, 0.5f ), outside = new BoundingSphere( new Vector3( 5, 0, 0 ), 0.5f );
            // Outside the location nothing fires, and stepping inside fires the target.
            Step( sector, outside );
            Assert.False( target.IsActive );
            Step( sector, inside );
            Assert.True( target.IsActive );
            sector.DeactivateObject( target );
            // Staying inside does not fire again; only leaving and re-entering does.
            Step( sector, inside );
            Assert.False( target.IsActive );
            Step( sector, outside );
            Step( sector, inside );
            Assert.True( target.IsActive );
        }

        [Fact]
        public void AnimationsInterpolateTheirFramesAndStopOrRepeatAtTheEnd()
        {
            Map.Sector sector = new Map.Sector( null, 0 );
            StaticStructure block = Block( sector, Vector3.Zero );
            Animation animation = (Animation)sector.AddAnimation();
            // Adding the block twice and the animation itself still leaves one state per frame.
            animation.AddObject( block, animation, block );
            animation.AddFrame( 0 );
            // Frame 0 holds the start. The block then moves 4 right and turns a quarter turn, and
            // BakeState at PlayPosition 4 records the second frame.
            sector.ModifyObject( 4 * Vector3.Right, block );
            sector.ModifyObject( Matrix.CreateFromAxisAngle( Vector3.Up, -MathHelper.PiOver2 ), block );
            animation.PlayPosition = 4;
            animation.BakeState( true, new MapEntity[0] );
            Assert.True( block.IsAnimated );
            Assert.Equal( new float[] { 0, 4 }, animation.Frames.Select( frame => frame.TimePosition ) );
            Assert.All( animation.Frames, frame => Assert.Single( frame.States ) );

            // Halfway at time 2 the position is X = 2, and the facing lies between (0, 0, -1) and
            // (1, 0, 0). At time 5, past the last frame, the position holds at X = 4.
            ObjectState half = animation.GetState( 0, 2 );
            Assert.Equal( 2, half.Position.X, 3 );
            Assert.Equal( Vector3.Normalize( new Vector3( 1, 0, -1 ) ).X, half.Forward.X, 3 );
            Assert.Equal( 4, animation.GetState( 0, 5 ).Position.X, 3 );

            animation.Reset();
            sector.ActivateObject( animation );
            // Playing moves both the block and its vertices: after 1 second both are at X = 1.
            sector.Update( 1 );
            Assert.Equal( 1, block.Position.X, 3 );
            Assert.Equal( 1, sector.Vertices[0].Position.X, 3 );
            // After six seconds in all, the animation without Repeat has stopped with PlayPosition
            // 5.
            sector.Update( 5 );
            Assert.False( animation.IsActive );
            Assert.Equal( 5, animation.PlayPosition );

            animation.Repeat = true;
            animation.PlayMode = PlayMode.Backward;
            animation.Reset();
            sector.ActivateObject( animation );
            // With Repeat and Backward it is still active after 6 seconds, at PlayPosition 4.
            sector.Update( 6 );
            Assert.True( animation.IsActive );
            Assert.Equal( 4, animation.PlayPosition, 3 );

            // DeleteRange around 4 removes the second frame. RemoveObject clears IsAnimated and
            // the block's state in the remaining frame.
            animation.DeleteRange( 3.99f, 4.01f );
            animation.RemoveObject( block );
            Assert.False( block.IsAnimated );
            Assert.Empty( animation.Frames[0].States );
        }

        [Fact]
        public void ARayPicksTheNearestObjectOfTheLayerAndItsPinnedGroup()
        {
            Map.Sector sector = new Map.Sector( null, 0 );
            StaticStructure near = Block( sector, new Vector3( 0, 0, -5 ) );
            Block( sector, new Vector3( 0, 0, -10 ) );
            MapEntity bound = sector.AddBound( new Vector3( 3, 0, -5 ), 1 );
            MapEntity light = sector.AddLight( new Vector3( -3, 0, -5 ), Vector3.Forward, Vector3.Up, Color.White, 1, 0 );
            MapEntity place = sector.AddLocation( new Vector3( 0, 3, -5 ), Vector3.Forward, Vector3.Up, 1, 1, 1 );
            MapEntity relay = sector.AddRelay( new Vector3( 0, -3, -5 ) );
            MapEntity spawn = sector.AddSpawn( new Vector3( 6, 0, -5 ), 0, 0, 0 );
            // Each pick casts a ray from the origin toward target on one layer.
            Func<LayerType, Vector3, MapEntity> pick = ( layer, target ) => sector.SelectObject( layer, new Ray( Vector3.Zero, Vector3.Normalize( target ) ), false );

            // The block at Z = -5 hides the one at Z = -10, and the Bound layer ignores structures
            // on the same ray.
            Assert.Same( near, pick( LayerType.Construction, new Vector3( 0, 0, -1 ) ) );
            Assert.Null( pick( LayerType.Bound, new Vector3( 0, 0, -1 ) ) );
            Assert.Same( bound, pick( LayerType.Bound, new Vector3( 3, 0, -5 ) ) );
            Assert.Same( light, pick( LayerType.Light, new Vector3( -3, 0, -5 ) ) );
            // The Location layer picks locations, relays and spawns.
            Assert.Same( place, pick( LayerType.Location, new Vector3( 0, 3, -5 ) ) );
            Assert.Same( relay, pick( LayerType.Location, new Vector3( 0, -3, -5 ) ) );
            Assert.Same( spawn, pick( LayerType.Location, new Vector3( 6, 0, -5 ) ) );

            // Once pinned, a Construction pick returns the group. A true final argument returns
            // the structure hit instead.
            MapEntity group = sector.PinObjects( near, bound );
            Assert.Same( group, pick( LayerType.Construction, new Vector3( 0, 0, -1 ) ) );
            Assert.Same( near, sector.SelectObject( LayerType.Construction, new Ray( Vector3.Zero, Vector3.Forward ), true ) );
        }

        [Fact]
        public void APinnedGroupMovesRotatesAndScalesItsPartsAndUnpinsOrDeletesThem()
        {
            Map.Sector sector = new Map.Sector( null, 0 );
            StaticStructure block = Block( sector, new Vector3( 2, 0, 0 ) );
            BoundBox box = (BoundBox)sector.AddBound( new Vector3( -2, 0, 0 ), Vector3.Forward, Vector3.Up, 1, 1, 1 );
            // The animation passed along is not pinned, so the group has two parts, centred
            // between X = 2 and X = -2 at the origin.
            PinnedStructure group = (PinnedStructure)sector.PinObjects( block, box, sector.AddAnimation() );
            Assert.Equal( Vector3.Zero, group.Position );
            Assert.Equal( 2, group.Pinned.Length );

            sector.ModifyObject( Vector3.Up, group );
            Assert.Equal( new Vector3( 2, 1, 0 ), block.Position );
            Assert.Equal( new Vector3( 2, 1, 0 ), sector.Vertices[0].Position );
            Assert.Equal( new Vector3( -2, 1, 0 ), box.Position );

            // A quarter turn about the group's centre takes the block at X = 2 to Z = -2 and the
            // box at X = -2 to Z = 2, and turns the box's forward to X = -1.
            sector.ModifyObject( Matrix.CreateFromAxisAngle( Vector3.Up, MathHelper.PiOver2 ), group );
            Assert.Equal( 2, -block.Position.Z, 3 );
            Assert.Equal( 2, box.Position.Z, 3 );
            Assert.Equal( -1, box.Forward.X, 3 );

            // Scaling adds 0.5 to each part's width radius, from 1 to 1.5.
            sector.ModifyObject( 0.5f, 0, 0, group );
            Assert.Equal( 1.5f, box.WRadius );
            Assert.Equal( 1.5f, block.WRadius );

            // Unpinning clears IsPinned on both parts and removes the group from the sector.
            sector.UnpinObjects( group );
            Assert.False( block.IsPinned || box.IsPinned );
            Assert.DoesNotContain( group, sector.Entities );

            PinnedStructure emptied = (PinnedStructure)sector.PinObjects( block, box );
            sector.DeleteObject( block );
            sector.DeleteObject( box );
            // With both parts deleted, GetDimensionedStructure on the emptied group must return
            // within five seconds.
            Assert.True( System.Threading.Tasks.Task.Run( () => Map.GetDimensionedStructure( emptied ) ).Wait( 5000 ) );

            // Deleting a group deletes its parts and their vertices as well.
            sector.DeleteObject( sector.PinObjects( Block( sector, Vector3.Zero ), sector.AddBound( Vector3.Zero, 1 ) ) );
            Assert.Empty( sector.Structures );
            Assert.Empty( sector.Bounds );
            Assert.Empty( sector.Vertices );
        }
    }
}
