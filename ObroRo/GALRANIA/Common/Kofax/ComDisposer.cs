using System;
using System.Runtime.InteropServices;

namespace GALRANIA.Common.Kofax
{
    /// <summary>
    /// Releases a COM object fully when disposed; an object that is not a COM object needs no
    /// release. Repeated Dispose calls do nothing.
    /// </summary>
    internal class ComDisposer : IDisposable
    {
        private object m_ComObject;

        internal ComDisposer(object comObject)
        {
            m_ComObject = comObject;
        }

        public void Dispose()
        {
            if (null != m_ComObject)
            {
                if (Marshal.IsComObject(m_ComObject))
                    Marshal.FinalReleaseComObject(m_ComObject);
                m_ComObject = null;
            }
        }
    }
}
