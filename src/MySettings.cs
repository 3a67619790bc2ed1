/*
 * Plain settings record whose two fields Settings saves and loads.
 */
using System;
 
namespace SaveUs
{
    [Serializable()]
    public class MySettings
    {
        #region Fields
        public int level;
        public bool mouseWheel;
        #endregion
    }
}
