/*
 * Turns one frame of keyboard and mouse input into editor or simulation actions. Each frame the
 * current keyboard and mouse states are compared with the previous frame's states in baseKey and
 * baseMouse, which are saved at the very end. That comparison tells a press or release edge apart
 * from a held key. gameState picks between editing (map menus, object changes, world picking) and
 * simulation (mouse look and walking). In editing, menuState decides which windows get clicks. Any
 * non-null currentButtonName plays a click sound, and the name is reset before the method returns.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using System.IO;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

using Natur.MapManager;

using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Graphics.PackedVector;
using Microsoft.Xna.Framework.Media;

using GameComponents;
#endregion

namespace Natur
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public partial class Run : Microsoft.Xna.Framework.Game
    {
        // Methods
        private void ProcessInput(int mSeconds)
        {
            // Update device states
            KeyboardState keys = Keyboard.GetState();
            // This is re-read after StartSimulation and after the cursor is re-centred, because
            // whatever mouse holds at the end becomes baseMouse for the next frame's edge and
            // delta checks.
            MouseState mouse = Mouse.GetState();

            // In the Normal branch this is assigned from menuState. The Simulating branch does not
            // use it and drives camera directly.
            Player player;

            // Key Inputs
            switch (gameState)
            {
                // Editing mode. Keyboard shortcuts and held movement keys come first, then object
                // manipulation when something is selected, then left and right mouse clicks routed
                // by menuState.
                case GameState.Normal:

                    #region Keyboard
                    // Edge rule used for these shortcuts: baseKey is last frame's state, so "down
                    // before, up now" is true only on the frame the key is released. F1 therefore
                    // fires once per press, however long it is held.
                    if (baseKey.IsKeyDown(Keys.F1) && keys.IsKeyUp(Keys.F1))
                    {
                        StartSimulation();
                        // StartSimulation may change the game state or the cursor, so the mouse is
                        // sampled again to keep the baseMouse saved at the end in step with it.
                        mouse = Mouse.GetState();
                    }
                    if (baseKey.IsKeyDown(Keys.F5) && keys.IsKeyUp(Keys.F5))
                    {
                        // Opens the File window in load mode, the same steps as the Load button in
                        // the main menu. Setting menuState to Load sends later left clicks to the
                        // file list instead of the editor windows.
                        hudMapManager["File"].ModifyField("Title", "Load");
                        UpdateFileList();
                        hudMapManager["File"].IsVisible = true;
                        menuState = MenuState.Load;
                    }
                    // F8 saves on release, and F12 flips the QuickGuide window's visibility on
                    // release.
                    if (baseKey.IsKeyDown(Keys.F8) && keys.IsKeyUp(Keys.F8))
                        SaveMap();
                    if (baseKey.IsKeyDown(Keys.F12) && keys.IsKeyUp(Keys.F12))
                        hudMapManager["QuickGuide"].IsVisible = !hudMapManager["QuickGuide"].IsVisible;

                    // Set active player
                    if (menuState == MenuState.Normal)
                        player = camera;
                    else
                        player = previewCamera;

                    // Toggle flight mode
                    if (baseKey.IsKeyUp(Keys.LeftShift) && baseKey.IsKeyUp(Keys.RightShift) && (keys.IsKeyDown(Keys.LeftShift) || keys.IsKeyDown(Keys.RightShift)))
                        player.MovementType = MoveType.Fly;
                    else if (keys.IsKeyUp(Keys.LeftShift) && keys.IsKeyUp(Keys.RightShift) && (baseKey.IsKeyDown(Keys.LeftShift) || baseKey.IsKeyDown(Keys.RightShift)))
                        player.MovementType = MoveType.Float;

                    // Free roaming
                    if (keys.IsKeyDown(Keys.W))
                        player.Stride(1f);
                    // Movement keys are read as held states, not edges, so a step is applied on
                    // every frame a key stays down. The pairs W/S, A/D, Up/Down and Left/Right
                    // pass +1 and -1 to player, which is previewCamera whenever menuState is not
                    // Normal. The Shift check above changes MovementType only on the frame Shift
                    // goes down (Fly) or comes up (Float), not while it is held.
                    if (keys.IsKeyDown(Keys.S))
                        player.Stride(-1f);
                    if (keys.IsKeyDown(Keys.A))
                        player.Strafe(1f);
                    if (keys.IsKeyDown(Keys.D))
                        player.Strafe(-1f);
                    // In the editor, Up and Down move the player vertically. In the Simulating
                    // branch the same keys tilt the view instead.
                    if (keys.IsKeyDown(Keys.Up))
                        player.Fly(1f);
                    if (keys.IsKeyDown(Keys.Down))
                        player.Fly(-1f);
                    // Left passes +1 and Right passes -1 to Turn, the same signs the simulation
                    // uses.
                    if (keys.IsKeyDown(Keys.Left))
                        player.Turn(1f);
                    if (keys.IsKeyDown(Keys.Right))
                        player.Turn(-1f);

                    // Object manipulation
                    if (lstSelected.Count > 0)
                    {
                        // Step sizes are picked again every frame from vSnap, which the VertexSnap
                        // button in the construction window flips. A change therefore applies from
                        // the next manipulation on.
                        if (vSnap)
                        {
                            // With snapping on, moves use the major grid step and rotations use
                            // the default rotation step.
                            shiftSpeed = GRID_MAJOR;
                            rotateSpeed = DEFAULT_ROT_SPEED;
                        }
                        else
                        {
                            shiftSpeed = GRID_MINOR;
                            // With snapping off, moves use the minor grid step and rotations use
                            // this fixed smaller literal angle.
                            rotateSpeed = 0.0019634939f;
                        }

                        // Axis shifting
                        if (keys.IsKeyDown(Keys.NumPad6) && keys.IsKeyUp(Keys.Space) || keys.IsKeyDown(Keys.Space) && baseKey.IsKeyDown(Keys.NumPad6) && keys.IsKeyUp(Keys.NumPad6))
                        {
                            // Each numpad block runs in two ways. Without Space, the first clause
                            // is true on every frame the key is held, so the change repeats. With
                            // Space held, only the release frame of the key passes. For example,
                            // holding Space and tapping NumPad6 applies one step. Alt picks a
                            // per-axis size change with scaleSpeed in the first slot, R picks a
                            // rotation about the axis, and otherwise the selection is moved along
                            // it.
                            if (keys.IsKeyDown(Keys.LeftAlt) || keys.IsKeyDown(Keys.RightAlt))
                                mainMap[currentSector].ModifyObject(scaleSpeed, 0, 0, lstSelected.ToArray());
                            else if (keys.IsKeyDown(Keys.R))
                                mainMap[currentSector].ModifyObject(Matrix.CreateFromAxisAngle(Vector3.Right, rotateSpeed), lstSelected.ToArray());
                            else
                                mainMap[currentSector].ModifyObject(Vector3.Right * shiftSpeed, lstSelected.ToArray());
                        }
                        // Mirror of NumPad6 with every amount negated: negative size change,
                        // negative angle, or a move along -Right.
                        if (keys.IsKeyDown(Keys.NumPad4) && keys.IsKeyUp(Keys.Space) || keys.IsKeyDown(Keys.Space) && baseKey.IsKeyDown(Keys.NumPad4) && keys.IsKeyUp(Keys.NumPad4))
                        {
                            if (keys.IsKeyDown(Keys.LeftAlt) || keys.IsKeyDown(Keys.RightAlt))
                                mainMap[currentSector].ModifyObject(-scaleSpeed, 0, 0, lstSelected.ToArray());
                            else if (keys.IsKeyDown(Keys.R))
                                mainMap[currentSector].ModifyObject(Matrix.CreateFromAxisAngle(Vector3.Right, -rotateSpeed), lstSelected.ToArray());
                            else
                                mainMap[currentSector].ModifyObject(-Vector3.Right* shiftSpeed, lstSelected.ToArray());
                        }
                        // NumPad8 and NumPad2 act on the Up axis, with the size amount in the
                        // second slot of the three-float overload.
                        if (keys.IsKeyDown(Keys.NumPad8) && keys.IsKeyUp(Keys.Space) || keys.IsKeyDown(Keys.Space) && baseKey.IsKeyDown(Keys.NumPad8) && keys.IsKeyUp(Keys.NumPad8))
                        {
                            if (keys.IsKeyDown(Keys.LeftAlt) || keys.IsKeyDown(Keys.RightAlt))
                                mainMap[currentSector].ModifyObject(0, scaleSpeed, 0, lstSelected.ToArray());
                            else if (keys.IsKeyDown(Keys.R))
                                mainMap[currentSector].ModifyObject(Matrix.CreateFromAxisAngle(Vector3.Up, rotateSpeed), lstSelected.ToArray());
                            else
                                mainMap[currentSector].ModifyObject(Vector3.Up * shiftSpeed, lstSelected.ToArray());
                        }
                        // Negative counterpart of NumPad8 on the Up axis.
                        if (keys.IsKeyDown(Keys.NumPad2) && keys.IsKeyUp(Keys.Space) || keys.IsKeyDown(Keys.Space) && baseKey.IsKeyDown(Keys.NumPad2) && keys.IsKeyUp(Keys.NumPad2))
                        {
                            if (keys.IsKeyDown(Keys.LeftAlt) || keys.IsKeyDown(Keys.RightAlt))
                                mainMap[currentSector].ModifyObject(0, -scaleSpeed, 0, lstSelected.ToArray());
                            else if (keys.IsKeyDown(Keys.R))
                                mainMap[currentSector].ModifyObject(Matrix.CreateFromAxisAngle(Vector3.Up, -rotateSpeed), lstSelected.ToArray());
                            else
                                mainMap[currentSector].ModifyObject(-Vector3.Up* shiftSpeed, lstSelected.ToArray());
                        }
                        // NumPad9 and NumPad7 act on the Backward axis, with the size amount in
                        // the third slot.
                        if (keys.IsKeyDown(Keys.NumPad9) && keys.IsKeyUp(Keys.Space) || keys.IsKeyDown(Keys.Space) && baseKey.IsKeyDown(Keys.NumPad9) && keys.IsKeyUp(Keys.NumPad9))
                        {
                            if (keys.IsKeyDown(Keys.LeftAlt) || keys.IsKeyDown(Keys.RightAlt))
                                mainMap[currentSector].ModifyObject(0, 0, scaleSpeed, lstSelected.ToArray());
                            else if (keys.IsKeyDown(Keys.R))
                                mainMap[currentSector].ModifyObject(Matrix.CreateFromAxisAngle(Vector3.Backward, rotateSpeed), lstSelected.ToArray());
                            else
                                mainMap[currentSector].ModifyObject(Vector3.Backward * shiftSpeed, lstSelected.ToArray());
                        }
                        // Negative counterpart of NumPad9 on the Backward axis.
                        if (keys.IsKeyDown(Keys.NumPad7) && keys.IsKeyUp(Keys.Space) || keys.IsKeyDown(Keys.Space) && baseKey.IsKeyDown(Keys.NumPad7) && keys.IsKeyUp(Keys.NumPad7))
                        {
                            if (keys.IsKeyDown(Keys.LeftAlt) || keys.IsKeyDown(Keys.RightAlt))
                                mainMap[currentSector].ModifyObject(0, 0, -scaleSpeed, lstSelected.ToArray());
                            else if (keys.IsKeyDown(Keys.R))
                                mainMap[currentSector].ModifyObject(Matrix.CreateFromAxisAngle(Vector3.Backward, -rotateSpeed), lstSelected.ToArray());
                            else
                                mainMap[currentSector].ModifyObject(-Vector3.Backward* shiftSpeed, lstSelected.ToArray());
                        }
                        
                        // Scaling
                        if (baseKey.IsKeyDown(Keys.OemPlus) && keys.IsKeyUp(Keys.OemPlus))
                            if (keys.IsKeyDown(Keys.LeftAlt) || keys.IsKeyDown(Keys.RightAlt))
                                mainMap[currentSector].ModifyObject(scaleSpeed, true, lstSelected.ToArray());
                            else
                                mainMap[currentSector].ModifyObject(scaleSpeed, false, lstSelected.ToArray());
                        // Plus and minus fire once on release and pass a signed scaleSpeed to the
                        // overload that takes a float and a bool. The bool is true exactly when
                        // Alt is held at that moment. The minus block is the negated copy of the
                        // plus block above.
                        if (baseKey.IsKeyDown(Keys.OemMinus) && keys.IsKeyUp(Keys.OemMinus))
                            if (keys.IsKeyDown(Keys.LeftAlt) || keys.IsKeyDown(Keys.RightAlt))
                                mainMap[currentSector].ModifyObject(-scaleSpeed, true, lstSelected.ToArray());
                            else
                                mainMap[currentSector].ModifyObject(-scaleSpeed, false, lstSelected.ToArray());

                        // Object removal
                        if (baseKey.IsKeyDown(Keys.Delete) && keys.IsKeyUp(Keys.Delete))
                        {
                            // Entities of type Animation and Frame are stripped from the selection
                            // before deleting and held here, so DeleteObject gets only the other
                            // selected entities. The held ones are restored afterwards.
                            List<MapEntity> lstPrevSelected = new List<MapEntity>();
                            bool keepChecking = true;
                            // Each pass asks IsSelected for one animation, or else one frame, then
                            // removes it from the selection. The loop ends once neither type is
                            // found, so every animation is moved into lstPrevSelected before any
                            // frame.
                            while (keepChecking)
                            {
                                // Keep animations and frames out of the removal
                                MapEntity ent = IsSelected(ObjectType.Animation);
                                if (ent == null)
                                {
                                   MapEntity frameEnt = IsSelected(ObjectType.Frame);
                                   if (frameEnt == null)
                                        keepChecking = false;
                                   else
                                   {
                                       lstPrevSelected.Add(frameEnt);
                                       RemoveSelected(frameEnt);
                                   }
                                }
                                else
                                {
                                    lstPrevSelected.Add(ent);
                                    RemoveSelected(ent);
                                }
                            }

                            // Only the remaining selection is deleted. ClearSelected then empties
                            // the list, and AddSelected puts back the animations and frames so
                            // they stay selected after the delete.
                            mainMap[currentSector].DeleteObject(lstSelected.ToArray());
                            ClearSelected();
                            AddSelected(lstPrevSelected.ToArray());
                        }

                        // Object duplication
                        if (lstSelected.Count > 0 && (keys.IsKeyDown(Keys.LeftControl) || keys.IsKeyDown(Keys.RightControl)) && baseKey.IsKeyUp(Keys.V) && keys.IsKeyDown(Keys.V))
                        {
                            // Unlike the other shortcuts, Ctrl+V fires on the press edge (V up
                            // last frame, down now). AddObject gets the whole selection, and the
                            // entities it returns replace the selection, so a second Ctrl+V copies
                            // the copies.
                            MapEntity[] entCopies = mainMap[currentSector].AddObject(lstSelected.ToArray());
                            ClearSelected();
                            AddSelected(entCopies);
                        }
                    }
                    #endregion

                    #region Mouse
                    // Left clicks act on the release edge. The click point is a 1×1 rectangle at
                    // the cursor, used for every Intersects test below. menuState decides whether
                    // the click goes to the editor windows or only to the open dialog.
                    if (baseMouse.LeftButton == ButtonState.Pressed && mouse.LeftButton == ButtonState.Released)
                    {
                        // Generate ray
                        Rectangle mouseRect = new Rectangle(mouse.X, mouse.Y, 1, 1);

                        // Mediate menu
                        switch (menuState)
                        {
                            // Normal state runs an ordered cascade. The map manager HUD first,
                            // then the View, Construction, Texture, Transform, Animation and
                            // Trigger HUDs, and finally world picking. A block that handles the
                            // click sets currentButtonName to a non-null value ("Window Hit" or a
                            // button name), which makes every later block skip, because each one
                            // starts with a null test. currentButtonName is null on entry since it
                            // is reset at the end of each call.
                            case MenuState.Normal:
                                // Any click inside the manager's overall rectangle ends with
                                // "Window Hit", even if it lands in none of the named windows, so
                                // such a click never reaches world picking.
                                if (mouseRect.Intersects(hudMapManager.Rect))
                                {
                                    if (mouseRect.Intersects(hudMapManager["Main"].WndRect))
                                    {
                                        // Main Menu            
                                        currentButtonName = hudMapManager["Main"].Click(mouseRect);
                                        // Click returns null when no button lies under the
                                        // rectangle, so clicks on empty parts of the window do
                                        // nothing.
                                        if (currentButtonName != null)
                                        {
                                            switch (currentButtonName)
                                            {
                                                case "Load":
                                                    hudMapManager["File"].ModifyField("Title", "Load");
                                                    UpdateFileList();
                                                    hudMapManager["File"].IsVisible = true;
                                                    menuState = MenuState.Load;
                                                    break;
                                                case "Save":
                                                    SaveMap();
                                                    break;
                                                case "Export":
                                                    ExportMap();
                                                    break;
                                                case "About":
                                                    hudMapManager["About"].IsVisible = !hudMapManager["About"].IsVisible;
                                                    break;
                                                case "Exit":
                                                    // Exit shows a confirmation box and passes ExitNatur
                                                    // as the callback. It runs only from the
                                                    // MenuState.Message branch below when Ok is clicked.
                                                    ProcessMessage("Are you sure you want to quit?", ExitNatur);
                                                    break;
                                                case "Help":
                                                    hudMapManager["Guide"].IsVisible = !hudMapManager["Guide"].IsVisible;
                                                    break;
                                            }
                                        }
                                    }
                                    else if (mouseRect.Intersects(hudMapManager["Sectors"].WndRect))
                                    {
                                        // Sector Menu            
                                        currentButtonName = hudMapManager["Sectors"].Click(mouseRect);
                                        if (currentButtonName != null)
                                        {
                                            // Any button in this window clears the whole selection
                                            // before the switch, so no entities stay selected
                                            // across a change of sector.
                                            ClearSelected();

                                            switch (currentButtonName)
                                            {
                                                case "NewSector":
                                                    // Each new sector gets its own clone of the basic
                                                    // sector effect, whose baseTexture is then set to
                                                    // the current palette's texture. The sector number
                                                    // AddSector returns becomes currentSector and is
                                                    // shown in the Current field.
                                                    currentSector = mainMap.AddSector(0, aryEffects[EFFECT_SECTOR_BASIC].Clone());
                                                    mainMap.GetSectorEffect(currentSector).Parameters["baseTexture"].SetValue(aryTextures[GetPaletteIndex(structPalette)]);
                                                    hudMapManager["Sectors"].ModifyField("Current", currentSector.ToString());
                                                    UpdateAnimationView(); UpdateTriggerView();
                                                    break;
                                                case "IsVisible":
                                                    mainMap[currentSector].IsVisible = !mainMap[currentSector].IsVisible;
                                                    break;
                                                case "Previous":
                                                    // Stepping back stops at sector 0. The label and
                                                    // views are still refreshed even when the index did
                                                    // not move.
                                                    if (currentSector > 0)
                                                        currentSector = currentSector - 1;
                                                    hudMapManager["Sectors"].ModifyField("Current", currentSector.ToString());
                                                    UpdateAnimationView();
                                                    UpdateTriggerView();
                                                    UpdateMenuGraphics();
                                                    break;
                                                case "Next":
                                                    // Stepping forward stops at SectorCount - 1. For
                                                    // example, with 3 sectors and currentSector 2 the
                                                    // index stays at 2.
                                                    if (currentSector < mainMap.SectorCount - 1)
                                                        currentSector = currentSector + 1;
                                                    hudMapManager["Sectors"].ModifyField("Current", currentSector.ToString());
                                                    UpdateAnimationView();
                                                    UpdateTriggerView();
                                                    UpdateMenuGraphics();
                                                    break;
                                            }
                                            // Runs after any click that hit a button in the
                                            // Sectors window, including names that match no case.
                                            UpdateSectorView();     
                                        }
                                    }
                                    else if (mouseRect.Intersects(hudMapManager["Simulation"].WndRect))
                                    {
                                        // Simulation Menu            
                                        currentButtonName = hudMapManager["Simulation"].Click(mouseRect);
                                        if (currentButtonName != null)
                                        {
                                            // The selection is cleared for any button here before
                                            // the simulation starts.
                                            ClearSelected();

                                            switch (currentButtonName)
                                            {
                                                case "Start":
                                                    StartSimulation();
                                                    // Same re-read as for the F1 shortcut, so baseMouse
                                                    // reflects the cursor after StartSimulation.
                                                    mouse = Mouse.GetState();
                                                    break;
                                            }
                                        }
                                    }
                                    else if (mouseRect.Intersects(hudMapManager["ObjectInfo"].WndRect) && lstSelected.Count > 0)
                                    {
                                        // The properties window acts on the most recently added
                                        // entity, the last element of lstSelected. This branch is
                                        // only entered when the selection is non-empty.
                                        MapEntity selEnt = lstSelected[lstSelected.Count-1];

                                        currentButtonName = hudMapManager["ObjectInfo"].Click(mouseRect);
                                        // Each case casts selEnt to the type whose properties the
                                        // button edits. A click only works when the last selected
                                        // entity really is an Animation, Bound,
                                        // InteractiveStructure, Spawn, CommandTrigger,
                                        // TimedTrigger, Trigger or ProximityTrigger as that case
                                        // expects.
                                        switch (currentButtonName)
                                        {
                                            case "Forward":
                                                ((Animation)selEnt).PlayMode = PlayMode.Forward;
                                                break;
                                            case "Backward":
                                                ((Animation)selEnt).PlayMode = PlayMode.Backward;
                                                break;
                                            case "Repeat":
                                                ((Animation)selEnt).Repeat = !((Animation)selEnt).Repeat;
                                                break;

                                            // Elasticity moves in steps of 0.05 and is clamped
                                            // below at 0.05. For example, 0.08 becomes 0.03 and is
                                            // raised back to 0.05. There is no upper clamp on
                                            // increase.
                                            case "LessenE":
                                                ((Bound)selEnt).Elasticity -= 0.05f;
                                                if (((Bound)selEnt).Elasticity < 0.05f)
                                                    ((Bound)selEnt).Elasticity = 0.05f;
                                                break;
                                            case "IncreaseE":
                                                ((Bound)selEnt).Elasticity += 0.05f;
                                                break;
                                            // Friction is halved and truncated to three decimals.
                                            // For example, 0.5 becomes 0.25, and 0.125 becomes
                                            // floor(62.5)/1000 = 0.062. Results below 0.001 are
                                            // raised to 0.001.
                                            case "LessenF":
                                                ((Bound)selEnt).Friction = (float)Math.Floor(((Bound)selEnt).Friction/2*1000)/1000;
                                                if (((Bound)selEnt).Friction < 0.001f)
                                                    ((Bound)selEnt).Friction = 0.001f;
                                                break;
                                            // Friction is doubled and truncated to three decimals,
                                            // for example 0.062 becomes 0.124. Because of the
                                            // truncation, halving and then doubling may not return
                                            // the starting value.
                                            case "IncreaseF":
                                                ((Bound)selEnt).Friction = (float)Math.Floor(((Bound)selEnt).Friction * 2 * 1000) / 1000;
                                                break;
                                            case "IsLadder":
                                                ((Bound)selEnt).IsLadder = !((Bound)selEnt).IsLadder;
                                                break;
                                            case "BakeState":
                                                ((InteractiveStructure)selEnt).BakeState();
                                                break;

                                            case "LessenSpawn":
                                                // SpawnID and Count step by 1 and are not lowered
                                                // below 0. Increases have no upper limit.
                                                if (((Spawn)selEnt).SpawnID > 0)
                                                    ((Spawn)selEnt).SpawnID = ((Spawn)selEnt).SpawnID - 1;
                                                break;
                                            case "IncreaseSpawn":
                                                ((Spawn)selEnt).SpawnID = ((Spawn)selEnt).SpawnID + 1;
                                                break;
                                            case "LessenSpawnCount":
                                                if (((Spawn)selEnt).Count > 0)
                                                    ((Spawn)selEnt).Count = ((Spawn)selEnt).Count - 1;
                                                break;
                                            case "IncreaseSpawnCount":
                                                ((Spawn)selEnt).Count = ((Spawn)selEnt).Count + 1;
                                                break;
                                            // Spawn delay moves in 0.25 steps. The decrease only
                                            // happens while the delay is above 0.
                                            case "LessenSpawnDelay":
                                                if (((Spawn)selEnt).Delay > 0)
                                                    ((Spawn)selEnt).Delay = ((Spawn)selEnt).Delay - 0.25f;
                                                break;
                                            case "IncreaseSpawnDelay":
                                                ((Spawn)selEnt).Delay = ((Spawn)selEnt).Delay + 0.25f;
                                                break;

                                            case "LessenCommand":
                                                // CommandIndex steps by 1, is not lowered below 0,
                                                // and has no upper limit here.
                                                if (((CommandTrigger)selEnt).CommandIndex > 0)
                                                    ((CommandTrigger)selEnt).CommandIndex = ((CommandTrigger)selEnt).CommandIndex - 1;
                                                break;
                                            case "IncreaseCommand":
                                                ((CommandTrigger)selEnt).CommandIndex = ((CommandTrigger)selEnt).CommandIndex + 1;
                                                break;
                                            case "LessenDelay":
                                                // TimedTrigger delay uses the same 0.25 step and the
                                                // same above-zero guard as the spawn delay.
                                                if (((TimedTrigger)selEnt).Delay > 0)
                                                    ((TimedTrigger)selEnt).Delay = ((TimedTrigger)selEnt).Delay - 0.25f;
                                                break;
                                            case "IncreaseDelay":
                                                ((TimedTrigger)selEnt).Delay = ((TimedTrigger)selEnt).Delay + 0.25f;
                                                break;
                                            // The Occurences count of any Trigger steps by 1 with
                                            // a floor of 0.
                                            case "LessenOccurrences":
                                                if (((Trigger)selEnt).Occurences > 0)
                                                    ((Trigger)selEnt).Occurences = ((Trigger)selEnt).Occurences - 1;
                                                break;
                                            case "IncreaseOccurrences":
                                                ((Trigger)selEnt).Occurences = ((Trigger)selEnt).Occurences + 1;
                                                break;

                                            // LocationFound and TargetFound change nothing. Their
                                            // non-null name still plays the click sound, and
                                            // UpdateObjectProperties below still runs.
                                            case "LocationFound":
                                                break;
                                            case "CommitLocation":
                                                // The first selected Location, as IsSelected returns
                                                // it, becomes the proximity trigger's location. If
                                                // none is selected, the trigger keeps its current
                                                // one.
                                                Location loc = IsSelected(ObjectType.Location) as Location;
                                                if (loc != null)
                                                    ((ProximityTrigger)selEnt).Location = loc;
                                                break;

                                            case "CommitTarget":
                                                // The bound Count - 1 skips the last entry, which is
                                                // selEnt itself. Every other selected entity that
                                                // implements IActivatable is added as a target. For
                                                // example, with the selection [bound, animation,
                                                // trigger], indices 0 and 1 are tested.
                                                for (int ind = 0; ind < lstSelected.Count - 1; ind++)
                                                    if (lstSelected[ind] is IActivatable)
                                                        ((Trigger)selEnt).AddTarget(lstSelected[ind]);
                                                break;
                                            case "TargetFound":
                                                break;
                                        }
                                        // Refreshes the properties display after every click in
                                        // this window, including clicks that hit no button.
                                        UpdateObjectProperties();
                                    }
                                    else if (mouseRect.Intersects(hudMapManager["System"].WndRect))
                                    {
                                        // Settings Menu            
                                        currentButtonName = hudMapManager["System"].Click(mouseRect);

                                        switch (currentButtonName)
                                        {
                                            case "ToggleAnimations":
                                                // Hiding the animation HUD also drops selected
                                                // animations and frames, so hidden timeline items
                                                // are not left selected.
                                                hudAnimation.IsVisible = !hudAnimation.IsVisible;
                                                if (!hudAnimation.IsVisible)
                                                    RemoveSelected(ObjectType.Animation, ObjectType.Frame);
                                                break;
                                            case "ToggleTrigger":
                                                hudTrigger.IsVisible = !hudTrigger.IsVisible;
                                                break;
                                            case "ToggleVCT":
                                                // The three HUDs are flipped separately, so they
                                                // toggle together but each keeps its own visibility
                                                // state.
                                                hudView.IsVisible = !hudView.IsVisible;
                                                hudConstruction.IsVisible = !hudConstruction.IsVisible;
                                                hudTexture.IsVisible = !hudTexture.IsVisible;
                                                break;
                                        }
                                    }
                                    // Marks the click as used by the manager HUD, so the later HUD
                                    // blocks and world picking skip it.
                                    currentButtonName = "Window Hit";
                                }

                                // Mediate radio menus
                                if (currentButtonName == null && mouseRect.Intersects(hudView.Rect) && hudView.IsVisible)
                                {
                                    // The System strip of each side HUD collapses or expands its
                                    // Main window. The HUDs below are then re-stacked so they
                                    // follow the new height.
                                    if (hudView["System"].WndRect.Intersects(mouseRect))
                                    {
                                        // Reposition windows                        
                                        hudView["Main"].IsVisible = !hudView["Main"].IsVisible;
                                        // Snap order matters: View goes under the manager's System
                                        // window, Construction under View's Main, and Texture
                                        // under Construction's Main. Each snap uses the position
                                        // just set by the one before it.
                                        SnapHuds(hudMapManager, "System", hudView, "Main", SnapSide.Bottom);
                                        SnapHuds(hudView, "Main", hudConstruction, "Main", SnapSide.Bottom);
                                        SnapHuds(hudConstruction, "Main", hudTexture, "Main", SnapSide.Bottom);
                                    }
                                    else if (hudView["Main"].IsVisible && hudView["Main"].WndRect.Intersects(mouseRect))
                                    {
                                        // View Menu            
                                        currentButtonName = hudView["Main"].Click(mouseRect);
                                        switch (currentButtonName)
                                        {
                                            case "Construction":
                                                // Layer buttons form a radio group. The old layer's
                                                // label is greyed, currentLayer changes, and the new
                                                // label turns white. currentLayer is the layer world
                                                // picking searches.
                                                hudView["Main"].ModifyField(currentLayer.ToString(), Color.Gray);
                                                currentLayer = LayerType.Construction;
                                                hudView["Main"].ModifyField(currentLayer.ToString(), Color.White);
                                                break;

                                            case "Bound":
                                                hudView["Main"].ModifyField(currentLayer.ToString(), Color.Gray);
                                                currentLayer = LayerType.Bound;
                                                hudView["Main"].ModifyField(currentLayer.ToString(), Color.White);
                                                break;

                                            case "Light":
                                                hudView["Main"].ModifyField(currentLayer.ToString(), Color.Gray);
                                                currentLayer = LayerType.Light;
                                                hudView["Main"].ModifyField(currentLayer.ToString(), Color.White);
                                                break;
                                            case "Location":
                                                hudView["Main"].ModifyField(currentLayer.ToString(), Color.Gray);
                                                currentLayer = LayerType.Location;
                                                hudView["Main"].ModifyField(currentLayer.ToString(), Color.White);
                                                break;

                                            case "VisibleConstruction":
                                                // Each Visible button flips its show flag and
                                                // colours its own label white when on and grey when
                                                // off.
                                                showConstruction = !showConstruction;
                                                if (showConstruction)
                                                    hudView["Main"].ModifyField(currentButtonName, Color.White);
                                                else
                                                    hudView["Main"].ModifyField(currentButtonName, Color.Gray);
                                                break;
                                            case "VisibleBound":
                                                showBounds = !showBounds;
                                                if (showBounds)
                                                    hudView["Main"].ModifyField(currentButtonName, Color.White);
                                                else
                                                    hudView["Main"].ModifyField(currentButtonName, Color.Gray);
                                                break;
                                            case "VisibleLight":
                                                showLights = !showLights;
                                                if (showLights)
                                                    hudView["Main"].ModifyField(currentButtonName, Color.White);
                                                else
                                                    hudView["Main"].ModifyField(currentButtonName, Color.Gray);
                                                break;
                                            case "VisibleLocation":
                                                showLocations = !showLocations;
                                                if (showLocations)
                                                    hudView["Main"].ModifyField(currentButtonName, Color.White);
                                                else
                                                    hudView["Main"].ModifyField(currentButtonName, Color.Gray);
                                                break;
                                        }
                                    }
                                    // Any click inside the View HUD's rectangle is used here, even
                                    // one that hits no window.
                                    currentButtonName = "Window Hit";
                                }
                                // Only reached when no earlier block used the click.
                                if (currentButtonName == null && hudConstruction.Rect.Intersects(mouseRect) && hudConstruction.IsVisible)
                                {
                                    // Construction Menu            
                                    if (hudConstruction["System"].WndRect.Intersects(mouseRect))
                                    {
                                        // Reposition windows
                                        hudConstruction["Main"].IsVisible = !hudConstruction["Main"].IsVisible;
                                        // After collapsing or expanding the Construction window,
                                        // only the HUDs from View downward are re-stacked.
                                        SnapHuds(hudView, "Main", hudConstruction, "Main", SnapSide.Bottom);
                                        SnapHuds(hudConstruction, "Main", hudTexture, "Main", SnapSide.Bottom);
                                    }
                                    else if (hudConstruction["Main"].IsVisible && hudConstruction["Main"].WndRect.Intersects(mouseRect))
                                    {
                                        currentButtonName = hudConstruction["Main"].Click(mouseRect);
                                        // ClearStructs(true) runs on every click inside the Main
                                        // construction window, before the switch and even when no
                                        // button was hit.
                                        ClearStructs(true);

                                        switch (currentButtonName)
                                        {
                                            case "Paint":
                                                // Applies the current texture cell (start and size
                                                // in texture space) to the whole selection.
                                                mainMap[currentSector].ModifyObject(structTexStart, structTexDimension, lstSelected.ToArray());
                                                break;
                                            case "Pin":
                                                // PinObjects returns a parent entity, which is added
                                                // to the selection after everything except
                                                // animations has been cleared.
                                                MapEntity parent = mainMap[currentSector].PinObjects(lstSelected.ToArray());
                                                ClearSelected(ObjectType.Animation);
                                                AddSelected(parent);
                                                break;
                                            case "Unpin":
                                                mainMap[currentSector].UnpinObjects(lstSelected.ToArray());
                                                ClearSelected(ObjectType.Animation);
                                                break;
                                            case "VertexSnap":
                                                vSnap = !vSnap;
                                                if (vSnap)
                                                    hudConstruction["Main"].ModifyField("VertexSnap", Color.White);
                                                else
                                                    hudConstruction["Main"].ModifyField("VertexSnap", Color.Gray);
                                                break;
                                            case "Link":
                                                mainMap[currentSector].LinkObjects(lstSelected.ToArray());
                                                break;

                                            case "Box":
                                                // Box and Sphere act as a radio group that can also
                                                // be all off. Clicking the active shape greys it and
                                                // sets Null. Clicking the other shape greys the old
                                                // label and lights the new one. For example, Box
                                                // then Sphere leaves Sphere white and Box grey.
                                                if (structBound != BoundType.Null)
                                                    hudConstruction["Main"].ModifyField(structBound.ToString(), Color.Gray);
                                                if (structBound == BoundType.Box)
                                                    structBound = BoundType.Null;
                                                else
                                                {
                                                    structBound = BoundType.Box;
                                                    hudConstruction["Main"].ModifyField(structBound.ToString(), Color.White);
                                                }
                                                break;
                                            case "Sphere":
                                                if (structBound != BoundType.Null)
                                                    hudConstruction["Main"].ModifyField(structBound.ToString(), Color.Gray);
                                                if (structBound == BoundType.Sphere)
                                                    structBound = BoundType.Null;
                                                else
                                                {
                                                    structBound = BoundType.Sphere;
                                                    hudConstruction["Main"].ModifyField(structBound.ToString(), Color.White);
                                                }
                                                break;

                                            case "AddBound":
                                                ClearSelected(ObjectType.Animation);
                                                // A sphere bound's radius is the mean of the three
                                                // struct sizes, for example (2 + 4 + 6) / 3 = 4.
                                                // With structBound Null nothing is added, and only
                                                // the selection clearing above takes place.
                                                if (structBound == BoundType.Box)
                                                    AddSelected(mainMap[currentSector].AddBound(structPosition, structForward, structUp, structW, structH, structD));
                                                else if (structBound == BoundType.Sphere)
                                                    AddSelected(mainMap[currentSector].AddBound(structPosition, (structW + structH + structD) / 3));
                                                break;
                                            case "AddLocation":
                                                MapEntity locEnt;
                                                // A box location is built with each size doubled.
                                                // Any other bound type, Null included, makes a
                                                // spherical location with the sum of the sizes, for
                                                // example 2 + 4 + 6 = 12.
                                                if (structBound == BoundType.Box)
                                                    locEnt = mainMap[currentSector].AddLocation(structPosition, structForward, structUp, 2*structW, 2*structH, 2*structD);
                                                else
                                                    locEnt = mainMap[currentSector].AddLocation(structPosition, structW + structH + structD);
                                                ClearSelected(ObjectType.Animation);
                                                AddSelected(locEnt);
                                                break;
                                            case "AddSpawn":
                                                ClearSelected(ObjectType.Animation);
                                                // The new spawn is placed at the struct position
                                                // with a spawn ID of 0, a count of 0 and a delay of
                                                // 5, and replaces the selection except animations.
                                                AddSelected(mainMap[currentSector].AddSpawn(structPosition, 0, 0, 5f));
                                                break;
                                            case "AddRelay":
                                                ClearSelected(ObjectType.Animation);
                                                AddSelected(mainMap[currentSector].AddRelay(structPosition));
                                                break;
                                            case "AddStructure":
                                                BuildCustomVertices();
                                                // The preview camera is put 2.5 × CAMERA_RADIUS
                                                // behind the struct position along its forward
                                                // vector, facing it with the same up vector. For
                                                // example, a CAMERA_RADIUS of 2 puts it 5 units
                                                // back.
                                                previewCamera.Position = structPosition - structForward*2.5f*CAMERA_RADIUS;
                                                previewCamera.Forward = structForward;
                                                previewCamera.Up = structUp;
                                                structInteractive = false;
                                                // Leaving Normal makes previewCamera the moving
                                                // player and sends later left clicks to the
                                                // Create_Structure branch until Ok or Cancel is
                                                // clicked.
                                                menuState = MenuState.Create_Structure;
                                                break;
                                            case "AddInteractive":
                                                // A null callback means Ok on this message only
                                                // closes it.
                                                ProcessMessage("Interactive Structures have been temporarily disabled.", null);
                                                break;
                                            case "AddLight":
                                                // The light gets white colour, DEFAULT_INTENSITY and
                                                // 0 for its last argument. It becomes the selection,
                                                // with animations kept.
                                                MapEntity newLight = mainMap[currentSector].AddLight(structPosition, structForward, structUp, Color.White, DEFAULT_INTENSITY, 0.0f);
                                                ClearSelected(ObjectType.Animation);
                                                AddSelected(newLight);
                                                break;
                                            case "BakeLight":
                                                // BakeLights acts on the current sector as a whole
                                                // and does not use the selection.
                                                mainMap[currentSector].BakeLights();
                                                break;
                                        }
                                    }
                                    currentButtonName = "Window Hit";
                                }
                                // Only reached when no earlier block used the click.
                                if (currentButtonName == null && hudTexture.Rect.Intersects(mouseRect) && hudTexture.IsVisible)
                                {
                                    // Texture Menu            
                                    if (hudTexture["System"].WndRect.Intersects(mouseRect))
                                    {
                                        // Reposition windows
                                        hudTexture["Main"].IsVisible = !hudTexture["Main"].IsVisible;
                                        SnapHuds(hudConstruction, "Main", hudTexture, "Main", SnapSide.Bottom);
                                    }
                                    else if (hudTexture["Main"].IsVisible && hudTexture["Main"].WndRect.Intersects(mouseRect))
                                    {
                                        currentButtonName = hudTexture["Main"].Click(mouseRect);
                                        switch (currentButtonName)
                                        {
                                            case "ActiveTex":
                                                // Steps the texture cell one column right. On
                                                // passing the last column it goes back to column 0
                                                // and down a row, and past the last row back to row
                                                // 0. For example, with a size of 0.125, X 0.875
                                                // becomes 1.0, which is greater than 0.875, so X is
                                                // set to 0 and Y goes up by 0.125.
                                                structTexStart.X = structTexStart.X + structTexDimension.X;
                                                if (structTexStart.X > 1 - structTexDimension.X)
                                                {
                                                    structTexStart.X = 0;
                                                    structTexStart.Y = structTexStart.Y + structTexDimension.Y;
                                                    if (structTexStart.Y > 1 - structTexDimension.Y)
                                                        structTexStart.Y = 0;
                                                }
                                                break;
                                            case "TexPreview":
                                                // The pixel offset inside the preview is multiplied
                                                // by 8 and divided by the preview width in integer
                                                // arithmetic, which gives a whole column or row from
                                                // 0 to 7 for clicks inside it. That is then scaled
                                                // by the cell size. For example, a 256-pixel-wide
                                                // preview clicked 100 pixels in gives 800 / 256 = 3,
                                                // so X is 3 × the cell width.
                                                structTexStart = new Vector2(structTexDimension.X * (((mouseRect.X - hudTexture["Main"]["TexPreview"].DrawRect.X) * 8 / hudTexture["Main"]["TexPreview"].DrawRect.Width)),
                                                    structTexDimension.Y * ((mouseRect.Y - hudTexture["Main"]["TexPreview"].DrawRect.Y) * 8 / hudTexture["Main"]["TexPreview"].DrawRect.Height));
                                                break;
                                            case "PreviousPalette":
                                                // The palette index is kept in the range 0 to 1.
                                                // Both the basic effect, which new sectors clone,
                                                // and the current sector's effect get the new
                                                // texture, so existing and future sectors match.
                                                if (structPalette > 0)
                                                {
                                                    structPalette--;
                                                    aryEffects[EFFECT_SECTOR_BASIC].Parameters["baseTexture"].SetValue(aryTextures[GetPaletteIndex(structPalette)]);
                                                    mainMap.GetSectorEffect(currentSector).Parameters["baseTexture"].SetValue(aryTextures[GetPaletteIndex(structPalette)]);
                                                }
                                                break;
                                            case "NextPalette":
                                                if (structPalette < 1)
                                                {
                                                    structPalette++;
                                                    aryEffects[EFFECT_SECTOR_BASIC].Parameters["baseTexture"].SetValue(aryTextures[GetPaletteIndex(structPalette)]);
                                                    mainMap.GetSectorEffect(currentSector).Parameters["baseTexture"].SetValue(aryTextures[GetPaletteIndex(structPalette)]);
                                                }
                                                break;
                                        }
                                    }
                                    currentButtonName = "Window Hit";
                                }
                                // Unlike the blocks above, "Window Hit" is set only when one of
                                // the Transform windows is hit. A click elsewhere in this HUD's
                                // rectangle goes on to the checks below.
                                if (currentButtonName == null && hudTransform.Rect.Intersects(mouseRect) && hudTransform.IsVisible)
                                {
                                    // Transform Menu            
                                    if (hudTransform["System"].WndRect.Intersects(mouseRect))
                                    {
                                        // Reposition windows
                                        hudTransform["Main"].IsVisible = !hudTransform["Main"].IsVisible;
                                        currentButtonName = "Window Hit";
                                    }
                                    else if (hudTransform["Main"].IsVisible && hudTransform["Main"].WndRect.Intersects(mouseRect))
                                    {
                                        currentButtonName = hudTransform["Main"].Click(mouseRect);
                                        switch (currentButtonName)
                                        {
                                            case "IncreaseHeight":
                                                // These buttons call the same per-axis overload as
                                                // Alt with the numpad keys: height uses the second
                                                // slot and width the first.
                                                mainMap[currentSector].ModifyObject(0, scaleSpeed, 0, lstSelected.ToArray());
                                                break;
                                            case "DecreaseHeight":
                                                mainMap[currentSector].ModifyObject(0, -scaleSpeed, 0, lstSelected.ToArray());
                                                break;
                                            case "IncreaseWidth":
                                                mainMap[currentSector].ModifyObject(scaleSpeed, 0, 0, lstSelected.ToArray());
                                                break;
                                            case "DecreaseWidth":
                                                mainMap[currentSector].ModifyObject(-scaleSpeed, 0, 0, lstSelected.ToArray());
                                                break;
                                        }
                                        currentButtonName = "Window Hit";
                                    }
                                }
                                // Only reached when no earlier block used the click. Its
                                // sub-windows are checked in order, and at most one gets the
                                // click.
                                if (currentButtonName == null && hudAnimation.Rect.Intersects(mouseRect) && hudAnimation.IsVisible)
                                {
                                    // Animation Menu
                                    if (hudAnimation["AnimationControl"].IsVisible && hudAnimation["AnimationControl"].WndRect.Intersects(mouseRect))
                                    {
                                        currentButtonName = hudAnimation["AnimationControl"].Click(mouseRect);
                                        if (currentButtonName != null)
                                        {
                                            switch (currentButtonName)
                                            {
                                                case "NewAnimation":
                                                    // The new animation replaces any selected animation
                                                    // or frame. Other selected entities stay selected.
                                                    RemoveSelected(ObjectType.Animation, ObjectType.Frame);
                                                    AddSelected(mainMap[currentSector].AddAnimation());
                                                    break;
                                                case "DeleteAnimation":
                                                    MapEntity ent = IsSelected(ObjectType.Animation);
                                                    if (ent != null)
                                                    {
                                                        // Deletes the first selected animation found and
                                                        // then removes every selected animation and frame.
                                                        mainMap[currentSector].DeleteObject(ent);
                                                        RemoveSelected(ObjectType.Animation, ObjectType.Frame);
                                                    }
                                                    break;

                                                case "NewFrame":
                                                    Animation anim = IsSelected(ObjectType.Animation) as Animation;
                                                    if (anim != null)
                                                    {
                                                        // The new frame is added at the animation's current
                                                        // play position, and the timeline view is rebuilt to
                                                        // show it.
                                                        anim.AddFrame(anim.PlayPosition);
                                                        UpdateAnimationView();
                                                    }
                                                    break;
                                                case "DeleteFrame":
                                                    MapEntity dEnt = IsSelected(ObjectType.Animation);
                                                    if (dEnt != null)
                                                    {
                                                        Animation dAnim = dEnt as Animation;

                                                        bool keepChecking = true;
                                                        // Each selected frame is taken in turn. Frames
                                                        // within 0.01 of its time are deleted from the
                                                        // animation, then it is removed from the selection,
                                                        // until no frame is left selected. For example, a
                                                        // frame at 2.5 deletes the range 2.49 to 2.51.
                                                        while (keepChecking)
                                                        {
                                                            MapEntity frameEnt = IsSelected(ObjectType.Frame);
                                                            if (frameEnt != null)
                                                            {
                                                                AnimationFrame aFrame = frameEnt as AnimationFrame;
                                                                float rangeBegin = aFrame.TimePosition - 0.01f;
                                                                float rangeEnd = aFrame.TimePosition + 0.01f;

                                                                dAnim.DeleteRange(rangeBegin, rangeEnd);
                                                                RemoveSelected(frameEnt);
                                                            }
                                                            else
                                                                keepChecking = false;
                                                        }
                                                    }
                                                    break;

                                                case "LinkStructure":
                                                    MapEntity aEnt = IsSelected(ObjectType.Animation);
                                                    if (aEnt != null)
                                                    {
                                                        Animation aAnim = aEnt as Animation;
                                                        // The whole selection is passed to AddObject,
                                                        // whatever the types of its members.
                                                        aAnim.AddObject(lstSelected.ToArray());
                                                        UpdateAnimationView();
                                                    }
                                                    break;
                                                case "UnlinkStructure":
                                                    MapEntity uEnt = IsSelected(ObjectType.Animation);
                                                    if (uEnt != null)
                                                    {
                                                        Animation uAnim = uEnt as Animation;
                                                        uAnim.RemoveObject(lstSelected.ToArray());
                                                    }
                                                    break;
                                                case "ApplyState":
                                                    MapEntity staEnt = IsSelected(ObjectType.Animation);
                                                    if (staEnt != null)
                                                    {
                                                        Animation staAnim = staEnt as Animation;
                                                        // Records the current state of the selected entities
                                                        // into the animation. autoState, set by the
                                                        // AutoState button, is passed along.
                                                        staAnim.BakeState(autoState, lstSelected.ToArray());
                                                        UpdateAnimationView();
                                                    }
                                                    break;

                                                case "AutoState":
                                                    // Flips autoState and shows it as a white label when
                                                    // on and a grey one when off.
                                                    autoState = !autoState;
                                                    if (autoState)
                                                        hudAnimation["AnimationControl"].ModifyField("AutoState", Color.White);
                                                    else
                                                        hudAnimation["AnimationControl"].ModifyField("AutoState", Color.Gray);
                                                    break;
                                                case "Play":
                                                    MapEntity playEnt = IsSelected(ObjectType.Animation);
                                                    // Play and Pause activate and deactivate the
                                                    // selected animation through the sector and leave
                                                    // its position alone.
                                                    if (playEnt != null)
                                                        mainMap[currentSector].ActivateObject(playEnt);
                                                    break;
                                                case "Pause":
                                                    MapEntity pauseEnt = IsSelected(ObjectType.Animation);
                                                    if (pauseEnt != null)
                                                        mainMap[currentSector].DeactivateObject(pauseEnt);
                                                    break;
                                                case "Stop":
                                                    Animation stopAnim = IsSelected(ObjectType.Animation) as Animation;
                                                    if (stopAnim != null)
                                                    {
                                                        // Order matters: the animation is deactivated first,
                                                        // then Reset, then SetAnimation is called at the
                                                        // play position Reset produced, so the animated
                                                        // objects take that pose before the view is rebuilt.
                                                        mainMap[currentSector].DeactivateObject(stopAnim);
                                                        stopAnim.Reset();
                                                        mainMap[currentSector].SetAnimation(stopAnim.PlayPosition, stopAnim);
                                                        UpdateAnimationView();
                                                    }
                                                    break;
                                            }
                                        }
                                    }
                                    else if (hudAnimation["AnimationSelect"].IsVisible && hudAnimation["AnimationSelect"].WndRect.Intersects(mouseRect))
                                    {
                                        currentButtonName = hudAnimation["AnimationSelect"].Click(mouseRect);
                                        if (currentButtonName != null)
                                        {
                                            // Button names in this window must be integer strings,
                                            // because they are parsed as indexes into the sector's
                                            // Animations. Int32.Parse throws for anything else.
                                            int animIndex = Int32.Parse(currentButtonName);
                                            RemoveSelected(ObjectType.Animation, ObjectType.Frame);
                                            AddSelected(mainMap[currentSector].Animations[animIndex]);
                                        }
                                    }
                                    else if (hudAnimation["StateSelect"].IsVisible && hudAnimation["StateSelect"].WndRect.Intersects(mouseRect))
                                    {
                                        // Without Ctrl the selection is cleared except for
                                        // animations, so a state click replaces the previous
                                        // picks. With Ctrl it adds to them.
                                        if (!keys.IsKeyDown(Keys.LeftControl) && !keys.IsKeyDown(Keys.RightControl))
                                            ClearSelected(ObjectType.Animation);
                                        currentButtonName = hudAnimation["StateSelect"].Click(mouseRect);
                                        if (currentButtonName != null)
                                        {
                                            // This branch requires a selected animation. Without
                                            // one, it throws "No Animation selected in State
                                            // Select".
                                            Animation anim = IsSelected(ObjectType.Animation) as Animation;
                                            if (anim != null)
                                            {
                                                int objectIndex = -1;
                                                int frameIndex = -1;
                                                // The colon position is found before the first
                                                // character is dropped, which is why colonIndex - 1
                                                // and colonIndex are used afterwards. For example,
                                                // "s12:4" has its colon at 3, becomes "12:4", gives
                                                // frame "12" from Substring(0, 2), then Remove(0, 3)
                                                // leaves object "4".
                                                int colonIndex = currentButtonName.IndexOf(":");
                                                currentButtonName = currentButtonName.Remove(0, 1);
                                                frameIndex = Int32.Parse(currentButtonName.Substring(0, colonIndex - 1));
                                                currentButtonName = currentButtonName.Remove(0, colonIndex);
                                                objectIndex = Int32.Parse(currentButtonName);
                                                AnimationFrame state = anim.Frames[frameIndex];
                                                AddSelected(anim.AnimatedObjects[objectIndex], state);
                                                mainMap[currentSector].SetAnimationState(state.TimePosition, lstSelected.ToArray());
                                            }
                                            else
                                                throw new Exception("No Animation selected in State Select");
                                        }
                                    }
                                    else if (hudAnimation["FrameSelect"].IsVisible && hudAnimation["FrameSelect"].WndRect.Intersects(mouseRect))
                                    {
                                        // Any selected frame is dropped before the click is
                                        // handled, so only the frame clicked now stays selected.
                                        RemoveSelected(ObjectType.Frame);

                                        currentButtonName = hudAnimation["FrameSelect"].Click(mouseRect);
                                        Animation anim = IsSelected(ObjectType.Animation) as Animation;
                                        if (anim != null)
                                        {
                                            if (currentButtonName != null)
                                            {
                                                // Frame button names carry one leading character
                                                // before the frame index. The animation is moved to
                                                // that frame's time, and the frame is selected.
                                                currentButtonName = currentButtonName.Remove(0, 1);
                                                int frameIndex = Int32.Parse(currentButtonName);
                                                AnimationFrame frame = anim.Frames[frameIndex];
                                                mainMap[currentSector].SetAnimation(frame.TimePosition, anim);

                                                AddSelected(frame);
                                            }
                                            else
                                            {
                                                // No frame hit, set time from the click position
                                                float time = (mouseRect.X - hudAnimation["FrameSelect"].WndRect.X) * anim.Duration / hudAnimation["FrameSelect"].WndRect.Width;
                                                // A click on no frame turns the x-offset in the
                                                // window into a time. For example, with a 200-pixel
                                                // window, a click 50 pixels in and a duration of 4
                                                // gives 50 × 4 / 200 = 1.0.
                                                mainMap[currentSector].SetAnimation(time, anim);
                                                UpdateAnimationView();
                                            }
                                        }
                                    }
                                    else if (hudAnimation["TimeControl"].IsVisible && hudAnimation["TimeControl"].WndRect.Intersects(mouseRect))
                                    {
                                        currentButtonName = hudAnimation["TimeControl"].Click(mouseRect);
                                        if (currentButtonName != null)
                                        {
                                            MapEntity ent = IsSelected(ObjectType.Animation);
                                            if (ent != null)
                                            {
                                                // Duration changes by 0.25, or by 1 while Alt is
                                                // held.
                                                float increaseAmt = 0.25f;
                                                if (keys.IsKeyDown(Keys.LeftAlt) || keys.IsKeyDown(Keys.RightAlt))
                                                    increaseAmt = 1f;

                                                Animation anim = ent as Animation;
                                                switch (currentButtonName)
                                                {
                                                    case "LessenTime":
                                                        // Duration must stay above zero. For example, with a
                                                        // duration of 0.25 and a step of 0.25 the result
                                                        // would be 0, so nothing changes.
                                                        if ((anim.Duration - increaseAmt) > 0)
                                                            anim.Duration -= increaseAmt;
                                                        break;

                                                    case "IncreaseTime":
                                                        anim.Duration += increaseAmt;
                                                        break;
                                                }
                                                UpdateAnimationView();
                                            }
                                        }
                                    }

                                    // Any click inside the Animation HUD's rectangle is used here,
                                    // even one that hits no sub-window.
                                    currentButtonName = "Window Hit";
                                }
                                if (currentButtonName == null && hudTrigger.Rect.Intersects(mouseRect) && hudTrigger.IsVisible)
                                {
                                    // Trigger Menu
                                    if (hudTrigger["TriggerSelect"].IsVisible && hudTrigger["TriggerSelect"].WndRect.Intersects(mouseRect))
                                    {
                                        currentButtonName = hudTrigger["TriggerSelect"].Click(mouseRect);
                                        if (currentButtonName != null)
                                        {
                                            // Trigger button names are parsed as indexes into the
                                            // sector's Triggers. The picked trigger replaces any
                                            // selected trigger.
                                            int trigIndex = Int32.Parse(currentButtonName);
                                            RemoveSelected(ObjectType.Trigger);
                                            AddSelected(mainMap[currentSector].Triggers[trigIndex]);
                                        }
                                        currentButtonName = "Window Hit";
                                    }
                                    else if (hudTrigger["Main"].IsVisible && hudTrigger["Main"].WndRect.Intersects(mouseRect))
                                    {
                                        currentButtonName = hudTrigger["Main"].Click(mouseRect);
                                        switch (currentButtonName)
                                        {
                                            case "NewTrigger":
                                                // Opens the create dialog. menuState TriggerCreate
                                                // routes later clicks only to that dialog until Ok
                                                // or Cancel is clicked.
                                                hudTrigger["CreateTrigger"].IsVisible = true;
                                                menuState = MenuState.TriggerCreate;
                                                break;
                                            case "DeleteTrigger":
                                                MapEntity ent = IsSelected(ObjectType.Trigger);
                                                if (ent != null)
                                                {
                                                    mainMap[currentSector].DeleteObject(ent);
                                                    RemoveSelected(ent);
                                                }
                                                UpdateTriggerView();
                                                break;
                                        }
                                        currentButtonName = "Window Hit";
                                    }
                                }

                                // Reached only when no HUD used the click, which makes it a world
                                // pick. It is skipped while currentSector is -1.
                                if (currentButtonName == null)
                                {
                                    if (currentSector != -1)
                                    {
                                        // Select object based on layer
                                        bool forceRemoval = false;
                                        bool findPin = false;
                                        // Alt alone sets forceRemoval for SelectObject. Alt with B
                                        // held sets findPin instead, which selects the pinned
                                        // entity of an IPin hit.
                                        if (keys.IsKeyDown(Keys.LeftAlt) || keys.IsKeyDown(Keys.RightAlt))
                                        {
                                            if (keys.IsKeyUp(Keys.B))
                                                forceRemoval = true;
                                            else
                                                findPin = true;
                                        }
                                        // Unprojecting the cursor at depth 0 (near plane) and
                                        // depth 1 (far plane) with the current matrices gives two
                                        // world points. Their normalized difference is the pick
                                        // ray's direction from the near point.
                                        Vector3 nearPoint = GraphicsDevice.Viewport.Unproject(new Vector3(mouse.X, mouse.Y, 0), projMat, viewMat, worldMat);
                                        Vector3 farPoint = GraphicsDevice.Viewport.Unproject(new Vector3(mouse.X, mouse.Y, 1), projMat, viewMat, worldMat);
                                        MapEntity selectedEnt = mainMap[currentSector].SelectObject(currentLayer,new Ray(nearPoint, Vector3.Normalize(farPoint - nearPoint)), forceRemoval);

                                        if (selectedEnt != null)
                                        {
                                            // A hit without Ctrl replaces the selection but keeps
                                            // animations and frames. With Ctrl it adds to the
                                            // selection. A miss clears everything, animations
                                            // included.
                                            if (!keys.IsKeyDown(Keys.LeftControl) && !keys.IsKeyDown(Keys.RightControl))
                                                ClearSelected(ObjectType.Animation, ObjectType.Frame);
                                            if (selectedEnt is IPin && findPin)
                                                AddSelected((selectedEnt as IPin).Pinned);
                                            else
                                                AddSelected(selectedEnt);
                                        }
                                        else
                                            ClearSelected();
                                    }
                                }
                                break;
                            // While loading, only the File window responds. Ok loads currentFile,
                            // Cancel closes the window, and any other button name is a file to
                            // mark.
                            case MenuState.Load:
                                currentButtonName = hudMapManager["File"].Click(mouseRect);
                                if (currentButtonName == "Ok")
                                {
                                    hudMapManager["File"].IsVisible = false;
                                    LoadMap(currentFile);
                                    menuState = MenuState.Normal;
                                }
                                else if (currentButtonName == "Cancel")
                                {
                                    hudMapManager["File"].IsVisible = false;
                                    menuState = MenuState.Normal;
                                }
                                else if (currentButtonName != null)
                                {
                                    // The clicked name becomes the pending file. The list is
                                    // rebuilt so the previous highlight goes away, then the new
                                    // entry is coloured BlueViolet.
                                    currentFile = currentButtonName;
                                    UpdateFileList();
                                    hudMapManager["File"].ModifyField(currentFile, Color.BlueViolet);
                                }
                                break;
                            case MenuState.Message:
                                currentButtonName = hudMapManager["Message"].Click(mouseRect);
                                // Ok closes the message and runs the stored confirmation callback,
                                // if any, before returning to Normal. Cancel closes it without
                                // running the callback.
                                if (currentButtonName == "Ok")
                                {
                                    hudMapManager["Message"].IsVisible = false;
                                    if (callbackConfirm != null)
                                        callbackConfirm();
                                    menuState = MenuState.Normal;
                                }
                                else if (currentButtonName == "Cancel")
                                {
                                    hudMapManager["Message"].IsVisible = false;
                                    menuState = MenuState.Normal;
                                }
                                break;
                            case MenuState.Create_Structure:
                                // In this state every click can reach several of these windows in
                                // turn, because the checks are separate ifs rather than else-ifs.
                                if (hudCreateStructure["BaseType"].WndRect.Intersects(mouseRect))
                                {
                                    currentButtonName = hudCreateStructure["BaseType"].Click(mouseRect);
                                    // Clicking the base type already active does nothing.
                                    // Otherwise the old label is greyed, the type set, and the new
                                    // label lit.
                                    if (currentButtonName != null && currentButtonName != structBase.ToString())
                                    {
                                        hudCreateStructure["BaseType"].ModifyField(structBase.ToString(), Color.Gray);
                                        switch (currentButtonName)
                                        {
                                            case "Cone":
                                                structBase = BaseType.Cone;
                                                break;
                                            case "Cube":
                                                structBase = BaseType.Cube;
                                                break;
                                            case "Cylinder":
                                                structBase = BaseType.Cylinder;
                                                break;
                                            case "Plane":
                                                structBase = BaseType.Plane;
                                                break;
                                            case "Sphere":
                                                structBase = BaseType.Sphere;
                                                break;
                                            case "Wall":
                                                structBase = BaseType.Wall;
                                                break;
                                        }
                                        hudCreateStructure["BaseType"].ModifyField(structBase.ToString(), Color.White);
                                        // After a base type change, ClearStructs(false) runs and
                                        // BuildCustomVertices regenerates the preview mesh from
                                        // the new settings.
                                        ClearStructs(false);
                                        BuildCustomVertices();
                                    }

                                }
                                if (hudCreateStructure["Axis"].WndRect.Intersects(mouseRect))
                                {
                                    currentButtonName = hudCreateStructure["Axis"].Click(mouseRect);
                                    if (currentButtonName != null)
                                    {
                                        switch (currentButtonName)
                                        {
                                            case "X":
                                                // Each axis flag flips, with a black label for on
                                                // and a silver label for off. The mesh is rebuilt
                                                // after any hit on this window.
                                                affectX = !affectX;
                                                if (affectX)
                                                    hudCreateStructure["Axis"].ModifyField("X", Color.Black);
                                                else
                                                    hudCreateStructure["Axis"].ModifyField("X", Color.Silver);
                                                break;
                                            case "Y":
                                                affectY = !affectY;
                                                if (affectY)
                                                    hudCreateStructure["Axis"].ModifyField("Y", Color.Black);
                                                else
                                                    hudCreateStructure["Axis"].ModifyField("Y", Color.Silver);
                                                break;
                                            case "Z":
                                                affectZ = !affectZ;
                                                if (affectZ)
                                                    hudCreateStructure["Axis"].ModifyField("Z", Color.Black);
                                                else
                                                    hudCreateStructure["Axis"].ModifyField("Z", Color.Silver);
                                                break;
                                        }
                                        ClearStructs(false);
                                        BuildCustomVertices();
                                    }
                                }
                                if (hudCreateStructure["Protrusion"].WndRect.Intersects(mouseRect))
                                {
                                    currentButtonName = hudCreateStructure["Protrusion"].Click(mouseRect);
                                    if (currentButtonName != null)
                                    {
                                        switch (currentButtonName)
                                        {
                                            // Protrusion moves in steps of 5 and is clamped to the
                                            // range 0 to 100.
                                            case "Concave":
                                                structProtrusion = structProtrusion - 5f;
                                                if (structProtrusion < 0)
                                                    structProtrusion = 0;
                                                break;
                                            case "Convex":
                                                structProtrusion = structProtrusion + 5;
                                                if (structProtrusion > 100)
                                                    structProtrusion = 100f;
                                                break;
                                        }
                                        hudCreateStructure["Protrusion"].ModifyField("Amount", structProtrusion.ToString());
                                        // The ticker's x is the line's left edge plus the
                                        // percentage of the line's width, with y kept. For
                                        // example, a protrusion of 40 on a 200-pixel line puts it
                                        // 80 pixels in.
                                        hudCreateStructure["Protrusion"].ModifyField("Ticker", new Vector2(hudCreateStructure["Protrusion"]["Line"].DrawRect.X + (((structProtrusion / 100)) * hudCreateStructure["Protrusion"]["Line"].DrawRect.Width), hudCreateStructure["Protrusion"]["Ticker"].DrawRect.Y));

                                        ClearStructs(false);
                                        BuildCustomVertices();
                                    }
                                }
                                if (hudCreateStructure["Roughness"].WndRect.Intersects(mouseRect))
                                {
                                    currentButtonName = hudCreateStructure["Roughness"].Click(mouseRect);
                                    if (currentButtonName != null)
                                    {
                                        switch (currentButtonName)
                                        {
                                            case "Smooth":
                                                // Roughness uses the same 5-step, 0 to 100 clamp and
                                                // ticker placement as protrusion.
                                                structRoughness = structRoughness - 5f;
                                                if (structRoughness < 0)
                                                    structRoughness = 0f;
                                                break;
                                            case "Rough":
                                                structRoughness = structRoughness + 5;
                                                if (structRoughness > 100)
                                                    structRoughness = 100f;
                                                break;
                                        }
                                        hudCreateStructure["Roughness"].ModifyField("Amount", structRoughness.ToString());
                                        hudCreateStructure["Roughness"].ModifyField("Ticker", new Vector2(hudCreateStructure["Roughness"]["Line"].DrawRect.X + (((structRoughness / 100)) * hudCreateStructure["Roughness"]["Line"].DrawRect.Width), hudCreateStructure["Roughness"]["Ticker"].DrawRect.Y));

                                        ClearStructs(false);
                                        BuildCustomVertices();
                                    }
                                }
                                if (hudCreateStructure["Confirmation"].WndRect.Intersects(mouseRect))
                                {
                                    currentButtonName = hudCreateStructure["Confirmation"].Click(mouseRect);
                                    if (currentButtonName != null)
                                    {
                                        switch (currentButtonName)
                                        {
                                            case "Ok":
                                                // Ok builds one or two entities from the preview
                                                // vertices, indices and struct settings, selects the
                                                // result and returns to Normal.
                                                List<MapEntity> lstGeo = new List<MapEntity>(1);
                                                ClearSelected(ObjectType.Animation);

                                                if (structInteractive)
                                                {
                                                    // Add boundary
                                                    if (structBound == BoundType.Sphere)
                                                        lstGeo.Add(mainMap[currentSector].AddInteractiveStructure(aryCustomVerts, aryCustomInds, structPosition, structForward, structUp, structTexStart, structTexDimension, structW, structH, structD, BoundType.Sphere));
                                                    else
                                                        lstGeo.Add(mainMap[currentSector].AddInteractiveStructure(aryCustomVerts, aryCustomInds, structPosition, structForward, structUp, structTexStart, structTexDimension, structW, structH, structD, BoundType.Box));
                                                }
                                                else
                                                {
                                                    // Add boundary
                                                    lstGeo.Add(mainMap[currentSector].AddStructure(aryCustomVerts, aryCustomInds, structPosition, structForward, structUp, structTexStart, structTexDimension, structW, structH, structD));
                                                    // A non-interactive structure gets a separate bound
                                                    // only when Box or Sphere is chosen. The sphere
                                                    // radius uses the same mean of the three sizes as
                                                    // AddBound above.
                                                    if (structBound == BoundType.Box)
                                                        lstGeo.Add(mainMap[currentSector].AddBound(structPosition, structForward, structUp, structW, structH, structD));
                                                    else if (structBound == BoundType.Sphere)
                                                        lstGeo.Add(mainMap[currentSector].AddBound(structPosition, (structW + structH + structD) / 3));
                                                }

                                                // A structure and its bound are pinned together, and
                                                // the parent is selected. A lone entity is selected
                                                // as is.
                                                if (lstGeo.Count > 1)
                                                    AddSelected(mainMap[currentSector].PinObjects(lstGeo.ToArray()));
                                                else
                                                    AddSelected(lstGeo[0]);
                                                menuState = MenuState.Normal;
                                                break;
                                            case "Cancel":
                                                // Cancel only returns to Normal. No entity is
                                                // created.
                                                menuState = MenuState.Normal;
                                                break;
                                        }
                                    }
                                }
                                break;
                            case MenuState.TriggerCreate:
                                // While creating a trigger, only the CreateTrigger window responds
                                // to clicks.
                                if (hudTrigger["CreateTrigger"].WndRect.Intersects(mouseRect))
                                {
                                    currentButtonName = hudTrigger["CreateTrigger"].Click(mouseRect);
                                    if (currentButtonName != null)
                                    {
                                        // The current type's label is greyed on every hit button,
                                        // Ok and Cancel included, before the new choice is lit.
                                        hudTrigger["CreateTrigger"].ModifyField(structTriggerType, Color.Gray);
                                        switch (currentButtonName)
                                        {
                                            case "Command":
                                                hudTrigger["CreateTrigger"].ModifyField("Command", Color.White);
                                                structTriggerType = "Command";
                                                break;
                                            case "Proximity":
                                                hudTrigger["CreateTrigger"].ModifyField("Proximity", Color.White);
                                                structTriggerType = "Proximity";
                                                break;
                                            case "Timed":
                                                hudTrigger["CreateTrigger"].ModifyField("Timed", Color.White);
                                                structTriggerType = "Timed";
                                                break;
                                            case "Ok":
                                                // Ok creates a trigger of the chosen type with empty
                                                // targets and zero counts, and selects it. If
                                                // structTriggerType matches none of the cases, no
                                                // trigger is made, but the dialog still closes.
                                                switch (structTriggerType)
                                                {
                                                    case "Command":
                                                        AddSelected(mainMap[currentSector].AddCommandTrigger(null, 0, 0));
                                                        break;
                                                    case "Proximity":
                                                        AddSelected(mainMap[currentSector].AddProximityTrigger(null, null, 0));
                                                        break;
                                                    case "Timed":
                                                        // A new timed trigger's delay starts at 5.
                                                        AddSelected(mainMap[currentSector].AddTimedTrigger(null, 5, 0));
                                                        break;
                                                }
                                                hudTrigger["CreateTrigger"].IsVisible = false;
                                                menuState = MenuState.Normal;
                                                break;
                                            case "Cancel":
                                                hudTrigger["CreateTrigger"].IsVisible = false;
                                                menuState = MenuState.Normal;
                                                break;
                                        }
                                    }
                                }
                                break;
                        }
                    }
                    // A right click, on release, steps the texture cell backwards. It uses a 2×2
                    // rectangle and only acts on the ActiveTex button while the texture window is
                    // visible.
                    if (baseMouse.RightButton == ButtonState.Pressed && mouse.RightButton == ButtonState.Released)
                    {
                        Rectangle mouseRect = new Rectangle(mouse.X, mouse.Y, 2, 2);
                        if (hudTexture["Main"].IsVisible && hudTexture["Main"]["ActiveTex"].DrawRect.Intersects(mouseRect))
                        {
                              // Reverse of the left-click step. For example, with a size of 0.125,
                              // X 0 becomes -0.125, so X wraps to 0.875 and Y goes up a row. Above
                              // row 0 it wraps to 0.875.
                              structTexStart.X = structTexStart.X - structTexDimension.X;
                              if (structTexStart.X < 0)
                              {
                                  structTexStart.X = 1 - structTexDimension.X;
                                  structTexStart.Y = structTexStart.Y - structTexDimension.Y;
                                  if (structTexStart.Y < 0)
                                      structTexStart.Y = 1 - structTexDimension.Y;
                              }
                        }
                    }
                    #endregion
                    break;
                case GameState.Simulating:
                    #region Keyboard Inputs
                    // Escape ends the simulation on release.
                    if (baseKey.IsKeyDown(Keys.Escape) && keys.IsKeyUp(Keys.Escape))
                        StopSimulation();
                    #endregion

                    #region Mouse Inputs

                    #region Camera Handling
                    // Mouse look uses the cursor's move since last frame, divided by half the safe
                    // area and scaled by JOYSTICK_SPEED. For example, in an 800-pixel-wide area, a
                    // move 40 pixels left gives 40 / 400 = 0.1 × JOYSTICK_SPEED as a positive
                    // turn.
                    Vector2 camTurn = JOYSTICK_SPEED *
                        new Vector2(((float)(baseMouse.X - mouse.X)) / (safeArea.Width / 2),
                        ((float)(baseMouse.Y - mouse.Y)) / (safeArea.Height / 2));
                    if (camTurn.X != 0)
                        camera.Turn(camTurn.X);
                    if (camTurn.Y != 0)
                        camera.LookVertical(camTurn.Y);
                    #endregion

                    // The cursor is moved back to the centre and re-read, so baseMouse is the
                    // centre and next frame's difference is a fresh offset.
                    Mouse.SetPosition(safeArea.Width / 2, safeArea.Height / 2);
                    mouse = Mouse.GetState();
                    #endregion

                    #region Player Handling
                    // Held keys move the camera each frame with the same signs as in the editor.
                    if (keys.IsKeyDown(Keys.W))
                        camera.Stride(1f);
                    if (keys.IsKeyDown(Keys.S))
                        camera.Stride(-1f);
                    if (keys.IsKeyDown(Keys.A))
                        camera.Strafe(1f);
                    if (keys.IsKeyDown(Keys.D))
                        camera.Strafe(-1f);
                    // During simulation, Up and Down tilt the view instead of flying.
                    if (keys.IsKeyDown(Keys.Up))
                        camera.LookVertical(1f);
                    if (keys.IsKeyDown(Keys.Down))
                        camera.LookVertical(-1f);
                    if (keys.IsKeyDown(Keys.Left))
                        camera.Turn(1f);
                    if (keys.IsKeyDown(Keys.Right))
                        camera.Turn(-1f);
                    // Pressing Shift switches to Run, and releasing it goes back to Walk. Both
                    // happen only on the edges.
                    if (baseKey.IsKeyUp(Keys.LeftShift) && baseKey.IsKeyUp(Keys.RightShift) && (keys.IsKeyDown(Keys.LeftShift) || keys.IsKeyDown(Keys.RightShift)))
                        camera.MovementType = MoveType.Run;
                    else if ((baseKey.IsKeyDown(Keys.LeftShift) || baseKey.IsKeyDown(Keys.RightShift)) && keys.IsKeyUp(Keys.LeftShift) && keys.IsKeyUp(Keys.RightShift))
                        camera.MovementType = MoveType.Walk;
                    // Pressing Space switches to Slide. Releasing it restores the earlier movement
                    // type before Jump, so the jump happens in that mode.
                    if (baseKey.IsKeyUp(Keys.Space) && keys.IsKeyDown(Keys.Space))
                        camera.MovementType = MoveType.Slide;
                    else if (baseKey.IsKeyDown(Keys.Space) && keys.IsKeyUp(Keys.Space))
                    {
                        camera.RestoreMovementType();
                        camera.Jump();
                    }
                    #endregion

                    break;
            }

            // Play sound
            if (currentButtonName != null)
            {
                // Any non-null currentButtonName, including "Window Hit" and names no case
                // handled, plays one click sound. The name is then reset for the next frame.
                arySounds[SND_CLICK].Play();
                currentButtonName = null;
            }

            // Update last state
            baseKey = keys;
            // These saved states are the "previous frame" for all edge tests and the mouse-look
            // delta on the next call.
            baseMouse = mouse;
        }
	}
}
