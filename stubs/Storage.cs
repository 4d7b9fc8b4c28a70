// Stand-in for XNA's Microsoft.Xna.Framework.Storage, which MonoGame lacks: the members that Natur calls, doing real
// file work with one folder per container under SavedGames/Natur/ in the user's documents folder (~/Documents on Linux).
// The selector and the open calls complete at once.
using System;
using System.IO;
using System.Threading.Tasks;

namespace Microsoft.Xna.Framework.Storage
{
    public sealed class StorageDevice
    {
        public bool IsConnected
        {
            // Always true in this stub, whereas XNA reports whether the chosen device is still
            // attached.
            get { return true; }
        }

        public static IAsyncResult BeginShowSelector( AsyncCallback callback, object state )
        {
            IAsyncResult result = Task.FromResult( new StorageDevice() );
            if( callback != null )
            {
                // The callback runs synchronously, before the result is returned.
                callback( result );
            }
            return result;
        }

        public static StorageDevice EndShowSelector( IAsyncResult result )
        {
            return ( (Task<StorageDevice>)result ).Result;
        }

        public IAsyncResult BeginOpenContainer( string displayName, AsyncCallback callback, object state )
        {
            IAsyncResult result = Task.FromResult( new StorageContainer( displayName ) );
            if( callback != null )
            {
                callback( result );
            }
            return result;
        }

        public StorageContainer EndOpenContainer( IAsyncResult result )
        {
            return ( (Task<StorageContainer>)result ).Result;
        }
    }

    public sealed class StorageContainer : IDisposable
    {
        private readonly string folder;

        public StorageContainer( string displayName )
        {
            folder = Path.Combine( Environment.GetFolderPath( Environment.SpecialFolder.MyDocuments, Environment.SpecialFolderOption.Create ), "SavedGames", "Natur", displayName );
            Directory.CreateDirectory( folder );
        }

        public bool FileExists( string file )
        {
            return file != null && File.Exists( Path.Combine( folder, file ) );
        }

        public Stream CreateFile( string file )
        {
            return File.Create( Path.Combine( folder, file ) );
        }

        public Stream OpenFile( string file, FileMode mode )
        {
            return File.Open( Path.Combine( folder, file ), mode );
        }

        public string[] GetFileNames()
        {
            return Array.ConvertAll( Directory.GetFiles( folder ), Path.GetFileName );
        }

        /// <summary>
        /// Does nothing here, while in XNA disposing the container closes it and commits its
        /// writes.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
