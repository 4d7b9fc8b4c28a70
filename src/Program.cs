/*
 * Creates the Run game, runs it, then disposes it through using.
 */
namespace Natur
{
    public static class Program
    {
        static void Main()
        {
            using( Run game = new Run() )
            {
                game.Run();
            }
        }
    }
}
