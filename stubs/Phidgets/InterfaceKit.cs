// Stand-in for the Phidget21 .NET library and its InterfaceKit board, which no registry serves.
// No board is attached here: open() reports one attached, and setting an input raises InputChange,
// which is how the button is pressed on this stand-in.
using System;
using Phidgets.Events;

namespace Phidgets
{
    public class InterfaceKit
    {
        public event AttachEventHandler Attach;
        public event DetachEventHandler Detach;
        public event ErrorEventHandler Error;
        public event InputChangeEventHandler InputChange;

        public readonly DigitalStates inputs;
        public readonly DigitalStates outputs = new DigitalStates(null);

        public InterfaceKit()
        {
            inputs = new DigitalStates(() => InputChange?.Invoke(this, new InputChangeEventArgs()));
        }

        public void open()
        {
            Attach?.Invoke(this, new AttachEventArgs());
        }
    }

    /// <summary>
    /// The on/off states of a board's inputs or outputs, by number; changed calls back on each change.
    /// </summary>
    public class DigitalStates
    {
        private readonly bool[] states = new bool[8];
        private readonly Action changed;

        public DigitalStates(Action changed)
        {
            this.changed = changed;
        }

        public bool this[int index]
        {
            get { return states[index]; }
            set
            {
                if (states[index] == value) return;
                states[index] = value;
                changed?.Invoke();
            }
        }
    }
}
