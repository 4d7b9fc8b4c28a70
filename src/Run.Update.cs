/*
 * Runs the editor's per-frame logic and the helpers it leans on. Update advances input, every map
 * sector and the camera by the elapsed time, then branches on gameState: in Normal the camera
 * commits its move directly, while in Simulating map collisions first correct that move.
 * StartSimulation and StopSimulation switch between the two states by resetting and activating or
 * deactivating sector objects and by swapping the camera's movement type and mouse visibility. The
 * selection list lstSelected is shared state: the RemoveSelected overloads prune it and refresh
 * only the affected views, and UpdateAnimationView rebuilds the animation HUD from it. SaveMap and
 * UpdateFileList both open the "Maps" storage container synchronously, and UpdateMenuGraphics
 * draws into render targets that HUD fields then display.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Serialization.Intermediate;

using GameComponents;
using Natur.MapManager;

using System.Xml;


namespace Natur
{
    public partial class Run : Game
    {
        // SUB METHODS //
        private void ProcessMessage( string displayText, MessageConfirm confirmCall )
        {
            // The first call sets the message text and the second, an overload taking alignments,
            // centres it; the window is then shown and menuState is switched so input is routed to
            // the message.
            hudMapManager["Message"].ModifyField( "Text", displayText );
            hudMapManager["Message"].ModifyField( "Text", Alignment.Center, Alignment.Center );
            hudMapManager["Message"].IsVisible = true;
            menuState = MenuState.Message;

            // Only stored here; nothing in this method invokes the callback.
            callbackConfirm = confirmCall;
        }
        /// <summary>
        /// Removes every selected entity that compares equal (==) to any argument, so duplicates in
        /// lstSelected are removed too, then refreshes only the views whose object types were
        /// touched.
        /// </summary>
        private void RemoveSelected( params MapEntity[] aryRemove )
        {
            // Mark areas that need updating
            bool animationFlag = false;
            bool triggerFlag = false;

            for ( int s = 0; s < lstSelected.Count; s++ )
            {
                // Is the object in the remove list?
                bool removeObject = false;
                // There is no break on a match; the scan simply finishes and the flag stays true.
                for ( int r = 0; r < aryRemove.Length; r++ )
                {
                    if ( aryRemove[r] == lstSelected[s] )
                        removeObject = true;
                }

                if ( removeObject )
                {
                    switch ( lstSelected[s].Type )
                    {
                        // Animations and their frames both appear in the animation HUD, so either
                        // kind forces UpdateAnimationView; Bound needs no extra view refresh.
                        case ObjectType.Animation: case ObjectType.Frame:
                            animationFlag = true;
                            break;
                        case ObjectType.Bound:
                            break;
                        case ObjectType.Trigger:
                            triggerFlag = true;
                            break;
                    }

                    // Stepping s back makes up for the shift after RemoveAt: with [A,B,C] and A
                    // removed at s=0, s becomes -1, then 0 again, so B is still checked.
                    lstSelected.RemoveAt( s );
                    s--;
                }
            }

            if ( animationFlag )
                UpdateAnimationView();
            if ( triggerFlag )
                UpdateTriggerView();
            // The properties panel is refreshed even when nothing was removed.
            UpdateObjectProperties();
        }
        /// <summary>
        /// Same pruning as the entity overload, but matches on Type; for example
        /// RemoveSelected(ObjectType.Frame) drops all selected frames and then calls
        /// UpdateAnimationView.
        /// </summary>
        private void RemoveSelected( params ObjectType[] aryRemoveTypes )
        {
            // Mark areas that need updating
            bool animationFlag = false;
            bool triggerFlag = false;

            for ( int s = 0; s < lstSelected.Count; s++ )
            {
                // Is the object in the remove list?
                bool removeObject = false;
                for ( int t = 0; t < aryRemoveTypes.Length; t++ )
                {
                    if ( aryRemoveTypes[t] == lstSelected[s].Type )
                        removeObject = true;
                }

                if ( removeObject )
                {
                    switch ( lstSelected[s].Type )
                    {
                        case ObjectType.Animation:
                        case ObjectType.Frame:
                            animationFlag = true;
                            break;
                        case ObjectType.Bound:
                            break;
                        case ObjectType.Trigger:
                            triggerFlag = true;
                            break;
                    }

                    lstSelected.RemoveAt( s );
                    s--;
                }
            }

            if ( animationFlag )
                UpdateAnimationView();
            if ( triggerFlag )
                UpdateTriggerView();
            UpdateObjectProperties();
        }
        private void SaveMap()
        {
            // With no device, or a disconnected one, nothing is written and no sound plays.
            if ( storageDevice != null && storageDevice.IsConnected )
            {
                // File name generation
                string fileName = "Map_";
                int count = 0;
                Microsoft.Xna.Framework.Storage.StorageContainer mapFiles;
                var result = storageDevice.BeginOpenContainer( "Maps", null, null );

                // Blocks the game thread until the container is open, so EndOpenContainer returns
                // at once.
                result.AsyncWaitHandle.WaitOne();
                mapFiles = storageDevice.EndOpenContainer( result );

                // Finds the first unused name: if Map_0.xml and Map_1.xml exist, count ends at 2
                // and the map goes to Map_2.xml, so an existing map is not overwritten.
                while ( mapFiles.FileExists( fileName + count + ".xml" ) )
                    count++;

                // Create new file and serialize
                MapManager.MapData saveData = mainMap.SaveMap();

                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Indent = true;

                System.IO.Stream storageFile = mapFiles.CreateFile( fileName + count + ".xml" );

                using ( XmlWriter writer = XmlWriter.Create( storageFile, settings ) )
                {
                    // Writes the MapData as content pipeline intermediate XML; the indented
                    // settings make the file readable.
                    IntermediateSerializer.Serialize( writer, saveData, null );
                }

                // Teardown order is writer (disposed by the using block, which flushes), then
                // stream, then container.
                storageFile.Close();
                mapFiles.Dispose();

                // The ding is the only feedback that the save succeeded.
                arySounds[SND_DING].Play();
            }
        }
        /// <summary>
        /// Moves the whole adjustHud so that its named window sits against one side of the locked
        /// HUD's named window; a hidden window is replaced by that HUD's "System" window for the
        /// measurement.
        /// </summary>
        private void SnapHuds( HUD lockedHud, string lockWindow, HUD adjustHud, string adjustWindow, SnapSide newSnap )
        {
            // Gather locked window rectangle
            Rectangle rect;
            if ( lockedHud[lockWindow].IsVisible )
                rect = lockedHud[lockWindow].WndRect;
            else
                rect = lockedHud["System"].WndRect;

            // Gather adjust window rectangle
            Rectangle adjust;
            if ( adjustHud[adjustWindow].IsVisible )
                adjust = adjustHud[adjustWindow].WndRect;
            else
                adjust = adjustHud["System"].WndRect;

            // Rectangle is a struct, so only the local copy changes. Example for Right: rect
            // X=100, Width=200 gives adjust.X=300 at rect.Y. For Top: rect.Y=400 and
            // adjust.Height=50 give adjust.Y=350. Any other SnapSide leaves the window's own
            // position.
            switch ( newSnap )
            {
                case SnapSide.Top:
                    adjust.X = rect.X;
                    adjust.Y = rect.Y - adjust.Height;
                        break;
                case SnapSide.Bottom:
                    adjust.X = rect.X;
                    adjust.Y = rect.Y + rect.Height;
                    break;
                case SnapSide.Left:
                    adjust.X = rect.X - adjust.Width;
                    adjust.Y = rect.Y;
                    break;
                case SnapSide.Right:
                    adjust.X = rect.X + rect.Width;
                    adjust.Y = rect.Y;
                    break;
            }

            // The window's shifted rectangle, size included, becomes the HUD's rectangle.
            adjustHud.Rect = adjust;
        }
        private void StartSimulation()
        {
            // No more sel, sorry
            ClearSelected();

            // Make the game playable
            camera.MovementType = MoveType.Walk;
            // In walk mode the cursor is hidden and centred, using half the safe area's width and
            // height.
            this.IsMouseVisible = false;
            Mouse.SetPosition( safeArea.Width / 2, safeArea.Height / 2 );

            for ( int s = 0; s < mainMap.SectorCount; s++ )
            {
                // Remove all trace of the past
                mainMap[s].ResetObject( mainMap[s].Interactives.ToArray() );
                mainMap[s].ResetObject( mainMap[s].Triggers.ToArray() );

                // Get mooving
                mainMap[s].ActivateObject( mainMap[s].Interactives.ToArray() );
                mainMap[s].ActivateObject( mainMap[s].Triggers.ToArray() );
            }

            // The HUD status shows the enum name, e.g. "Simulating".
            gameState = GameState.Simulating;
            hudMapManager["Simulation"].ModifyField( "Status", gameState.ToString() );
        }
        /// <summary>
        /// Undoes StartSimulation. It also stops animations, deactivating each group before
        /// resetting it so that objects return to their initial state.
        /// </summary>
        private void StopSimulation()
        {
            // Back to tedious management >.<
            camera.MovementType = MoveType.Float;
            this.IsMouseVisible = true;

            for ( int s = 0; s < mainMap.SectorCount; s++ )
            {
                // Standstill
                mainMap[s].DeactivateObject( mainMap[s].Animations.ToArray() );
                mainMap[s].DeactivateObject( mainMap[s].Interactives.ToArray() );
                mainMap[s].DeactivateObject( mainMap[s].Triggers.ToArray() );

                // Return to initial
                mainMap[s].ResetObject( mainMap[s].Animations.ToArray() );
                mainMap[s].ResetObject( mainMap[s].Interactives.ToArray() );
                mainMap[s].ResetObject( mainMap[s].Triggers.ToArray() );
            }
        
            gameState = GameState.Normal;
            hudMapManager["Simulation"].ModifyField( "Status", gameState.ToString() );
        }
        /// <summary>
        /// Returns the index in lstSelected of the first entity of reqType, or -1 if there is none.
        /// </summary>
        private int TypeSelected( Natur.MapManager.ObjectType reqType )
        {
            int found = -1;
            for ( int s = 0; s < lstSelected.Count; s++ )
                if ( lstSelected[s].Type == reqType )
                {
                    found = s;
                    break;
                }
            return found;
        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
            mainMenuManager.Unload();
            mainMap.Unload();
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            // Seconds drive the sector and camera updates, while ProcessInput gets whole
            // milliseconds, truncated: 0.0166667 s becomes 16.
            float fElapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;

            // EVERYTHING
            ProcessInput( (int)( fElapsed * 1000 ) );
            // Every sector updates in both game states.
            for ( int s = 0; s < mainMap.SectorCount; s++ )
                mainMap[s].Update( fElapsed );
            camera.Update( fElapsed );

            // TYPE SPECIFICS
            switch ( gameState )
            {
                case GameState.Normal:
                    // Outside simulation the camera's move is committed with no collision check.
                    camera.CommitUpdate();
                    
                    // The preview camera only moves while the structure-creation menu is open.
                    if ( menuState == MenuState.Create_Structure )
                    {
                        previewCamera.Update( fElapsed );
                        previewCamera.CommitUpdate();
                    }
                    
                    // Animation Preview
                    MapManager.Animation anim = IsSelected( ObjectType.Animation ) as MapManager.Animation;
                    if ( anim != null )
                    {
                        if ( anim.IsActive )
                        {
                            UpdateAnimationView();
                        }
                    }
                    break;
                
                case GameState.Simulating:
                    // The camera's pending move is tested against the map; each colliding result
                    // adjusts that move through ChangeUpdate, which must happen before
                    // CommitUpdate applies it.
                    CollisionData[] collide = mainMap.Collision( camera.Bound, camera.Velocity, camera.BaseFriction, true, null );

                    for ( int s = 0; s < collide.Length; s++ )
                        if ( collide[s].Collision )
                            camera.ChangeUpdate( collide[s] );

                    camera.CommitUpdate();

                    break;
            }

            // GLOBAL UPDATES
            SectorFlag[] updates = mainMap[currentSector].TakeFlags();
            for ( int s = 0; s < updates.Length; s++ )
            {
                switch ( updates[s] )
                {
                    case SectorFlag.ModifiedVertices:
                        UpdateSectorView();
                        break;
                }
            }
           
            // WORLD TRANSFORMS
            viewMat = camera.LookAt;

            // INTERACTIVE DATA
            hudMapManager["Simulation"].ModifyField( "GC", (GC.GetTotalMemory( false ) / 1024).ToString() );

            base.Update(gameTime);
        }

        // SUB METHODS
        private void UpdateAnimationView()
        {
            // Render Variables
            List<Animation> lstAnimations = mainMap[currentSector].Animations;

            // REGRESH ANIMATIONS
            var animationFields = new List<string>( hudAnimation["AnimationSelect"].FieldNames );
            for ( int s = 0; s < animationFields.Count; s++ )
            {
                if ( animationFields[s] != "Background" )
                    hudAnimation["AnimationSelect"].RemoveField( animationFields[s] );
            }

            hudAnimation["AnimationSelect"].EnableLineTrack = true;
            MapEntity selectedAnim = this.IsSelected( ObjectType.Animation );

            for ( int s = 0; s < lstAnimations.Count; s++ )
            {
                // Four buttons per row: new lines start before indices 4, 8 and so on, never
                // before 0.
                if ( s != 0 && ( s % 4 == 0 ) )
                    hudAnimation["AnimationSelect"].NewLine();

                // Each button is named by its index and labelled "sector:index", e.g. "2:5"; the
                // selected animation gets the blue-gray texture.
                if ( selectedAnim == lstAnimations[s] )
                    hudAnimation["AnimationSelect"].CreateCustomField( s.ToString(), aryEffects[EFFECT_BASIC], aryTextures[MENU_BLUE_GRAY], Color.White, 10, aryFonts[FONTS_SMALL], currentSector.ToString() + ":" + s.ToString(), Color.White, Alignment.Min, Alignment.Min, Alignment.Center, Alignment.Center, true );
                else
                    hudAnimation["AnimationSelect"].CreateCustomField( s.ToString(), aryEffects[EFFECT_BASIC], aryTextures[MENU_DARK_GRAY], Color.White, 10, aryFonts[FONTS_SMALL], currentSector.ToString() + ":" + s.ToString(), Color.White, Alignment.Min, Alignment.Min, Alignment.Center, Alignment.Center, true );
            }

            // REGRESH FRAMES, STATES
            int timeHeight = 0;

            // The FrameSelect window keeps its Background and Ticker fields; everything else is
            // rebuilt.
            var frameFields = new List<string>( hudAnimation["FrameSelect"].FieldNames );
            for ( int s = 0; s < frameFields.Count; s++ )
            {
                if ( frameFields[s] != "Background" && frameFields[s] != "Ticker" )
                    hudAnimation["FrameSelect"].RemoveField( frameFields[s] );
            }
            var stateFields = new List<string>( hudAnimation["StateSelect"].FieldNames );
            for ( int s = 0; s < stateFields.Count; s++ )
            {
                if ( stateFields[s] != "Background" )
                    hudAnimation["StateSelect"].RemoveField( stateFields[s] );
            }

            // With no animation selected, the frame and state areas are left holding only their
            // kept fields.
            MapEntity genAnim = this.IsSelected( ObjectType.Animation );
            if ( genAnim != null )
            {
                MapManager.Animation curAnim = genAnim as MapManager.Animation;

                Rectangle frameRect = hudAnimation["FrameSelect"].WndRect;
                Rectangle stateRect = hudAnimation["StateSelect"].WndRect;

                // Frame & State fields per frame
                for ( int s = 0; s < curAnim.Frames.Length; s++ )
                {
                    // FRAME RENDER
                    timeHeight = (int)( hudAnimation["FrameSelect"].WndRect.Height * 0.5f );
                    string fieldCreate = "F" + s.ToString();

                    // X puts the marker's centre at the frame's share of the timeline; Y centres
                    // it vertically. Example: X=100, Width=400, Height=40, marker 20, TimePosition
                    // 1 and Duration 4 give X=100-10+100=190 and Y offset (40-20)*0.5=10.
                    Vector2 position = new Vector2( ( frameRect.X - (int)( .5f * timeHeight ) + (int)( frameRect.Width 
                        * curAnim.Frames[s].TimePosition / curAnim.Duration ) ), ( frameRect.Y + (int)( ( frameRect.Height * 
                        1f - timeHeight ) * .5f ) ) );

                    hudAnimation["FrameSelect"].CreateImageField( fieldCreate, aryEffects[EFFECT_BASIC], aryTextures[MENU_ANIMATION_FRAME], timeHeight, timeHeight, Color.Silver, Alignment.Min, Alignment.Min, true );
                    hudAnimation["FrameSelect"].ModifyField( fieldCreate, position );

                    // Object states are highlighted only when their frame is selected too.
                    bool curSelected = false;
                    if ( this.IsSelected( curAnim.Frames[s] ) )
                    {
                        curSelected = true;
                        hudAnimation["FrameSelect"].ModifyField( fieldCreate, Color.White );
                    }

                    // STATE RENDER
                    timeHeight = (int)( hudAnimation["StateSelect"].WndRect.Height * 0.1f );

                    position = new Vector2( ( stateRect.X - (int)( .5f * timeHeight ) + (int)( stateRect.Width * 
                        curAnim.Frames[s].TimePosition / curAnim.Duration ) ), 0f );

                    for ( int c = 0; c < curAnim.AnimatedObjects.Length; c++ )
                    {
                        // Names of the form "S<frame>:<object>" keep each frame and object pair's
                        // field unique.
                        fieldCreate = "S" + s.ToString() + ":" + c.ToString();

                        hudAnimation["StateSelect"].CreateImageField( fieldCreate, aryEffects[EFFECT_BASIC], aryTextures[MENU_ANIMATION_STRUCTURE], timeHeight, timeHeight, Color.Silver, Alignment.Min, Alignment.Min, true );
                        position.Y = stateRect.Y + (int)( c * 1.2f * timeHeight );
                        hudAnimation["StateSelect"].ModifyField( fieldCreate, position );

                        // Selected?
                        if ( curSelected )
                        {
                            if ( this.IsSelected( curAnim.AnimatedObjects[c] ) )
                            {
                                hudAnimation["StateSelect"].ModifyField( fieldCreate, Color.White );
                            }
                        }
                    }


                    // TIMING
                    hudAnimation["TimeControl"].ModifyField( "Length", curAnim.Duration.ToString() + " s" );
                    hudAnimation["TimeControl"].ModifyField( "Length", Alignment.Center, Alignment.Max );
                }

                // Play Ticker
                hudAnimation["FrameSelect"].ModifyField( "Ticker", new Vector2( frameRect.X + ( curAnim.PlayPosition * frameRect.Width / curAnim.Duration ), 
                    hudAnimation["FrameSelect"]["Ticker"].DrawRect.Y ) );
            }
        }
        private void UpdateFileList()
        {
            // Clears every field except the window's fixed controls, copying the names first since
            // RemoveField changes the collection.
            var fileFields = new List<string>( hudMapManager["File"].FieldNames );
            for ( int s = 0; s < fileFields.Count; s++ )
            {
                if ( fileFields[s] != "Background" && fileFields[s] != "Title" && fileFields[s] != "Ok" && fileFields[s] != "Cancel" )
                    hudMapManager["File"].RemoveField( fileFields[s] );
            }

            hudMapManager["File"].EnableLineTrack = true;
            // With no connected device, the list stays empty.
            if ( storageDevice != null && storageDevice.IsConnected )
            {
                var result = storageDevice.BeginOpenContainer( "Maps", null, null );

                result.AsyncWaitHandle.WaitOne();
                Microsoft.Xna.Framework.Storage.StorageContainer mapFiles = storageDevice.EndOpenContainer( result );

                string[] mapNames = mapFiles.GetFileNames();

                for ( int s = 0; s < mapNames.Length; s++ )
                {
                    // Each entry is named and labelled by its file name and sized to 40% of the
                    // window width and 5% of its height.
                    hudMapManager["File"].CreateCustomField( mapNames[s], aryEffects[EFFECT_BASIC], aryTextures[MENU_DARK_GRAY], (int)( 0.40f * hudMapManager["File"].WndRect.Width ),
                        (int)( 0.05f * hudMapManager["File"].WndRect.Height ), Color.Silver, aryFonts[FONTS_SMALL], mapNames[s], Color.WhiteSmoke, Alignment.Min, Alignment.Min,
                        Alignment.Center, Alignment.Center, true );

                    // A new line starts after every second entry, giving two files per row.
                    if ( ( s + 1 ) % 2 == 0 )
                        hudMapManager["File"].NewLine();
                }

                mapFiles.Dispose();
            }
        }
        private void UpdateMenuGraphics()
        {
            switch ( menuState )
            {
                case MenuState.Normal:
                    // Transform current structure data onto render
                    GraphicsDevice.SetRenderTarget( aryRenderTargets[RENDER_ACTIVE_TEX] );
                    GraphicsDevice.Clear( Color.Black );

                    aryEffects[EFFECT_TEX_HIGHLIGHT].CurrentTechnique = aryEffects[EFFECT_TEX_HIGHLIGHT].Techniques["Single"];
                    aryEffects[EFFECT_TEX_HIGHLIGHT].Parameters["texStart"].SetValue( structTexStart );
                    aryEffects[EFFECT_TEX_HIGHLIGHT].Parameters["texDimension"].SetValue( structTexDimension );

                    spriteBatch.Begin( SpriteSortMode.Immediate, BlendState.AlphaBlend, SamplerState.LinearClamp, DepthStencilState.Default, RasterizerState.CullCounterClockwise, aryEffects[EFFECT_TEX_HIGHLIGHT] );
                    spriteBatch.Draw( aryTextures[GetPaletteIndex( structPalette )], Vector2.Zero, Color.White );
                    spriteBatch.End();

                    // The target is unbound back to the back buffer before the HUD uses it as a
                    // texture.
                    GraphicsDevice.SetRenderTarget( null );
                    hudTexture["Main"].ModifyField( "ActiveTex", aryRenderTargets[RENDER_ACTIVE_TEX] );
                    hudTexture["Main"].ModifyField( "TexPreview", aryTextures[GetPaletteIndex( structPalette )] );

                    // The "Basic" technique is restored so other draws with this effect are not
                    // highlighted.
                    aryEffects[EFFECT_TEX_HIGHLIGHT].CurrentTechnique = aryEffects[EFFECT_TEX_HIGHLIGHT].Techniques["Basic"];
                    break;

                case MenuState.Create_Structure:
                    // Structure creation: the custom mesh is drawn with the preview camera's view
                    // and an identity world into its own target, which then becomes the preview
                    // window's background.
                    GraphicsDevice.SetRenderTarget( aryRenderTargets[RENDER_CREATE_STRUCTURE] );
                    GraphicsDevice.Clear( Color.Black );

                    aryEffects[EFFECT_SECTOR_BASIC].Parameters["view"].SetValue( previewCamera.LookAt );
                    aryEffects[EFFECT_SECTOR_BASIC].Parameters["projection"].SetValue( projMat );
                    aryEffects[EFFECT_SECTOR_BASIC].Parameters["world"].SetValue( Matrix.Identity );
                    aryEffects[EFFECT_SECTOR_BASIC].CurrentTechnique.Passes[0].Apply();

                    // The triangle count is the index count divided by three, e.g. 36 indices draw
                    // 12 triangles.
                    GraphicsDevice.DrawUserIndexedPrimitives( PrimitiveType.TriangleList, aryCustomVerts, 0, aryCustomVerts.Length, aryCustomInds, 0, aryCustomInds.Length / 3 );

                    GraphicsDevice.SetRenderTarget( null );
                    hudCreateStructure["Preview"].ModifyField( "Background", aryRenderTargets[RENDER_CREATE_STRUCTURE] );
                    break;
            }
        }
    }
}
