/*
 * Loads the menu textures and two 1024 by 1024 render targets, then builds eight HUD objects, each
 * made of named windows that hold named image, text and custom fields. Sizes are fractions of
 * safeArea and of two helper rectangles, and most HUDs and many windows take their position from
 * the Rect or WndRect of one built earlier, so the order of creation is part of the layout. The
 * string names passed here are the keys that the HUD and window indexers use to find windows and
 * fields again, as this method does when it sizes one field from another's DrawRect. Two buttons
 * on hudMapManager are placed only after the HUDs they line up with exist.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Xml.Serialization;


using Microsoft.Win32;

using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Media;

using GameComponents;

namespace Natur
{
    public partial class Run : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Builds the whole menu set in one pass: first the textures and render targets that later
        /// fields draw, then each HUD in turn. The texture and render-target loads come first
        /// because field creation reads aryTextures and aryRenderTargets by index and passes
        /// whatever is stored there. The aryTextures, aryRenderTargets, aryEffects and aryFonts
        /// arrays must already exist, and spriteBatch must be set, because every HUD is given it.
        /// Each HUD is stacked or aligned against hudMapManager, hudView or hudConstruction, so
        /// those three must be built before the HUDs that read their Rect.
        /// </summary>
        private void LoadMainMenu()
        {
            // All menu textures go through mainMenuManager, so that ContentManager owns them and
            // unloading it disposes every texture stored here. A missing asset makes Load throw a
            // ContentLoadException and stops the rest of the menu setup, because no HUD is built
            // until every load has finished. Each slot in aryTextures is chosen by a constant, and
            // every field below reads its image back through the same constant.
            aryTextures[MENU_DARK_PURPLE] = mainMenuManager.Load<Texture2D>(@"Textures\MenuDarkPurple");
            aryTextures[MENU_DARK_GRAY] = mainMenuManager.Load<Texture2D>(@"Textures\MenuDarkGray");
            aryTextures[MENU_LIGHT_GRAY] = mainMenuManager.Load<Texture2D>(@"Textures\MenuLightGray");
            aryTextures[MENU_MEDIUM_BLUE] = mainMenuManager.Load<Texture2D>(@"Textures\MenuMediumBlue");
            aryTextures[MENU_BLUE_GRAY] = mainMenuManager.Load<Texture2D>(@"Textures\MenuBlueGray");
            // These three textures are used again further down: MENU_ANIMATION is the background
            // for both the StateSelect and FrameSelect windows of hudAnimation.
            aryTextures[MENU_ANIMATION] = mainMenuManager.Load<Texture2D>(@"Textures\MenuAnimation");
            aryTextures[MENU_ANIMATION_FRAME] = mainMenuManager.Load<Texture2D>(@"Textures\MenuAnimationFrame");
            aryTextures[MENU_ANIMATION_STRUCTURE] = mainMenuManager.Load<Texture2D>(@"Textures\MenuAnimationStructure");
            aryTextures[MENU_ADD_LOCATION] = mainMenuManager.Load<Texture2D>(@"Textures\MenuAddLocation");
            aryTextures[MENU_ADD_SPAWN] = mainMenuManager.Load<Texture2D>(@"Textures\MenuAddSpawn");
            aryTextures[MENU_ADD_RELAY] = mainMenuManager.Load<Texture2D>(@"Textures\MenuAddRelay");
            aryTextures[MENU_PAINT] = mainMenuManager.Load<Texture2D>(@"Textures\MenuPaint");
            aryTextures[MENU_PIN] = mainMenuManager.Load<Texture2D>(@"Textures\MenuPin");
            aryTextures[MENU_UNPIN] = mainMenuManager.Load<Texture2D>(@"Textures\MenuUnpin");
            aryTextures[MENU_VERTEX_SNAP] = mainMenuManager.Load<Texture2D>(@"Textures\MenuVertexSnap");
            aryTextures[MENU_LINK_RELAY] = mainMenuManager.Load<Texture2D>(@"Textures\MenuLinkRelay");
            aryTextures[MENU_BOUND_BOX] = mainMenuManager.Load<Texture2D>(@"Textures\MenuBoundBox");
            aryTextures[MENU_BOUND_SPHERE] = mainMenuManager.Load<Texture2D>(@"Textures\MenuBoundSphere");
            aryTextures[MENU_ADD_BOUND] = mainMenuManager.Load<Texture2D>(@"Textures\MenuAddBound");
            aryTextures[MENU_ADD_STRUCTURE] = mainMenuManager.Load<Texture2D>(@"Textures\MenuAddStructure");
            aryTextures[MENU_ADD_INTERACTIVE] = mainMenuManager.Load<Texture2D>(@"Textures\MenuAddInteractive");
            aryTextures[MENU_BASE_WALL] = mainMenuManager.Load<Texture2D>(@"Textures\MenuAddWall");
            aryTextures[MENU_BASE_CONE] = mainMenuManager.Load<Texture2D>(@"Textures\MenuAddCone");
            aryTextures[MENU_BASE_CYLINDER] = mainMenuManager.Load<Texture2D>(@"Textures\MenuAddCylinder");
            aryTextures[MENU_BASE_BOX] = mainMenuManager.Load<Texture2D>(@"Textures\MenuAddBox");
            aryTextures[MENU_BASE_SPHERE] = mainMenuManager.Load<Texture2D>(@"Textures\MenuAddSphere");
            aryTextures[MENU_ADD_LIGHT] = mainMenuManager.Load<Texture2D>(@"Textures\MenuAddLight");
            aryTextures[MENU_ADD_DIRECT_LIGHT] = mainMenuManager.Load<Texture2D>(@"Textures\MenuAddDirectLight");
            aryTextures[MENU_BAKE_LIGHT] = mainMenuManager.Load<Texture2D>(@"Textures\MenuBakeLight");
            aryTextures[MENU_SCALE] = mainMenuManager.Load<Texture2D>(@"Textures\MenuScale");
            // The four arrows are shared. Left and right serve as the sector, palette and width
            // controls, and up and down serve as the height controls in hudTransform.
            aryTextures[MENU_ARROW_UP] = mainMenuManager.Load<Texture2D>(@"Textures\MenuArrowUp");
            aryTextures[MENU_ARROW_DOWN] = mainMenuManager.Load<Texture2D>(@"Textures\MenuArrowDown");
            aryTextures[MENU_ARROW_LEFT] = mainMenuManager.Load<Texture2D>(@"Textures\MenuArrowLeft");
            aryTextures[MENU_ARROW_RIGHT] = mainMenuManager.Load<Texture2D>(@"Textures\MenuArrowRight");
            // Minus and plus are reused for the animation length, the protrusion and the roughness
            // controls, always as a minus on the left paired with a plus on the right.
            aryTextures[MENU_MINUS] = mainMenuManager.Load<Texture2D>(@"Textures\MenuMinus");
            aryTextures[MENU_PLUS] = mainMenuManager.Load<Texture2D>(@"Textures\MenuPlus");
            aryTextures[MENU_COMMAND] = mainMenuManager.Load<Texture2D>(@"Textures\MenuCommand");
            aryTextures[MENU_CONTINUOUS] = mainMenuManager.Load<Texture2D>(@"Textures\MenuContinuous");
            aryTextures[MENU_PROXIMITY] = mainMenuManager.Load<Texture2D>(@"Textures\MenuProximity");
            aryTextures[MENU_LAYER_CONSTRUCTION] = mainMenuManager.Load<Texture2D>(@"Textures\MenuLayerConstruction");
            aryTextures[MENU_LAYER_LIGHT] = mainMenuManager.Load<Texture2D>(@"Textures\MenuLayerLight");
            aryTextures[MENU_LAYER_LOCATION] = mainMenuManager.Load<Texture2D>(@"Textures\MenuLayerLocation");
            aryTextures[MENU_LAYER_BOUND] = mainMenuManager.Load<Texture2D>(@"Textures\MenuLayerBound");
            aryTextures[MENU_EYE] = mainMenuManager.Load<Texture2D>(@"Textures\MenuEye");
            aryTextures[MENU_WND_ARROW_RIGHT] = mainMenuManager.Load<Texture2D>(@"Textures\MenuWndArrowRight");
            aryTextures[MENU_WND_ARROW_DOWN] = mainMenuManager.Load<Texture2D>(@"Textures\MenuWndArrowDown");
            aryTextures[MENU_DELETE] = mainMenuManager.Load<Texture2D>(@"Textures\MenuDelete");
            aryTextures[MENU_ABOUT] = mainMenuManager.Load<Texture2D>(@"Textures\MenuAbout");
            aryTextures[MENU_GUIDE] = mainMenuManager.Load<Texture2D>(@"Textures\MenuGuide");
            aryTextures[MENU_QUICK_GUIDE] = mainMenuManager.Load<Texture2D>(@"Textures\MenuQuickGuide");
            // The palette texture in this slot is shown both as the TexPreview image and as the
            // toggle icon of hudTexture.
            aryTextures[MENU_PALETTE_1] = mainMenuManager.Load<Texture2D>(@"Textures\MenuPalette1");
            aryTextures[MENU_PALETTE_2] = mainMenuManager.Load<Texture2D>(@"Textures\MapPalette2");
            aryTextures[MENU_PLAY] = mainMenuManager.Load<Texture2D>(@"Textures\MenuPlay");
            aryTextures[MENU_PAUSE] = mainMenuManager.Load<Texture2D>(@"Textures\MenuPause");
            aryTextures[MENU_STOP] = mainMenuManager.Load<Texture2D>(@"Textures\MenuStop");

            // Initialize rendertargets
            aryRenderTargets[RENDER_ACTIVE_TEX] = new RenderTarget2D(GraphicsDevice, 1024, 1024, false, SurfaceFormat.Color, DepthFormat.None);
            // Neither target has mipmaps or a depth buffer, and both use the Color surface format.
            // ActiveTex in hudTexture and the Preview background in hudCreateStructure take these
            // targets as their images instead of a loaded texture, so the two fields show whatever
            // is rendered into the targets.
            aryRenderTargets[RENDER_CREATE_STRUCTURE] = new RenderTarget2D(GraphicsDevice, 1024, 1024, false, SurfaceFormat.Color, DepthFormat.None);

            #region Initialize Menu Rectangles

            // miniRectangle and microRectangle are used only for their Width and Height, as base
            // sizes for buttons and icons; their position stays at zero. With a 1280 by 720 safe
            // area, miniRectangle is 128 by 21, because 720 * .03 = 21.6 and the int cast
            // truncates it.
            Rectangle miniRectangle = new Rectangle( 0, 0, (int) ( safeArea.Width * .1f ),
                (int) ( safeArea.Height * .03f ) );
            // With the same 1280 by 720 safe area, microRectangle comes out as 38 by 36, since
            // 1280 * .03 = 38.4 truncates to 38 and 720 * .05 = 36. Most icons below are fractions
            // of these two numbers.
            Rectangle microRectangle = new Rectangle( 0, 0, (int) ( safeArea.Width * .03f ),
                (int) ( safeArea.Height * .05f ) );

            #endregion

            #region MapManager HUD Windows
            #region Initialize HUD

            // hudMapManager is the full-width strip along the top of the safe area, 15 percent of
            // its height: 108 pixels on a 720-pixel area. hudView, hudAnimation and the Guide,
            // About, QuickGuide, Message and File windows all use this height to place themselves
            // below the strip.
            hudMapManager = new HUD( spriteBatch, new Rectangle( safeArea.X, safeArea.Y, safeArea.Width, (int)( 0.15f * safeArea.Height ) ), 10);

            #endregion
            #region Initialize Windows

            // The System window takes the HUD's full Rect size. Several fields are hung on it: its
            // background, ToggleVCT, and later the ToggleAnimations and ToggleTrigger buttons,
            // which are added after the HUDs they line up with exist.
            hudMapManager.CreateWindow( "System", hudMapManager.Rect.Width, hudMapManager.Rect.Height, 2, 
                Alignment.NONE, Alignment.NONE );

            // Background image
            hudMapManager[ "System" ].CreateImageField( "Background", aryEffects[ EFFECT_BASIC ], aryTextures[ MENU_DARK_GRAY ],
                hudMapManager[ "System" ].WndRect.Width, hudMapManager[ "System" ].WndRect.Height,
                Color.White, Alignment.CENTER, Alignment.CENTER, false );
            // On a 1280 by 720 area this arrow field is 38 by 9 pixels, a quarter of
            // microRectangle's height. ToggleAnimations and ToggleTrigger below reuse the same
            // size and texture.
            hudMapManager["System"].CreateImageField("ToggleVCT", aryEffects[EFFECT_BASIC], aryTextures[MENU_WND_ARROW_DOWN],
                microRectangle.Width, (int)( 0.25f * microRectangle.Height ), Color.White, Alignment.LEFT, Alignment.RIGHT, true);

            // The window's height is the HUD height less twice the HUD's Border. With the Border
            // of 10 given to the HUD constructor, 108 - 2 * 10 = 88, which keeps a border above
            // and below. Sectors, Simulation and ObjectInfo use the same height.
            hudMapManager.CreateWindow( "Main", (int)( 0.15f * hudMapManager.Rect.Width ), hudMapManager.Rect.Height - 2 * hudMapManager.Border, 
                10, Alignment.LEFT, Alignment.CENTER );

            // Background image
            hudMapManager["Main"].CreateImageField("Background", aryEffects[EFFECT_BASIC], aryTextures[MENU_MEDIUM_BLUE],
                hudMapManager["Main"].WndRect.Width, hudMapManager["Main"].WndRect.Height,
                Color.White, Alignment.CENTER, Alignment.CENTER, false);
            // File title
            hudMapManager[ "Main" ].CreateTextField( "Title", aryEffects[ EFFECT_BASIC ], aryFonts[ FONTS_SMALL ],
                "File", Color.White, Alignment.CENTER, Alignment.NONE, false );
            // The title was created with a vertical alignment of NONE. This call keeps the X that
            // CENTER alignment gave its DrawRect and moves the title to one pixel below the top of
            // the HUD. Sectors, Simulation and ObjectInfo repeat this step for their own titles.
            hudMapManager[ "Main" ].ModifyField( "Title", new Vector2(hudMapManager["Main"]["Title"].DrawRect.X, hudMapManager.Rect.Y + 1 ));
            // LineBorder and EnableLineTrack are set before the Alignment.NONE buttons below are
            // created, and NewLine then splits those buttons into the rows Load and Save, Export
            // and About, and Exit and Help.
            hudMapManager["Main"].LineBorder = 10;
            // Line tracking is switched on the same way, just before NONE-aligned fields are
            // created, in hudView, hudConstruction, hudAnimation's AnimationControl and
            // hudCreateStructure's BaseType.
            hudMapManager["Main"].EnableLineTrack = true;
            // Load
            hudMapManager["Main"].CreateCustomField("Load", aryEffects[EFFECT_BASIC], aryTextures[MENU_DARK_GRAY],
                (int)(.5f * miniRectangle.Width), (int)(.75f * miniRectangle.Height), Color.White,
                aryFonts[FONTS_SMALL], "Load", Color.White, Alignment.NONE, Alignment.NONE, Alignment.CENTER, Alignment.CENTER, true);
            // Save
            hudMapManager["Main"].CreateCustomField("Save", aryEffects[EFFECT_BASIC], aryTextures[MENU_DARK_GRAY],
                (int)(0.5f * miniRectangle.Width), (int)(.75f * miniRectangle.Height), Color.White,
                aryFonts[FONTS_SMALL], "Save", Color.White, Alignment.NONE, Alignment.NONE, Alignment.CENTER, Alignment.CENTER, true);
            // Each button here is half of miniRectangle's width and three quarters of its height:
            // 64 by 15 on a 1280 by 720 area, since .75 * 21 = 15.75 truncates to 15.
            hudMapManager["Main"].NewLine();
            // Export
            hudMapManager["Main"].CreateCustomField("Export", aryEffects[EFFECT_BASIC], aryTextures[MENU_DARK_GRAY],
                (int)(.5f * miniRectangle.Width), (int)(.75f * miniRectangle.Height), Color.White,
                aryFonts[FONTS_SMALL], "Export", Color.White, Alignment.NONE, Alignment.NONE, Alignment.CENTER, Alignment.CENTER, true);
            // About
            hudMapManager["Main"].CreateCustomField("About", aryEffects[EFFECT_BASIC], aryTextures[MENU_DARK_GRAY],
                (int)(.5f * miniRectangle.Width), (int)(.75f * miniRectangle.Height), Color.White,
                aryFonts[FONTS_SMALL], "About", Color.White, Alignment.NONE, Alignment.NONE, Alignment.CENTER, Alignment.CENTER, true);
            // This starts the third and final row of the File menu.
            hudMapManager["Main"].NewLine();
            // Exit
            hudMapManager["Main"].CreateCustomField("Exit", aryEffects[EFFECT_BASIC], aryTextures[MENU_DARK_GRAY],
                (int)(.5f * miniRectangle.Width), (int)(.75f * miniRectangle.Height), Color.White,
                aryFonts[FONTS_SMALL], "Exit", Color.White, Alignment.NONE, Alignment.NONE, Alignment.CENTER, Alignment.CENTER, true);
            // Help
            hudMapManager["Main"].CreateCustomField("Help", aryEffects[EFFECT_BASIC], aryTextures[MENU_DARK_GRAY],
                (int)(.5f * miniRectangle.Width), (int)(.75f * miniRectangle.Height), Color.White,
                aryFonts[FONTS_SMALL], "Help", Color.White, Alignment.NONE, Alignment.NONE, Alignment.CENTER, Alignment.CENTER, true);

            // The Sectors window has the same size as Main, and Alignment.BEFORE_CENTER gives its
            // horizontal place in the strip between Main on the left and Simulation in the center.
            hudMapManager.CreateWindow("Sectors", (int)(0.15f * hudMapManager.Rect.Width), hudMapManager.Rect.Height - 2 * hudMapManager.Border, 
                15, Alignment.BEFORE_CENTER, Alignment.CENTER);

            // Background image
            hudMapManager["Sectors"].CreateImageField("Background", aryEffects[EFFECT_BASIC], aryTextures[MENU_MEDIUM_BLUE],
                hudMapManager["Sectors"].WndRect.Width, hudMapManager["Sectors"].WndRect.Height, 
                Color.White, Alignment.CENTER, Alignment.CENTER, false);
            // Sectors title
            hudMapManager["Sectors"].CreateTextField( "Title", aryEffects[EFFECT_BASIC], aryFonts[FONTS_SMALL], "Sectors",
                Color.White, Alignment.CENTER, Alignment.NONE, false);
            // The title is moved to the top of the HUD here, exactly as the File title is.
            hudMapManager["Sectors"].ModifyField("Title", new Vector2(hudMapManager["Sectors"]["Title"].DrawRect.X, hudMapManager.Rect.Y + 1));
            // New sector
            hudMapManager["Sectors"].CreateCustomField("NewSector", aryEffects[EFFECT_BASIC], aryTextures[MENU_DARK_GRAY], Color.White, 2,
                aryFonts[FONTS_SMALL], "New Sector", Color.White, Alignment.LEFT, Alignment.LEFT, Alignment.CENTER, Alignment.CENTER, true);
            // Is visible
            hudMapManager["Sectors"].CreateCustomField("IsVisible", aryEffects[EFFECT_BASIC], aryTextures[MENU_DARK_GRAY], Color.White, 2,
                aryFonts[FONTS_SMALL], "Is Visible", Color.White, Alignment.RIGHT, Alignment.LEFT, Alignment.CENTER, Alignment.CENTER, true);
            // Vertices
            hudMapManager["Sectors"].CreateTextField("VerticesTitle", aryEffects[EFFECT_BASIC], aryFonts[FONTS_SMALL], "Vertex Buffer Size: ",
                Color.White, Alignment.LEFT, Alignment.CENTER, false);
            // The buffer-size read-out starts as the text 0 MB. It sits on the right of the same
            // line as its VerticesTitle label, which uses LEFT.
            hudMapManager["Sectors"].CreateTextField("Vertices", aryEffects[EFFECT_BASIC], aryFonts[FONTS_SMALL], "0 MB",
                Color.White, Alignment.RIGHT, Alignment.CENTER, false);
            // Current sector
            hudMapManager["Sectors"].CreateImageField("Previous", aryEffects[EFFECT_BASIC], aryTextures[MENU_ARROW_LEFT],
                (int)(0.5f * microRectangle.Width), (int)(0.5f * microRectangle.Height),
                Color.White, Alignment.LEFT, Alignment.RIGHT, true);
            // The current sector number starts at 0 and sits between the Previous and Next arrows,
            // all three on the same RIGHT line.
            hudMapManager["Sectors"].CreateTextField("Current", aryEffects[EFFECT_BASIC], aryFonts[FONTS_SMALL], "0",
                Color.White, Alignment.CENTER, Alignment.RIGHT, false);
            // Next copies Previous's DrawRect size, so both arrows are 19 by 18 on a 1280 by 720
            // area: half of 38 by 36. Resizing Previous resizes both.
            hudMapManager["Sectors"].CreateImageField("Next", aryEffects[EFFECT_BASIC], aryTextures[MENU_ARROW_RIGHT],
                hudMapManager["Sectors"]["Previous"].DrawRect.Width, hudMapManager["Sectors"]["Previous"].DrawRect.Height,
                Color.White, Alignment.RIGHT, Alignment.RIGHT, true);

            // Simulation and ObjectInfo each take a quarter of the strip's width, 320 pixels on a
            // 1280-wide area, against 15 percent for Main and Sectors.
            hudMapManager.CreateWindow("Simulation", (int)(0.25f * hudMapManager.Rect.Width), hudMapManager.Rect.Height - 2 * hudMapManager.Border, 
                5, Alignment.CENTER, Alignment.CENTER );

            // Background image
            hudMapManager["Simulation"].CreateImageField("Background", aryEffects[EFFECT_BASIC], aryTextures[MENU_MEDIUM_BLUE],
                hudMapManager["Simulation"].WndRect.Width, hudMapManager["Simulation"].WndRect.Height,
                Color.White, Alignment.CENTER, Alignment.CENTER, false);
            // Simulation title
            hudMapManager["Simulation"].CreateTextField("Title", aryEffects[EFFECT_BASIC], aryFonts[FONTS_SMALL], "Simulation",
                Color.White, Alignment.CENTER, Alignment.BEFORE_LEFT, false);
            // The title is moved to one pixel below the top of the HUD here, in the same way as
            // the File and Sectors titles.
            hudMapManager["Simulation"].ModifyField("Title", new Vector2(hudMapManager["Simulation"]["Title"].DrawRect.X, hudMapManager.Rect.Y + 1));
            // Start
            hudMapManager["Simulation"].CreateCustomField("Start", aryEffects[EFFECT_BASIC], aryTextures[MENU_DARK_GRAY], Color.White, 2,
                aryFonts[FONTS_SMALL], "Start", Color.White, Alignment.LEFT, Alignment.LEFT, Alignment.CENTER, Alignment.CENTER, true);
            // Bottom message
            hudMapManager["Simulation"].CreateTextField("StatusTitle", aryEffects[EFFECT_BASIC], aryFonts[FONTS_SMALL], "Status: ",
                Color.White, Alignment.LEFT, Alignment.RIGHT, false);
            // Alignment.AFTER_LEFT places the Normal text after the StatusTitle label, which uses
            // LEFT on the same line.
            hudMapManager["Simulation"].CreateTextField("Status", aryEffects[EFFECT_BASIC], aryFonts[FONTS_SMALL], "Normal",
                Color.White, Alignment.AFTER_LEFT, Alignment.RIGHT, false);
            // GC
            hudMapManager["Simulation"].CreateTextField("GCTitle", aryEffects[EFFECT_BASIC], aryFonts[FONTS_SMALL], "GC: ",
                Color.White, Alignment.CENTER, Alignment.RIGHT, false);
            // The GC value starts as a single space and is set after its GCTitle label through
            // AFTER_CENTER.
            hudMapManager["Simulation"].CreateTextField("GC", aryEffects[EFFECT_BASIC], aryFonts[FONTS_SMALL], " ",
                Color.White, Alignment.AFTER_CENTER, Alignment.RIGHT, false);

            // Alignment.RIGHT puts this window at the right end of the strip. Here it receives
            // only a background and a title.
            hudMapManager.CreateWindow("ObjectInfo", (int)( 0.25f * hudMapManager.Rect.Width ), hudMapManager.Rect.Height - 2 * hudMapManager.Border, 
                5, Alignment.RIGHT, Alignment.CENTER );

            // Background image
            hudMapManager["ObjectInfo"].CreateImageField("Background", aryEffects[EFFECT_BASIC], aryTextures[MENU_MEDIUM_BLUE],
                hudMapManager["ObjectInfo"].WndRect.Width, hudMapManager["ObjectInfo"].WndRect.Height,
                Color.White, Alignment.CENTER, Alignment.CENTER, false);
            // Properties title
            hudMapManager["ObjectInfo"].CreateTextField("Title", aryEffects[EFFECT_BASIC], aryFonts[FONTS_SMALL], "Properties",
                Color.White, Alignment.CENTER, Alignment.BEFORE_LEFT, false );
            // The title is moved to one pixel below the top of the HUD here, like the other three
            // titles in the strip.
            hudMapManager["ObjectInfo"].ModifyField("Title", new Vector2(hudMapManager["ObjectInfo"]["Title"].DrawRect.X, hudMapManager.Rect.Y + 1));

            #region Miscellaneous Windows

            #region Guide
            
            // The window is 75 percent of the safe area, 960 by 540 on a 1280 by 720 area. That is
            // far larger than the 108-pixel HUD Rect that holds it, so it overlaps the area below
            // the strip.
            hudMapManager.CreateWindow("Guide", (int)(0.75f * safeArea.Width), (int)(0.75f * safeArea.Height), 
                20, Alignment.LEFT, Alignment.NONE );
            // The vertical alignment is NONE, so Y is set by hand to the bottom of the top strip,
            // which puts the window just under it.
            hudMapManager["Guide"].WndRect.Y = safeArea.Y + hudMapManager.Rect.Height;
            // The window is hidden at creation. Its image fills its whole WndRect, with alignments
            // of NONE.
            hudMapManager["Guide"].IsVisible = false;
            hudMapManager["Guide"].CreateImageField("Background", aryEffects[EFFECT_BASIC], aryTextures[MENU_GUIDE],
                hudMapManager["Guide"].WndRect.Width, hudMapManager["Guide"].WndRect.Height,
                Color.White, Alignment.NONE, Alignment.NONE, false );

            #endregion

            #region About

            // The About window uses the same size and placement as Guide, and only its texture
            // differs.
            hudMapManager.CreateWindow("About", (int) ( 0.75f * safeArea.Width ), (int) ( 0.75f * safeArea.Height ), 
                20, Alignment.LEFT, Alignment.NONE );
            // As with Guide, Y is set by hand to sit just under the top strip.
            hudMapManager["About"].WndRect.Y = safeArea.Y + hudMapManager.Rect.Height;
            // The window starts hidden.
            hudMapManager["About"].IsVisible = false;
            hudMapManager["About"].CreateImageField("Background", aryEffects[EFFECT_BASIC], aryTextures[MENU_ABOUT],
                hudMapManager["About"].WndRect.Width, hudMapManager["About"].WndRect.Height,
                Color.White, Alignment.NONE, Alignment.NONE, false );

            #endregion

            #region Quick Guide

            // QuickGuide is half the safe area's width and 60 percent of its height, and it is
            // aligned RIGHT instead of LEFT.
            hudMapManager.CreateWindow("QuickGuide", (int) ( 0.5f * safeArea.Width ), (int) ( 0.6f * safeArea.Height ), 
                20, Alignment.RIGHT, Alignment.NONE );
            // Y is placed just below the top strip here, as it is for the Guide and About windows.
            hudMapManager["QuickGuide"].WndRect.Y = safeArea.Y + hudMapManager.Rect.Height;
            // The window starts hidden.
            hudMapManager["QuickGuide"].IsVisible = false;
            hudMapManager["QuickGuide"].CreateImageField("Background", aryEffects[EFFECT_BASIC], aryTextures[MENU_QUICK_GUIDE],
                hudMapManager["QuickGuide"].WndRect.Width, hudMapManager["QuickGuide"].WndRect.Height,
                Color.White, Alignment.NONE, Alignment.NONE, false );

            #endregion

            #region Message

            // On a 1280 by 720 area this window is 640 by 360. It is centered horizontally.
            hudMapManager.CreateWindow("Message", (int) ( 0.5f * safeArea.Width ), (int) ( 0.5f * safeArea.Height ), 
                20, Alignment.CENTER, Alignment.NONE );
            // This window alone is pushed down by twice the strip height, which is 216 pixels
            // below safeArea.Y.
            hudMapManager["Message"].WndRect.Y = safeArea.Y + 2 * hudMapManager.Rect.Height;
            // The dialog starts hidden, and its Text field starts as a single space.
            hudMapManager["Message"].IsVisible = false;
            hudMapManager["Message"].CreateImageField("Background", aryEffects[EFFECT_BASIC], aryTextures[MENU_DARK_GRAY],
                hudMapManager["Message"].WndRect.Width, hudMapManager["Message"].WndRect.Height,
                Color.White, Alignment.NONE, Alignment.NONE, false );
            // The message text uses the medium font at the top of the window, through BEFORE_LEFT
            // as its second alignment.
            hudMapManager[ "Message" ].CreateTextField( "Text", aryEffects[ EFFECT_BASIC ], aryFonts[ FONTS_MEDIUM ], " ",
                Color.White, Alignment.CENTER, Alignment.BEFORE_LEFT, false );
            // The label is padded to six characters, the same length as Cancel. Ok sits at
            // BEFORE_RIGHT and Cancel at RIGHT on the same RIGHT line, so the two buttons end up
            // side by side. The File dialog below repeats this pair.
            hudMapManager["Message"].CreateCustomField("Ok", aryEffects[EFFECT_BASIC], aryTextures[MENU_LIGHT_GRAY], Color.White, 
                5, aryFonts[FONTS_MEDIUM], "  Ok  ", Color.Black, Alignment.BEFORE_RIGHT, Alignment.RIGHT,
                Alignment.CENTER, Alignment.CENTER, true);
            // Cancel uses the same light-gray texture, black text and medium font as Ok.
            hudMapManager["Message"].CreateCustomField("Cancel", aryEffects[EFFECT_BASIC], aryTextures[MENU_LIGHT_GRAY], Color.White, 
                5, aryFonts[FONTS_MEDIUM], "Cancel", Color.Black, Alignment.RIGHT, Alignment.RIGHT,
                Alignment.CENTER, Alignment.CENTER, true);

            #endregion

            #region Load/Save

            // The File dialog has the same size and horizontal alignment as Message, but its Y is
            // set just under the strip instead of twice as far down.
            hudMapManager.CreateWindow("File", (int)(0.5f * safeArea.Width), (int)(0.5f * safeArea.Height),
                20, Alignment.CENTER, Alignment.NONE);
            // Y is placed by hand because the vertical alignment is NONE.
            hudMapManager["File"].WndRect.Y = safeArea.Y + hudMapManager.Rect.Height;
            // The dialog starts hidden and gets a LineBorder of 5, half the value used on the Main
            // window.
            hudMapManager["File"].IsVisible = false;
            // LineBorder is set before the fields below are created.
            hudMapManager["File"].LineBorder = 5;
            // The background fills the whole window through the window's own WndRect size.
            hudMapManager["File"].CreateImageField("Background", aryEffects[EFFECT_BASIC], aryTextures[MENU_DARK_GRAY],
                hudMapManager["File"].WndRect.Width, hudMapManager["File"].WndRect.Height,
                Color.White, Alignment.NONE, Alignment.NONE, false);
            // The title starts as a single space and, like the Message text, uses the medium font.
            hudMapManager["File"].CreateTextField("Title", aryEffects[EFFECT_BASIC], aryFonts[FONTS_MEDIUM], " ",
                Color.White, Alignment.CENTER, Alignment.BEFORE_LEFT, false);
            // The Ok and Cancel pair matches the Message dialog in padding, alignment and colors.
            hudMapManager["File"].CreateCustomField("Ok", aryEffects[EFFECT_BASIC], aryTextures[MENU_LIGHT_GRAY], Color.White,
                5, aryFonts[FONTS_MEDIUM], "  Ok  ", Color.Black, Alignment.BEFORE_RIGHT, Alignment.RIGHT,
                Alignment.CENTER, Alignment.CENTER, true);
            // Cancel sits at the right of the same line as Ok.
            hudMapManager["File"].CreateCustomField("Cancel", aryEffects[EFFECT_BASIC], aryTextures[MENU_LIGHT_GRAY], Color.White,
                5, aryFonts[FONTS_MEDIUM], "Cancel", Color.Black, Alignment.RIGHT, Alignment.RIGHT,
                Alignment.CENTER, Alignment.CENTER, true);

            #endregion
            #endregion

            #endregion
            #endregion
            #region View HUD Windows

            // Initialize HUD
            hudView = new HUD(spriteBatch, new Rectangle(safeArea.X, hudMapManager.Rect.Y + hudMapManager.Rect.Height,
                (int)(0.125f * safeArea.Width), (int)(0.125f * safeArea.Height)), 0);

            // Main window
            hudView.CreateWindow("Main", hudView.Rect.Width, hudView.Rect.Height,
                10, Alignment.CENTER, Alignment.CENTER);
            // Background image
            hudView["Main"].CreateImageField("Background", aryEffects[EFFECT_BASIC], aryTextures[MENU_DARK_GRAY],
                hudView.Rect.Width, hudView.Rect.Height, Color.White,
                Alignment.CENTER, Alignment.CENTER, false);
            // Title
            hudView["Main"].CreateTextField("Title", aryEffects[EFFECT_BASIC], aryFonts[FONTS_SMALL], "Viewing",
                Color.White, Alignment.RIGHT, Alignment.BEFORE_LEFT, false);
            // Line tracking is switched on before the NONE-aligned layer and eye icons below, so
            // that NewLine can split them into a row of layer icons and a row of eye icons.
            hudView["Main"].EnableLineTrack = true;
            // The LineBorder of 10 matches the File menu on hudMapManager.
            hudView["Main"].LineBorder = 10;
            // NewLine(10) starts the icon rows after the title. BaseType in hudCreateStructure
            // passes its title's DrawRect.Height at the same point instead.
            hudView["Main"].NewLine(10);
            // Layers
            hudView["Main"].CreateImageField(MapManager.LayerType.Construction.ToString(), aryEffects[EFFECT_BASIC], aryTextures[MENU_LAYER_CONSTRUCTION],
                (int)(0.55f * microRectangle.Width), (int)(0.55f * microRectangle.Height),
                Color.White, Alignment.NONE, Alignment.NONE, true);
            // The four layer fields are named with MapManager.LayerType values through ToString,
            // so each field name is the enum member name, such as Construction. Any code that
            // holds a LayerType can find its icon that way. Only Construction starts white, and
            // the other three start gray. The Bound, Light and Location icons copy Construction's
            // DrawRect size: 20 by 19 on a 1280 by 720 area, from .55 * 38 = 20.9 and .55 * 36 =
            // 19.8.
            hudView["Main"].CreateImageField(MapManager.LayerType.Bound.ToString(), aryEffects[EFFECT_BASIC], aryTextures[MENU_LAYER_BOUND],
                hudView["Main"][MapManager.LayerType.Construction.ToString()].DrawRect.Width, hudView["Main"][MapManager.LayerType.Construction.ToString()].DrawRect.Height,
                Color.Gray, Alignment.NONE, Alignment.NONE, true);
            // This icon takes Construction's DrawRect size and the gray tint.
            hudView["Main"].CreateImageField(MapManager.LayerType.Light.ToString(), aryEffects[EFFECT_BASIC], aryTextures[MENU_LAYER_LIGHT],
                hudView["Main"][MapManager.LayerType.Construction.ToString()].DrawRect.Width, hudView["Main"][MapManager.LayerType.Construction.ToString()].DrawRect.Height,
                Color.Gray, Alignment.NONE, Alignment.NONE, true);
            // The last layer icon is the same size as Construction and starts gray.
            hudView["Main"].CreateImageField(MapManager.LayerType.Location.ToString(), aryEffects[EFFECT_BASIC], aryTextures[MENU_LAYER_LOCATION],
                hudView["Main"][MapManager.LayerType.Construction.ToString()].DrawRect.Width, hudView["Main"][MapManager.LayerType.Construction.ToString()].DrawRect.Height,
                Color.Gray, Alignment.NONE, Alignment.NONE, true);
            // The eye icons go on the next line, in the same order as the layer icons above them.
            hudView["Main"].NewLine();
            // Visibility toggles
            hudView["Main"].CreateImageField("VisibleConstruction", aryEffects[EFFECT_BASIC], aryTextures[MENU_EYE],
                hudView["Main"][MapManager.LayerType.Construction.ToString()].DrawRect.Width, (int)(0.2f * microRectangle.Height),
                Color.White, Alignment.NONE, Alignment.NONE, true);
            // Each eye is as wide as a layer icon but only 7 pixels tall on a 720-high area, from
            // .2 * 36 = 7.2.
            hudView["Main"].CreateImageField("VisibleBound", aryEffects[EFFECT_BASIC], aryTextures[MENU_EYE],
                hudView["Main"][MapManager.LayerType.Construction.ToString()].DrawRect.Width, (int)(0.2f * microRectangle.Height),
                Color.White, Alignment.NONE, Alignment.NONE, true);
            // The eye for the Light layer has the same size as the other eyes.
            hudView["Main"].CreateImageField("VisibleLight", aryEffects[EFFECT_BASIC], aryTextures[MENU_EYE],
                hudView["Main"][MapManager.LayerType.Construction.ToString()].DrawRect.Width, (int)(0.2f * microRectangle.Height),
                Color.White, Alignment.NONE, Alignment.NONE, true);
            // This eye takes its height from VisibleConstruction's DrawRect instead of recomputing
            // it, which gives the same 7 pixels.
            hudView["Main"].CreateImageField("VisibleLocation", aryEffects[EFFECT_BASIC], aryTextures[MENU_EYE],
                hudView["Main"][MapManager.LayerType.Construction.ToString()].DrawRect.Width, hudView["Main"]["VisibleConstruction"].DrawRect.Height,
                Color.White, Alignment.NONE, Alignment.NONE, true);
            // Window toggles
            hudView.CreateWindow("System", (int)(.4f * microRectangle.Width), (int)(.4f * microRectangle.Height),
                2, Alignment.LEFT, Alignment.LEFT);
            // The small System window is 15 by 14 on a 1280 by 720 area, 40 percent of
            // microRectangle, and its ToggleWindow image fills it. hudConstruction, hudTexture and
            // hudTransform each build the same pair, with their own icon.
            hudView["System"].CreateImageField("ToggleWindow", aryEffects[EFFECT_BASIC], aryTextures[MENU_EYE],
                hudView["System"].WndRect.Width, hudView["System"].WndRect.Height,
                Color.White, Alignment.LEFT, Alignment.LEFT, true);

            #endregion
            #region Construction HUD Windows

            // Initialize HUD
            hudConstruction = new HUD(spriteBatch, new Rectangle(safeArea.X, hudView.Rect.Y + hudView.Rect.Height,
                (int)(0.125f * safeArea.Width), (int)(0.4f * safeArea.Height)), 0);

            // Main window
            hudConstruction.CreateWindow("Main", hudConstruction.Rect.Width, hudConstruction.Rect.Height,
                10, Alignment.CENTER, Alignment.CENTER);
            // Background image
            hudConstruction["Main"].CreateImageField("Background", aryEffects[EFFECT_BASIC], aryTextures[MENU_DARK_GRAY],
                hudConstruction.Rect.Width, hudConstruction.Rect.Height, Color.White,
                Alignment.CENTER, Alignment.CENTER, false);
            // Title
            hudConstruction["Main"].CreateTextField("Title", aryEffects[EFFECT_BASIC], aryFonts[FONTS_SMALL], "Construction",
                Color.White, Alignment.RIGHT, Alignment.BEFORE_LEFT, false);
            // The tool icons below are NONE-aligned, so line tracking is set up first, the same
            // way as in hudView.
            hudConstruction["Main"].EnableLineTrack = true;
            // The LineBorder of 10 is set before NewLine is called.
            hudConstruction["Main"].LineBorder = 10;
            // NewLine(10) moves past the title before the tool row starts.
            hudConstruction["Main"].NewLine(10);
            // Tools
            hudConstruction["Main"].CreateImageField("Paint", aryEffects[EFFECT_BASIC], aryTextures[MENU_PAINT],
                (int)(.5f * microRectangle.Width), (int)(.5f * microRectangle.Height),
                Color.White, Alignment.NONE, Alignment.NONE, true);
            // Pin, Unpin, VertexSnap and Link all copy Paint's DrawRect size of 19 by 18 on a 1280
            // by 720 area. Resizing Paint resizes the whole row.
            hudConstruction["Main"].CreateImageField("Pin", aryEffects[EFFECT_BASIC], aryTextures[MENU_PIN],
                hudConstruction["Main"]["Paint"].DrawRect.Width, hudConstruction["Main"]["Paint"].DrawRect.Height,
                Color.White, Alignment.NONE, Alignment.NONE, true);
            // Unpin matches Paint's size.
            hudConstruction["Main"].CreateImageField("Unpin", aryEffects[EFFECT_BASIC], aryTextures[MENU_UNPIN],
                hudConstruction["Main"]["Paint"].DrawRect.Width, hudConstruction["Main"]["Paint"].DrawRect.Height,
                Color.White, Alignment.NONE, Alignment.NONE, true);
            // VertexSnap matches Paint's size.
            hudConstruction["Main"].CreateImageField("VertexSnap", aryEffects[EFFECT_BASIC], aryTextures[MENU_VERTEX_SNAP],
                hudConstruction["Main"]["Paint"].DrawRect.Width, hudConstruction["Main"]["Paint"].DrawRect.Height,
                Color.White, Alignment.NONE, Alignment.NONE, true);
            // Link uses the MENU_LINK_RELAY texture and Paint's size.
            hudConstruction["Main"].CreateImageField("Link", aryEffects[EFFECT_BASIC], aryTextures[MENU_LINK_RELAY],
                hudConstruction["Main"]["Paint"].DrawRect.Width, hudConstruction["Main"]["Paint"].DrawRect.Height,
                Color.White, Alignment.NONE, Alignment.NONE, true);
            // The bound shapes start a new row.
            hudConstruction["Main"].NewLine();
            // Bounds
            hudConstruction["Main"].CreateImageField(MapManager.BoundType.Box.ToString(), aryEffects[EFFECT_BASIC], aryTextures[MENU_BOUND_BOX],
                (int)(.75f * microRectangle.Width), (int)(.75f * microRectangle.Height),
                Color.White, Alignment.NONE, Alignment.NONE, true);
            // The bound icons are named from MapManager.BoundType through ToString. Box starts
            // white and Sphere starts gray, and both are 28 by 27 on a 1280 by 720 area, three
            // quarters of microRectangle.
            hudConstruction["Main"].CreateImageField(MapManager.BoundType.Sphere.ToString(), aryEffects[EFFECT_BASIC], aryTextures[MENU_BOUND_SPHERE],
                hudConstruction["Main"][MapManager.BoundType.Box.ToString()].DrawRect.Width, hudConstruction["Main"][MapManager.BoundType.Box.ToString()].DrawRect.Height,
                Color.Gray, Alignment.NONE, Alignment.NONE, true);
            // AddBound shares Box's size and closes the bound row.
            hudConstruction["Main"].CreateImageField("AddBound", aryEffects[EFFECT_BASIC], aryTextures[MENU_ADD_BOUND],
                hudConstruction["Main"][MapManager.BoundType.Box.ToString()].DrawRect.Width, hudConstruction["Main"][MapManager.BoundType.Box.ToString()].DrawRect.Height,
                Color.White, Alignment.NONE, Alignment.NONE, true);
            // A new row begins for the location tools.
            hudConstruction["Main"].NewLine();
            // Locations
            hudConstruction["Main"].CreateImageField("AddLocation", aryEffects[EFFECT_BASIC], aryTextures[MENU_ADD_LOCATION],
                microRectangle.Width, microRectangle.Height, Color.White, Alignment.NONE, Alignment.NONE, true);
            // The location, structure and light buttons use microRectangle's full size, 38 by 36,
            // which makes them the largest icons in this HUD.
            hudConstruction["Main"].CreateImageField("AddSpawn", aryEffects[EFFECT_BASIC], aryTextures[MENU_ADD_SPAWN],
                microRectangle.Width, microRectangle.Height, Color.White, Alignment.NONE, Alignment.NONE, true);
            // AddRelay finishes the row of location tools.
            hudConstruction["Main"].CreateImageField("AddRelay", aryEffects[EFFECT_BASIC], aryTextures[MENU_ADD_RELAY],
                microRectangle.Width, microRectangle.Height, Color.White, Alignment.NONE, Alignment.NONE, true);
            // The two structure buttons start a new row.
            hudConstruction["Main"].NewLine();
            // Structures
            hudConstruction["Main"].CreateImageField("AddStructure", aryEffects[EFFECT_BASIC], aryTextures[MENU_ADD_STRUCTURE],
                microRectangle.Width, microRectangle.Height, Color.White, Alignment.NONE, Alignment.NONE, true);
            // AddInteractive sits next to AddStructure at the same size.
            hudConstruction["Main"].CreateImageField("AddInteractive", aryEffects[EFFECT_BASIC], aryTextures[MENU_ADD_INTERACTIVE],
                microRectangle.Width, microRectangle.Height, Color.White, Alignment.NONE, Alignment.NONE, true);
            // The light buttons start the last row.
            hudConstruction["Main"].NewLine();
            // Lights
            hudConstruction["Main"].CreateImageField("AddLight", aryEffects[EFFECT_BASIC], aryTextures[MENU_ADD_LIGHT],
                microRectangle.Width, microRectangle.Height, Color.White, Alignment.NONE, Alignment.NONE, true);
            // BakeLight sits next to AddLight. No NewLine follows it, because it is the last field
            // in the window.
            hudConstruction["Main"].CreateImageField("BakeLight", aryEffects[EFFECT_BASIC], aryTextures[MENU_BAKE_LIGHT],
                microRectangle.Width, microRectangle.Height, Color.White, Alignment.NONE, Alignment.NONE, true);
            // Window toggles
            hudConstruction.CreateWindow("System", (int)(.4f * microRectangle.Width), (int)(.4f * microRectangle.Height),
                2, Alignment.LEFT, Alignment.LEFT);
            // The Construction HUD's toggle uses the construction-layer icon at the same 15 by 14
            // size as hudView's toggle.
            hudConstruction["System"].CreateImageField("ToggleWindow", aryEffects[EFFECT_BASIC], aryTextures[MENU_LAYER_CONSTRUCTION],
                hudConstruction["System"].WndRect.Width, hudConstruction["System"].WndRect.Height,
                Color.White, Alignment.LEFT, Alignment.LEFT, true);

            #endregion
            #region Texture HUD Windows

            // Initialize HUD
            hudTexture = new HUD(spriteBatch, new Rectangle(safeArea.X, hudConstruction.Rect.Y + hudConstruction.Rect.Height,
                (int)(0.125f * safeArea.Width), (int)(0.3f * safeArea.Height)), 0);

            // Main window
            hudTexture.CreateWindow("Main", hudTexture.Rect.Width, hudTexture.Rect.Height,
                30, Alignment.CENTER, Alignment.CENTER);
            // Background image
            hudTexture["Main"].CreateImageField("Background", aryEffects[EFFECT_BASIC], aryTextures[MENU_DARK_GRAY],
                hudTexture["Main"].WndRect.Width, hudTexture["Main"].WndRect.Height,
                Color.White, Alignment.CENTER, Alignment.CENTER, false);
            // Title
            hudTexture["Main"].CreateTextField("Title", aryEffects[EFFECT_BASIC], aryFonts[FONTS_SMALL], "Textures",
                Color.White, Alignment.RIGHT, Alignment.BEFORE_LEFT, false);
            // Active texture
            hudTexture["Main"].CreateImageField("ActiveTex", aryEffects[EFFECT_BASIC], aryRenderTargets[RENDER_ACTIVE_TEX],
                (int)(hudTexture["Main"].WndRect.Width * 0.55f), (int)(hudTexture["Main"].WndRect.Height * 0.35f),
                Color.White, Alignment.CENTER, Alignment.LEFT, true);
            // The window was created with 30 in the same argument position. Border changes to 10
            // here, after ActiveTex is created and before the palette fields are added, so moving
            // this line changes which fields are created under which value.
            hudTexture["Main"].Border = 10;
            // Palette
            hudTexture["Main"].CreateImageField("TexPreview", aryEffects[EFFECT_TEX_HIGHLIGHT], aryTextures[MENU_PALETTE_1],
                (int)(hudTexture["Main"].WndRect.Width * 0.7f), (int)(hudTexture["Main"].WndRect.Height * 0.4f),
                Color.White, Alignment.CENTER, Alignment.RIGHT, true);
            // The palette arrows are 9 by 9 on a 1280 by 720 area, a quarter of microRectangle.
            // TexPreview is the only field here that uses EFFECT_TEX_HIGHLIGHT, and it takes 70 by
            // 40 percent of the window: 112 by 86 when the window is 160 by 216.
            hudTexture["Main"].CreateImageField("PreviousPalette", aryEffects[EFFECT_BASIC], aryTextures[MENU_ARROW_LEFT],
                (int)(0.25f * microRectangle.Width), (int)(0.25f * microRectangle.Height),
                Color.White, Alignment.LEFT, Alignment.RIGHT, true);
            // NextPalette copies PreviousPalette's DrawRect size, which keeps the two arrows the
            // same.
            hudTexture["Main"].CreateImageField("NextPalette", aryEffects[EFFECT_BASIC], aryTextures[MENU_ARROW_RIGHT],
                hudTexture["Main"]["PreviousPalette"].DrawRect.Width, hudTexture["Main"]["PreviousPalette"].DrawRect.Height,
                Color.White, Alignment.RIGHT, Alignment.RIGHT, true);
            // Window toggles
            hudTexture.CreateWindow("System", (int)(.4f * microRectangle.Width), (int)(.4f * microRectangle.Height),
                2, Alignment.LEFT, Alignment.LEFT);
            // The toggle for the Textures HUD shows the palette texture at 15 by 14.
            hudTexture["System"].CreateImageField("ToggleWindow", aryEffects[EFFECT_BASIC], aryTextures[MENU_PALETTE_1],
                hudTexture["System"].WndRect.Width, hudTexture["System"].WndRect.Height,
                Color.White, Alignment.LEFT, Alignment.LEFT, true);

            #endregion
            #region Animation Controller HUD Windows
            #region Initialize HUD

            // hudAnimation is a column on the right, below the top strip, and it runs to the
            // bottom of the safe area. On a 1280 by 720 area, X is 1280 - 198 = 1082 (since .155 *
            // 1280 = 198.4 truncates to 198), the width is 192, and the height is 720 - 108 = 612.
            hudAnimation = new HUD( spriteBatch, new Rectangle( safeArea.Width - (int)( 0.155f * safeArea.Width ), hudMapManager.Rect.Y + hudMapManager.Rect.Height, 
                ( int ) ( 0.15f * safeArea.Width ), safeArea.Height - hudMapManager.Rect.Height), 0);
            // The whole HUD starts hidden, and hudMapManager's ToggleAnimations button is lined up
            // with it further down.
            hudAnimation.IsVisible = false;

            #endregion

            #region Initialize Windows

            #region Main

            // AnimationControl takes 35 percent of the column's height, which is 214 of 612. The
            // windows after it are each stacked directly below the one before by setting
            // WndRect.Y.
            hudAnimation.CreateWindow("AnimationControl", hudAnimation.Rect.Width,
                (int)(0.35f * hudAnimation.Rect.Height), 10, 
                Alignment.LEFT, Alignment.LEFT );

            #region Background

            // This window alone uses the dark purple background.
            hudAnimation["AnimationControl"].CreateImageField("Background", aryEffects[EFFECT_BASIC], aryTextures[MENU_DARK_PURPLE],
                hudAnimation["AnimationControl"].WndRect.Width, hudAnimation["AnimationControl"].WndRect.Height,
                Color.White, Alignment.CENTER, Alignment.CENTER, false );

            #endregion
            #region Selectors

            // Line tracking is switched on before the NONE-aligned rows of selectors below.
            hudAnimation["AnimationControl"].EnableLineTrack = true;
            // A LineBorder of 8 applies to the rows below.
            hudAnimation["AnimationControl"].LineBorder = 8;

            // Animations
            hudAnimation["AnimationControl"].CreateCustomField( "NewAnimation", aryEffects[ EFFECT_BASIC ], aryTextures[ MENU_DARK_GRAY ],
                miniRectangle.Width, miniRectangle.Height, Color.White, aryFonts[ FONTS_SMALL ], "New Animation",
                Color.White, Alignment.NONE, Alignment.NONE, Alignment.CENTER, Alignment.CENTER, true );
            // The delete icon uses miniRectangle.Height for both sides, so it is a 21 by 21 square
            // next to the 128 by 21 New Animation button.
            hudAnimation["AnimationControl"].CreateImageField("DeleteAnimation", aryEffects[EFFECT_BASIC], aryTextures[MENU_DELETE],
                miniRectangle.Height, miniRectangle.Height, Color.White, Alignment.NONE, Alignment.NONE, true);
            // Each selector row ends with NewLine. The Frames and Structures rows repeat this
            // button-plus-delete pattern.
            hudAnimation["AnimationControl"].NewLine();

            // Frames
            hudAnimation["AnimationControl"].CreateCustomField( "NewFrame", aryEffects[ EFFECT_BASIC ], aryTextures[ MENU_DARK_GRAY ],
                miniRectangle.Width, miniRectangle.Height, Color.White, aryFonts[ FONTS_SMALL ], "New Frame", 
                Color.White, Alignment.NONE, Alignment.NONE, Alignment.CENTER, Alignment.CENTER, true );
            // DeleteFrame is square, with the same 21 by 21 size as DeleteAnimation.
            hudAnimation["AnimationControl"].CreateImageField("DeleteFrame", aryEffects[EFFECT_BASIC], aryTextures[MENU_DELETE],
                miniRectangle.Height, miniRectangle.Height, Color.White, Alignment.NONE, Alignment.NONE, true);
            // The Structures row starts on a new line.
            hudAnimation["AnimationControl"].NewLine();

            // Structures
            hudAnimation["AnimationControl"].CreateCustomField("LinkStructure", aryEffects[EFFECT_BASIC], aryTextures[MENU_DARK_GRAY],
                miniRectangle.Width, miniRectangle.Height, Color.White, aryFonts[FONTS_SMALL], "Link Object",
                Color.White, Alignment.NONE, Alignment.NONE, Alignment.CENTER, Alignment.CENTER, true);
            // UnlinkStructure uses the same delete icon at the same square size.
            hudAnimation["AnimationControl"].CreateImageField("UnlinkStructure", aryEffects[EFFECT_BASIC], aryTextures[MENU_DELETE],
                miniRectangle.Height, miniRectangle.Height, Color.White, Alignment.NONE, Alignment.NONE, true);
            // The State buttons start on a new line.
            hudAnimation["AnimationControl"].NewLine();

            #endregion
            #region State

            // Each State button is 64 by 37 on a 1280 by 720 area (1.8 * 21 = 37.8), tall enough
            // for the two-line label built with \n.
            hudAnimation["AnimationControl"].CreateCustomField("ApplyState", aryEffects[EFFECT_BASIC], aryTextures[MENU_DARK_GRAY],
                (int)(.5f * miniRectangle.Width), (int)(1.8f * miniRectangle.Height), Color.White, aryFonts[FONTS_SMALL], "Apply\nState",
                Color.White, Alignment.LEFT, Alignment.RIGHT, Alignment.CENTER, Alignment.CENTER, true);
            // AFTER_LEFT puts AutoState directly after ApplyState on the same RIGHT line.
            hudAnimation["AnimationControl"].CreateCustomField("AutoState", aryEffects[EFFECT_BASIC], aryTextures[MENU_DARK_GRAY],
                (int)(0.5f * miniRectangle.Width), (int)(1.8f * miniRectangle.Height), Color.White, aryFonts[FONTS_SMALL], " Auto\nState",
                Color.White, Alignment.AFTER_LEFT, Alignment.RIGHT, Alignment.CENTER, Alignment.CENTER, true);
            // Playback starts on a new line.
            hudAnimation["AnimationControl"].NewLine();

            #endregion
            #region Playback

            // Play
            hudAnimation["AnimationControl"].CreateImageField("Play", aryEffects[EFFECT_BASIC], aryTextures[MENU_PLAY],
                (int)(0.4f * miniRectangle.Width), (int)(1.5f * miniRectangle.Height), Color.White, Alignment.NONE, Alignment.NONE, true);
            // Pause and Stop copy Play's DrawRect size, 51 by 31 on a 1280 by 720 area (.4 * 128
            // and 1.5 * 21, both truncated).
            hudAnimation["AnimationControl"].CreateImageField("Pause", aryEffects[EFFECT_BASIC], aryTextures[MENU_PAUSE],
                hudAnimation["AnimationControl"]["Play"].DrawRect.Width, hudAnimation["AnimationControl"]["Play"].DrawRect.Height, Color.White,
                Alignment.NONE, Alignment.NONE, true);
            // Stop matches Play's size.
            hudAnimation["AnimationControl"].CreateImageField("Stop", aryEffects[EFFECT_BASIC], aryTextures[MENU_STOP],
                hudAnimation["AnimationControl"]["Play"].DrawRect.Width, hudAnimation["AnimationControl"]["Play"].DrawRect.Height, Color.White,
                Alignment.NONE, Alignment.NONE, true);

            #endregion

            #endregion

            #region Selectors

            #region Animation

            // Title
            hudAnimation.CreateWindow("AnimationSelect", hudAnimation.Rect.Width, (int)(0.125f * hudAnimation.Rect.Height), 
                7, Alignment.NONE, Alignment.LEFT );

            #region Background

            // The vertical alignment is NONE, so Y is set to the bottom of AnimationControl. With
            // the numbers above, this window sits 214 pixels down and is 76 pixels tall, since
            // .125 * 612 = 76.5.
            hudAnimation["AnimationSelect"].WndRect.Y = hudAnimation["AnimationControl"].WndRect.Y +
                hudAnimation["AnimationControl"].WndRect.Height;
            hudAnimation["AnimationSelect"].CreateImageField("Background", aryEffects[EFFECT_BASIC], aryTextures[MENU_MEDIUM_BLUE],
                hudAnimation["AnimationSelect"].WndRect.Width,
                hudAnimation["AnimationSelect"].WndRect.Height, Color.White, Alignment.CENTER, Alignment.CENTER, false );

            #endregion
            #region Selector

            // Only a background is added to this window here. Line tracking with a LineBorder of 7
            // is switched on for it.
            hudAnimation["AnimationSelect"].EnableLineTrack = true;
            // The LineBorder of 7 matches the value passed when the window was created.
            hudAnimation["AnimationSelect"].LineBorder = 7;

            #endregion

            #endregion
            #region Animation State
            // StateSelect takes a quarter of the column, 153 of 612 pixels.
            hudAnimation.CreateWindow("StateSelect", hudAnimation.Rect.Width, (int)(0.25f * hudAnimation.Rect.Height), 
                6, Alignment.NONE, Alignment.LEFT );

            #region Background

            // This window is stacked under AnimationSelect, so its top lands at 214 + 76 = 290
            // pixels below the top of the column.
            hudAnimation["StateSelect"].WndRect.Y = hudAnimation["AnimationSelect"].WndRect.Y + hudAnimation["AnimationSelect"].WndRect.Height;
            // The background uses MENU_ANIMATION with alignments of NONE, as FrameSelect does
            // below.
            hudAnimation["StateSelect"].CreateImageField("Background", aryEffects[EFFECT_BASIC], aryTextures[MENU_ANIMATION], 
                hudAnimation["StateSelect"].WndRect.Width, hudAnimation["StateSelect"].WndRect.Height,
                Color.White, Alignment.NONE, Alignment.NONE, false );

            #endregion

            #endregion

            #region Timestamp

            // Title
            hudAnimation.CreateWindow("FrameSelect", hudAnimation.Rect.Width, (int)(0.05f * hudAnimation.Rect.Height), 
                6, Alignment.NONE, Alignment.LEFT );

            #region Background

            // FrameSelect is 30 pixels tall (.05 * 612 = 30.6) and sits under StateSelect, at 290
            // + 153 = 443.
            hudAnimation["FrameSelect"].WndRect.Y = hudAnimation["StateSelect"].WndRect.Y + hudAnimation["StateSelect"].WndRect.Height;
            // The background shares the MENU_ANIMATION texture with StateSelect.
            hudAnimation["FrameSelect"].CreateImageField("Background", aryEffects[EFFECT_BASIC], aryTextures[MENU_ANIMATION],
                hudAnimation["FrameSelect"].WndRect.Width, hudAnimation["FrameSelect"].WndRect.Height, Color.White, Alignment.NONE, Alignment.NONE, false );
            // The Ticker is a thin bar that spans the window's full height and is only 3 pixels
            // wide on a 1280-wide area (.1 * 38 = 3.8).
            hudAnimation["FrameSelect"].CreateImageField("Ticker", aryEffects[EFFECT_BASIC], aryTextures[MENU_BLUE_GRAY], (int)( .1f * microRectangle.Width ),
                hudAnimation["FrameSelect"].WndRect.Height, Color.White, Alignment.NONE, Alignment.NONE, false );

            #endregion

            #endregion

            #region Time Control

            // Time control
            hudAnimation.CreateWindow("TimeControl", hudAnimation.Rect.Width, (int)(0.05f * hudAnimation.Rect.Height),
                6, Alignment.NONE, Alignment.LEFT);

            #region Background

            // TimeControl is the last window in the column, 30 pixels tall at 443 + 30 = 473.
            // Together the five windows cover 503 of the 612 pixels.
            hudAnimation["TimeControl"].WndRect.Y = hudAnimation["FrameSelect"].WndRect.Y + hudAnimation["FrameSelect"].WndRect.Height;
            // This background uses CENTER alignment, unlike the NONE used by the two windows above
            // it.
            hudAnimation["TimeControl"].CreateImageField("Background", aryEffects[EFFECT_BASIC], aryTextures[MENU_DARK_GRAY],
                hudAnimation["TimeControl"].WndRect.Width, hudAnimation["TimeControl"].WndRect.Height,
                Color.White, Alignment.CENTER, Alignment.CENTER, false );
            // Both sides of this button come from microRectangle.Height, so the minus button is a
            // 14 by 14 square on a 720-high area.
            hudAnimation["TimeControl"].CreateImageField("LessenTime", aryEffects[EFFECT_BASIC], aryTextures[MENU_MINUS],
                (int)(.4f * microRectangle.Height), (int)(.4f * microRectangle.Height), Color.White, 
                Alignment.LEFT, Alignment.RIGHT, true);
            // The Length text starts as a single space, between the minus and plus buttons on the
            // same RIGHT line.
            hudAnimation["TimeControl"].CreateTextField("Length", aryEffects[EFFECT_BASIC], aryFonts[FONTS_SMALL], " ",
                Color.White, Alignment.CENTER, Alignment.RIGHT, false);
            // IncreaseTime copies LessenTime's size, so the plus button matches the minus button.
            hudAnimation["TimeControl"].CreateImageField("IncreaseTime", aryEffects[EFFECT_BASIC], aryTextures[MENU_PLUS],
                hudAnimation["TimeControl"]["LessenTime"].DrawRect.Width, hudAnimation["TimeControl"]["LessenTime"].DrawRect.Height,
                Color.White, Alignment.RIGHT, Alignment.RIGHT, true);
            // Border is set to 0 only after the three controls exist.
            hudAnimation["TimeControl"].Border = 0;

            #endregion

            #endregion

            #endregion
            #region Buttons

            // This button is created only after hudAnimation is built, because its X comes from
            // hudAnimation.Rect.
            hudMapManager["System"].CreateImageField("ToggleAnimations", aryEffects[EFFECT_BASIC], aryTextures[MENU_WND_ARROW_DOWN],
                microRectangle.Width, (int)(0.25f * microRectangle.Height), Color.White, Alignment.NONE, Alignment.RIGHT, true);
            // The button is moved so that its left edge lines up with hudAnimation's X (1082 in
            // the 1280 by 720 example), while the Y that RIGHT alignment gave it on the System
            // window is kept.
            hudMapManager["System"].ModifyField("ToggleAnimations", new Vector2(hudAnimation.Rect.X, hudMapManager["System"]["ToggleAnimations"].DrawRect.Y));

            #endregion

            #endregion
            #endregion
            #region Transform HUD Windows

            // Initialize HUD
            hudTransform = new HUD(spriteBatch,
                new Rectangle(safeArea.Width - (int)(safeArea.Width * 0.2f),
                    safeArea.Height - (int)(safeArea.Height * 0.2f),
                    (int)(safeArea.Width * 0.2f), (int)(safeArea.Height * 0.2f)), 0);

            // Main window
            hudTransform.CreateWindow("Main", hudTransform.Rect.Width, hudTransform.Rect.Height,
                30, Alignment.CENTER, Alignment.CENTER);
            // Background image
            hudTransform["Main"].CreateImageField("Background", aryEffects[EFFECT_BASIC], aryTextures[MENU_DARK_GRAY],
                hudTransform.Rect.Width, hudTransform.Rect.Height, Color.White,
                Alignment.CENTER, Alignment.CENTER, false);
            // Title
            hudTransform["Main"].CreateTextField("Title", aryEffects[EFFECT_BASIC], aryFonts[FONTS_SMALL], "Transformations",
                Color.White, Alignment.RIGHT, Alignment.BEFORE_LEFT, false);
            // Navigation arrows
            hudTransform["Main"].CreateImageField("IncreaseHeight", aryEffects[EFFECT_BASIC], aryTextures[MENU_ARROW_UP],
                microRectangle.Width, (int)(.8f * microRectangle.Height), Color.White,
                Alignment.CENTER, Alignment.LEFT, true);
            // The up arrow pairs CENTER with LEFT and the down arrow pairs CENTER with RIGHT,
            // while the side arrows pair LEFT or RIGHT with CENTER. This places the four arrows on
            // the four sides of the window. The vertical arrows are 38 by 28 and the side arrows
            // 30 by 36 on a 1280 by 720 area.
            hudTransform["Main"].CreateImageField("DecreaseHeight", aryEffects[EFFECT_BASIC], aryTextures[MENU_ARROW_DOWN],
                hudTransform["Main"]["IncreaseHeight"].DrawRect.Width, hudTransform["Main"]["IncreaseHeight"].DrawRect.Height,
                Color.White, Alignment.CENTER, Alignment.RIGHT, true);
            // The side arrows get their own size, 80 percent of microRectangle's width by its full
            // height.
            hudTransform["Main"].CreateImageField("DecreaseWidth", aryEffects[EFFECT_BASIC], aryTextures[MENU_ARROW_LEFT],
                (int)(.8f * microRectangle.Width), microRectangle.Height,
                Color.White, Alignment.LEFT, Alignment.CENTER, true);
            // IncreaseWidth copies DecreaseWidth's size.
            hudTransform["Main"].CreateImageField("IncreaseWidth", aryEffects[EFFECT_BASIC], aryTextures[MENU_ARROW_RIGHT],
                hudTransform["Main"]["DecreaseWidth"].DrawRect.Width, hudTransform["Main"]["DecreaseWidth"].DrawRect.Height,
                Color.White, Alignment.RIGHT, Alignment.CENTER, true);
            // Window toggles
            hudTransform.CreateWindow("System", (int)(.4f * microRectangle.Width), (int)(.4f * microRectangle.Height),
                2, Alignment.RIGHT, Alignment.RIGHT);
            // Unlike the three left-hand HUDs, the toggle here is aligned RIGHT, matching
            // hudTransform's place at the right edge. Its Rect is 256 by 144 with X 1024 and Y 576
            // on a 1280 by 720 area.
            hudTransform["System"].CreateImageField("ToggleWindow", aryEffects[EFFECT_BASIC], aryTextures[MENU_SCALE],
                hudTransform["System"].WndRect.Width, hudTransform["System"].WndRect.Height,
                Color.White, Alignment.RIGHT, Alignment.RIGHT, true);

            #endregion
            #region Create Structure HUD Windows

            // Initialize HUD.
            hudCreateStructure = new HUD(spriteBatch,
                new Rectangle(hudView.Rect.X + hudView.Rect.Width,
                    hudView.Rect.Y,
                    (int)(0.75f * (safeArea.Width - hudConstruction.Rect.Width)),
                    (int)(0.75f * (safeArea.Height - hudMapManager.Rect.Height))),
                10);

            #region Background Window

            // The Preview window fills the whole HUD with 0 in the int slot. The HUD itself starts
            // right of hudView at hudView's Y, and is 840 by 459 on a 1280 by 720 area: .75 *
            // (1280 - 160) and .75 * (720 - 108) = 459.
            hudCreateStructure.CreateWindow("Preview", hudCreateStructure.Rect.Width,
                hudCreateStructure.Rect.Height, 0, Alignment.CENTER, Alignment.CENTER);
            hudCreateStructure["Preview"].CreateImageField("Background", aryEffects[EFFECT_BASIC], aryRenderTargets[RENDER_CREATE_STRUCTURE],
                hudCreateStructure["Preview"].WndRect.Width, hudCreateStructure["Preview"].WndRect.Height,
                Color.White, Alignment.CENTER, Alignment.CENTER, false);

            #endregion

            #region Selector Windows

            #region BaseType

            // BaseType is 294 by 68 in that example, 35 percent of the width and 15 percent of the
            // height (68.85 truncated).
            hudCreateStructure.CreateWindow("BaseType", (int)(.35f * hudCreateStructure.Rect.Width), (int)(hudCreateStructure.Rect.Height * 0.15f),
                10, Alignment.LEFT, Alignment.LEFT);
            // Background
            hudCreateStructure["BaseType"].CreateImageField("Background", aryEffects[EFFECT_BASIC], aryTextures[MENU_DARK_GRAY],
                hudCreateStructure["BaseType"].WndRect.Width, hudCreateStructure["BaseType"].WndRect.Height,
                Color.White, Alignment.CENTER, Alignment.CENTER, false);
            // Title
            hudCreateStructure["BaseType"].CreateTextField("Title", aryEffects[EFFECT_BASIC], aryFonts[FONTS_SMALL], "Select Base",
                Color.White, Alignment.CENTER, Alignment.LEFT, false);
            // Select box.
            hudCreateStructure["BaseType"].EnableLineTrack = true;
            // The base-shape icons below are NONE-aligned, so line tracking is set before they are
            // created.
            hudCreateStructure["BaseType"].LineBorder = 10;
            // The gap before the icons is the Title's own DrawRect height, so the icon row starts
            // below the title whatever height the font gives it.
            hudCreateStructure["BaseType"].NewLine( hudCreateStructure["BaseType"]["Title"].DrawRect.Height );
            // Plane
            hudCreateStructure["BaseType"].CreateImageField("Plane", aryEffects[EFFECT_BASIC], aryTextures[MENU_BASE_WALL],
                (int)(.5f * microRectangle.Width), (int)(.5f * microRectangle.Height),
                Color.White, Alignment.NONE, Alignment.NONE, true);
            // Wall
            hudCreateStructure["BaseType"].CreateImageField("Wall", aryEffects[EFFECT_BASIC], aryTextures[MENU_BASE_WALL],
                (int)(.5f * microRectangle.Width), (int)(.5f * microRectangle.Height),
                Color.White, Alignment.NONE, Alignment.NONE, true);
            // Cylinder
            hudCreateStructure["BaseType"].CreateImageField("Cylinder", aryEffects[EFFECT_BASIC], aryTextures[MENU_BASE_CYLINDER],
                hudCreateStructure["BaseType"]["Wall"].DrawRect.Width, hudCreateStructure["BaseType"]["Wall"].DrawRect.Height,
                Color.Gray, Alignment.NONE, Alignment.NONE, true);
            // Cube
            hudCreateStructure["BaseType"].CreateImageField("Cube", aryEffects[EFFECT_BASIC], aryTextures[MENU_BASE_BOX],
                hudCreateStructure["BaseType"]["Wall"].DrawRect.Width, hudCreateStructure["BaseType"]["Wall"].DrawRect.Height,
                Color.Gray, Alignment.NONE, Alignment.NONE, true);
            // Sphere
            hudCreateStructure["BaseType"].CreateImageField("Sphere", aryEffects[EFFECT_BASIC], aryTextures[MENU_BASE_SPHERE],
                hudCreateStructure["BaseType"]["Wall"].DrawRect.Width, hudCreateStructure["BaseType"]["Wall"].DrawRect.Height,
                Color.Gray, Alignment.NONE, Alignment.NONE, true);
            // Cone
            hudCreateStructure["BaseType"].CreateImageField("Cone", aryEffects[EFFECT_BASIC], aryTextures[MENU_BASE_CONE],
                hudCreateStructure["BaseType"]["Wall"].DrawRect.Width, hudCreateStructure["BaseType"]["Wall"].DrawRect.Height,
                Color.Gray, Alignment.NONE, Alignment.NONE, true);
            
            #endregion

            #region Axis

            // Axis is 210 by 45 in the 840 by 459 example. The Protrusion and Roughness windows
            // take their width from it and stack below it.
            hudCreateStructure.CreateWindow("Axis", (int)(0.25f * hudCreateStructure.Rect.Width), (int)(hudCreateStructure.Rect.Height * 0.1f), 5, 
                Alignment.RIGHT, Alignment.LEFT );
            // Background
            hudCreateStructure["Axis"].CreateImageField("Axis", aryEffects[EFFECT_BASIC], aryTextures[MENU_DARK_GRAY],
                hudCreateStructure["Axis"].WndRect.Width, hudCreateStructure["Axis"].WndRect.Height,
                Color.White, Alignment.CENTER, Alignment.CENTER, false);
            // Title
            hudCreateStructure["Axis"].CreateTextField("Title", aryEffects[EFFECT_BASIC], aryFonts[FONTS_SMALL], "Select Affected Axis",
                Color.White, Alignment.CENTER, Alignment.LEFT, false);
            // X Select
            hudCreateStructure["Axis"].CreateCustomField("X", aryEffects[EFFECT_BASIC], aryTextures[MENU_LIGHT_GRAY],
                Color.White, 2, aryFonts[FONTS_SMALL], " X ", Color.Black, Alignment.BEFORE_CENTER, Alignment.BEFORE_RIGHT,
                Alignment.CENTER, Alignment.CENTER, true);
            // Y Select
            hudCreateStructure["Axis"].CreateCustomField("Y", aryEffects[EFFECT_BASIC], aryTextures[MENU_LIGHT_GRAY],
                Color.White, 2, aryFonts[FONTS_SMALL], " Y ", Color.Black, Alignment.CENTER, Alignment.BEFORE_RIGHT,
                Alignment.CENTER, Alignment.CENTER, true);
            // Z Select
            hudCreateStructure["Axis"].CreateCustomField("Z", aryEffects[EFFECT_BASIC], aryTextures[MENU_LIGHT_GRAY],
                Color.White, 2, aryFonts[FONTS_SMALL], " Z ", Color.Black, Alignment.BEFORE_RIGHT, Alignment.BEFORE_RIGHT,
                Alignment.CENTER, Alignment.CENTER, true);

            #endregion

            #region Protrusion

            // Protrusion copies Axis's width. Its Line field is as wide as the window less two
            // plus-or-minus buttons and two borders; with 14-pixel buttons and a Border of 5 that
            // is 210 - 2 * (14 + 5) = 172.
            hudCreateStructure.CreateWindow("Protrusion", hudCreateStructure["Axis"].WndRect.Width, (int)(hudCreateStructure.Rect.Height * 0.1f), 5, 
                Alignment.RIGHT, Alignment.NONE );
            // The vertical alignment is NONE, so Y is set to the bottom of Axis.
            hudCreateStructure["Protrusion"].WndRect.Y = hudCreateStructure["Axis"].WndRect.Y + hudCreateStructure["Axis"].WndRect.Height;
            // Background
            hudCreateStructure["Protrusion"].CreateImageField("Background", aryEffects[EFFECT_BASIC], aryTextures[MENU_DARK_GRAY],
                hudCreateStructure["Protrusion"].WndRect.Width, hudCreateStructure["Protrusion"].WndRect.Height,
                Color.White, Alignment.CENTER, Alignment.CENTER, false);
            // Title
            hudCreateStructure["Protrusion"].CreateTextField("ConcaveTitle", aryEffects[EFFECT_BASIC], aryFonts[FONTS_SMALL], "Concave",
                Color.White, Alignment.LEFT, Alignment.LEFT, false);
            // Concave
            hudCreateStructure["Protrusion"].CreateImageField("Concave", aryEffects[EFFECT_BASIC], aryTextures[MENU_MINUS],
                (int)(.4f * microRectangle.Height), (int)(.4f * microRectangle.Height),
                Color.White, Alignment.LEFT, Alignment.RIGHT, true);
            // Protrusion
            hudCreateStructure["Protrusion"].CreateTextField("Amount", aryEffects[EFFECT_BASIC], aryFonts[FONTS_SMALL], structProtrusion.ToString(),
                Color.Wheat, Alignment.CENTER, Alignment.LEFT, false);
            // Convex title
            hudCreateStructure["Protrusion"].CreateTextField("ConvexTitle", aryEffects[EFFECT_BASIC], aryFonts[FONTS_SMALL], "Convex",
                Color.White, Alignment.RIGHT, Alignment.LEFT, false);
            // Convex
            hudCreateStructure["Protrusion"].CreateImageField("Convex", aryEffects[EFFECT_BASIC], aryTextures[MENU_PLUS],
                hudCreateStructure["Protrusion"]["Concave"].DrawRect.Width, hudCreateStructure["Protrusion"]["Concave"].DrawRect.Height,
                Color.White, Alignment.RIGHT, Alignment.RIGHT, true);
            // Line
            hudCreateStructure["Protrusion"].CreateImageField("Line", aryEffects[EFFECT_BASIC], aryTextures[MENU_LIGHT_GRAY],
                hudCreateStructure["Protrusion"].WndRect.Width - 
                2 * (hudCreateStructure["Protrusion"]["Convex"].DrawRect.Width + hudCreateStructure["Protrusion"].Border),
                3, Color.White, Alignment.CENTER, Alignment.BEFORE_RIGHT, false);
            // Ticker
            hudCreateStructure["Protrusion"].CreateImageField("Ticker", aryEffects[EFFECT_BASIC], aryTextures[MENU_BLUE_GRAY],
                (int)(.2f * microRectangle.Height), (int)(.4f * microRectangle.Height),
                Color.White, Alignment.CENTER, Alignment.RIGHT, false);

            #endregion

            #region Roughness

            // Roughness repeats the Protrusion layout, with Smooth and Rough as its minus and plus
            // buttons, and takes Protrusion's width.
            hudCreateStructure.CreateWindow("Roughness", hudCreateStructure["Protrusion"].WndRect.Width, 
                (int)(hudCreateStructure.Rect.Height * 0.1f), 5, Alignment.RIGHT, Alignment.NONE );
            // Y is set to the bottom of Protrusion, which makes Axis, Protrusion and Roughness a
            // vertical stack on the right.
            hudCreateStructure["Roughness"].WndRect.Y = hudCreateStructure["Protrusion"].WndRect.Y + hudCreateStructure["Protrusion"].WndRect.Height;
            // Background
            hudCreateStructure["Roughness"].CreateImageField("Background", aryEffects[EFFECT_BASIC], aryTextures[MENU_DARK_GRAY],
                hudCreateStructure["Roughness"].WndRect.Width, hudCreateStructure["Roughness"].WndRect.Height, Color.White,
                Alignment.CENTER, Alignment.CENTER, false);
            // Title
            hudCreateStructure["Roughness"].CreateTextField("SmoothTitle", aryEffects[EFFECT_BASIC], aryFonts[FONTS_SMALL], "Smooth",
                Color.White, Alignment.LEFT, Alignment.LEFT, false);
            // Smooth
            hudCreateStructure["Roughness"].CreateImageField("Smooth", aryEffects[EFFECT_BASIC], aryTextures[MENU_MINUS],
                (int)(.4f * microRectangle.Height), (int)(.4f * microRectangle.Height),
                Color.White, Alignment.LEFT, Alignment.RIGHT, true);
            // Roughness
            hudCreateStructure["Roughness"].CreateTextField("Amount", aryEffects[EFFECT_BASIC], aryFonts[FONTS_SMALL], structProtrusion.ToString(),
                Color.Wheat, Alignment.CENTER, Alignment.LEFT, false);
            // Rough title
            hudCreateStructure["Roughness"].CreateTextField("RoughTitle", aryEffects[EFFECT_BASIC], aryFonts[FONTS_SMALL], "Rough",
                Color.White, Alignment.RIGHT, Alignment.LEFT, false);
            // Rough
            hudCreateStructure["Roughness"].CreateImageField("Rough", aryEffects[EFFECT_BASIC], aryTextures[MENU_PLUS],
                hudCreateStructure["Roughness"]["Smooth"].DrawRect.Width, hudCreateStructure["Roughness"]["Smooth"].DrawRect.Height,
                Color.White, Alignment.RIGHT, Alignment.RIGHT, true);
            // Line
            hudCreateStructure["Roughness"].CreateImageField("Line", aryEffects[EFFECT_BASIC], aryTextures[MENU_LIGHT_GRAY],
                hudCreateStructure["Roughness"].WndRect.Width - 
                2 * (hudCreateStructure["Roughness"]["Smooth"].DrawRect.Width + hudCreateStructure["Roughness"].Border),
                3, Color.White, Alignment.CENTER, Alignment.BEFORE_RIGHT, false);
            // Ticker
            hudCreateStructure["Roughness"].CreateImageField("Ticker", aryEffects[EFFECT_BASIC], aryTextures[MENU_BLUE_GRAY],
                (int)(.2f * microRectangle.Height), (int)(.4f * microRectangle.Height),
                Color.White, Alignment.CENTER, Alignment.RIGHT, false);

            #endregion

            #endregion
            #region Confirmation

            // Confirmation is 336 by 91 in the 840 by 459 example (.2 * 459 = 91.8), aligned RIGHT
            // and RIGHT.
            hudCreateStructure.CreateWindow("Confirmation", (int)(0.4f * hudCreateStructure.Rect.Width), (int)( hudCreateStructure.Rect.Height * 0.2f ),
                10, Alignment.RIGHT, Alignment.RIGHT );
            // Both labels are padded to eight characters and use the large font, so Ok and Cancel
            // get labels of equal length.
            hudCreateStructure["Confirmation"].CreateCustomField("Ok", aryEffects[EFFECT_BASIC], aryTextures[MENU_DARK_GRAY], Color.White, 4, 
                aryFonts[FONTS_LARGE], "   Ok   ", Color.White, Alignment.LEFT, Alignment.RIGHT,
                Alignment.CENTER, Alignment.CENTER, true);
            // Cancel sits at RIGHT on the same RIGHT line as Ok, which is at LEFT.
            hudCreateStructure["Confirmation"].CreateCustomField("Cancel", aryEffects[EFFECT_BASIC], aryTextures[MENU_DARK_GRAY], Color.White, 4, 
                aryFonts[FONTS_LARGE], " Cancel ", Color.White, Alignment.RIGHT, Alignment.RIGHT,
                Alignment.CENTER, Alignment.CENTER, true);

            #endregion
            #endregion
            #region Trigger HUD Windows

            #region Initialize

            // hudTrigger starts at the same place as hudCreateStructure, right of hudView at
            // hudView's Y. It is 512 by 288 on a 1280 by 720 area.
            hudTrigger = new HUD(spriteBatch, new Rectangle(hudView.Rect.X + hudView.Rect.Width, hudView.Rect.Y, 
                (int)(0.4f * safeArea.Width), (int)(0.4f * safeArea.Height)), 0);
            // The whole trigger HUD starts hidden.
            hudTrigger.IsVisible = false;

            #endregion
            #region Buttons

            // This button is created after hudTrigger exists, because the next line reads
            // hudTrigger.Rect.X.
            hudMapManager["System"].CreateImageField("ToggleTrigger", aryEffects[EFFECT_BASIC], aryTextures[MENU_WND_ARROW_DOWN],
                microRectangle.Width, (int)(0.25f * microRectangle.Height), Color.White, Alignment.NONE, Alignment.RIGHT, true);
            // As with ToggleAnimations, only X is changed. Here it is moved to hudTrigger's left
            // edge, 160 pixels in the 1280 by 720 example.
            hudMapManager["System"].ModifyField("ToggleTrigger", new Vector2(hudTrigger.Rect.X, hudMapManager["System"]["ToggleTrigger"].DrawRect.Y));

            #endregion
            #region Trigger Selector

            // TriggerSelect takes three quarters of the HUD's height, 216 of 288.
            hudTrigger.CreateWindow("TriggerSelect", hudTrigger.Rect.Width, (int)(0.75f * hudTrigger.Rect.Height),
                20, Alignment.CENTER, Alignment.LEFT );

            #region Background

            // The light-gray background fills the window, with alignments of NONE.
            hudTrigger["TriggerSelect"].CreateImageField("Background", aryEffects[EFFECT_BASIC], aryTextures[MENU_LIGHT_GRAY],
                hudTrigger["TriggerSelect"].WndRect.Width, hudTrigger["TriggerSelect"].WndRect.Height,
                Color.White, Alignment.NONE, Alignment.NONE, false );

            #endregion

            #region Selector

            // Apart from its background, the only setting on this window is a LineBorder of 10.
            hudTrigger["TriggerSelect"].LineBorder = 10;

            #endregion

            #endregion
            #region Trigger Controller

            // Main takes the remaining quarter, 72 pixels, and its second alignment is RIGHT where
            // TriggerSelect's is LEFT.
            hudTrigger.CreateWindow("Main", hudTrigger.Rect.Width, (int)(0.25f * hudTrigger.Rect.Height),
                20, Alignment.CENTER, Alignment.RIGHT );

            #region Background

            // The Main window uses the same light-gray background as TriggerSelect.
            hudTrigger["Main"].CreateImageField("Background", aryEffects[EFFECT_BASIC], aryTextures[MENU_LIGHT_GRAY],
                hudTrigger["Main"].WndRect.Width, hudTrigger["Main"].WndRect.Height,
                Color.White, Alignment.NONE, Alignment.NONE, false );

            #endregion
            #region Selectors

            // Trigger
            hudTrigger["Main"].CreateCustomField("NewTrigger", aryEffects[EFFECT_BASIC], aryTextures[MENU_DARK_GRAY],
                miniRectangle.Width, miniRectangle.Height, Color.White, aryFonts[FONTS_SMALL],
                "New Trigger", Color.White, Alignment.LEFT, Alignment.RIGHT,
                Alignment.CENTER, Alignment.CENTER, true);
            // DeleteTrigger is a 21 by 21 square next to the 128 by 21 New Trigger button.
            hudTrigger["Main"].CreateImageField("DeleteTrigger", aryEffects[EFFECT_BASIC], aryTextures[MENU_DELETE],
                miniRectangle.Height, miniRectangle.Height, Color.White,
                Alignment.RIGHT, Alignment.RIGHT, true);

            #endregion

            #endregion
            #region Trigger Creation

            // CreateTrigger has the HUD's full size, so when it is shown it covers both
            // TriggerSelect and Main.
            hudTrigger.CreateWindow("CreateTrigger", hudTrigger.Rect.Width, hudTrigger.Rect.Height,
                20, Alignment.LEFT, Alignment.LEFT);
            // Only this window starts hidden. The other two follow the HUD's own IsVisible.
            hudTrigger["CreateTrigger"].IsVisible = false;

            #region Background

            // The background fills the whole window.
            hudTrigger["CreateTrigger"].CreateImageField("Background", aryEffects[EFFECT_BASIC], aryTextures[MENU_LIGHT_GRAY],
                hudTrigger["CreateTrigger"].WndRect.Width, hudTrigger["CreateTrigger"].WndRect.Height, Color.White,
                Alignment.NONE, Alignment.NONE, false);

            #endregion

            #region Selectors

            // Create title
            hudTrigger["CreateTrigger"].CreateTextField("Title", aryEffects[EFFECT_BASIC], aryFonts[FONTS_SMALL],
                "Create Trigger", Color.WhiteSmoke, Alignment.CENTER, Alignment.LEFT, false);
            // Type trigger title
            hudTrigger["CreateTrigger"].CreateTextField("TypeTitle", aryEffects[EFFECT_BASIC], aryFonts[FONTS_SMALL], "Trigger Type",
                Color.WhiteSmoke, Alignment.CENTER, Alignment.BEFORE_CENTER, false);
            // Command trigger
            hudTrigger["CreateTrigger"].CreateImageField("Command", aryEffects[EFFECT_BASIC], aryTextures[MENU_COMMAND], microRectangle.Width, microRectangle.Height,
                Color.White, Alignment.BEFORE_CENTER, Alignment.CENTER, true);
            // Proximity trigger
            hudTrigger["CreateTrigger"].CreateImageField("Proximity", aryEffects[EFFECT_BASIC], aryTextures[MENU_PROXIMITY], microRectangle.Width, microRectangle.Height,
                Color.Gray, Alignment.CENTER, Alignment.CENTER, true);
            // Timed trigger
            hudTrigger["CreateTrigger"].CreateImageField("Timed", aryEffects[EFFECT_BASIC], aryTextures[MENU_CONTINUOUS], microRectangle.Width, microRectangle.Height,
                Color.Gray, Alignment.BEFORE_RIGHT, Alignment.CENTER, true);
            // Execute
            hudTrigger["CreateTrigger"].CreateCustomField("Ok", aryEffects[EFFECT_BASIC], aryTextures[MENU_DARK_GRAY], miniRectangle.Width, miniRectangle.Height,
                Color.White, aryFonts[FONTS_SMALL], "Ok",
                Color.White, Alignment.BEFORE_CENTER, Alignment.RIGHT, Alignment.CENTER, Alignment.CENTER, true);
            // Ok at BEFORE_CENTER and Cancel at BEFORE_RIGHT share the RIGHT line, and both are
            // full miniRectangle size. Of the three trigger-type icons above, Command starts
            // white, while Proximity and Timed start gray.
            hudTrigger["CreateTrigger"].CreateCustomField("Cancel", aryEffects[EFFECT_BASIC], aryTextures[MENU_DARK_GRAY], miniRectangle.Width, miniRectangle.Height,
                Color.White, aryFonts[FONTS_SMALL],
                "Cancel", Color.White, Alignment.BEFORE_RIGHT, Alignment.RIGHT, Alignment.CENTER, Alignment.CENTER, true);

            #endregion

            #endregion
            #endregion
        }
    }
}
