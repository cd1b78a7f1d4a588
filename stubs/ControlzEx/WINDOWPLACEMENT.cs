// Stand-in for ControlzEx.Standard.WINDOWPLACEMENT (ControlzEx is not served): a window's saved size, position and state.
namespace ControlzEx.Standard
{
    public class WINDOWPLACEMENT
    {
        public int length;
        public int flags;
        public SW showCmd;
        public POINT minPosition;
        public POINT maxPosition;
        public RECT normalPosition;
    }
}
