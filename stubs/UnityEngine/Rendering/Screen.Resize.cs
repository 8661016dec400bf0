// Stand-in hook for the player's window being resized (not a Unity member): Screen and Display then report the new
// size, as the engine's do after a resize.
namespace UnityEngine
{
    public static partial class StandIn
    {
        public static void Resize(int width, int height)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }
}
