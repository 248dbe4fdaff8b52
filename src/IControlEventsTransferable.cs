/*
 * Contract for passing mouse and key events on to an object, with each event given as EventArgs.
 */
namespace RaldaNo
{
    using System;

    public interface IControlEventsTransferable
    {
        void DoMouseDown(EventArgs e);

        void DoMouseUp(EventArgs e);

        void DoMouseMove(EventArgs e);

        void DoMouseWheel(EventArgs e);

        void DoKeyDown(EventArgs e);

        void DoKeyUp(EventArgs e);
    }
}
