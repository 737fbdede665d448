using EVTAVAN.ARC.Engine.Configuration;
using System;

namespace EVTAVAN.ARC.Engine
{
    /// <summary>
    /// The arc engine execution context class.
    /// </summary>
    public class ARCEngineExecutionContext
    {
        #region Data structure
        /// <summary>
        /// Immutable except Config, which SetConfig can swap after construction.
        /// </summary>
        private Guid _ARCId = Guid.Empty;
        private bool _IsRuntime = false;
        private ARCStationConfiguration _Config;
        private string[] _PluginsSearchPathList;

        #endregion

        #region Properties

        public Guid ARCId
        {
            get
            {
                return this._ARCId;
            }
        }

        public bool IsRuntime
        {
            get
            {
                return this._IsRuntime;
            }
        }

        public ARCStationConfiguration Config
        {
            get
            {
                return this._Config;
            }
        }

        public string[] PluginsSearchPathList => this._PluginsSearchPathList;

        #endregion

        #region Constructor        
        /// <summary>
        /// The arc engine execution context.
        /// </summary>
        /// <param name="ARCId">The arc id.</param>
        /// <param name="isRuntime">The is runtime.</param>
        /// <param name="pluginsSearchPathList">The plugins search path list.</param>
        /// <param name="config">The stations configuration.</param>
        public ARCEngineExecutionContext(Guid ARCId, bool isRuntime, string[] pluginsSearchPathList, ARCStationConfiguration config)
        {
            this._ARCId = ARCId;
            this._IsRuntime = isRuntime;
            this._PluginsSearchPathList = pluginsSearchPathList;
            this._Config = config;
        }

        #endregion

        #region Methods
        /// <summary>
        /// The set config.
        /// </summary>
        /// <param name="config">The Stations configuration.</param>
        public void SetConfig(ARCStationConfiguration config)
        {
            this._Config = config;
        }

        #endregion
    }
}
