/*
 * Runs a Player against a sector's bounds with a fixed per-frame step, and checks HUD window
 * layout, clicks and drawing. Body and Step are shared by the first two tests: Body makes the
 * player, and Step moves it one frame, asks the sector for a collision, and commits the frame. The
 * map tests run inside Editor.Run, which supplies the sector, the game's graphics device and the
 * fonts. The window tests build HUD.Window objects directly and read back field rectangles.
 */
using GameComponents;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Natur.MapManager;
using Xunit;

namespace Natur.Tests
{
    /// <summary>
    /// The player's answer to the map's collisions, as Run.Update joins them, and the HUD's layout and clicks.
    /// </summary>
    public class PlayerAndHudTests
    {
        /// <summary>
        /// Builds the player as Float, sets a 0.5-radius sphere in bound slot 2, and recomputes
        /// dimensions from it. It switches to Walk only after that.
        /// </summary>
        private static Player Body( Vector3 position )
        {
            Player player = new Player( "GalnoDor", 0, position, Vector3.Forward, Vector3.Up, 4f, MoveType.Float, 30f, 40f, 1f, 20f, 30f, 5f, 6f );
            player.SetBound( 2, new BoundingSphere( Vector3.Zero, 0.5f ) );
            player.UpdateDimensions();
            player.MovementType = MoveType.Walk;
            return player;
        }

        /// <summary>
        /// Runs one 1/60 s frame: update, test the player's bound and velocity against the sector,
        /// and apply the collision only when there is one. CommitUpdate runs on every frame, so a
        /// frame with no contact still takes effect.
        /// </summary>
        private static void Step( Player player, Map.Sector sector )
        {
            player.Update( 1f / 60f );
            CollisionData collide = sector.Collision( player.Bound, player.Velocity, player.BaseFriction, true, null );
            if( collide.Collision )
            {
                player.ChangeUpdate( collide );
            }
            player.CommitUpdate();
        }

        [Fact]
        public void ABodyStandsOnAFloorBoundsOffItAndJumpsOnlyFromTheGround()
        {
            Editor.Run( editor =>
            {
                Map.Sector sector = editor.Sector;
                // The tests expect the player's position to rest at Y near 0 on this floor.
                Bound floor = (Bound)sector.AddBound( new Vector3( 0, -1, 0 ), Vector3.Forward, Vector3.Up, 10, 0.5f, 10 );
                floor.Elasticity = 0.8f;
                Player player = Body( new Vector3( 0, 3, 0 ) );
                float highest = 0, lowest = 3;
                for( int i = 0; i < 120; i++ )
                {
                    Step( player, sector );
                    lowest = System.Math.Min( lowest, player.Position.Y );
                    // Before the first touch (lowest at or above 0.1), highest is reset to 0 each
                    // frame, so the starting height of 3 never counts. After that it records the
                    // rebound peak, which the test expects to be between 1 and 3 with elasticity
                    // 0.8.
                    highest = lowest < 0.1f ? System.Math.Max( highest, player.Position.Y ) : 0;
                }
                Assert.InRange( lowest, -0.05f, 0.05f );
                Assert.InRange( highest, 1f, 3f );

                // Low elasticity lets the bounces die out within 300 frames (5 s).
                floor.Elasticity = 0.05f;
                for( int i = 0; i < 300; i++ )
                {
                    Step( player, sector );
                }
                // A precision of 1 compares the values rounded to one decimal place.
                Assert.Equal( 0, player.Position.Y, 1 );
                player.Jump();
                Step( player, sector );
                Step( player, sector );
                float rising = player.Position.Y;
                // This second Jump comes while the player is airborne. The test expects it to add
                // no boost, so vertical velocity stays under 4.7.
                player.Jump();
                Step( player, sector );
                Assert.True( rising > 0.1f );
                Assert.True( player.Velocity.Y < 4.7f );
            } );
        }

        [Fact]
        public void AWallStopsTheBodyAndItSlidesAlongIt()
        {
            Editor.Run( editor =>
            {
                Map.Sector sector = editor.Sector;
                sector.AddBound( new Vector3( 0, -1, 0 ), Vector3.Forward, Vector3.Up, 10, 0.5f, 10 );
                sector.AddBound( new Vector3( 0, 0, -3 ), Vector3.Forward, Vector3.Up, 10, 3, 0.5f );
                Player player = Body( Vector3.Zero );
                // The diagonal heading pushes into the wall on -Z. Once Z is blocked near -2, the
                // +X part keeps moving, so X passes 3.
                player.Forward = new Vector3( 1, 0, -1 );
                for( int i = 0; i < 120; i++ )
                {
                    player.Stride( 1f );
                    Step( player, sector );
                }
                Assert.InRange( player.Position.Z, -2.05f, -1.95f );
                Assert.True( player.Position.X > 3f );

                // Going Slide, then Run, then Slide again, RestoreMovementType returns Run, the
                // type held before the last change.
                player.MovementType = MoveType.Slide;
                player.MovementType = MoveType.Run;
                player.MovementType = MoveType.Slide;
                player.RestoreMovementType();
                Assert.Equal( MoveType.Run, player.MovementType );
            } );
        }

        [Fact]
        public void WindowsAlignTheirFieldsByTheNamesTheCallersUse()
        {
            HUD.Window window = new HUD.Window( new Rectangle( 100, 100, 200, 100 ), 10 );
            Rectangle field = new Rectangle( 0, 0, 20, 10 );
            // LEFT gives x = 100 + 10 = 110. As the vertical choice, RIGHT puts the bottom edge at
            // the border: 200 - 10 - 10 = 180.
            window.Align( Alignment.LEFT, Alignment.RIGHT, window.WndRect, ref field, 10 );
            Assert.Equal( new Point( 110, 180 ), field.Location );
            // CENTER vertically gives 150 - 10/2 = 145.
            window.Align( Alignment.BEFORE_CENTER, Alignment.CENTER, window.WndRect, ref field, 10 );
            Assert.Equal( new Point( 140, 145 ), field.Location );
            window.Align( Alignment.BEFORE_RIGHT, Alignment.AFTER_LEFT, window.WndRect, ref field, 10 );
            Assert.Equal( new Point( 240, 128 ), field.Location );
            // The capitalised names give the same results as the upper-case ones: Center gives x =
            // 200 - 20/2 = 190, and Max gives the bottom edge, y = 180.
            window.Align( Alignment.Center, Alignment.Max, window.WndRect, ref field, 10 );
            Assert.Equal( new Point( 190, 180 ), field.Location );
        }

        [Fact]
        public void ClicksFindTheInteractiveFieldAndLineTrackingLaysFieldsInRows()
        {
            HUD.Window window = new HUD.Window( new Rectangle( 0, 0, 300, 300 ), 5 );
            // Background is created before line tracking is on and is not interactive, so it
            // neither takes a row slot nor answers clicks.
            window.CreateImageField( "Background", null, null, 300, 300, Color.White, Alignment.CENTER, Alignment.CENTER, false );
            window.LineBorder = 4;
            window.EnableLineTrack = true;
            window.CreateImageField( "A", null, null, 20, 10, Color.White, Alignment.NONE, Alignment.NONE, true );
            window.CreateImageField( "B", null, null, 20, 10, Color.White, Alignment.NONE, Alignment.NONE, true );
            window.NewLine();
            window.CreateImageField( "C", null, null, 20, 10, Color.White, Alignment.NONE, Alignment.NONE, true );
            // A starts at the window border (5, 5). B follows at 5 + 20 + 4 = 29, and after
            // NewLine, C drops to 5 + 10 + 4 = 19.
            Assert.Equal( new Point( 5, 5 ), window["A"].DrawRect.Location );
            Assert.Equal( new Point( 29, 5 ), window["B"].DrawRect.Location );
            Assert.Equal( new Point( 5, 19 ), window["C"].DrawRect.Location );
            // (30, 6) lies inside B's rectangle, which spans 29–49 by 5–15. (200, 200) lies only
            // over the non-interactive Background, so Click returns null.
            Assert.Equal( "B", window.Click( new Rectangle( 30, 6, 1, 1 ) ) );
            Assert.Null( window.Click( new Rectangle( 200, 200, 1, 1 ) ) );
        }

        [Fact]
        public void ACustomFieldsTitleMovesWithItAndTakesNewText()
        {
            Editor.Run( editor =>
            {
                HUD hud = new HUD( null, new Rectangle( 0, 0, 400, 200 ), 5 );
                hud.CreateWindow( "Main", 200, 100, 5, Alignment.Min, Alignment.Min );
                HUD.Window window = hud["Main"];
                window.CreateCustomField( "Ok", null, null, 80, 20, Color.White, editor.Get<SpriteFont[]>( "aryFonts" )[1], "Ok", Color.White,
                    Alignment.Min, Alignment.Min, Alignment.Center, Alignment.Center, true );
                HUD.CustomField ok = (HUD.CustomField)window["Ok"];
                // Records the title's offset within the field, so the test can check that moving
                // or re-aligning the field keeps it.
                Point title = ok.TitleRect.Location - ok.DrawRect.Location;

                hud.Rect = new Rectangle( 30, 40, 400, 200 );
                // Moving the HUD to (30, 40) shifts the field by both borders: 30 + 5 + 5 = 40 and
                // 40 + 5 + 5 = 50.
                Assert.Equal( new Point( 40, 50 ), ok.DrawRect.Location );
                Assert.Equal( title, ok.TitleRect.Location - ok.DrawRect.Location );
                window.ModifyField( "Ok", Alignment.Max, Alignment.Max );
                Assert.Equal( title, ok.TitleRect.Location - ok.DrawRect.Location );

                window.ModifyField( "Ok", "Cancel" );
                Assert.Equal( "Cancel", ok.Text );
                // A name that is not in the window must not throw.
                window.ModifyField( "Missing", "Cancel" );
            } );
        }

        [Fact]
        public void AFieldThatFailsToDrawLeavesTheBatchEnded()
        {
            Editor.Run( editor =>
            {
                SpriteBatch batch = new SpriteBatch( editor.Game.GraphicsDevice );
                HUD.Window window = new HUD.Window( new Rectangle( 0, 0, 100, 100 ), 0 );
                window.CreateImageField( "NoImage", null, null, 10, 10, Color.White, Alignment.Min, Alignment.Min, false );
                // The field has no image. Draw must still end the batch, because SpriteBatch.Begin
                // throws if the batch is already begun.
                window.Draw( batch );
                batch.Begin();
                batch.End();
            } );
        }
    }
}
