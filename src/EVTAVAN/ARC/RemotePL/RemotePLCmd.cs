/*
 * Defines serializable command objects sent to a remote production line side, each tagged with a
 * RemotePLCmdTypeEnum value read through CmdType. A receiver can switch on CmdType to learn which
 * concrete class it holds and which of its properties carry data. The execute command wraps either
 * a reader command or a module command. The constructor used decides both the tag and which
 * property is filled. The module check response carries the configuration found for a named line
 * and module, plus whether the module exists.
 */
using System;

using EVTAVAN.ARC.RemotePL;
using EVTAVAN.ARC.Engine;
using EVTAVAN.ARC.Engine.Configuration;

namespace EVTAVAN.ARC.RemotePL
{
    //==================================================================
    //====================Production Line Commands======================
    //==================================================================
    [Serializable]
    public abstract class RemotePLCmdBase
    {
        /// <summary>
        /// Set only by derived constructors, so an instance made with a parameterless constructor
        /// keeps the enum's default value.
        /// </summary>
        protected RemotePLCmdTypeEnum _CmdType;
        public RemotePLCmdTypeEnum CmdType { get { return _CmdType; } }
    }

    [Serializable]
    public class RemotePLCmdExecuteReaderCmd : RemotePLCmdBase
    {
        protected PLModuleCmdBase _ModuleCmd;
        protected ProductionLineCmdBase _ReaderCmd;        

        public RemotePLCmdExecuteReaderCmd() { }
        public ProductionLineCmdBase ModuleCmd { get { return _ModuleCmd; } }
        public ProductionLineCmdBase ReaderCmd { get { return _ReaderCmd; } }
        public RemotePLCmdExecuteReaderCmd(ProductionLineCmdBase cmd)
        {
            _CmdType = RemotePLCmdTypeEnum.ExecuteReaderCmd;
            _ReaderCmd = cmd;
        }
        /// <summary>
        /// A PLModuleCmdBase argument binds here rather than to the ProductionLineCmdBase overload,
        /// being the more specific match, so ReaderCmd stays null and ModuleCmd holds the command.
        /// </summary>
        public RemotePLCmdExecuteReaderCmd(PLModuleCmdBase cmd)
        {
            _CmdType = RemotePLCmdTypeEnum.ExecutePLModuleCmd;
            _ModuleCmd = cmd;
        }
    }

    [Serializable]
    public class RemotePLCmdCheckModuleResponse : RemotePLCmdBase
    {
        string _PLName;
        string _ModuleName;
        PropertyBag _PLCfg;
        PropertyBag _ModuleCfg;
        bool _ModuleExist;

        public string PLName { get { return _PLName; } }
        public string ModuleName { get { return _ModuleName; } }
        public PropertyBag PLCfg { get { return _PLCfg; } }
        public PropertyBag ModuleCfg { get { return _ModuleCfg; } }
        public bool ModuleExist {  get { return _ModuleExist; } }

        public RemotePLCmdCheckModuleResponse() { }
        public RemotePLCmdCheckModuleResponse(
            bool moduleExist,
            string plName, 
            PropertyBag plCfg,
            string moduleName,
            PropertyBag moduleCfg
                ) {
            _CmdType = RemotePLCmdTypeEnum.RegisterModuleResponse;
            _ModuleExist = moduleExist;
            _PLName = plName;
            _PLCfg = plCfg;
            _ModuleName = moduleName;
            _ModuleCfg = moduleCfg;
        }
    }
}
