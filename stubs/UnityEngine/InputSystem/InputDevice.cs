// Stand-in for the Input System's devices: only their identity and which one is current (none
// after PlayerLoopHost.ResetWorld); no controls are read.
namespace UnityEngine.InputSystem
{
    public abstract class InputDevice
    {
        static InputDevice()
        {
            PlayerLoopHost.WorldReset += () =>
            {
                Gamepad.ClearCurrent();
                Keyboard.ClearCurrent();
                Mouse.ClearCurrent();
            };
        }

        public string name { get; set; }

        public abstract void MakeCurrent();
    }

    public class Gamepad : InputDevice
    {
        public static Gamepad current { get; private set; }

        internal static void ClearCurrent() => current = null;

        public override void MakeCurrent()
        {
            current = this;
        }
    }

    public class Keyboard : InputDevice
    {
        public static Keyboard current { get; private set; }

        internal static void ClearCurrent() => current = null;

        public override void MakeCurrent()
        {
            current = this;
        }
    }

    public class Mouse : InputDevice
    {
        public static Mouse current { get; private set; }

        internal static void ClearCurrent() => current = null;

        public override void MakeCurrent()
        {
            current = this;
        }
    }
}
