/*
 * Commands aimed at one port of an IO device record their creation time and the user name of the
 * running process, and carry the port's full name. GetMonitoringMessage splits that full name into
 * device name and port name through the ConfigurablePlugin helpers. Subclasses set the command
 * type in their own constructors; the parameterless constructor leaves the port name and command
 * type unset.
 */
using System;
using System.Xml.Serialization;

using EVTAVAN.ARC.Engine;


namespace EVTAVAN.ARC.Engine
{
    [Serializable]
    public abstract class IODeviceCmdBase : Admin.IGetMonitoringMessage
    {
        protected string _Username;
        protected string _PortFullName;
        protected IODeviceCmdTypeEnum _CommandType;
        protected DateTime _TimeStamp;

        public string Username
        {
            get { return _Username; }
            // Username is filled from the process identity at creation but can be overwritten
            // afterwards.
            set { _Username = value; }
        }
        public string PortFullName
        {
            get { return _PortFullName; }
        }
        public IODeviceCmdTypeEnum CommandType
        {
            get { return _CommandType; }
        }
        public DateTime TimeStamp
        {
            get { return _TimeStamp; }
        }

        public IODeviceCmdBase()
        {
            _TimeStamp = DateTime.Now;
            _Username = Environment.UserName;
        }
        public IODeviceCmdBase(string portFullName)
        {
            _TimeStamp = DateTime.Now;
            _PortFullName = portFullName;
            _Username = Environment.UserName;
        }

        public virtual string  GetMonitoringMessage()
        {
            return "Destination device name:" + Configuration.ConfigurablePlugin.GetIODeviceName(_PortFullName)
                + " Destination port name: " + Configuration.ConfigurablePlugin.GetIOPortName(_PortFullName);
        }
    }
}
