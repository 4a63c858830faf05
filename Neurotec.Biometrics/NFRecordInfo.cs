/*
 * Wraps a record-information struct and exposes its version, size and header size fields as
 * read-only properties. Each property calls Check first, so it throws ObjectDisposedException once
 * the struct is gone. Dispose, which the finalizer also calls, hands the struct to the virtual
 * DisposeData and then drops the reference.
 */
using System;
using System.Runtime.InteropServices;

namespace Neurotec.Biometrics
{
    public class NFRecordInfo: IDisposable
    {
        #region Nested classes

        /// <summary>
        /// Sequential layout keeps the fields in declared order, so the native dispose call can
        /// receive the class as a struct pointer.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        protected internal sealed class InfoData
        {
            internal byte MajorVersion;
            internal byte MinorVersion;
            internal ushort Size;
            internal byte HeaderSize;
        }
        #endregion
        #region Fields
        private InfoData data;
        #endregion

        #region Interop
        [DllImport("NFRecord.dll", EntryPoint = "NFRecordInfoDispose")]
        private static extern void NFRecordInfoDispose([MarshalAs(UnmanagedType.LPStruct)] InfoData info);
        #endregion

        #region Private methods
        private void Check()
        {
            // The null argument means the exception carries no object name.
            if (this.data == null) throw new ObjectDisposedException(null);
        }
        #endregion
        #region Protected methods

        protected internal NFRecordInfo(InfoData data)
        {
            this.data = data;
        }
        #endregion

        ~NFRecordInfo() 
        {
            Dispose();
        }

        /// <summary>
        /// Derived classes can override this to release the data another way. The base version
        /// passes it to the native function.
        /// </summary>
        protected virtual void DisposeData(InfoData data)
        {
            NFRecordInfoDispose(data);
        }

        #region Public properties
        public byte MajorVersion
        {
            get 
            { 
                this.Check(); 
                return data.MajorVersion; 
            }
        }

        public byte MinorVersion
        {
            get
            {
                this.Check();
                return data.MinorVersion;
            }
        }

        public ushort Size
        {
            get 
            {
                this.Check();
                return data.Size;
            }
        }

        public byte HeaderSize
        {
            get 
            {
                this.Check();
                return data.HeaderSize;
            }
        }
        #endregion

        #region Public methods
        public void Dispose()
        {
            // Clearing the reference after release makes later calls do nothing, including the one
            // from the finalizer.
            if (this.data != null)
            {
                DisposeData(this.data);
                this.data = null;
            }
        }
        #endregion
    }
}
