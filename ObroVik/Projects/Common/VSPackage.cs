using System;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using IOleServiceProvider = Microsoft.VisualStudio.OLE.Interop.IServiceProvider;

namespace ObroVik.Projects.Common
{
	/// <summary>
	/// The HRESULTs a package returns to Visual Studio.
	/// </summary>
	public static class NativeMethods
	{
		public const int S_OK = 0;
		public const int E_NOTIMPL = unchecked((int)0x80004001);
		public const int OLECMDERR_E_NOTSUPPORTED = unchecked((int)0x80040100);
		public const int OLECMDERR_E_UNKNOWNGROUP = unchecked((int)0x80040104);
	}

	/// <summary>
	/// The base of a Visual Studio package. Visual Studio sites it through IVsPackage, which
	/// calls Initialize, and sends it the commands of its menus through IOleCommandTarget; the
	/// package's registration comes with this base.
	/// </summary>
	[OBDELIXPackageRegistration]
	public abstract class VSPackage : IVsPackage, IOleCommandTarget
	{
		private IOleServiceProvider site = null;

		protected virtual void Initialize()
		{
		}

		protected virtual int QueryStatus(ref Guid guidCmdGroup, uint cmds, OLECMD[] prgCmds, IntPtr pCmdText)
		{
			return NativeMethods.OLECMDERR_E_UNKNOWNGROUP;
		}

		protected virtual int Exec(ref Guid guidCmdGroup, uint cmdID, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
		{
			return NativeMethods.OLECMDERR_E_UNKNOWNGROUP;
		}

		protected virtual void ResetDefaults(uint flags)
		{
		}

		protected virtual int CreateTool(ref Guid guidPersistenceSlot)
		{
			return NativeMethods.E_NOTIMPL;
		}

		protected virtual bool QueryClose()
		{
			return true;
		}

		protected virtual void Dispose(bool disposing)
		{
			this.site = null;
		}

		/// <summary>
		/// The site itself for IOleServiceProvider; any other service is asked of the site.
		/// </summary>
		protected object GetService(Type serviceType)
		{
			if (this.site == null)
				return null;
			if (serviceType == typeof(IOleServiceProvider))
				return this.site;
			using (ServiceProvider provider = new ServiceProvider(this.site))
				return provider.GetService(serviceType);
		}

		int IVsPackage.SetSite(IOleServiceProvider psp)
		{
			this.site = psp;
			if (psp != null)
				this.Initialize();
			return NativeMethods.S_OK;
		}

		int IVsPackage.QueryClose(out int pfCanClose)
		{
			pfCanClose = this.QueryClose() ? 1 : 0;
			return NativeMethods.S_OK;
		}

		int IVsPackage.Close()
		{
			this.Dispose(true);
			return NativeMethods.S_OK;
		}

		int IVsPackage.GetAutomationObject(string pszPropName, out object ppDisp)
		{
			ppDisp = null;
			return NativeMethods.E_NOTIMPL;
		}

		int IVsPackage.CreateTool(ref Guid rguidPersistenceSlot)
		{
			return this.CreateTool(ref rguidPersistenceSlot);
		}

		int IVsPackage.ResetDefaults(uint grfFlags)
		{
			this.ResetDefaults(grfFlags);
			return NativeMethods.S_OK;
		}

		int IVsPackage.GetPropertyPage(ref Guid rguidPage, VSPROPSHEETPAGE[] ppage)
		{
			return NativeMethods.E_NOTIMPL;
		}

		int IOleCommandTarget.QueryStatus(ref Guid pguidCmdGroup, uint cCmds, OLECMD[] prgCmds, IntPtr pCmdText)
		{
			return this.QueryStatus(ref pguidCmdGroup, cCmds, prgCmds, pCmdText);
		}

		int IOleCommandTarget.Exec(ref Guid pguidCmdGroup, uint nCmdID, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
		{
			return this.Exec(ref pguidCmdGroup, nCmdID, nCmdexecopt, pvaIn, pvaOut);
		}
	}

	/// <summary>
	/// Gets services from an OLE service provider, asking for each by its type's GUID.
	/// </summary>
	public class ServiceProvider : IDisposable
	{
		private IOleServiceProvider provider;

		public ServiceProvider(IOleServiceProvider provider)
		{
			this.provider = provider;
		}

		public object GetService(Type serviceType)
		{
			if (this.provider == null)
				return null;
			Guid service = serviceType.GUID;
			Guid unknown = new Guid("00000000-0000-0000-C000-000000000046");
			IntPtr pointer;
			if (this.provider.QueryService(ref service, ref unknown, out pointer) < 0 || pointer == IntPtr.Zero)
				return null;
			try
			{
				return Marshal.GetObjectForIUnknown(pointer);
			}
			finally
			{
				Marshal.Release(pointer);
			}
		}

		public void Dispose()
		{
			this.provider = null;
		}
	}
}
