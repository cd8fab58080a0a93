/*
 * Swaps a control's cursor for the wait cursor on construction and restores the saved one on
 * Dispose or Close; a null control makes both steps no-ops.
 */
using System.Windows.Forms;

namespace Uninstaller.Common
{
    class WaitCursor : System.IDisposable
    {
        private readonly Control m_Control;
        private readonly Cursor m_Cursor;

        public WaitCursor(Control control)
        {
            m_Control = control;
            if (m_Control != null)
            {
                m_Cursor = m_Control.Cursor;
                m_Control.Cursor = Cursors.WaitCursor;
            }
        }

        public void Dispose()
        {
            Close();
        }

        internal void Close()
        {
            if (m_Control != null)
            {
                m_Control.Cursor = m_Cursor;
            }
        }
    }
}
