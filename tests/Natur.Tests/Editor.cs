// The editor as a test drives it: a real Run with its window and GraphicsDevice (under Xvfb), on the one thread that
// owns them, with clicks and key releases fed through Run's own ProcessInput.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using GameComponents;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Natur;
using Natur.MapManager;
using Xunit;

[assembly: CollectionBehavior( DisableTestParallelization = true )]

namespace Natur.Tests
{
    /// <summary>
    /// Every test gets a fresh Run in a fresh temporary home. Tests run one at a time because all
    /// of them share one game thread.
    /// </summary>
    public sealed class Editor
    {
        #region Constructors

        private Editor()
        {
            // HOME is set before Run is built. That way the saved games SavedFile looks for fall
            // under this editor's own new, empty directory.
            Home = Directory.CreateTempSubdirectory( "natur" ).FullName;
            Environment.SetEnvironmentVariable( "HOME", Home );
            Game = new Run();
            // One frame runs Initialize and LoadContent, so the private fields the tests read are
            // filled before the body starts.
            Game.RunOneFrame();
            games.Add( Game );
        }

        #endregion Constructors

        #region Public Methods

        /// <summary>
        /// Runs the test body on the game thread with a new editor, as the README's run command opens it.
        /// </summary>
        public static void Run( Action<Editor> body )
        {
            ExceptionDispatchInfo error = null;
            using( ManualResetEventSlim done = new ManualResetEventSlim() )
            {
                // The body runs on the shared game thread, never on the test thread, since the
                // window and device belong to that thread.
                work.Add( () =>
                {
                    try
                    {
                        body( new Editor() );
                    }
                    catch( Exception e )
                    {
                        // Call goes through MethodInfo.Invoke, which wraps whatever the method
                        // throws. Unwrapping one level shows the real failure, and Capture keeps
                        // its stack for the rethrow below.
                        error = ExceptionDispatchInfo.Capture( e is TargetInvocationException ? e.InnerException : e );
                    }
                    done.Set();
                } );
                // There is no timeout, so a body that never returns blocks the whole run.
                done.Wait();
            }
            error?.Throw();
        }

        public T Get<T>( string field )
        {
            return (T)Field( field ).GetValue( Game );
        }

        public void Set( string field, object value )
        {
            Field( field ).SetValue( Game, value );
        }

        public object Call( string method, params object[] args )
        {
            // The overload is picked by the arguments' runtime types. No argument may be null, and
            // a boxed int matches only an int parameter.
            return typeof( Run ).GetMethod( method, FLAGS, null, Array.ConvertAll( args, arg => arg.GetType() ), null ).Invoke( Game, args );
        }

        public HUD Hud( string field )
        {
            return Get<HUD>( field );
        }

        /// <summary>
        /// A left click at the centre of a HUD field; right for a right click.
        /// </summary>
        public void Click( string hud, string window, string field, bool right = false )
        {
            Point centre = Hud( hud )[window][field].DrawRect.Center;
            Click( centre.X, centre.Y, right );
        }

        public void Click( int x, int y, bool right = false )
        {
            // baseMouse is the last frame's state. Holding the button down there while the real
            // mouse is up lets ProcessInput see a release at (x, y), which counts as a click.
            Mouse.SetPosition( x, y );
            ButtonState left = right ? ButtonState.Released : ButtonState.Pressed;
            ButtonState other = right ? ButtonState.Pressed : ButtonState.Released;
            // MouseState takes the left button fourth and the right button sixth.
            Set( "baseMouse", new MouseState( x, y, 0, left, ButtonState.Released, other, ButtonState.Released, ButtonState.Released ) );
            Call( "ProcessInput", 0 );
        }

        /// <summary>
        /// Keys that were down in the last frame and are up now.
        /// </summary>
        public void Release( params Keys[] keys )
        {
            Set( "baseKey", new KeyboardState( keys ) );
            Call( "ProcessInput", 0 );
        }

        /// <summary>
        /// One pass of Run.Update.
        /// </summary>
        public void Frame( float seconds = 1f / 60f )
        {
            // Total time stays zero; only the elapsed time drives the update.
            Call( "Update", new GameTime( TimeSpan.Zero, TimeSpan.FromSeconds( seconds ) ) );
        }

        public string SavedFile( string container, string file )
        {
            return Path.Combine( Home, "Documents", "SavedGames", "Natur", container, file );
        }

        #endregion Public Methods

        #region Public Properties

        public Run Game { get; private set; }
        public string Home { get; private set; }

        public Map Map
        {
            get { return Get<Map>( "mainMap" ); }
        }

        public List<MapEntity> Selected
        {
            get { return Get<List<MapEntity>>( "lstSelected" ); }
        }

        public Map.Sector Sector
        {
            get { return Map[Get<int>( "currentSector" )]; }
        }

        #endregion Public Properties

        #region Private Methods

        private static FieldInfo Field( string field )
        {
            return typeof( Run ).GetField( field, FLAGS );
        }

        #endregion Private Methods

        #region Private Fields

        private const BindingFlags FLAGS = BindingFlags.NonPublic | BindingFlags.Instance;
        private static readonly BlockingCollection<Action> work = StartThread();

        // Every editor stays referenced: a Game finalized off the game thread would free its window and device there.
        private static readonly List<Run> games = new List<Run>();

        private static BlockingCollection<Action> StartThread()
        {
            BlockingCollection<Action> queue = new BlockingCollection<Action>();
            // A background thread, so the test host can exit while it waits on an empty queue.
            new Thread( () => { foreach( Action action in queue.GetConsumingEnumerable() ) action(); } ) { IsBackground = true }.Start();
            return queue;
        }

        #endregion Private Fields
    }
}
