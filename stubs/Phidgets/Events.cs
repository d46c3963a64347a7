// Stand-in for the event types of the Phidget21 .NET library; see InterfaceKit.cs.
using System;

namespace Phidgets.Events
{
    public delegate void AttachEventHandler(object sender, AttachEventArgs e);
    public delegate void DetachEventHandler(object sender, DetachEventArgs e);
    public delegate void ErrorEventHandler(object sender, ErrorEventArgs e);
    public delegate void InputChangeEventHandler(object sender, InputChangeEventArgs e);

    public class AttachEventArgs : EventArgs { }

    public class DetachEventArgs : EventArgs { }

    public class ErrorEventArgs : EventArgs
    {
        public string Description { get; set; }
    }

    /// <summary>
    /// Carries no input index or value here, unlike Phidget21, which reports both.
    /// </summary>
    public class InputChangeEventArgs : EventArgs { }
}
