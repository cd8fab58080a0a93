/*
 * Lets callers walk a COM collection through plain IEnumerator calls and then release the COM
 * objects behind it. The constructor takes the collection's enumerator once. Current, MoveNext and
 * Reset forward to it, and Dispose, reached through a using block, frees the native enumerator.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace GALRANIA.Common.Kofax
{
    public class ComEnumerator : IEnumerator, IDisposable
    {
        private readonly Object m_ReleaseCollection;
        private IEnumerator m_Enumerator;

        internal ComEnumerator(Object releaseCollection)
        {
            m_ReleaseCollection = releaseCollection;
            m_Enumerator = ((IEnumerable)releaseCollection).GetEnumerator();
        }

        #region /* IEnumerator */

        public object Current { get { return m_Enumerator.Current; } }

        public bool MoveNext() { return m_Enumerator.MoveNext(); }

        public void Reset() { m_Enumerator.Reset(); }

        #endregion /* of IEnumerator */

        /// <summary>
        /// First tries to release the COM object under the enumerator adapter. If that cast or
        /// release throws, it releases the collection itself instead, and any error there is
        /// swallowed.
        /// </summary>
        public void Dispose()
        {
            if (null != m_ReleaseCollection)
            {
                try
                {
                    Marshal.FinalReleaseComObject(((ICustomAdapter)m_Enumerator).GetUnderlyingObject());
                }
                catch (Exception)
                {
                    try
                    {
                        Marshal.FinalReleaseComObject(m_ReleaseCollection);
                    }
                    catch (Exception) { }
                }
                m_Enumerator = null;
            }
        }
    }
}
