// Stand-in for TouchTracking and TouchTracking.Forms (not served by any registry here): an effect
// that reports touches on the element it is attached to, in device-independent units measured
// from that element's top left corner. The platform (the phone stand-in in stubs/Device) raises
// the touches through OnTouchAction.
using System;
using Xamarin.Forms;

namespace TouchTracking
{
    public enum TouchActionType
    {
        Pressed,
        Moved,
        Released,
        Exited
    }

    public struct TouchTrackingPoint
    {
        public TouchTrackingPoint(float x, float y)
        {
            X = x;
            Y = y;
        }

        public float X { get; }

        public float Y { get; }
    }

    public class TouchActionEventArgs : EventArgs
    {
        public TouchActionEventArgs(TouchActionType type, TouchTrackingPoint location)
        {
            Type = type;
            Location = location;
        }

        public TouchActionType Type { get; }

        public TouchTrackingPoint Location { get; }
    }

    public delegate void TouchActionEventHandler(object sender, TouchActionEventArgs args);
}

namespace TouchTracking.Forms
{
    public class TouchEffect : RoutingEffect
    {
        public TouchEffect() : base("TouchTracking.TouchEffect")
        {
        }

        public event TouchActionEventHandler TouchAction;

        /// <summary>Whether the element keeps receiving a touch that has left it.</summary>
        public bool Capture { set; get; }

        public void OnTouchAction(Element element, TouchActionEventArgs args)
        {
            TouchAction?.Invoke(element, args);
        }
    }
}
