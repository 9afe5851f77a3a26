/*
 * Declares the CryptoAPI, crypt32 and kernel32 entry points and Win32 structures used to get a key
 * container, generate a key and create a self-signed certificate. CryptAcquireContext fills a
 * SafeCryptProvHandle, LocalAlloc returns a SafeLocalAllocHandle for structure buffers, and
 * CertCreateSelfSignCertificate returns a SafeCertContextHandle. Each safe handle frees its
 * resource with the matching CAPISafe call when it is disposed or finalized, so callers need not
 * call the release functions themselves.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using Microsoft.Win32.SafeHandles;

namespace ObroVik.IE.Wizard
{
	/// <summary>
	/// CryptoAPI constants and structures, with their Win32 layouts.
	/// </summary>
	internal class CAPIBase
	{
		/// <summary>
		/// These are CryptoAPI bit flags and may be ORed; for example, CRYPT_NEWKEYSET |
		/// CRYPT_MACHINE_KEYSET gives 0x28, which creates a machine-wide container.
		/// </summary>
		public const uint CRYPT_EXPORTABLE = 0x00000001;
		public const uint CRYPT_NEWKEYSET = 0x00000008;
		public const uint CRYPT_DELETEKEYSET = 0x00000010;
		public const uint CRYPT_MACHINE_KEYSET = 0x00000020;
		/// <summary>
		/// LPTR asks LocalAlloc for fixed, zero-initialised memory, so an allocated structure
		/// starts with all of its fields zero.
		/// </summary>
		public const uint LPTR = 0x0040;

		/// <summary>
		/// CharSet.Unicode marshals the string fields as wide-character pointers, which is what the
		/// native pwsz fields expect.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		public struct CRYPT_KEY_PROV_INFO
		{
			public string pwszContainerName;
			public string pwszProvName;
			public uint dwProvType;
			public uint dwFlags;
			public uint cProvParam;
			public IntPtr rgProvParam;
			public uint dwKeySpec;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct CRYPTOAPI_BLOB
		{
			public uint cbData;
			public IntPtr pbData;
		}

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
		public struct CRYPT_ALGORITHM_IDENTIFIER
		{
			public string pszObjId;
			public CRYPTOAPI_BLOB Parameters;
		}

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
		public struct CERT_EXTENSION
		{
			public string pszObjId;
			/// <summary>
			/// Inside a struct, a C# bool marshals as a 4-byte Win32 BOOL by default.
			/// </summary>
			public bool fCritical;
			public CRYPTOAPI_BLOB Value;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct CERT_EXTENSIONS
		{
			public uint cExtensions;
			public IntPtr rgExtension;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct SYSTEMTIME
		{
			public ushort wYear;
			public ushort wMonth;
			public ushort wDayOfWeek;
			public ushort wDay;
			public ushort wHour;
			public ushort wMinute;
			public ushort wSecond;
			public ushort wMilliseconds;
		}
	}

	internal class CAPI : CAPIBase
	{
		public const string szOID_ENHANCED_KEY_USAGE = "2.5.29.37";

		[DllImport("advapi32.dll", EntryPoint = "CryptAcquireContextW", CharSet = CharSet.Unicode, SetLastError = true)]
		public static extern bool CryptAcquireContext(ref SafeCryptProvHandle hCryptProv, string pszContainer, string pszProvider, uint dwProvType, uint dwFlags);

		[DllImport("kernel32.dll", SetLastError = true)]
		public static extern SafeLocalAllocHandle LocalAlloc(uint uFlags, UIntPtr sizetdwBytes);

		/// <summary>
		/// Widens the byte count to UIntPtr, the pointer-sized SIZE_T that LocalAlloc takes, so
		/// callers can pass a uint such as a Marshal.SizeOf result.
		/// </summary>
		public static SafeLocalAllocHandle LocalAlloc(uint uFlags, uint sizetdwBytes)
		{
			return LocalAlloc(uFlags, new UIntPtr(sizetdwBytes));
		}
	}

	internal class CAPISafe : CAPIBase
	{
		[DllImport("advapi32.dll", EntryPoint = "CryptGetDefaultProviderW", CharSet = CharSet.Unicode, SetLastError = true)]
		public static extern bool CryptGetDefaultProvider(uint dwProvType, IntPtr pdwReserved, uint dwFlags, StringBuilder pszProvName, ref uint pcbProvName);

		[DllImport("advapi32.dll", SetLastError = true)]
		public static extern bool CryptGenKey(SafeCryptProvHandle hProv, uint Algid, uint dwFlags, ref SafeCryptProvHandle phKey);

		[DllImport("advapi32.dll", SetLastError = true)]
		public static extern bool CryptDestroyKey(SafeCryptProvHandle hKey);

		[DllImport("advapi32.dll", SetLastError = true)]
		internal static extern bool CryptReleaseContext(IntPtr hProv, uint dwFlags);

		[DllImport("crypt32.dll", SetLastError = true)]
		internal static extern bool CertFreeCertificateContext(IntPtr pCertContext);

		[DllImport("kernel32.dll", SetLastError = true)]
		internal static extern IntPtr LocalFree(IntPtr handle);
	}

	internal class CAPIUnsafe : CAPIBase
	{
		/// <summary>
		/// Every structure argument is a pointer that the caller must first fill in unmanaged
		/// memory. Passing IntPtr.Zero lets CryptoAPI use its default for that argument. A failed
		/// call returns a null context, which the safe handle reports as IsInvalid.
		/// </summary>
		[DllImport("crypt32.dll", SetLastError = true)]
		public static extern SafeCertContextHandle CertCreateSelfSignCertificate(SafeCryptProvHandle hProv, IntPtr pSubjectIssuerBlob, uint dwFlags,
			IntPtr pKeyProvInfo, IntPtr pSignatureAlgorithm, IntPtr pStartTime, IntPtr pEndTime, IntPtr pExtensions);
	}

	internal sealed class SafeCryptProvHandle : SafeHandleZeroOrMinusOneIsInvalid
	{
		/// <summary>
		/// The marshaler uses this private constructor to build the handle that a native call
		/// returns. Passing true makes the object own the handle and release it.
		/// </summary>
		private SafeCryptProvHandle() : base(true) {}

		/// <summary>
		/// Each call returns a new handle whose value is zero, which counts as invalid. It serves
		/// as the initial ref argument for CryptAcquireContext.
		/// </summary>
		public static SafeCryptProvHandle InvalidHandle
		{
			get {return new SafeCryptProvHandle();}
		}

		protected override bool ReleaseHandle()
		{
			return CAPISafe.CryptReleaseContext(handle, 0);
		}
	}

	internal sealed class SafeCertContextHandle : SafeHandleZeroOrMinusOneIsInvalid
	{
		private SafeCertContextHandle() : base(true) {}

		public static SafeCertContextHandle InvalidHandle
		{
			get {return new SafeCertContextHandle();}
		}

		protected override bool ReleaseHandle()
		{
			return CAPISafe.CertFreeCertificateContext(handle);
		}
	}

	internal sealed class SafeLocalAllocHandle : SafeHandleZeroOrMinusOneIsInvalid
	{
		private SafeLocalAllocHandle() : base(true) {}

		protected override bool ReleaseHandle()
		{
			// LocalFree returns NULL when it succeeds, so a zero result means the release worked.
			return CAPISafe.LocalFree(handle) == IntPtr.Zero;
		}
	}
}
