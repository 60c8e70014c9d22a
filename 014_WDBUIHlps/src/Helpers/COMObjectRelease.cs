/*
 * Wraps a COM object so a using block or a Dispose call releases its runtime callable wrapper
 * reference.
 */
using System;
using System.Runtime.InteropServices;

namespace WDBUIHlps.Helpers
{
    public class COMObjectRelease : IDisposable
    {
        private Object m_comobject = null;
        
        public COMObjectRelease(Object comobj)
        {
            m_comobject = comobj;
        }
        
        public void Release()
        {
            if( m_comobject != null )
                    Marshal.ReleaseComObject(m_comobject);
  
            // Clearing the field makes later Release or Dispose calls do nothing, so the count is
            // not decremented twice.
            m_comobject = null;
        }
        
        public void Dispose()
        {
            Release();
        }
    }
}
