/*
 * Shows the wait cursor on a form until disposed or closed, then restores the form's earlier
 * cursor. A null form makes both steps do nothing.
 */
using System;
using System.Windows.Forms;

namespace GALRANIA.Common
{
    internal class WaitCursor : IDisposable
    {
        private readonly Form m_Form;
        private readonly Cursor m_Cursor;

        public WaitCursor(Form form)
        {
            m_Form = form;
            if (null != m_Form)
            {
                m_Cursor = m_Form.Cursor;
                m_Form.Cursor = Cursors.WaitCursor;
            }
        }

        public void Dispose()
        {
            Close();
        }

        internal void Close()
        {
            if (null != m_Form)
                m_Form.Cursor = m_Cursor;
        }
    }
}
