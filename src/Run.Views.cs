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

		private enum BaseType { Cone = 0, Cube, Cylinder, Plane, Sphere, Wall }
		private enum GameState { Normal = 0, Simulating }
		private enum MenuState { Normal = 0, Create_Structure, Load, Message, Save, TriggerCreate }
		private enum SnapSide { Top = 0, Bottom, Left, Right }

		#endregion

		#region Delegates

		public delegate void MessageConfirm();

		#endregion

		#region Private Methods

		private void UpdateObjectProperties( )
		{
			Rectangle wnd = GraphicsDevice.Viewport.TitleSafeArea; // Used to make properties fit into parent

			Rectangle imgBounds = new Rectangle( 0, 0, (int)(wnd.Width * 0.02f), (int)(wnd.Height * 0.03f) );

			// Clears Properties from HUD
			List<string> lstFields = new List<string>( hudMapManager["ObjectInfo"].FieldNames );
			for( int i = 0; i < lstFields.Count; i++ )
			{
				if( lstFields[i] != "Background" && lstFields[i] != "Title" )
					hudMapManager["ObjectInfo"].RemoveField( lstFields[i] );
			}

			// Check for currently selected effect
			if( lstSelected.Count > 0 )
			{
				MapEntity selected = lstSelected[lstSelected.Count - 1];
				switch( selected.Type )
				{
					case ObjectType.Animation:
						{
							hudMapManager["ObjectInfo"].CreateTextField("PlayMode", aryEffects[0], aryFonts[1], "PlayMode", Color.White, Alignment.Left, Alignment.Left, false );
							hudMapManager["ObjectInfo"].CreateCustomField("Forward", aryEffects[0], aryTextures[1], imgBounds.Width, imgBounds.Height, Color.Silver, aryFonts[1], "Forward", Color.White, Alignment.Center, Alignment.Left, Alignment.Center, Alignment.Center, true );
							hudMapManager["ObjectInfo"].CreateCustomField("Backward", aryEffects[0], aryTextures[1], imgBounds.Width, imgBounds.Height, Color.Silver, aryFonts[1], "Backward", Color.White, Alignment.Right, Alignment.Left, Alignment.Center, Alignment.Center, true );

							if( ((Animation)selected).PlayMode == PlayMode.Forward )
								hudMapManager["ObjectInfo"].ModifyField( "Forward", Color.White );
							else
								hudMapManager["ObjectInfo"].ModifyField( "Backward", Color.White );

							hudMapManager["ObjectInfo"].CreateCustomField("Repeat", aryEffects[0], aryTextures[1], imgBounds.Width, imgBounds.Height, Color.Silver, aryFonts[1], "Repeat", Color.White, Alignment.Left, Alignment.Center, Alignment.Center, Alignment.Center, true );

							if( ((Animation)selected).Repeat )
								hudMapManager["ObjectInfo"].ModifyField( "Repeat", Color.White );
						}
						break;
					case ObjectType.Bound:
						{
							hudMapManager["ObjectInfo"].CreateTextField("Elasticity", aryEffects[0], aryFonts[1], "Elasticity", Color.White, Alignment.CenterLeft, Alignment.Left, false );
							hudMapManager["ObjectInfo"].CreateImageField("LessenE", aryEffects[0], aryTextures[MENU_ARROW_LEFT], imgBounds.Width, imgBounds.Height, Color.White, Alignment.Left, Alignment.Left, true );
							hudMapManager["ObjectInfo"].CreateTextField("CurrentEAmount", aryEffects[0], aryFonts[1], ((Bound)selected).Elasticity.ToString(), Color.White, Alignment.TopRight, Alignment.Left, false );
							hudMapManager["ObjectInfo"].CreateImageField("IncreaseE", aryEffects[0], aryTextures[MENU_ARROW_RIGHT], imgBounds.Width, imgBounds.Height, Color.White, Alignment.Right, Alignment.Left, true );
							
							hudMapManager["ObjectInfo"].CreateTextField("Friction", aryEffects[0], aryFonts[1], "Friction", Color.White, Alignment.CenterLeft, Alignment.CenterLeft, false );
							hudMapManager["ObjectInfo"].CreateImageField("LessenF", aryEffects[0], aryTextures[MENU_ARROW_LEFT], imgBounds.Width, imgBounds.Height, Color.White, Alignment.Left, Alignment.CenterLeft, true );
							hudMapManager["ObjectInfo"].CreateTextField("CurrentFAmount", aryEffects[0], aryFonts[1], ((Bound)selected).Friction.ToString(), Color.White, Alignment.TopRight, Alignment.CenterLeft, false );
							hudMapManager["ObjectInfo"].CreateImageField("IncreaseF", aryEffects[0], aryTextures[MENU_ARROW_RIGHT], imgBounds.Width, imgBounds.Height, Color.White, Alignment.Right, Alignment.CenterLeft, true );

							hudMapManager["ObjectInfo"].CreateTextField("IsLadder", aryEffects[0], aryFonts[1], "Is Ladder", Color.DarkGray, Alignment.Left, Alignment.Center, true );
							if( ((Bound)selected).IsLadder )
								hudMapManager["ObjectInfo"].ModifyField( "IsLadder", Color.White );
						}
						break;
					case ObjectType.Light:
						break;
					case ObjectType.Location:
						break;
					case ObjectType.Pinned:
						break;
					case ObjectType.Spawn:
						{
							hudMapManager["ObjectInfo"].CreateTextField("SpawnID", aryEffects[0], aryFonts[1], "Spawn ID", Color.White, Alignment.CenterLeft, Alignment.Left, false );
							hudMapManager["ObjectInfo"].CreateImageField("LessenSpawn", aryEffects[0], aryTextures[MENU_ARROW_LEFT], imgBounds.Width, imgBounds.Height, Color.White, Alignment.Left, Alignment.Left, true );
							hudMapManager["ObjectInfo"].CreateTextField("CurrentSpawn", aryEffects[0], aryFonts[1], ((Spawn)selected).SpawnID.ToString(), Color.White, Alignment.TopRight, Alignment.Left, false );
							hudMapManager["ObjectInfo"].CreateImageField("IncreaseSpawn", aryEffects[0], aryTextures[MENU_ARROW_RIGHT], imgBounds.Width, imgBounds.Height, Color.White, Alignment.Right, Alignment.Left, true );
							
							hudMapManager["ObjectInfo"].CreateTextField("SpawnCount", aryEffects[0], aryFonts[1], "Count", Color.White, Alignment.CenterLeft, Alignment.Center, false );
							hudMapManager["ObjectInfo"].CreateImageField("LessenSpawnCount", aryEffects[0], aryTextures[MENU_ARROW_LEFT], imgBounds.Width, imgBounds.Height, Color.White, Alignment.Left, Alignment.Center, true );
							hudMapManager["ObjectInfo"].CreateTextField("CurrentSpawnCount", aryEffects[0], aryFonts[1], ((Spawn)selected).Count.ToString(), Color.White, Alignment.TopRight, Alignment.Center, false );
							hudMapManager["ObjectInfo"].CreateImageField("IncreaseSpawnCount", aryEffects[0], aryTextures[MENU_ARROW_RIGHT], imgBounds.Width, imgBounds.Height, Color.White, Alignment.Right, Alignment.Center, true );

							hudMapManager["ObjectInfo"].CreateTextField("SpawnDelay", aryEffects[0], aryFonts[1], "Delay", Color.White, Alignment.CenterLeft, Alignment.CenterRight, false );
							hudMapManager["ObjectInfo"].CreateImageField("LessenSpawnDelay", aryEffects[0], aryTextures[MENU_ARROW_LEFT], imgBounds.Width, imgBounds.Height, Color.White, Alignment.Left, Alignment.CenterRight, true );
							hudMapManager["ObjectInfo"].CreateTextField("CurrentSpawnDelay", aryEffects[0], aryFonts[1], ((Spawn)selected).Delay.ToString(), Color.White, Alignment.TopRight, Alignment.CenterRight, false );
							hudMapManager["ObjectInfo"].CreateImageField("IncreaseSpawnDelay", aryEffects[0], aryTextures[MENU_ARROW_RIGHT], imgBounds.Width, imgBounds.Height, Color.White, Alignment.Right, Alignment.CenterRight, true );
						}
						break;
					case ObjectType.Structure:
						{
							if( selected is InteractiveStructure )
							{
								hudMapManager["ObjectInfo"].CreateTextField("ObjectTitle", aryEffects[0], aryFonts[1], "Interactive Structure", Color.White, Alignment.Center, Alignment.Left, false );
								hudMapManager["ObjectInfo"].CreateCustomField("BakeState", aryEffects[0], aryTextures[2], Color.White, 5, aryFonts[1], "Bake State", Color.White, Alignment.Center, Alignment.CenterLeft, Alignment.Center, Alignment.Center, true );
							}
						}
						break;
					case ObjectType.Trigger:
						{
							Trigger selTrigger = ((Trigger)selected);
							string triggerString = null;
							if( selTrigger is CommandTrigger )
							{
								triggerString = "Command Trigger";
								hudMapManager["ObjectInfo"].CreateTextField("CommandTitle", aryEffects[0], aryFonts[1], "Command ID", Color.White, Alignment.CenterLeft, Alignment.TopRight, false );
								hudMapManager["ObjectInfo"].CreateImageField("LessenCommand", aryEffects[0], aryTextures[MENU_ARROW_LEFT], imgBounds.Width, imgBounds.Height, Color.White, Alignment.Left, Alignment.TopRight, true );
								hudMapManager["ObjectInfo"].CreateTextField("CurrentCommand", aryEffects[0], aryFonts[1], ((CommandTrigger)selTrigger).CommandIndex.ToString(), Color.White, Alignment.TopRight, Alignment.TopRight, false );
								hudMapManager["ObjectInfo"].CreateImageField("IncreaseCommand", aryEffects[0], aryTextures[MENU_ARROW_RIGHT], imgBounds.Width, imgBounds.Height, Color.White, Alignment.Right, Alignment.TopRight, true );
							}
							else if( selTrigger is ProximityTrigger )
							{
								triggerString = "Proximity Trigger";
								hudMapManager["ObjectInfo"].CreateTextField("LocationTitle", aryEffects[0], aryFonts[1], "Location", Color.White, Alignment.Left, Alignment.TopRight, false );
								if( ((ProximityTrigger)selTrigger).Location == null )
									hudMapManager["ObjectInfo"].CreateTextField("NoLocation", aryEffects[0], aryFonts[1], "NoneSelected", Color.White, Alignment.Center, Alignment.TopRight, false );
								else
									hudMapManager["ObjectInfo"].CreateImageField("LocationFound", aryEffects[0], aryTextures[MENU_ADD_LOCATION], imgBounds.Width, imgBounds.Height, Color.White, Alignment.Center, Alignment.TopRight, true );
								
								hudMapManager["ObjectInfo"].CreateCustomField("CommitLocation", aryEffects[0], aryTextures[1], Color.White, 2, aryFonts[1], "Commit Location", Color.White, Alignment.Right, Alignment.TopRight, Alignment.Center, Alignment.Center, true );
							}
							else if( selTrigger is TimedTrigger )
							{
								triggerString = "Timed Trigger";
								hudMapManager["ObjectInfo"].CreateTextField("DelayTitle", aryEffects[0], aryFonts[1], "Delay", Color.White, Alignment.CenterLeft, Alignment.TopRight, false );
								hudMapManager["ObjectInfo"].CreateImageField("LessenDelay", aryEffects[0], aryTextures[MENU_ARROW_LEFT], imgBounds.Width, imgBounds.Height, Color.White, Alignment.Left, Alignment.TopRight, true );
								hudMapManager["ObjectInfo"].CreateTextField("CurrentDelay", aryEffects[0], aryFonts[1], ((TimedTrigger)selTrigger).Delay.ToString(), Color.White, Alignment.TopRight, Alignment.TopRight, false );
								hudMapManager["ObjectInfo"].CreateImageField("IncreaseDelay", aryEffects[0], aryTextures[MENU_ARROW_RIGHT], imgBounds.Width, imgBounds.Height, Color.White, Alignment.Right, Alignment.TopRight, true );
							}
							hudMapManager["ObjectInfo"].CreateTextField("TypeTitle", aryEffects[0], aryFonts[1], triggerString, Color.White, Alignment.Center, Alignment.Top, false );
							hudMapManager["ObjectInfo"].CreateTextField("TargetTitle", aryEffects[0], aryFonts[1], "Target", Color.White, Alignment.Left, Alignment.CenterLeft, false );
							if( selTrigger.TargetObject == null )
								hudMapManager["ObjectInfo"].CreateTextField("NoTarget", aryEffects[0], aryFonts[1], "None Selected", Color.White, Alignment.Center, Alignment.CenterLeft, true );
							else
								hudMapManager["ObjectInfo"].CreateImageField("TargetFound", aryEffects[0], aryTextures[MENU_ADD_LOCATION], imgBounds.Width, imgBounds.Height, Color.White, Alignment.Center, Alignment.CenterLeft, true );
							
							hudMapManager["ObjectInfo"].CreateCustomField("CommitTarget", aryEffects[0], aryTextures[1], Color.White, 2, aryFonts[1], "Commit Target", Color.White, Alignment.Right, Alignment.CenterLeft, Alignment.Center, Alignment.Center, true );
							
							hudMapManager["ObjectInfo"].CreateTextField("OccurrencesTitle", aryEffects[0], aryFonts[1], "Occurrences", Color.White, Alignment.CenterLeft, Alignment.Bottom, false );
							hudMapManager["ObjectInfo"].CreateImageField("LessenOccurrences", aryEffects[0], aryTextures[MENU_ARROW_LEFT], imgBounds.Width, imgBounds.Height, Color.White, Alignment.Left, Alignment.Bottom, true );
							hudMapManager["ObjectInfo"].CreateTextField("CurrentOccurrences", aryEffects[0], aryFonts[1], selTrigger.Occurences.ToString(), Color.White, Alignment.TopRight, Alignment.Bottom, false );
							hudMapManager["ObjectInfo"].CreateImageField("IncreaseOccurrences", aryEffects[0], aryTextures[MENU_ARROW_RIGHT], imgBounds.Width, imgBounds.Height, Color.White, Alignment.Right, Alignment.Bottom, true );
						}
						break;
				}
			}
		}

		private void UpdateSectorView( )
		{
			if( mainMap[currentSector].IsVisible )
				hudMapManager["Sectors"].ModifyField( "IsVisible", Color.White );
			else
				hudMapManager["Sectors"].ModifyField( "IsVisible", Color.Gray );

			float stress = (float)CustomVD.VertexDeclaration.VertexStride * mainMap[currentSector].Vertices.Count / 1024000f;
			stress = (float)Math.Floor( (stress * 100) + 0.5f ) / 100;
			hudMapManager["Sectors"].ModifyField( "Vertices", stress.ToString());
		}

		// Sets up the Selection of Triggers for the Add Trigger Panel
		private void UpdateTriggerView( )
		{
			List<Trigger> lstTriggers = mainMap[currentSector].Triggers;

			// Clears Properties from HUD
			List<string> lstFields = new List<string>( hudTrigger["TriggerSelect"].FieldNames );
			for( int i = 0; i < lstFields.Count; i++ )
			{
				if( lstFields[i] != "Background" )
					hudTrigger["TriggerSelect"].RemoveField( lstFields[i] );
			}

			hudTrigger["TriggerSelect"].EnableLineTrack = true;
			int snapSize = (int)(hudTrigger["TriggerSelect"].WndRect.Height * 0.2f);

			MapEntity selected = IsSelected(ObjectType.Trigger);

			for( int i = 0; i < lstTriggers.Count; i++ )
			{
				Texture2D tTexture = null;
				Color color = Color.Gray;

				if( i != 0 && i % 8 == 0 )
					hudTrigger["TriggerSelect"].NewLine( );
				if( selected == lstTriggers[i] )
					color = Color.White;
				if( lstTriggers[i] is CommandTrigger )
					tTexture = aryTextures[MENU_COMMAND];
				else if( lstTriggers[i] is ProximityTrigger )
					tTexture = aryTextures[MENU_PROXIMITY];
				else if( lstTriggers[i] is TimedTrigger )
					tTexture = aryTextures[MENU_CONTINUOUS];
				hudTrigger["TriggerSelect"].CreateCustomField( i.ToString( ), aryEffects[0], tTexture, snapSize, snapSize, color, aryFonts[1], "T" + i.ToString( ), Color.White, Alignment.TopLeft, Alignment.TopLeft, Alignment.Center, Alignment.Center, true );
			}
		}

		#endregion
    }
}
