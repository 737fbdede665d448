using System;

namespace EVTAVAN.ARC.Engine
{
    /// <summary>
    /// Base class for a BRM built-in NIO port.
    /// </summary>
    public abstract class BuiltInIOBase : IODeviceBase
    {
        // reference to the IO device's related reader
        private RFIDReaderBase _Reader;

        /// <summary>
        /// The reader is kept so DeviceState can be read from it, so it should not be null.
        /// </summary>
        public BuiltInIOBase(RFIDReaderBase reader)
        {
            _Reader = reader;
        }

        /// <summary>
        /// This constructor leaves the reader unset, so reading DeviceState on such an instance
        /// throws a NullReferenceException.
        /// </summary>
        protected BuiltInIOBase()
        { 
        }

        /// <summary>
        /// Returns true since object is a built-in NIOPort.
        /// </summary>
        public sealed override bool IsBuiltInIO { get { return true; } }

        /// <summary>
        /// Returns/Sets the device state of the parent reader.
        /// </summary>
        public sealed override DeviceStateEnum DeviceState 
        {
            get { return _Reader.DeviceState; }
            // Writes are ignored, because the state always mirrors the parent reader.
            set { }
        }

        /// <summary>
        /// Generate an IO event for this port
        /// </summary>
        /// <param name="portName">The built-in port name</param>
        /// <param name="state">The element state of the built-in port</param>
        public void GenerateIOEvent(String portName, IOPortStateEnum state)
        {
            // Passes the port name and state straight to the base class event.
            FireIOStateChange(portName, state);
        }
    }
}
