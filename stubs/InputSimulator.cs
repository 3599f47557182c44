// Stand-in for the InputSimulator package (a Windows keyboard device, not served here): presses no key.
namespace WindowsInput
{
    public class InputSimulator
    {
        public Keyboard Keyboard { get; } = new();
    }

    public class Keyboard
    {
        public void KeyDown(Native.VirtualKeyCode key) { }
        public void KeyUp(Native.VirtualKeyCode key) { }
    }
}

namespace WindowsInput.Native
{
    public enum VirtualKeyCode
    {
        F11
    }
}
