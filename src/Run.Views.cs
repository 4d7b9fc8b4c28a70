/*
 * Rebuilds parts of the editor HUD from the current selection and the current sector.
 * UpdateObjectProperties clears the "ObjectInfo" panel down to its Background and Title. It then
 * adds labels, arrows and toggles that fit the most recently selected entity's ObjectType, with
 * some entity values shown as text. UpdateSectorView recolours the "Sectors" visibility field and
 * rewrites its vertex figure for currentSector. UpdateTriggerView rebuilds the "TriggerSelect"
 * panel with one icon per trigger in that sector and highlights the selected one. All three read
 * shared state: hudMapManager, hudTrigger, lstSelected, mainMap, currentSector and the effect,
 * font and texture arrays. The field name strings they create are the keys that ModifyField and
 * RemoveField later use.
 */
#region Using Statements

using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

using GameComponents;
using Natur.MapManager;

using System.Windows.Forms;

#endregion

namespace Natur
{
	/// <summary>
	/// This is the main type for your game
	/// </summary>
	public partial class Run : Microsoft.Xna.Framework.Game
	{
		#region Enums

		/// <summary>
		/// Every enum here starts at 0, so Cone, Normal and Top are the default values of a field
		/// of that type, and the remaining members number upward from there.
		/// </summary>
		private enum BaseType { Cone = 0, Cube, Cylinder, Plane, Sphere, Wall }
		private enum GameState { Normal = 0, Simulating }
		private enum MenuState { Normal = 0, Create_Structure, Load, Message, Save, TriggerCreate }
		private enum SnapSide { Top = 0, Bottom, Left, Right }

		#endregion

		#region Delegates

		/// <summary>
		/// A callback that takes no arguments and returns nothing.
		/// </summary>
		public delegate void MessageConfirm();

		#endregion

		#region Private Methods

		/// <summary>
		/// Refills the object properties panel for the last entry of lstSelected, so with several
		/// entities selected only the most recent one is shown. When nothing is selected, the panel
		/// keeps only its Background and Title.
		/// </summary>
		private void UpdateObjectProperties( )
		{
			// Arrow and toggle sizes are taken from the title safe area, so they scale with the
			// window rather than being fixed pixel sizes.
			Rectangle wnd = GraphicsDevice.Viewport.TitleSafeArea; // Used to make properties fit into parent

			// The casts truncate: a 1280 by 720 safe area gives 1280 * 0.02 = 25.6, so 25 wide,
			// and 720 * 0.03 = 21.6, so 21 high.
			Rectangle imgBounds = new Rectangle( 0, 0, (int)(wnd.Width * 0.02f), (int)(wnd.Height * 0.03f) );

			// Clears Properties from HUD
			List<string> lstFields = new List<string>( hudMapManager["ObjectInfo"].FieldNames );
			// The names are copied into a new list first, so RemoveField can run inside the loop
			// without altering the list being walked.
			for( int i = 0; i < lstFields.Count; i++ )
			{
				// Background and Title are kept; every other field belongs to the previously shown
				// entity and would otherwise pile up with the new ones.
				if( lstFields[i] != "Background" && lstFields[i] != "Title" )
					hudMapManager["ObjectInfo"].RemoveField( lstFields[i] );
			}

			// Check for currently selected effect
			if( lstSelected.Count > 0 )
			{
				// Selection order matters here: the entity added last to lstSelected decides which
				// fields appear.
				MapEntity selected = lstSelected[lstSelected.Count - 1];
				switch( selected.Type )
				{
					// Forward and Backward are created Silver, and the active one is then
					// recoloured White. Repeat stays Silver unless the animation repeats.
					case ObjectType.Animation:
						{
							hudMapManager["ObjectInfo"].CreateTextField("PlayMode", aryEffects[EFFECT_BASIC], aryFonts[FONTS_SMALL], "PlayMode", Color.White, Alignment.Min, Alignment.Min, false );
							hudMapManager["ObjectInfo"].CreateCustomField("Forward", aryEffects[EFFECT_BASIC], aryTextures[MENU_DARK_GRAY], imgBounds.Width, imgBounds.Height, Color.Silver, aryFonts[FONTS_SMALL], "Forward", Color.White, Alignment.Center, Alignment.Min, Alignment.Center, Alignment.Center, true );
							hudMapManager["ObjectInfo"].CreateCustomField("Backward", aryEffects[EFFECT_BASIC], aryTextures[MENU_DARK_GRAY], imgBounds.Width, imgBounds.Height, Color.Silver, aryFonts[FONTS_SMALL], "Backward", Color.White, Alignment.Max, Alignment.Min, Alignment.Center, Alignment.Center, true );

							// Only Forward is tested, so any other PlayMode value highlights
							// Backward.
							if( ((Animation)selected).PlayMode == PlayMode.Forward )
								hudMapManager["ObjectInfo"].ModifyField( "Forward", Color.White );
							else
								hudMapManager["ObjectInfo"].ModifyField( "Backward", Color.White );

							hudMapManager["ObjectInfo"].CreateCustomField("Repeat", aryEffects[EFFECT_BASIC], aryTextures[MENU_DARK_GRAY], imgBounds.Width, imgBounds.Height, Color.Silver, aryFonts[FONTS_SMALL], "Repeat", Color.White, Alignment.Min, Alignment.Center, Alignment.Center, Alignment.Center, true );

							if( ((Animation)selected).Repeat )
								hudMapManager["ObjectInfo"].ModifyField( "Repeat", Color.White );
						}
						break;
					// Elasticity and Friction each get a row laid out as left arrow, current
					// value, right arrow, at the Min and OneThird heights. The value text is the
					// number's ToString output at the moment of the rebuild.
					case ObjectType.Bound:
						{
							hudMapManager["ObjectInfo"].CreateTextField("Elasticity", aryEffects[EFFECT_BASIC], aryFonts[FONTS_SMALL], "Elasticity", Color.White, Alignment.OneThird, Alignment.Min, false );
							hudMapManager["ObjectInfo"].CreateImageField("LessenE", aryEffects[EFFECT_BASIC], aryTextures[MENU_ARROW_LEFT], imgBounds.Width, imgBounds.Height, Color.White, Alignment.Min, Alignment.Min, true );
							hudMapManager["ObjectInfo"].CreateTextField("CurrentEAmount", aryEffects[EFFECT_BASIC], aryFonts[FONTS_SMALL], ((Bound)selected).Elasticity.ToString(), Color.White, Alignment.Center, Alignment.Min, false );
							hudMapManager["ObjectInfo"].CreateImageField("IncreaseE", aryEffects[EFFECT_BASIC], aryTextures[MENU_ARROW_RIGHT], imgBounds.Width, imgBounds.Height, Color.White, Alignment.Max, Alignment.Min, true );
							
							hudMapManager["ObjectInfo"].CreateTextField("Friction", aryEffects[EFFECT_BASIC], aryFonts[FONTS_SMALL], "Friction", Color.White, Alignment.OneThird, Alignment.OneThird, false );
							hudMapManager["ObjectInfo"].CreateImageField("LessenF", aryEffects[EFFECT_BASIC], aryTextures[MENU_ARROW_LEFT], imgBounds.Width, imgBounds.Height, Color.White, Alignment.Min, Alignment.OneThird, true );
							hudMapManager["ObjectInfo"].CreateTextField("CurrentFAmount", aryEffects[EFFECT_BASIC], aryFonts[FONTS_SMALL], ((Bound)selected).Friction.ToString(), Color.White, Alignment.Center, Alignment.OneThird, false );
							hudMapManager["ObjectInfo"].CreateImageField("IncreaseF", aryEffects[EFFECT_BASIC], aryTextures[MENU_ARROW_RIGHT], imgBounds.Width, imgBounds.Height, Color.White, Alignment.Max, Alignment.OneThird, true );

							// Is Ladder starts DarkGray and turns White only when the bound is a
							// ladder, so colour alone shows the flag.
							hudMapManager["ObjectInfo"].CreateTextField("IsLadder", aryEffects[EFFECT_BASIC], aryFonts[FONTS_SMALL], "Is Ladder", Color.DarkGray, Alignment.Min, Alignment.Center, true );
							if( ((Bound)selected).IsLadder )
								hudMapManager["ObjectInfo"].ModifyField( "IsLadder", Color.White );
						}
						break;
					// Light, Location and Pinned add no fields, so their panel shows only
					// Background and Title.
					case ObjectType.Light:
						break;
					case ObjectType.Location:
						break;
					case ObjectType.Pinned:
						break;
					// A spawn gets three arrow rows: ID at the Min height, Count at Center and
					// Delay at TwoThirds. Each row uses the same left-arrow, value, right-arrow
					// layout as the bound rows.
					case ObjectType.Spawn:
						{
							hudMapManager["ObjectInfo"].CreateTextField("SpawnID", aryEffects[EFFECT_BASIC], aryFonts[FONTS_SMALL], "Spawn ID", Color.White, Alignment.OneThird, Alignment.Min, false );
							hudMapManager["ObjectInfo"].CreateImageField("LessenSpawn", aryEffects[EFFECT_BASIC], aryTextures[MENU_ARROW_LEFT], imgBounds.Width, imgBounds.Height, Color.White, Alignment.Min, Alignment.Min, true );
							hudMapManager["ObjectInfo"].CreateTextField("CurrentSpawn", aryEffects[EFFECT_BASIC], aryFonts[FONTS_SMALL], ((Spawn)selected).SpawnID.ToString(), Color.White, Alignment.Center, Alignment.Min, false );
							hudMapManager["ObjectInfo"].CreateImageField("IncreaseSpawn", aryEffects[EFFECT_BASIC], aryTextures[MENU_ARROW_RIGHT], imgBounds.Width, imgBounds.Height, Color.White, Alignment.Max, Alignment.Min, true );
							
							hudMapManager["ObjectInfo"].CreateTextField("SpawnCount", aryEffects[EFFECT_BASIC], aryFonts[FONTS_SMALL], "Count", Color.White, Alignment.OneThird, Alignment.Center, false );
							hudMapManager["ObjectInfo"].CreateImageField("LessenSpawnCount", aryEffects[EFFECT_BASIC], aryTextures[MENU_ARROW_LEFT], imgBounds.Width, imgBounds.Height, Color.White, Alignment.Min, Alignment.Center, true );
							hudMapManager["ObjectInfo"].CreateTextField("CurrentSpawnCount", aryEffects[EFFECT_BASIC], aryFonts[FONTS_SMALL], ((Spawn)selected).Count.ToString(), Color.White, Alignment.Center, Alignment.Center, false );
							hudMapManager["ObjectInfo"].CreateImageField("IncreaseSpawnCount", aryEffects[EFFECT_BASIC], aryTextures[MENU_ARROW_RIGHT], imgBounds.Width, imgBounds.Height, Color.White, Alignment.Max, Alignment.Center, true );

							hudMapManager["ObjectInfo"].CreateTextField("SpawnDelay", aryEffects[EFFECT_BASIC], aryFonts[FONTS_SMALL], "Delay", Color.White, Alignment.OneThird, Alignment.TwoThirds, false );
							hudMapManager["ObjectInfo"].CreateImageField("LessenSpawnDelay", aryEffects[EFFECT_BASIC], aryTextures[MENU_ARROW_LEFT], imgBounds.Width, imgBounds.Height, Color.White, Alignment.Min, Alignment.TwoThirds, true );
							hudMapManager["ObjectInfo"].CreateTextField("CurrentSpawnDelay", aryEffects[EFFECT_BASIC], aryFonts[FONTS_SMALL], ((Spawn)selected).Delay.ToString(), Color.White, Alignment.Center, Alignment.TwoThirds, false );
							hudMapManager["ObjectInfo"].CreateImageField("IncreaseSpawnDelay", aryEffects[EFFECT_BASIC], aryTextures[MENU_ARROW_RIGHT], imgBounds.Width, imgBounds.Height, Color.White, Alignment.Max, Alignment.TwoThirds, true );
						}
						break;
					// Only an InteractiveStructure adds fields. Any other structure leaves the
					// panel bare.
					case ObjectType.Structure:
						{
							if( selected is InteractiveStructure )
							{
								hudMapManager["ObjectInfo"].CreateTextField("ObjectTitle", aryEffects[EFFECT_BASIC], aryFonts[FONTS_SMALL], "Interactive Structure", Color.White, Alignment.Center, Alignment.Min, false );
								// This overload takes a colour and a number instead of the image
								// width and height that the other custom fields pass.
								hudMapManager["ObjectInfo"].CreateCustomField("BakeState", aryEffects[EFFECT_BASIC], aryTextures[MENU_LIGHT_GRAY], Color.White, 5, aryFonts[FONTS_SMALL], "Bake State", Color.White, Alignment.Center, Alignment.OneThird, Alignment.Center, Alignment.Center, true );
							}
						}
						break;
					// The trigger subtype decides the row at the Center height. The type title,
					// Target row and Occurrences row are then added for every trigger, at the Min,
					// OneThird and Max heights.
					case ObjectType.Trigger:
						{
							Trigger selTrigger = ((Trigger)selected);
							// If the trigger is none of the three tested subtypes, this stays null
							// and is passed unchanged as the TypeTitle text.
							string triggerString = null;
							if( selTrigger is CommandTrigger )
							{
								triggerString = "Command Trigger";
								hudMapManager["ObjectInfo"].CreateTextField("CommandTitle", aryEffects[EFFECT_BASIC], aryFonts[FONTS_SMALL], "Command ID", Color.White, Alignment.OneThird, Alignment.Center, false );
								hudMapManager["ObjectInfo"].CreateImageField("LessenCommand", aryEffects[EFFECT_BASIC], aryTextures[MENU_ARROW_LEFT], imgBounds.Width, imgBounds.Height, Color.White, Alignment.Min, Alignment.Center, true );
								hudMapManager["ObjectInfo"].CreateTextField("CurrentCommand", aryEffects[EFFECT_BASIC], aryFonts[FONTS_SMALL], ((CommandTrigger)selTrigger).CommandIndex.ToString(), Color.White, Alignment.Center, Alignment.Center, false );
								hudMapManager["ObjectInfo"].CreateImageField("IncreaseCommand", aryEffects[EFFECT_BASIC], aryTextures[MENU_ARROW_RIGHT], imgBounds.Width, imgBounds.Height, Color.White, Alignment.Max, Alignment.Center, true );
							}
							else if( selTrigger is ProximityTrigger )
							{
								triggerString = "Proximity Trigger";
								hudMapManager["ObjectInfo"].CreateTextField("LocationTitle", aryEffects[EFFECT_BASIC], aryFonts[FONTS_SMALL], "Location", Color.White, Alignment.Min, Alignment.Center, false );
								// A missing location shows a text label; a set one shows the
								// add-location icon instead.
								if( ((ProximityTrigger)selTrigger).Location == null )
									hudMapManager["ObjectInfo"].CreateTextField("NoLocation", aryEffects[EFFECT_BASIC], aryFonts[FONTS_SMALL], "NoneSelected", Color.White, Alignment.Center, Alignment.Center, false );
								else
									hudMapManager["ObjectInfo"].CreateImageField("LocationFound", aryEffects[EFFECT_BASIC], aryTextures[MENU_ADD_LOCATION], imgBounds.Width, imgBounds.Height, Color.White, Alignment.Center, Alignment.Center, true );
								
								// Commit Location sits at the right of the Location row for every
								// proximity trigger, whether a location is set or not.
								hudMapManager["ObjectInfo"].CreateCustomField("CommitLocation", aryEffects[EFFECT_BASIC], aryTextures[MENU_DARK_GRAY], Color.White, 2, aryFonts[FONTS_SMALL], "Commit Location", Color.White, Alignment.Max, Alignment.Center, Alignment.Center, Alignment.Center, true );
							}
							else if( selTrigger is TimedTrigger )
							{
								triggerString = "Timed Trigger";
								hudMapManager["ObjectInfo"].CreateTextField("DelayTitle", aryEffects[EFFECT_BASIC], aryFonts[FONTS_SMALL], "Delay", Color.White, Alignment.OneThird, Alignment.Center, false );
								hudMapManager["ObjectInfo"].CreateImageField("LessenDelay", aryEffects[EFFECT_BASIC], aryTextures[MENU_ARROW_LEFT], imgBounds.Width, imgBounds.Height, Color.White, Alignment.Min, Alignment.Center, true );
								hudMapManager["ObjectInfo"].CreateTextField("CurrentDelay", aryEffects[EFFECT_BASIC], aryFonts[FONTS_SMALL], ((TimedTrigger)selTrigger).Delay.ToString(), Color.White, Alignment.Center, Alignment.Center, false );
								hudMapManager["ObjectInfo"].CreateImageField("IncreaseDelay", aryEffects[EFFECT_BASIC], aryTextures[MENU_ARROW_RIGHT], imgBounds.Width, imgBounds.Height, Color.White, Alignment.Max, Alignment.Center, true );
							}
							hudMapManager["ObjectInfo"].CreateTextField("TypeTitle", aryEffects[EFFECT_BASIC], aryFonts[FONTS_SMALL], triggerString, Color.White, Alignment.Center, Alignment.Min, false );
							hudMapManager["ObjectInfo"].CreateTextField("TargetTitle", aryEffects[EFFECT_BASIC], aryFonts[FONTS_SMALL], "Target", Color.White, Alignment.Min, Alignment.OneThird, false );
							// Same pattern as the location row: text when there is no target, an
							// icon when there is one.
							if( selTrigger.TargetObject == null )
								hudMapManager["ObjectInfo"].CreateTextField("NoTarget", aryEffects[EFFECT_BASIC], aryFonts[FONTS_SMALL], "None Selected", Color.White, Alignment.Center, Alignment.OneThird, true );
							else
								hudMapManager["ObjectInfo"].CreateImageField("TargetFound", aryEffects[EFFECT_BASIC], aryTextures[MENU_ADD_LOCATION], imgBounds.Width, imgBounds.Height, Color.White, Alignment.Center, Alignment.OneThird, true );
							
							hudMapManager["ObjectInfo"].CreateCustomField("CommitTarget", aryEffects[EFFECT_BASIC], aryTextures[MENU_DARK_GRAY], Color.White, 2, aryFonts[FONTS_SMALL], "Commit Target", Color.White, Alignment.Max, Alignment.OneThird, Alignment.Center, Alignment.Center, true );
							
							hudMapManager["ObjectInfo"].CreateTextField("OccurrencesTitle", aryEffects[EFFECT_BASIC], aryFonts[FONTS_SMALL], "Occurrences", Color.White, Alignment.OneThird, Alignment.Max, false );
							hudMapManager["ObjectInfo"].CreateImageField("LessenOccurrences", aryEffects[EFFECT_BASIC], aryTextures[MENU_ARROW_LEFT], imgBounds.Width, imgBounds.Height, Color.White, Alignment.Min, Alignment.Max, true );
							hudMapManager["ObjectInfo"].CreateTextField("CurrentOccurrences", aryEffects[EFFECT_BASIC], aryFonts[FONTS_SMALL], selTrigger.Occurences.ToString(), Color.White, Alignment.Center, Alignment.Max, false );
							hudMapManager["ObjectInfo"].CreateImageField("IncreaseOccurrences", aryEffects[EFFECT_BASIC], aryTextures[MENU_ARROW_RIGHT], imgBounds.Width, imgBounds.Height, Color.White, Alignment.Max, Alignment.Max, true );
						}
						break;
				}
			}
		}

		/// <summary>
		/// Refreshes the "Sectors" panel for currentSector: White marks a visible sector, Gray a
		/// hidden one.
		/// </summary>
		private void UpdateSectorView( )
		{
			if( mainMap[currentSector].IsVisible )
				hudMapManager["Sectors"].ModifyField( "IsVisible", Color.White );
			else
				hudMapManager["Sectors"].ModifyField( "IsVisible", Color.Gray );

			// The figure is stride times vertex count divided by 1024000. For example, a stride of
			// 32 with 64000 vertices gives 2048000 / 1024000 = 2.0.
			float vertexBufferSize = (float)CustomVD.VertexDeclaration.VertexStride * mainMap[currentSector].Vertices.Count / 1024000f;
			// Rounds to two decimals by scaling, adding 0.5 and flooring. For example, 1.2345
			// becomes 123.95, floors to 123 and gives 1.23, while 1.237 gives 124, so 1.24.
			vertexBufferSize = (float)Math.Floor( (vertexBufferSize * 100) + 0.5f ) / 100;
			hudMapManager["Sectors"].ModifyField( "Vertices", vertexBufferSize.ToString());
		}

		// Sets up the Selection of Triggers for the Add Trigger Panel
		private void UpdateTriggerView( )
		{
			// This is the sector's own trigger list, and each trigger's position in it becomes its
			// field name below.
			List<Trigger> lstTriggers = mainMap[currentSector].Triggers;

			// Clears Properties from HUD
			List<string> lstFields = new List<string>( hudTrigger["TriggerSelect"].FieldNames );
			// Unlike the object panel, only Background survives here, because this panel has no
			// Title to keep.
			for( int i = 0; i < lstFields.Count; i++ )
			{
				if( lstFields[i] != "Background" )
					hudTrigger["TriggerSelect"].RemoveField( lstFields[i] );
			}

			// Line tracking is switched on before the loop, which calls NewLine between icons.
			hudTrigger["TriggerSelect"].EnableLineTrack = true;
			// Icons are square at a fifth of the panel height. For example, a 150 pixel tall panel
			// gives 30 by 30 icons.
			int snapSize = (int)(hudTrigger["TriggerSelect"].WndRect.Height * 0.2f);

			// The selected trigger, if any, is compared by reference against each trigger in the
			// loop.
			MapEntity selected = IsSelected(ObjectType.Trigger);

			for( int i = 0; i < lstTriggers.Count; i++ )
			{
				Texture2D tTexture = null;
				Color color = Color.Gray;

				// A new line starts before indices 8, 16 and so on, giving rows of eight. Skipping
				// index 0 keeps the first row from starting with an empty line.
				if( i != 0 && i % 8 == 0 )
					hudTrigger["TriggerSelect"].NewLine( );
				// Every trigger is Gray except the one that is currently selected.
				if( selected == lstTriggers[i] )
					color = Color.White;
				// Command, proximity and timed triggers each get their own icon. Any other subtype
				// leaves the texture null.
				if( lstTriggers[i] is CommandTrigger )
					tTexture = aryTextures[MENU_COMMAND];
				else if( lstTriggers[i] is ProximityTrigger )
					tTexture = aryTextures[MENU_PROXIMITY];
				else if( lstTriggers[i] is TimedTrigger )
					tTexture = aryTextures[MENU_CONTINUOUS];
				// The field name is the list index and the label is "T" plus that index, so the
				// third trigger is field "2" with label "T2". Because names follow positions, the
				// panel has to be rebuilt whenever the sector's trigger list changes.
				hudTrigger["TriggerSelect"].CreateCustomField( i.ToString( ), aryEffects[EFFECT_BASIC], tTexture, snapSize, snapSize, color, aryFonts[FONTS_SMALL], "T" + i.ToString( ), Color.White, Alignment.Min, Alignment.Min, Alignment.Center, Alignment.Center, true );
			}
		}

		#endregion
    }
}
