/*
 * Event data that carries one ARCStation, set in the constructor and exposed only through a
 * getter.
 */
using System;

namespace EVTAVAN.ARC.Engine.Admin
{
    public class ARCStationEventArgs : EventArgs
    {
        private ARCStation _ArcStation;

        public ARCStationEventArgs(ARCStation arcStation)
        {
            _ArcStation = arcStation;
        }

        public ARCStation ArcStation
        {
            get
            {
                return _ArcStation;
            }
        }
    }
}
