/*
 * Plain classes with public fields that describe an exported map: a MapData holds an array of
 * SectorData, and each sector carries vertex and index arrays plus arrays of animation, trigger,
 * light, location, relay, spawn, bound, structure and pinned records. Animations nest further,
 * into frames whose state records each hold position, forward and up vectors. Every class has a
 * parameterless constructor and at least one constructor that assigns fields directly, with no
 * validation and no copying of arrays. Fields marked Optional for the XNA content serializer may
 * be missing from serialized data, and then keep their defaults.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Natur.MapManager
{
	#region Data Structures
	public class MapData
	{
		public SectorData[] arySectorData;

		public MapData() { }
		/// <summary>
		/// Keeps the caller's array itself rather than a copy, so later edits to that array also
		/// change this map.
		/// </summary>
		public MapData(SectorData[] newSectors)
		{
			this.arySectorData = newSectors;
		}
	}

	public class SectorData
	{
		public CustomVD[] Vertices;
		/// <summary>
		/// As short values, indices can be at most 32767.
		/// </summary>
		public short[] Indices;

		/// <summary>
		/// With Optional set, data that lacks this element still deserializes, and DVertices and
		/// DIndices stay null; code that reads them has to allow for that.
		/// </summary>
		[Microsoft.Xna.Framework.Content.ContentSerializer(Optional = true)]
		public CustomVD[] DVertices;
		[Microsoft.Xna.Framework.Content.ContentSerializer(Optional = true)]
		public short[] DIndices;

		public int TextureIndex;

		public AnimationData[] Animations;
		public TriggerData[] Triggers;
		public LightData[] Lights;
		public LocationData[] Locations;
		/// <summary>
		/// Optional like the D arrays above, so Relays is null when serialized data has no relays.
		/// </summary>
		[Microsoft.Xna.Framework.Content.ContentSerializer(Optional = true)]
		public RelayData[] Relays;
		public SpawnData[] Spawns;
		public BoundData[] Bounds;
		public StructureData[] Structures;
		public PinnedData[] PinnedStructures;

		public SectorData() { }
		/// <summary>
		/// Parameters follow the field order, and every array argument is stored by reference, so a
		/// null argument leaves that field null.
		/// </summary>
		public SectorData(CustomVD[] newVerts, short[] newInds, CustomVD[] newDVerts, short[] newDInds, int newTextureIndex,
						AnimationData[] newAnimations, TriggerData[] newTriggers, LightData[] newLights, LocationData[] newLocations,
						RelayData[] newRelays, SpawnData[] newSpawns, BoundData[] newBounds, StructureData[] newStructures, PinnedData[] newPinned)
		{
			this.Vertices = newVerts;
			this.Indices = newInds;
			this.DVertices = newDVerts;
			this.DIndices = newDInds;

			this.TextureIndex = newTextureIndex;

			this.Animations = newAnimations;
			this.Triggers = newTriggers;
			this.Lights = newLights;
			this.Locations = newLocations;
			this.Relays = newRelays;
			this.Spawns = newSpawns;
			this.Bounds = newBounds;
			this.Structures = newStructures;
			this.PinnedStructures = newPinned;
		}
	}

	public class AnimationData
	{
		public int ID;
		public int PlayMode;
		public float Duration;
		public float Speed;
		public bool Repeat;
		/// <summary>
		/// Array references are stored as given, like every other array field in these classes.
		/// </summary>
		public int[] SelectedObjects;
		public FrameData[] aryFrames;

		public AnimationData() { }
		public AnimationData(int newID, int newPlayMode, float newDuration, float newSpeed, bool isRepeat, int[] newSelected, FrameData[] newFrames)
		{
			this.ID = newID;
			this.PlayMode = newPlayMode;
			this.Duration = newDuration;
			this.Speed = newSpeed;
			this.Repeat = isRepeat;
			this.SelectedObjects = newSelected;
			this.aryFrames = newFrames;
		}
	}

	public class FrameData
	{
		public int ID;
		public float TimePosition;
		/// <summary>
		/// FrameData nests inside AnimationData, and its states sit at TimePosition.
		/// </summary>
		public StateData[] aryStates;

		public FrameData() { }
		public FrameData(int newID, float newTimePosition, StateData[] newStates)
		{
			this.ID = newID;
			this.TimePosition = newTimePosition;
			this.aryStates = newStates;
		}
	}

	public class StateData
	{
		public Vector3 Position;
		public Vector3 Forward;
		public Vector3 Up;

		public StateData() { }
		public StateData(Vector3 newPosition, Vector3 newForward, Vector3 newUp)
		{
			this.Position = newPosition;
			this.Forward = newForward;
			this.Up = newUp;
		}
	}

	public class TriggerData
	{
		public int ID;
		public int TargetObject;
		public int Occurrences;
		public int CommandIndex;
		public int LocationIndex;
		public float Delay;
		
		public TriggerData() { }
		public TriggerData(int newID, int newTargetObject, int newOccurrences, int newCommandIndex, int newLocationIndex, float newDelay)
		{
			this.ID = newID;
			this.TargetObject = newTargetObject;
			this.Occurrences = newOccurrences;
			this.CommandIndex = newCommandIndex;
			this.LocationIndex = newLocationIndex; 
			this.Delay = newDelay;
		}
	}

	public class LightData
	{
		public int ID;
		public Vector3 Position;
		public Vector3 Forward;
		public Vector3 Up;
		public Color Color;
		public float Intensity;
		public float Range;

		public LightData() { }
		public LightData(int newID, Vector3 newPosition, Vector3 newForward, Vector3 newUp, Color newColor, float newIntensity, float newRange)
		{
			this.ID = newID;
			this.Position = newPosition;
			this.Forward = newForward;
			this.Up = newUp;
			this.Color = newColor;
			this.Intensity = newIntensity;
			this.Range = newRange;
		}
	}

	public class LocationData
	{
		public int ID;
		public Vector3 Position;
		public Vector3 Forward;
		public Vector3 Up;
		/// <summary>
		/// Only the constructor that takes three dimensions sets DimensionH and DimensionD; the
		/// radius constructor puts its single value in DimensionRoW.
		/// </summary>
		public float DimensionRoW;
		public float DimensionH;
		public float DimensionD;

		public LocationData() { }
		/// <summary>
		/// Fills Forward and Up with the XNA unit vectors Vector3.Forward and Vector3.Up and stores
		/// newRadius in DimensionRoW. DimensionH and DimensionD stay 0, so code reading them cannot
		/// tell a radius-only location from one with zero height and depth.
		/// </summary>
		public LocationData(int newID, Vector3 newPosition, float newRadius)
		{
			this.ID = newID;
			this.Position = newPosition;
			this.Forward = Vector3.Forward;
			this.Up = Vector3.Up;
			this.DimensionRoW = newRadius;
		}
		/// <summary>
		/// Sets every field; the three dimension arguments map in order to DimensionRoW, DimensionH
		/// and DimensionD.
		/// </summary>
		public LocationData(int newID, Vector3 newPosition, Vector3 newForward, Vector3 newUp, float newW, float newH, float newD)
		{
			this.ID = newID;
			this.Position = newPosition;
			this.Forward = newForward;
			this.Up = newUp;
			this.DimensionRoW = newW;
			this.DimensionH = newH;
			this.DimensionD = newD;
		}
	}

	public class RelayData
	{
		public int ID;
		public Vector3 Position;
		public int[] aryLinked;

		public RelayData() { }
		public RelayData(int newID, Vector3 newPos, int[] newLinked)
		{
			this.ID = newID;
			this.Position = newPos;
			this.aryLinked = newLinked;
		}
	}

	public class SpawnData
	{
		public int ID;
		public int SpawnID;
		public Vector3 Position;
		public int Count;
		public float Delay;

		public SpawnData() { }
		public SpawnData(int newID, int newSpawnID, Vector3 newPos, int newCount, float newDelay)
		{
			this.ID = newID;
			this.SpawnID = newSpawnID;
			this.Position = newPos;
			this.Count = newCount;
			this.Delay = newDelay;
		}
	}

	public class StructureData
	{
		public int ID;
		public Vector3 Position;
		public Vector3 Forward;
		public Vector3 Up;
		public int StartVertex;
		public int VertexCount;
		public int StartIndex;
		public int IndexCount;
		public float WRadius;
		public float HRadius;
		public float DRadius;
		public Vector2 TexStart;
		public Vector2 TexDimension;
		public BoundType BoundType;
		public bool IsInteractive;

		public StructureData() { }
		/// <summary>
		/// The parameter order differs from the field order: the three radii come before the vertex
		/// and index ranges, then the texture start and size, the bound type and the interactive
		/// flag. Arguments passed by field order would compile but land in the wrong fields when
		/// the types match.
		/// </summary>
		public StructureData(int newID, Vector3 newPosition, Vector3 newForward, Vector3 newUp, float newWRadius, float newHRadius, float newDRadius,
							int newStartVertex, int newVertexCount, int newStartIndex, int newIndexCount,
							Vector2 newTexStart, Vector2 newTexDimension,
							BoundType newBoundType, bool isInteractive)
		{
			this.ID = newID;
			this.Position = newPosition;
			this.Forward = newForward;
			this.Up = newUp;
			this.StartVertex = newStartVertex;
			this.VertexCount = newVertexCount;
			this.StartIndex = newStartIndex;
			this.IndexCount = newIndexCount;
			this.WRadius = newWRadius;
			this.HRadius = newHRadius;
			this.DRadius = newDRadius;
			this.TexStart = newTexStart;
			this.TexDimension = newTexDimension;
			this.BoundType = newBoundType; 
			this.IsInteractive = isInteractive;
		}
	}

	public class BoundData
	{
		public int ID;
		public Vector3 Position;
		public Vector3 Forward;
		public Vector3 Up;
		public float[] aryDimensions;
		/// <summary>
		/// IsLadder is optional for the serializer, so it reads as false when it is absent.
		/// </summary>
		[Microsoft.Xna.Framework.Content.ContentSerializer(Optional = true)]
		public bool IsLadder;

		public BoundData() { }
		/// <summary>
		/// Builds a one-element dimension array. For example, newRadius 2.5 gives aryDimensions of
		/// length 1 holding 2.5, with the default Forward and Up axes.
		/// </summary>
		public BoundData(int newID, Vector3 newPosition, bool isLadder, float newRadius)
		{
			this.ID = newID;
			this.Position = newPosition;
			this.Forward = Vector3.Forward;
			this.Up = Vector3.Up;
			this.IsLadder = isLadder;

			this.aryDimensions = new float[1] { newRadius };
		}
		/// <summary>
		/// With params, the dimension count is whatever the caller passes. Passing 1, 2, 3 gives a
		/// length-3 array, and passing none gives an empty array, not null. An explicit null
		/// argument is stored as null.
		/// </summary>
		public BoundData(int newID, Vector3 newPosition, Vector3 newForward, Vector3 newUp, bool isLadder, params float[] newDimensions)
		{
			this.ID = newID;
			this.Position = newPosition;
			this.Forward = newForward;
			this.Up = newUp;
			this.IsLadder = isLadder;

			// The array is not copied, so a caller that passed an existing array still shares it
			// with this bound.
			this.aryDimensions = newDimensions;
		}
	}

	public class PinnedData
	{
		public int ID;
		public Vector3 Position;
		public Vector3 Forward;
		public Vector3 Up;
		public int[] PinnedObjects;

		public PinnedData() { }
		public PinnedData(int newID, Vector3 newPos, Vector3 newForward, Vector3 newUp, int[] newPinnedObjects)
		{
			this.ID = newID;
			this.Position = newPos;
			this.Forward = newForward;
			this.Up = newUp;
			// PinnedObjects is stored as given; its values are not checked against any other array
			// here.
			this.PinnedObjects = newPinnedObjects;
		}
	}
	#endregion
}
