// Stand-in for ControlzEx.Standard.POINT (ControlzEx is not served): a Win32 point.
namespace ControlzEx.Standard
{
    public struct POINT
    {
        public int X;
        public int Y;
    }
}
