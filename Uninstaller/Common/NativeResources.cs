/*
 * Loads a raw data resource embedded in the running executable into a managed byte array.
 */
using System;
using System.Runtime.InteropServices;

namespace Uninstaller.Common
{
    internal class NativeResources
    {
        [DllImport("kernel32.dll", EntryPoint="FindResourceEx")]
        private static extern IntPtr FindResourceEx(IntPtr hModule, int type, int id, ushort wLanguage);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern IntPtr LoadResource(IntPtr hModule, IntPtr hResInfo);

        [DllImport("Kernel32.dll")]
        private static extern IntPtr LockResource(IntPtr hResData);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern int SizeofResource(IntPtr hModule, IntPtr hResInfo);
        
        internal static byte[] Load(int resourceId)
        {
            // A null module handle means the executable that started the process, and language 0
            // asks for the neutral resource.
            var resHandle = FindResourceEx(IntPtr.Zero, 10 /* RT_RCDATA */, resourceId, 0);
            if (IntPtr.Zero != resHandle)
            {
                var dataRef = LoadResource(IntPtr.Zero, resHandle);
                if (IntPtr.Zero != dataRef)
                {
                    var data = LockResource(dataRef);
                    if (IntPtr.Zero != data)
                    {
                        var size = SizeofResource(IntPtr.Zero, resHandle);
                        var bytes = new byte[size];
                        // Copies exactly the number of bytes Windows reports for the resource.
                        Marshal.Copy(data, bytes, 0, size);
                        return bytes;                     
                    }
                }
            }
            // Any failed step yields an empty array, so a missing resource looks the same as an
            // empty one.
            return new byte[0];
        }
    }
}
