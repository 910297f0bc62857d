using System;
using System.Runtime.InteropServices;

namespace Pinvoke
{
    public static class WintrustDll
    {
        public static class NativeMethods
        {
            /// <summary>
            /// Action GUID for the generic Authenticode policy check.
            /// </summary>
            public static readonly Guid WINTRUST_ACTION_GENERIC_VERIFY_V2 = new Guid("00AAC56B-CD44-11d0-8CC2-00C04FC295EE");
            public const uint WTD_UI_NONE = 2;
            public const uint WTD_REVOKE_NONE = 0;
            public const uint WTD_CHOICE_FILE = 1;

            /// <summary>
            /// Unicode charset so the path is marshalled as a wide string, as WinVerifyTrust
            /// expects.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
            public struct WINTRUST_FILE_INFO
            {
                /// <summary>
                /// Must hold this struct's marshalled size, which the caller sets.
                /// </summary>
                public uint cbStruct;
                public string pcwszFilePath;
                public IntPtr hFile;
                public IntPtr pgKnownSubject;
            }

            /// <summary>
            /// Field order and types must follow the native WINTRUST_DATA layout; reordering or
            /// retyping a field breaks the call.
            /// </summary>
            [StructLayout(LayoutKind.Sequential)]
            public struct WINTRUST_DATA
            {
                public uint cbStruct;
                public IntPtr pPolicyCallbackData;
                public IntPtr pSIPClientData;
                public uint dwUIChoice;
                public uint fdwRevocationChecks;
                public uint dwUnionChoice;
                /// <summary>
                /// Points to unmanaged WINTRUST_FILE_INFO, read only because dwUnionChoice is
                /// WTD_CHOICE_FILE.
                /// </summary>
                public IntPtr pFile;
                public uint dwStateAction;
                public IntPtr hWVTStateData;
                public IntPtr pwszURLReference;
                public uint dwProvFlags;
                public uint dwUIContext;
                public IntPtr pSignatureSettings;
            }

            /// <summary>
            /// 0 when the file's signature is valid and its signer trusted; an error code otherwise.
            /// </summary>
            [DllImport("wintrust.dll", CharSet = CharSet.Unicode)]
            public static extern int WinVerifyTrust(IntPtr hwnd, [MarshalAs(UnmanagedType.LPStruct)] Guid pgActionID, ref WINTRUST_DATA pWVTData);
        }

        /// <summary>
        /// Checks the file's Authenticode signature against the file's content, with no UI and no
        /// revocation check. Gives WinVerifyTrust's result: 0 when the signature is valid.
        /// </summary>
        public static int VerifyFileSignature(string filePath)
        {
            NativeMethods.WINTRUST_FILE_INFO fileInfo = new NativeMethods.WINTRUST_FILE_INFO
            {
                cbStruct = (uint)Marshal.SizeOf(typeof(NativeMethods.WINTRUST_FILE_INFO)),
                pcwszFilePath = filePath
            };
            // The union member is a pointer, so the file info is copied into unmanaged memory and
            // must be released by hand.
            IntPtr pFile = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(NativeMethods.WINTRUST_FILE_INFO)));
            // false because the block is newly allocated and holds no earlier structure to free.
            Marshal.StructureToPtr(fileInfo, pFile, false);
            try
            {
                // dwStateAction stays 0, so no state handle is kept that would need a second call
                // to close.
                NativeMethods.WINTRUST_DATA data = new NativeMethods.WINTRUST_DATA
                {
                    cbStruct = (uint)Marshal.SizeOf(typeof(NativeMethods.WINTRUST_DATA)),
                    dwUIChoice = NativeMethods.WTD_UI_NONE,
                    fdwRevocationChecks = NativeMethods.WTD_REVOKE_NONE,
                    dwUnionChoice = NativeMethods.WTD_CHOICE_FILE,
                    pFile = pFile
                };
                // No parent window. With WTD_UI_NONE no dialog appears.
                return NativeMethods.WinVerifyTrust(IntPtr.Zero, NativeMethods.WINTRUST_ACTION_GENERIC_VERIFY_V2, ref data);
            }
            finally
            {
                // Frees the path string that StructureToPtr allocated; this must run before
                // FreeHGlobal releases the block that holds its pointer.
                Marshal.DestroyStructure(pFile, typeof(NativeMethods.WINTRUST_FILE_INFO));
                Marshal.FreeHGlobal(pFile);
            }
        }
    }
}
