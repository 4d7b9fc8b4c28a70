/*
 * Reads a map file from the Maps storage container and makes it the current map. When the device
 * is connected and the file exists, its XML becomes MapData for the main map; the sector,
 * selection, HUD and views are then reset before a sound plays.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Content.Pipeline.Serialization.Intermediate;
using Microsoft.Xna.Framework.Content.Pipeline;
using Natur.MapManager;


namespace Natur
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public partial class Run : Microsoft.Xna.Framework.Game
    {
        private void LoadMap(string fileName)
        {
            // With no device, or a disconnected one, the method does nothing.
            if (storageDevice != null && storageDevice.IsConnected)
            {    //Open the Maps folder that our maps are in
                IAsyncResult asyncResult = storageDevice.BeginOpenContainer("Maps", null, null);
                // Blocks the calling thread until the container has opened, so EndOpenContainer
                // gets a completed result.
                asyncResult.AsyncWaitHandle.WaitOne();

                //Get the folder
                using StorageContainer container = storageDevice.EndOpenContainer(asyncResult);

                //Check if our file exists
                if (container.FileExists(fileName))
                {
                    using Stream stream = container.OpenFile(fileName, FileMode.Open);
                    using XmlReader reader = XmlReader.Create(stream);
                    MapData data = IntermediateSerializer.Deserialize<MapData>(reader, fileName);

                    mainMap.LoadMap(data, aryEffects[EFFECT_SECTOR_BASIC]);
                    // Starts at sector 0 with nothing selected, and writes that 0 into the HUD's
                    // Sectors field.
                    currentSector = 0; ClearSelected(); hudMapManager["Sectors"].ModifyField("Current", currentSector.ToString());

                    stream.Close();
                    container.Dispose();

                    UpdateAnimationView();
                    UpdateTriggerView();
                    UpdateMenuGraphics();

                    //Play our sound effect
                    arySounds[SND_DING].Play();
                    // Only a successful load sets the Normal state; a missing file leaves the
                    // state unchanged.
                    gameState = GameState.Normal;
                }
            }
        }
    }
}
