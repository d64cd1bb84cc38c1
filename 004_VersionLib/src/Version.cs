/*
 * Reports a fixed four-part version number through a static property.
 */
using System;

namespace VersionLib
{
    public class Version
    {
        /// <summary>
        /// Fully qualified, because this class's own name hides System.Version here.
        /// </summary>
        public static System.Version GetVersion
        {
            get {return new System.Version(1, 0, 6, 0);}
        }
    }
}
