using System;
using Microsoft.Win32;

namespace ObroVik.Projects.Common
{
	public enum OBDELIXTargetRegistryHive
	{
		trh32Bits,
		trh64Bits
	}

	/// <summary>
	/// A key in the 32- or 64-bit view of the registry, used by the COM registration. Opening a
	/// missing subkey gives null; DeleteSubKey removes the whole subtree.
	/// </summary>
	public class OBDELIXRegistryKey : IDisposable
	{
		private RegistryKey key;
		private bool owned;
		private OBDELIXTargetRegistryHive targetHive;

		internal OBDELIXRegistryKey(RegistryHive hive, OBDELIXTargetRegistryHive targetHive)
		{
			this.key = RegistryKey.OpenBaseKey(hive, targetHive == OBDELIXTargetRegistryHive.trh64Bits ? RegistryView.Registry64 : RegistryView.Registry32);
			this.targetHive = targetHive;
		}

		private OBDELIXRegistryKey(RegistryKey key, OBDELIXTargetRegistryHive targetHive)
		{
			this.key = key;
			this.owned = true;
			this.targetHive = targetHive;
		}

		public string Name {get {return this.key.Name;}}
		public OBDELIXTargetRegistryHive TargetRegistryHive {get {return this.targetHive;}}

		public OBDELIXRegistryKey CreateSubKey(string name)
		{
			RegistryKey subKey = this.key.CreateSubKey(name);
			return subKey == null ? null : new OBDELIXRegistryKey(subKey, this.targetHive);
		}

		public OBDELIXRegistryKey OpenSubKey(string name, bool writable)
		{
			RegistryKey subKey = this.key.OpenSubKey(name, writable);
			return subKey == null ? null : new OBDELIXRegistryKey(subKey, this.targetHive);
		}

		public void DeleteSubKey(string name, bool throwOnMissingSubKey)
		{
			this.key.DeleteSubKeyTree(name, throwOnMissingSubKey);
		}

		public void SetValue(string name, object value)
		{
			this.key.SetValue(name, value);
		}

		/// <summary>
		/// Leaves value unchanged when the registry holds no such value.
		/// </summary>
		public bool GetValue(string name, ref object value)
		{
			object found = this.key.GetValue(name);
			if(found == null)
				return false;
			value = found;
			return true;
		}

		public void Dispose()
		{
			if(this.owned && this.key != null)
				this.key.Close();
			this.key = null;
		}
	}
}
