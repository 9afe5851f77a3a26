using System;
using System.Collections;
using System.Globalization;
using System.Runtime.InteropServices;

namespace ObroVik.Projects.Common{
	internal partial class Utilities{
		/// <summary>
		/// The rule of Marshal.IsTypeVisibleFromCom, which Mono does not implement: the type and
		/// the types that declare it are public, and the nearest ComVisible attribute (the type's,
		/// then its assembly's) does not hide it.
		/// </summary>
		public static bool IsTypeVisibleFromCom(Type type){
			for(Type t = type; t != null; t = t.DeclaringType){
				if(!(t.IsPublic || t.IsNestedPublic))
					return false;
			}
			object[] attrs = type.GetCustomAttributes(typeof(ComVisibleAttribute), false);
			if(attrs.Length == 0)
				attrs = type.Assembly.GetCustomAttributes(typeof(ComVisibleAttribute), false);
			return attrs.Length == 0 || ((ComVisibleAttribute)attrs[0]).Value;
		}

		/// <summary>
		/// Lists the registered versions of a type library (HKCR\TypeLib\{guid}\major.minor, with
		/// the numbers in hex) as PIAInfo values keyed by major * 65536 + minor, so the last entry
		/// is the newest. noPiaFiles gets the type library files, joined by ';', of the versions
		/// that have no primary interop assembly.
		/// </summary>
		public static SortedList FindInterops(string typeLibGuid, out string noPiaFiles){
			SortedList result = new SortedList();
			noPiaFiles = string.Empty;
			using(OBDELIXRegistry libKey = OBDELIXRegistry.ClassesRoot.OpenKey("TypeLib\\" + typeLibGuid, false)){
				if(libKey.CurrentKey == null)
					return result;
				foreach(string versionName in libKey.CurrentKey.GetSubKeyNames()){
					string[] parts = versionName.Split('.');
					int major, minor;
					if(parts.Length != 2 ||
						!int.TryParse(parts[0], NumberStyles.HexNumber, CultureInfo.InvariantCulture, out major) ||
						!int.TryParse(parts[1], NumberStyles.HexNumber, CultureInfo.InvariantCulture, out minor))
						continue;
					using(OBDELIXRegistry versionKey = OBDELIXRegistry.OpenSubKey(libKey, versionName, false)){
						PIAInfo info = new PIAInfo();
						info.Major = major;
						info.Minor = minor;
						info.PiaFullName = (string)versionKey.CurrentKey.GetValue("PrimaryInteropAssemblyName", string.Empty);
						using(OBDELIXRegistry win32Key = OBDELIXRegistry.OpenSubKey(versionKey, "0\\win32", false)){
							if(win32Key.CurrentKey != null)
								info.TlbFullPath = (string)win32Key.CurrentKey.GetValue(string.Empty, string.Empty);
						}
						if(IsNullOrEmpty(info.TlbFullPath) && IsNullOrEmpty(info.PiaFullName))
							continue;
						if(IsNullOrEmpty(info.PiaFullName))
							noPiaFiles += (noPiaFiles == string.Empty ? string.Empty : ";") + info.TlbFullPath;
						result[major * 65536 + minor] = info;
					}
				}
			}
			return result;
		}
	}
}
