// Stand-in for ControlzEx.Standard.RECT (ControlzEx is not served): a Win32 rectangle.
namespace ControlzEx.Standard
{
    public struct RECT
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;
    }
}
