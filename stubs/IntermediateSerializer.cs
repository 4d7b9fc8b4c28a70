// Stand-in for the XNA content pipeline's IntermediateSerializer, which MonoGame does not have: it writes and reads
// the object as XML through System.Xml's XmlSerializer.
using System.Xml;
using System.Xml.Serialization;

namespace Microsoft.Xna.Framework.Content.Pipeline.Serialization.Intermediate
{
    /// <summary>
    /// Ignores referenceRelocationPath, which XNA uses to relativize references.
    /// </summary>
    public static class IntermediateSerializer
    {
        public static void Serialize<T>( XmlWriter output, T value, string referenceRelocationPath )
        {
            new XmlSerializer( typeof( T ) ).Serialize( output, value );
        }

        public static T Deserialize<T>( XmlReader input, string referenceRelocationPath )
        {
            return (T)new XmlSerializer( typeof( T ) ).Deserialize( input );
        }
    }
}
