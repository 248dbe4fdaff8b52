/*
 * Plain holder for whether the Alt, Control and Shift modifier keys are pressed.
 */
namespace RaldaNo
{
    public class KeyboardModifiersEnum
    {
        public bool AltPressed { get; set; }
        public bool ControlPressed { get; set; }
        public bool ShiftPressed { get; set; }
    }
}
