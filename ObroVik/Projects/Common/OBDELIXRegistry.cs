using System;
using Microsoft.Win32;

namespace ObroVik.Projects.Common
{
	/// <summary>
	/// Registry wrapper. CurrentKey is null when the key does not exist, so callers test it
	/// instead of catching. The hive roots are shared and are never closed by Dispose. Key names
	/// are taken without a trailing backslash, so one key has one name.
	/// </summary>
	public class OBDELIXRegistry : IDisposable
	{
		private RegistryKey currentKey;
		private bool owned;

		private OBDELIXRegistry(RegistryKey key, bool owned)
		{
			this.currentKey = key;
			this.owned = owned;
		}

		public static OBDELIXRegistry LocalMachine {get {return new OBDELIXRegistry(Registry.LocalMachine, false);}}
		public static OBDELIXRegistry CurrentUser {get {return new OBDELIXRegistry(Registry.CurrentUser, false);}}
		public static OBDELIXRegistry ClassesRoot {get {return new OBDELIXRegistry(Registry.ClassesRoot, false);}}

		public static OBDELIXRegistryKey ClassesRoot32 {get {return new OBDELIXRegistryKey(RegistryHive.ClassesRoot, OBDELIXTargetRegistryHive.trh32Bits);}}
		public static OBDELIXRegistryKey ClassesRoot64 {get {return new OBDELIXRegistryKey(RegistryHive.ClassesRoot, OBDELIXTargetRegistryHive.trh64Bits);}}
		public static OBDELIXRegistryKey CurrentUser32 {get {return new OBDELIXRegistryKey(RegistryHive.CurrentUser, OBDELIXTargetRegistryHive.trh32Bits);}}
		public static OBDELIXRegistryKey CurrentUser64 {get {return new OBDELIXRegistryKey(RegistryHive.CurrentUser, OBDELIXTargetRegistryHive.trh64Bits);}}

		public RegistryKey CurrentKey {get {return this.currentKey;}}

		public OBDELIXRegistry OpenKey(string name, bool writable)
		{
			return new OBDELIXRegistry(this.currentKey == null ? null : this.currentKey.OpenSubKey(name.TrimEnd('\\'), writable), true);
		}

		public OBDELIXRegistry CreateKey(string name)
		{
			return new OBDELIXRegistry(this.currentKey == null ? null : this.currentKey.CreateSubKey(name.TrimEnd('\\')), true);
		}

		public static OBDELIXRegistry OpenSubKey(OBDELIXRegistry parent, string name, bool writable)
		{
			return parent.OpenKey(name, writable);
		}

		public static OBDELIXRegistry CreateSubKey(OBDELIXRegistry parent, string name)
		{
			return parent.CreateKey(name);
		}

		public void Dispose()
		{
			if(this.owned && this.currentKey != null)
				this.currentKey.Close();
			this.currentKey = null;
		}
	}
}
