using System;
using System.IO;
using System.Text;
using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Collections;
using System.Xml;
using System.Globalization;
using System.Diagnostics;
using System.ComponentModel;
namespace ObroVik.Projects.Common{
	/// <summary>
	/// Utility class that can be used to register and unregister an assembly exposing some types 
	/// as COM components.
	///	</summary>
	internal partial class Utilities{
		private const string strComponentCategorySubKey = "Component Categories";
		private const string strDocStringPrefix = "";
		private const string strManagedCategoryDescription = ".NET Category";
		private const string strManagedCategoryGuid = "{62C8FE65-4EBB-45e7-B440-6E39B2CDBF29}";
		private readonly Guid s_ManagedCategoryGuid = new Guid(strManagedCategoryGuid);
		private const string strManagedTypeThreadingModel = "Both";
		private const string strMsCorEEFileName = "mscoree.dll";
		private const string strRecordRootName = "Record";
		private static OBDELIXRegistryKey rootKey = null;
		public static CultureInfo OBDELIXCultureInfo = CultureInfo.InvariantCulture;
		[DllImport (strMsCorEEFileName, CharSet=CharSet.Auto, PreserveSig=true, SetLastError=false)]
		private static extern bool StrongNameSignatureGeneration([MarshalAs(UnmanagedType.LPWStr)] string assemblyPath, [MarshalAs(UnmanagedType.LPWStr)] string keyContainer, ref IntPtr pbKeyBlob, int cbKeyBlob, ref IntPtr ppbSignatureBlob, ref int pcbSignatureBlob);
		[DllImport (strMsCorEEFileName, CharSet=CharSet.Auto, PreserveSig=true, SetLastError=false)]
		private static extern bool StrongNameTokenFromPublicKey(IntPtr pbPublicKeyBlob, int cbPublicKeyBlob, ref IntPtr ppbStrongNameToken, ref int pcbStrongNameToken);
		[DllImport (strMsCorEEFileName, CharSet=CharSet.Auto, PreserveSig=true, SetLastError=false)]
		private static extern bool StrongNameFreeBuffer(IntPtr pbMemory);

		public struct PIAInfo{
			public string TlbFullPath;
			public int Major;
			public int Minor;
			public string PiaFullName;
		}
		/// <summary>
		/// Manages all the types registration within the specified assembly.
		/// </summary>
		/// <param name="assembly">An instance of the assembly that should be registered.</param>
		/// <param name="createVersionKey">If true the version subkey will be also registered.</param>
		/// <param name="allUsers">Defines if the operatation must be executed for all the users of current machine ( CLASSES_ROOT ) or only current user ( CURRENT_USER\Software\Classes).</param>
		public static bool RegisterAssembly(Assembly assembly, 
										     bool createVersionKey, 
											 bool allUsers,
											 OBDELIXTargetRegistryHive targetHive,
											 bool callRegMethod){
			// Returns false when the assembly has no registrable types; value types and types that
			// only represent imported COM classes are skipped.
			Type[] types = Utilities.GetRegistrableTypesInAssembly(assembly);

			if(types.Length == 0)
				return false;

			// Iterate through these types and manage registration for each one of them.
			for(int i = 0; i < types.Length; i++){
				Type type = types[i];
				if(type.IsValueType)
					continue;
				if(Utilities.TypeRepresentsComType(type))
					continue;
				Utilities.RegisterType(type, createVersionKey, allUsers, targetHive, callRegMethod);
			}
			return true;
		}

		/// <summary>
		/// Manages all the types unregistration within the specified assembly.
		/// </summary>
		/// <param name="assembly">An instance of the assembly that should be unregistered.</param>
		/// <param name="allUsers">Defines if the operatation must be executed for all the users of current machine ( CLASSES_ROOT ) or only current user ( CURRENT_USER\Software\Classes).</param>
		public static bool UnregisterAssembly(Assembly assembly, 
											    bool allUsers,
												OBDELIXTargetRegistryHive targetHive,												
												bool callRegMethod){
			Type[] types = Utilities.GetRegistrableTypesInAssembly(assembly);

			if(types.Length == 0)
				return false;

			// Iterate through these types and remove registration for each one of them.
			for(int i = 0; i < types.Length; i++){
				Type type = types[i];
				if(type.IsValueType)
					continue;
				if(Utilities.TypeRepresentsComType(type))
					continue;
				Utilities.UnregisterType(type, allUsers, targetHive, callRegMethod);
			}
			return true;
		}
		/// <summary>
		/// Retrieves the corresponding registered type (containing in CLSID\InprocServer32 key) for the specified type, 
		/// even for an invisible inherited types.
		/// </summary>
		/// <param name="type">An instance of the type that needs to be retrieved.</param>
		/// <returns>An instance of Type.</returns>
		public static Type GetBaseComImportType(Type type){

			// Let's move "down" the inheritance tree (from current class to more abstract ones) 
			// until we find the ComImport registered inherited type.
			while(type != null && !type.IsImport)
				type = type.BaseType;
			return type;
		}

		/// <summary>
		/// Wthether the Type represents a COM type.
		/// </summary>
		/// <param name="type">An instance of the type that needs to be retrieved.</param>
		/// <returns>True if the type represents a COM Type</returns>
		public static bool TypeRepresentsComType(Type type){

			// A type counts as a COM type when it is imported itself, or when it generates the
			// same GUID as its nearest imported base.
			if(type.IsCOMObject){
				// Directly a COM type.
				if(type.IsImport)
					return true;

				// We retrieve the base COM visible type registered within the system.
				Type baseType = Utilities.GetBaseComImportType(type);

				// We compare the GUID of the passed type with the base registered type.
				if(Marshal.GenerateGuidForType(type) == Marshal.GenerateGuidForType(baseType))
					return true;
			}
			return false;
		}

		/// <summary>
		/// Whether the passed Type is a valid one to be registered.
		/// </summary>
		/// <param name="type">Instance of the class to test.</param>
		/// <returns>True if the passed type is a valid one to be registered.</returns>
		/// <remarks>A valid COM registration type should have the following characteristics: 
		///			 Type is a class or a struct but not an abstract one (MustInherit).
		///			 Class standard constructor is public (except for structs).
		///			 COM part is not built in type.
		///			 The .NET type is visible from COM world.
		///</remarks>
		public static bool TypeRequiresRegistration(Type type){

			// If it's not a class or a struct we return false.
			if(!type.IsClass && !type.IsValueType)
				return false;

			// If it's an abstract (MustInherit) class we return false.
			if(type.IsAbstract)
				return false;

			// If it is a class (not a struct), and doesn't contain a public default constructor 
			// we return false because it wouldn't be registerable.
			if(!type.IsValueType && 
			   type.GetConstructor(BindingFlags.Instance | BindingFlags.Public, null, Type.EmptyTypes, null) == null)
				return false;

			// We verify the visibility of the type.
			return Utilities.IsTypeVisibleFromCom(type);
		}

		/// <summary>
		/// Provides all the type within a given assembly that can be a valid registration type (cf infra).
		/// </summary>
		/// <param name="assembly">Instance of the assembly to browse.</param>
		/// <returns>An array of types that can be registered within COM.</returns>
		public static Type[] GetRegistrableTypesInAssembly(Assembly assembly){

			ArrayList list = new ArrayList();
			Type[] types = assembly.GetExportedTypes();

			// We browse all exported assembly types that can be registered as COM Server.
			for(int i = 0; i < types.Length; i++){
				Type type = types[i];
				if(TypeRequiresRegistration(type))
					list.Add(type);
			}
			
			Type[] final = new Type[list.Count];
			list.CopyTo(final);
			return final;
		}

		/// <summary>
		/// Registers the specified Type within the registry (if appropriated changes HKEY_CLASSES_ROOT, otherwise HKEY_CURRENT_USER).
		/// </summary>
		/// <param name="t">Instance of the type to register.</param>
		/// <param name="createVersionKey">If true the version subkey will be also registered.</param>
		/// <param name="allUsers">Defines if the operatation must be executed for all the user of current machine (CLASSES_ROOT) or only current one (CURRENT_USER.</param>
		public static void RegisterType(Type t, bool createVersionKey, bool allUsers, OBDELIXTargetRegistryHive targetHive, bool callRegMethod){

			Assembly assembly = t.Assembly;
			string strAsmFullName = assembly.FullName;
			string strAsmVersion = assembly.GetName().Version.ToString();
			string strRuntimeVersion = assembly.ImageRuntimeVersion;
			string strAsmCodeBase = assembly.CodeBase;

			try{
				// rootKey is a shared static field, so these registration calls are not reentrant
				// or thread-safe; it is disposed in the finally block, and any other hive value
				// leaves it unassigned from before.
				if(allUsers){
					switch(targetHive){
						case OBDELIXTargetRegistryHive.trh32Bits:
							rootKey = OBDELIXRegistry.ClassesRoot32;
							break;
						case OBDELIXTargetRegistryHive.trh64Bits:
							rootKey = OBDELIXRegistry.ClassesRoot64;
							break;
					}
				}
				else{
					switch(targetHive){
						case OBDELIXTargetRegistryHive.trh32Bits:
							rootKey = OBDELIXRegistry.CurrentUser32.OpenSubKey("Software\\Classes", true);
							break;
						case OBDELIXTargetRegistryHive.trh64Bits:
							rootKey = OBDELIXRegistry.CurrentUser64.OpenSubKey("Software\\Classes", true);
							break;
					}
				}
				RegisterManagedType(t, strAsmFullName, strAsmVersion, strAsmCodeBase, strRuntimeVersion, targetHive, createVersionKey);
				if(callRegMethod)
					CallUserDefinedRegistrationMethod(t, true, targetHive);
			}
			finally{
				// This disposes rootKey in both the all-users and the per-user case, including the
				// ClassesRoot32/ClassesRoot64 keys.
				if(rootKey != null)
					rootKey.Dispose();
			}
		}

		/// <summary>
		/// Unregisters the specified Type within the registry (if necessary modifies HKEY_CLASSES_ROOT keys, otherwise HKEY_CURRENT_USER).
		/// </summary>
		/// <param name="t">Instance of the type to register.</param>
		/// <param name="allUsers">Defines if the operatation must be executed for all the user of current machine ( CLASSES_ROOT ) or only current one ( CURRENT_USER ).</param>
		public static void UnregisterType(Type t, bool allUsers, OBDELIXTargetRegistryHive targetHive, bool callUnregMethod){

			Assembly assembly = t.Assembly;
			string strAsmVersion = assembly.GetName().Version.ToString();

			try{
				// We setup whether it's a normal registration or a "per-user" one.
				if(allUsers){
					switch(targetHive){
						case OBDELIXTargetRegistryHive.trh32Bits:
							rootKey = OBDELIXRegistry.ClassesRoot32;
							break;
						case OBDELIXTargetRegistryHive.trh64Bits:
							rootKey = OBDELIXRegistry.ClassesRoot64;
							break;
					}
				}
				else{
					switch(targetHive){
						case OBDELIXTargetRegistryHive.trh32Bits:
							rootKey = OBDELIXRegistry.CurrentUser32.OpenSubKey("Software\\Classes", true);
							break;
						case OBDELIXTargetRegistryHive.trh64Bits:
							rootKey = OBDELIXRegistry.CurrentUser64.OpenSubKey("Software\\Classes", true);
							break;
					}
				}

				// The user unregistration method runs before the registry keys are removed, so it
				// can still read them; registration calls it only after the keys are written.
				if(callUnregMethod)
					CallUserDefinedRegistrationMethod(t, false, targetHive);
				UnregisterManagedType(t, strAsmVersion, targetHive);
			}
			finally{
				if(rootKey != null)
					rootKey.Dispose();
			}
		}

		/// <summary>
		/// Callback method that invokes user developed registration/unregistration method if declared.
		/// </summary>
		/// <param name="type">Instance of the type to register.</param>
		/// <param name="bRegister">True for registration, false for unregistration.</param>
		private static void CallUserDefinedRegistrationMethod(Type type, bool bRegister, OBDELIXTargetRegistryHive targetHive){

			// Wether a custom registration/unregistration method has been found.
			bool bFound = false;

			Type attributeType = null;
			if(bRegister){
				attributeType = typeof(ComRegisterFunctionAttribute);
			}
			else{
				attributeType = typeof(ComUnregisterFunctionAttribute);
			}

			// Look at each method to check if one of them has either the ComRegisterFunction or ComUnregisterFunction attribute.
			Type currType = type;
			// The search walks from the type up through its base types and stops after the first
			// class level that holds a matching method, so a derived method hides one in a base
			// class.
			while(!bFound && currType != null){
				MethodInfo[] mloop = currType.GetMethods(BindingFlags.Public | BindingFlags.NonPublic
															 | BindingFlags.Instance | BindingFlags.Static);

				for(int i = 0; i < mloop.Length; ++i){
					MethodInfo method = mloop[i];	
					// Attributes are checked with inherit set to true, so an overriding method
					// without the attribute still matches.
					if(method.GetCustomAttributes(attributeType, true).Length != 0){

						// We assure that the method is static.
						if(!method.IsStatic){
							if(bRegister)
								throw new InvalidOperationException("Invalid operation (non static ComRegisterFunction).");
							throw new InvalidOperationException("Invalid operation (non static ComUnregisterFunction).");
						}

						// Verify whether method's return type and parameter are valid.
						ParameterInfo[] parameters = method.GetParameters();
						// A valid method is void and takes exactly one parameter of type string or
						// Type.
						if(method.ReturnType != typeof(void) || parameters == null ||
							  (parameters.Length != 1 || (parameters[0].ParameterType != typeof(string) &&
							  parameters[0].ParameterType != typeof(Type)))){
							if(bRegister)
								throw new InvalidOperationException("Invalid operation (invalid ComRegisterFunction signature).");
							throw new InvalidOperationException("Invalid operation (invalid ComUnregisterFunction signature).");
						}

						// We verify that no multiple ComRegister or ComUnregister function is present.
						if(bFound){
							if(bRegister)
								throw new InvalidOperationException("Invalid operation (multiple ComRegisterFunctions).");
							throw new InvalidOperationException("Invalid operation (multiple ComUnregisterFunctions).");
						}

						// We build method invoke arguments.
						object[] args = new object[1];
						if(parameters[0].ParameterType == typeof(string)){
							Guid guid = Marshal.GenerateGuidForType(type);
                            // A string parameter receives the full registry path of the class key,
                            // e.g. "HKEY_CLASSES_ROOT\CLSID\{GUID}", with the GUID upper-cased.
                            args[0] = rootKey.Name + "\\CLSID\\{" + guid.ToString().ToUpper(CultureInfo.InvariantCulture) + "}";
						}
						else{
							args[0] = type;
						}

						// We eventually call the registration/unregistration method.
						method.Invoke(null, args);
						bFound = true;
					}
				}

				currType = currType.BaseType;
			}
		}

		/// <summary>
		/// Manages COM+ category creation and existence checking.
		/// </summary>
		private static void EnsureManagedCategoryExists(){
			// Writes Component Categories\{managed category GUID} with value "0" set to ".NET
			// Category" under the current rootKey.
			using(OBDELIXRegistryKey classIfKey = rootKey.CreateSubKey(strComponentCategorySubKey)){
				if(classIfKey != null){
					using(OBDELIXRegistryKey guidKey = classIfKey.CreateSubKey(strManagedCategoryGuid)){
						if(guidKey != null)
							guidKey.SetValue("0", strManagedCategoryDescription);
					}
				}
			}
		}

		/// <summary>
		/// Manages the registration for a managed type.
		/// </summary>
		/// <remarks>Please bear in mind that COM part GUID, ProgID and CLSID are generated at runtime, 
		///			 please see reference.</remarks>
		private static void RegisterManagedType(Type type,
											    string strAsmName,
												string strAsmVersion,
												string strAsmCodeBase,
												string strRuntimeVersion,
												OBDELIXTargetRegistryHive targetHive,
												bool createVersionKey){

			string strDocString = strDocStringPrefix + type.FullName;
			Guid guidTypeID = Marshal.GenerateGuidForType(type);
			string strTypeGuidBrackets = "{" + guidTypeID.ToString().ToUpper(CultureInfo.InvariantCulture) + "}";
			string strProgID = Marshal.GenerateProgIdForType(type);

			// We need to create a ProgId client key (if existing).
			if(strProgID != string.Empty){
				OBDELIXRegistryKey classIfIDKey = rootKey.CreateSubKey(strProgID);
				try{
					if(classIfIDKey != null){
						
						classIfIDKey.SetValue("", strDocString);
						using(OBDELIXRegistryKey clsidToGuiKey = classIfIDKey.CreateSubKey("CLSID")){
							if(clsidToGuiKey != null)
								clsidToGuiKey.SetValue("", strTypeGuidBrackets);
						}
					}
				}
				finally{
					if(classIfIDKey != null)
						classIfIDKey.Dispose();
				}
			}

			// CLSID\{GUID} key
			OBDELIXRegistryKey classIfKey = rootKey.CreateSubKey("CLSID");
			try{
				if((classIfKey != null)){
					using(OBDELIXRegistryKey guidKey = classIfKey.CreateSubKey(strTypeGuidBrackets)){
						if(guidKey != null){
							guidKey.SetValue("", strDocString);
		
							// CLSID\{GUID}\InProcServer32 key
							using(OBDELIXRegistryKey serverKey = guidKey.CreateSubKey("InprocServer32")){
								if(serverKey != null){
									// The in-process server is mscoree.dll, the runtime shim,
									// which loads the class named by Class, Assembly and CodeBase.
									string assemblyFileName = strMsCorEEFileName; 
									serverKey.SetValue("", assemblyFileName);
									serverKey.SetValue("ThreadingModel", strManagedTypeThreadingModel);
									serverKey.SetValue("Class", type.FullName); 
									serverKey.SetValue("Assembly", strAsmName);
									serverKey.SetValue("RuntimeVersion", strRuntimeVersion);
									// CodeBase is written only when the assembly reports one.
									if(null != strAsmCodeBase)
										serverKey.SetValue("CodeBase", strAsmCodeBase); 

									// We create the "VersionedSubKey" subkey.
									if(createVersionKey){
										using(OBDELIXRegistryKey versionKey = serverKey.CreateSubKey(strAsmVersion)){
											if(versionKey != null){
												versionKey.SetValue("Class", type.FullName);
												versionKey.SetValue("Assembly", strAsmName);
												versionKey.SetValue("RuntimeVersion", strRuntimeVersion);
												if(null != strAsmCodeBase)
													versionKey.SetValue("CodeBase", strAsmCodeBase); 
											}
										}
									}

									// registry entries for the managed classes to be activated via ProgId
									// Create \ProgId subkeys. 
									if(strProgID != string.Empty){
										using(OBDELIXRegistryKey subKey = guidKey.CreateSubKey("ProgId")){
											if(subKey != null)
												subKey.SetValue("", strProgID); // ProgId default value is the Prog ID
										}
									}

									// CLSID\{GUID}\Implemented Categories key
									using(OBDELIXRegistryKey catKey = guidKey.CreateSubKey("Implemented Categories")){
										if(catKey != null){
											using(OBDELIXRegistryKey mguidKey = catKey.CreateSubKey(strManagedCategoryGuid)){
												if(null != mguidKey)
													EnsureManagedCategoryExists(); //ensure the managed category exists
											}
										}
									}
								}
							}
						}
					}
				}
			}
			finally{
				if(classIfKey != null)
					classIfKey.Dispose();
			}
		}

		/// <summary>
		/// Removes the registration of the specified type.
		/// </summary>
		private static void UnregisterManagedType(Type type, string strAsmVersion, OBDELIXTargetRegistryHive targetHive){

			Guid guidTypeID = Marshal.GenerateGuidForType(type);
			// ToUpper here uses the current culture, while registration uses the invariant
			// culture; both must produce the same key name for the key to be found.
			string strTypeGuidBrackets = "{" + guidTypeID.ToString().ToUpper() + "}";
			string strProgID = Marshal.GenerateProgIdForType(type);

			using(OBDELIXRegistryKey rootWriteKey = rootKey.OpenSubKey("CLSID", true)){
				if(rootWriteKey != null){

					bool bFoundSubKey = false;
					using(OBDELIXRegistryKey guidKey = rootWriteKey.OpenSubKey(strTypeGuidBrackets, false)){
						if(guidKey != null)
							bFoundSubKey = true;
					}
					if(bFoundSubKey){
						// Deletes the whole CLSID\{GUID} key only after confirming it exists, so a
						// type that was never registered is passed over without error.
						rootWriteKey.DeleteSubKey(strTypeGuidBrackets, true);
					}
				}
			}

			if(strProgID != string.Empty){
				bool bFoundSubKey = false;
				using(OBDELIXRegistryKey progIDKey = rootKey.OpenSubKey(strProgID, false)){
					if(progIDKey != null)
						bFoundSubKey = true;
				}
				if(bFoundSubKey){
					rootKey.DeleteSubKey(strProgID, true);
				}
			}
		}

		/// <summary>
		/// Compares two strings in case unsensistive way.
		/// </summary>
		public static bool CompareOBDELIXStrings(string str1, string str2){

			if (String.Compare(str1, str2, true, OBDELIXCultureInfo) == 0)
				return true;
			return false;
		}

		/// <summary>
		/// Compares two strings in case sensistive way.
		/// </summary>
		public static bool CompareSensitiveOBDELIXStrings(string str1, string str2){

			if (String.Compare(str1, str2, false, OBDELIXCultureInfo) == 0)
				return true;
			return false;
		}

		/// <summary>
		/// Compares two strings (ignoring case).
		/// </summary>
		public static bool CompareOBDELIXStrings(string str1, string str2, bool ignorCase){

			if (String.Compare(str1, str2, ignorCase, OBDELIXCultureInfo) == 0)
				return true;
			return false;
		}

		/// <summary>
		/// Reports the index of the first occurrence of the specified string (case insensitive).
		/// </summary>
		public static int IndexOfOBDELIXString(string source, string str){
			return OBDELIXCultureInfo.CompareInfo.IndexOf(source, str, (CompareOptions.IgnoreCase));
		}

		/// <summary>
		/// Reports the index of the first occurrence of the specified string starting at a specified starting point.
		/// </summary>
		public static int IndexOfOBDELIXString(string source, int startIndex, string str){
			return OBDELIXCultureInfo.CompareInfo.IndexOf(source, str, startIndex, (CompareOptions.IgnoreCase));
		}

		public static int IndexOfOBDELIXString(string source, string str, int startPos){
			return OBDELIXCultureInfo.CompareInfo.IndexOf(source, str, startPos, CompareOptions.IgnoreCase);
		}

		public static string ToUpperOBDELIXString(string source){
			return source.ToUpper(OBDELIXCultureInfo);
		}

		public static char ToUpperOBDELIXChar(char ch){
			return char.ToUpper(ch, OBDELIXCultureInfo);
		}
		public static string ToLowerOBDELIXString(string source){
			return source.ToLower(OBDELIXCultureInfo);
		}

		public static char ToLowerOBDELIXChar(char ch){
			return char.ToLower(ch, OBDELIXCultureInfo);
		}

		/// <summary>
		/// Scans whether sytem is WOW64-support enanbles and whether the process is running on a WOW64 emulator (x86 the environment).
		/// </summary>
		public static bool CheckSystemWow64Support(ref bool x86Process){
		   // x86Process is preset to true, so it stays true on systems without WOW64 support,
		   // where IsWow64Process is never called.
		   x86Process = true;
		   StringBuilder sb = new StringBuilder(256);  
		   // GetSystemWow64Directory returns 0 when WOW64 is unsupported; a nonzero length means
		   // it is supported.
		   bool sw64Supported = (WinAPI.GetSystemWow64Directory(sb, (uint)(sb.Capacity))) != 0;
		   if(sw64Supported)		   
				   WinAPI.IsWow64Process(WinAPI.GetCurrentProcess(), ref x86Process);
		   return sw64Supported;
		}

		/// <summary>
		/// Sets additional inproc server parameters for the specified Add-in class key.
		/// </summary>
		public static bool SetInprocServer(OBDELIXRegistryKey key, Type t, string defaultValue, string objectTypeValue, bool x86Process){
			bool iexist = false;

			using(OBDELIXRegistryKey hKey = key.OpenSubKey("InprocServer32", true)){
			if(hKey != null){

					// Determine the assembly directory and get the name of the wrapper from the registry.
					string strAsmPath;
					Object objAsmPath = string.Empty;
					string strAsmDir = string.Empty;

					// The CodeBase value already in the registry takes precedence; only when it is
					// empty is the assembly's own CodeBase used.
					hKey.GetValue("CodeBase", ref objAsmPath);
					strAsmDir = (string)objAsmPath;
					if(strAsmDir == string.Empty)
						strAsmDir = t.Assembly.CodeBase;

					strAsmDir = strAsmDir.Replace(@"file:///", string.Empty);
					strAsmDir = Path.GetDirectoryName(strAsmDir);

					if(key.TargetRegistryHive == OBDELIXTargetRegistryHive.trh64Bits)
						strAsmPath = Path.Combine(strAsmDir, "adxloader64.dll");
					else
						strAsmPath = Path.Combine(strAsmDir, "adxloader.dll");
					iexist = File.Exists(strAsmPath);

					// Falls back to a loader named after the assembly, e.g.
					// "adxloader64.MyAddon.dll" for an assembly named MyAddon.
					if(!iexist){
						if(key.TargetRegistryHive == OBDELIXTargetRegistryHive.trh64Bits)
							strAsmPath = Path.Combine(strAsmDir, "adxloader64." + t.Assembly.GetName().Name + ".dll");
						else
							strAsmPath = Path.Combine(strAsmDir, "adxloader." + t.Assembly.GetName().Name + ".dll");
					iexist = File.Exists(strAsmPath);
					}

					// Nothing is changed under the key unless a loader file was found, and the
					// return value reports whether it was.
					if(iexist){

						hKey.SetValue("", strAsmPath);

						// Retrieve and assign public key token.
						string strToken = string.Empty;
						byte[] pktoken = t.Assembly.GetName().GetPublicKeyToken();
						if(pktoken != null){
							// Each token byte is written as two uppercase hex digits, e.g. {0x0A,
							// 0xFF} becomes "0AFF".
							for (int i=0; i < pktoken.GetLength(0); i++)
								strToken = strToken + string.Format("{0:X2}", pktoken[i]);
						}
						if(strToken != string.Empty)
							hKey.SetValue("Assembly", t.Assembly.GetName().Name + ", PublicKeyToken=" + strToken);
						else
							hKey.SetValue("Assembly", t.Assembly.GetName().Name);

						// Removes the versioned subkey under InprocServer32 once the server points
						// at the loader; the false argument means a missing subkey is not an
						// error.
						hKey.DeleteSubKey(t.Assembly.GetName().Version.ToString(4), false);

						// Define default value.
						key.SetValue("", defaultValue); 

						// If the passed value is different from null, assign it to the value name "ObjectType" at the CLSID root subkey.
						if((objectTypeValue != null) && (objectTypeValue != string.Empty))
							key.SetValue("ObjectType", objectTypeValue); 
					}
				}
			}
			return iexist;
		}

		public static bool IsDTEProcess(){
			return (IndexOfOBDELIXString(System.Diagnostics.Process.GetCurrentProcess().MainModule.ModuleName, "DEVENV") == -1) ? false: true;
		}

		/// <summary>
		/// Extracts a specified embedded ressource to the specified file.
		/// </summary>
		public static void ExtractResource(Assembly assembly, string resource, string name, string fileName){

			FileStream file = null;
			ResourceManager _resourceManager = new ResourceManager(resource, assembly);
			byte[] data = (byte[])_resourceManager.GetObject(name);

			try{
				file = new FileStream(fileName, FileMode.Create);
				file.Write(data, 0, data.Length);
			}
			finally{
				if(file != null)
					file.Close();
			}
		}	

		/// <summary>
		/// Writes the specified strings to the file.
		/// </summary>
		public static void WriteStrings(string fileName, string[] strings){

			FileStream file = null;
			StreamWriter writer = null;
			try{
				file = new FileStream(fileName, FileMode.Create, FileAccess.Write);
				writer = new StreamWriter(file, Encoding.Default);
				for(int i = 0; i < strings.Length; i++){
					writer.WriteLine(strings[i]);
				}
			}
			finally{
				if(writer != null)
					writer.Close();
				if(file != null)
					file.Close();
			}
		}		

		public static void SaveItem(string fileName, string text){

			FileStream file = null;
			StreamWriter writer = null;
			try{
				file = new FileStream(fileName, FileMode.Create, FileAccess.Write);
				writer = new StreamWriter(file, Encoding.Default);
				writer.Write(text);
			}
			finally{
				if(writer != null)
					writer.Close();
				if(file != null)
					file.Close();
			}
		}
		public static void SaveDataItem(string fileName, Byte[] data){

			FileStream file = null;
			try{
				file = new FileStream(fileName, FileMode.Create, FileAccess.Write);
				file.Write(data, 0, data.Length);
			}
			finally{
				if(file != null)
					file.Close();
			}
		}

		/// <summary>
		/// Creates a Cryptographic key pair.
		/// </summary>
		public static void CreateSNKFile(string snPath, string snkFullPath){

			Process process = null;

			try{
				process = new Process();
				process.StartInfo.FileName = snPath;
				process.StartInfo.Arguments = "-k \"" + snkFullPath + "\"";
				process.StartInfo.UseShellExecute = true;
				process.StartInfo.RedirectStandardOutput = false;
				process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
				process.Start();
				process.WaitForExit();
				// Check ExitCode for success
				if(process.ExitCode != 0)
					throw new Win32Exception(process.ExitCode);
			}
			finally{
				if(process != null){
					process.Close();
					process.Dispose();
				}
			}
		}

		private static string BuildFullPIAPath(string fullName){
			string str = string.Empty;
			string[] values;
			fullName = fullName.Replace(" ", string.Empty);
			values = fullName.Split(new Char[] { ',' });
			// The GAC folder is resolved as a sibling of the system folder, e.g.
			// C:\Windows\System32\..\assembly\GAC becomes C:\Windows\assembly\GAC.
			str = Path.GetFullPath(Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.System), @"..\assembly\GAC"));
			str = Path.Combine(str, values[0]);
			str = Path.Combine(str, values[1].Split(new Char[] { '=' })[1] + "__" + values[3].Split(new Char[] { '=' })[1]);
			str = Path.Combine(str, values[0] + ".dll");
			return str;
		}

		/// <summary>
		/// Returns the simple name before the first comma, with all spaces removed.
		/// </summary>
		private static string GetDisplayName(string fullName){
			string[] values;
			fullName = fullName.Replace(" ", string.Empty);
			values = fullName.Split(new Char[] { ',' });
			return values[0];
		}

		public static ArrayList CreateInterops(string newProjectLocation, 
												 string obdelixBinDir, 
												 string importerPath, 
												 bool versionNeutral,
												 string[] interopIDs, 
												 string[] interopNamespaces,
												 string[] interopList,
												 string snkFile, 
												 bool sign){
			// Collects the full paths of every interop copied or generated, in the order produced.
			ArrayList interopFiles = new ArrayList();

			string destNewDir = Path.Combine(newProjectLocation, "Interops");
			if(!Directory.Exists(destNewDir))
				Directory.CreateDirectory(destNewDir);

			string srcfile;
			int j;
			// In version-neutral mode prebuilt interops are copied from "Interop Assemblies"
			// beside the bin folder; missing files are skipped without error.
			if (versionNeutral){
				string srcDir = Path.GetFullPath(Path.Combine(obdelixBinDir, @"..\Interop Assemblies"));
				for(j = 0; j < interopList.Length; j++){
					srcfile = Path.Combine(srcDir, interopList[j]);
					if(File.Exists(srcfile)){
						File.Copy(srcfile, Path.Combine(destNewDir, interopList[j]), true);
						interopFiles.Add(Path.Combine(destNewDir, interopList[j]));
					}
				}
			}
			else{
				for(j = 0; j < interopIDs.Length; j++){
					string no_pia_files = string.Empty;
					SortedList sl = FindInterops(interopIDs[j], out no_pia_files);
					if(sl.Count > 0){
						// The sorted list's last value is taken, i.e. the entry with the greatest
						// key.
						PIAInfo pi = (PIAInfo)sl.GetValueList()[sl.Count-1];
						// A PIA full name means the registered primary interop assembly is copied
						// from the GAC; otherwise an interop is generated from the type library.
						if(!Utilities.IsNullOrEmpty(pi.PiaFullName)){
							string displayName = Utilities.GetDisplayName(pi.PiaFullName);
							string srcPIAFile = Utilities.BuildFullPIAPath(pi.PiaFullName);
							string dstPIAFile = Path.Combine(destNewDir, Path.GetFileName(srcPIAFile));
							if(!File.Exists(srcPIAFile))
								throw new ApplicationException("The '" + pi.PiaFullName + "' PIA is registered in the system registry but it doesn't exist in the GAC folder.");
							File.Copy(srcPIAFile, dstPIAFile, true);
							interopFiles.Add(dstPIAFile);
						}
						else{
							// When signing is requested but the key file is absent, this interop
							// is skipped rather than built unsigned.
							if(sign && !File.Exists(snkFile))
								continue;

							// interopList, interopNamespaces and interopIDs are indexed together,
							// so they must be the same length and in the same order.
							string destInteropFile = Path.Combine(destNewDir, interopList[j]);
							// An interop already in the destination folder is neither rebuilt nor
							// added to the returned list.
							if(File.Exists(destInteropFile))
								continue;

							Process process = null;
							try{
								process = new Process();
								process.StartInfo.FileName = importerPath;
								if(sign){
									process.StartInfo.Arguments = "/nologo /silent \"" + pi.TlbFullPath + 
																  "\" /keyfile:\"" + snkFile  + 
																  "\" /out:\"" + destInteropFile + 
																  "\" /namespace:" + interopNamespaces[j];
								}
								else{
									process.StartInfo.Arguments = "/nologo /silent \"" + pi.TlbFullPath + 
																  "\" /out:\"" + destInteropFile + 
																  "\" /namespace:" + interopNamespaces[j];
								}
								
								process.StartInfo.UseShellExecute = true;
								process.StartInfo.RedirectStandardOutput = false;
								process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
								
								process.Start();
								// The wait is capped at five minutes (300000 ms); if the importer
								// is still running, reading ExitCode below throws
								// InvalidOperationException.
								process.WaitForExit(300000);
								// Check ExitCode for success
								if(process.ExitCode != 0)
									throw new Win32Exception(process.ExitCode);
								interopFiles.Add(destInteropFile);
							}
							finally{
								if(process != null){
									process.Close();
									process.Dispose();
								}
							}
						}
					}
				}
			}

			return interopFiles;
		}

		public static string ExtractPublicKeyToken(string fileName){
			string token = string.Empty;

			if(File.Exists(fileName)){
				FileStream input = new FileStream(fileName, FileMode.Open, FileAccess.Read);
				// Check file for validity
				if (input != null){
					IntPtr pbpublicKey = IntPtr.Zero;
					IntPtr pbStrongNameToken = IntPtr.Zero;
					int cbStrongNameToken = 0;
					try{
						// Attempt to read the file with StrongNameKeyPair
						StrongNameKeyPair keyPair = new StrongNameKeyPair(input);
						// The public key is copied to unmanaged memory because the native call
						// takes a pointer and a length.
						pbpublicKey = Marshal.AllocHGlobal(keyPair.PublicKey.Length);
						Marshal.Copy(keyPair.PublicKey, 0, pbpublicKey, keyPair.PublicKey.Length);
						// Because SetLastError is false on the import, GetLastWin32Error does not
						// reliably hold the error from this call.
						if (!StrongNameTokenFromPublicKey(pbpublicKey,keyPair.PublicKey.Length, ref pbStrongNameToken, ref cbStrongNameToken))
							throw new ApplicationException("Public key token extracting error (ErrorCode: " + Marshal.GetLastWin32Error() + ").");

						byte[] strongNameToken = new byte[cbStrongNameToken];
						Marshal.Copy(pbStrongNameToken, strongNameToken, 0, cbStrongNameToken);
						for (int i = 0; i < strongNameToken.Length; i++){
							// Bytes of 15 or less are given a leading zero, so every byte yields
							// two lowercase hex digits, e.g. 0x05 becomes "05".
							if (strongNameToken[i] > 15){
								token += strongNameToken[i].ToString("x");
							}
							else{
								token = token + "0" + strongNameToken[i].ToString("x");
							}
						}
					}
					finally{
						if(pbpublicKey != IntPtr.Zero)
							Marshal.FreeHGlobal(pbpublicKey);
						// The token buffer belongs to the strong-name API and must be released
						// with StrongNameFreeBuffer, not FreeHGlobal.
						if(pbStrongNameToken != IntPtr.Zero)
							StrongNameFreeBuffer(pbStrongNameToken);
						if(input != null)
							input.Close();
					}
				}
			}
			return token;
		}

		public static void GetProductTargetHost(bool createKey, ref bool vs2005, ref bool vs2008, ref bool vs2010){

			// Initialization.
			vs2005 = false;
			vs2008 = false;
			vs2010 = false;

			// With createKey set, the product key is created if absent, which requires write
			// access to the machine hive; otherwise it is only read.
			if(createKey){
				using(OBDELIXRegistry classReg = OBDELIXRegistry.LocalMachine.CreateKey("SOFTWARE\\Add-in Express\\InstalledProducts\\Add-in Express 2010 for Internet Explorer\\")){
					if(classReg.CurrentKey != null){
						// Each flag is true only when its value is exactly 1; a missing value
						// reads as 0.
						vs2005 = ((Int32)(classReg.CurrentKey.GetValue("VS2005", 0)) == 1) ? true: false;
						vs2008 = ((Int32)(classReg.CurrentKey.GetValue("VS2008", 0)) == 1) ? true: false;
						vs2010 = ((Int32)(classReg.CurrentKey.GetValue("VS2010", 0)) == 1) ? true : false;
					}
				}
			}
			else{
				using(OBDELIXRegistry classReg = OBDELIXRegistry.LocalMachine.OpenKey("SOFTWARE\\Add-in Express\\InstalledProducts\\Add-in Express 2010 for Internet Explorer\\", false)){
					if(classReg.CurrentKey != null){
						vs2005 = ((Int32)(classReg.CurrentKey.GetValue("VS2005", 0)) == 1) ? true: false;
						vs2008 = ((Int32)(classReg.CurrentKey.GetValue("VS2008", 0)) == 1) ? true: false;
						vs2010 = ((Int32)(classReg.CurrentKey.GetValue("VS2010", 0)) == 1) ? true : false;
					}
				}
			}
		}
		
		internal static void RegisterItemsTemplates(Type t, string rootKey, string projectType){
			// We register the additional path for Add - Add-in Express Items.
			using(OBDELIXRegistry rootVSKey = OBDELIXRegistry.LocalMachine.OpenKey(rootKey + "\\Projects\\" + projectType, true)){
				if(rootVSKey.CurrentKey != null){
					// The template directory key is named by a fixed GUID followed by "\/1";
					// UnregisterItemsTemplates deletes that same GUID tree.
					using(OBDELIXRegistry wKey = OBDELIXRegistry.CreateSubKey(rootVSKey, @"AddItemTemplates\TemplateDirs\{f030ce9b-52ab-4546-a980-356d27ce522f}\/1")){
						if(wKey.CurrentKey != null){
							wKey.CurrentKey.SetValue(string.Empty, "Add-in Express Items");
							wKey.CurrentKey.SetValue("SortPriority", 700);

							// Now we determine the path of templates in this directory.
							Uri uri = new Uri(t.Assembly.CodeBase);
							// Templates are expected two folders above the assembly's directory,
							// in Templates\Items.
							string path = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(uri.LocalPath), @"..\..\Templates\Items"));

							wKey.CurrentKey.SetValue("TemplatesDir", path);
						}
					}
				}
			}
		}

		internal static void UnregisterItemsTemplates(string rootKey, string projectType){
			using(OBDELIXRegistry rootVSKey = OBDELIXRegistry.LocalMachine.OpenKey(rootKey + "\\Projects\\" + projectType, true)){
				if(rootVSKey.CurrentKey != null){
					using(OBDELIXRegistry wKey = OBDELIXRegistry.OpenSubKey(rootVSKey, @"AddItemTemplates\TemplateDirs", true)){
						if(wKey.CurrentKey != null){
							// Failures while deleting are ignored, so unregistering twice is
							// harmless.
							try{wKey.CurrentKey.DeleteSubKeyTree("{f030ce9b-52ab-4546-a980-356d27ce522f}");}
							catch{}
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns the installed versions joined by ";" in ascending order, e.g. "8.0;9.0"; a
		/// version counts only when its InstallDir is not empty, and an empty string means none
		/// were found.
		/// </summary>
		internal static string GetInstalledVSVersions(){
			string dirs = string.Empty;
			try{
				using(OBDELIXRegistry main = OBDELIXRegistry.LocalMachine.OpenKey(@"Software\Microsoft\VisualStudio\7.1", false)){
					if(main.CurrentKey != null){
						string installDir = (string)main.CurrentKey.GetValue("InstallDir", "");
						if(installDir != string.Empty){
							if(dirs != string.Empty)
								dirs += ";";
							dirs += "7.1";
						}
					}
				}
			}
			catch{}

			try{
				using(OBDELIXRegistry main = OBDELIXRegistry.LocalMachine.OpenKey(@"Software\Microsoft\VisualStudio\8.0", false)){
					if(main.CurrentKey != null){
						string installDir = (string)main.CurrentKey.GetValue("InstallDir", "");
						if(installDir != string.Empty){
							if(dirs != string.Empty)
								dirs += ";";
							dirs += "8.0";
						}
					}
				}
			}
			catch{}

			try{
				using(OBDELIXRegistry main = OBDELIXRegistry.LocalMachine.OpenKey(@"Software\Microsoft\VisualStudio\9.0", false)){
					if(main.CurrentKey != null){
						string installDir = (string)main.CurrentKey.GetValue("InstallDir", "");
						if(installDir != string.Empty){
							if(dirs != string.Empty)
								dirs += ";";
							dirs += "9.0";
						}
					}
				}
			}
			catch{}

			try{
				using(OBDELIXRegistry main = OBDELIXRegistry.LocalMachine.OpenKey(@"Software\Microsoft\VisualStudio\10.0", false)){
					if(main.CurrentKey != null){
						string installDir = (string)main.CurrentKey.GetValue("InstallDir", "");
						if(installDir != string.Empty){
							if(dirs != string.Empty)
								dirs += ";";
							dirs += "10.0";
						}
					}
				}
			}
			catch{}

			return dirs;
		}

		internal static string GetVCSharpItemsTemplatesPath(string vsVersion){
			try{
				using(OBDELIXRegistry main = OBDELIXRegistry.LocalMachine.OpenKey(@"Software\Microsoft\VisualStudio\" + vsVersion + @"\Projects\{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}", false)){
					if(main.CurrentKey != null){
						return (string)main.CurrentKey.GetValue("ItemTemplatesDir", "");
					}
				}
			}
			catch{}
			return string.Empty;
		}

		internal static string GetVBItemsTemplatesPath(string vsVersion){
			try{
				using(OBDELIXRegistry main = OBDELIXRegistry.LocalMachine.OpenKey(@"Software\Microsoft\VisualStudio\" + vsVersion + @"\Projects\{F184B08F-C81C-45F6-A57F-5ABD9991F28F}", false)){
					if(main.CurrentKey != null){
						return (string)main.CurrentKey.GetValue("ItemTemplatesDir", "");
					}
				}
			}
			catch{}
			return string.Empty;
		}

		internal static string GetVCItemsTemplatesPath(string vsVersion){
			try{
				using(OBDELIXRegistry main = OBDELIXRegistry.LocalMachine.OpenKey(@"Software\Microsoft\VisualStudio\" + vsVersion + @"\Projects\{8BC9CEB8-8B4A-11D0-8D11-00A0C91BC942}", false)){
					if(main.CurrentKey != null){
						return (string)main.CurrentKey.GetValue("ItemTemplatesDir", "");
					}
				}
			}
			catch{}
			return string.Empty;
		}

		internal static string GetVJSharpItemsTemplatesPath(string vsVersion){
			try{
				using(OBDELIXRegistry main = OBDELIXRegistry.LocalMachine.OpenKey(@"Software\Microsoft\VisualStudio\" + vsVersion + @"\Projects\{E6FDF86B-F3D1-11D4-8576-0002A516ECE8}", false)){
					if(main.CurrentKey != null){
						return (string)main.CurrentKey.GetValue("ItemTemplatesDir", "");
					}
				}
			}
			catch{}
			return string.Empty;
		}

		internal static string GetChromeItemsTemplatesPath(string vsVersion){
			try{
				using(OBDELIXRegistry main = OBDELIXRegistry.LocalMachine.OpenKey(@"Software\Microsoft\VisualStudio\" + vsVersion + @"\Projects\{656346D9-4656-40DA-A068-22D5425D4639}", false)){
					if(main.CurrentKey != null){
						return (string)main.CurrentKey.GetValue("ItemTemplatesDir", "");
					}
				}
			}
			catch{}
			return string.Empty;
		}

		internal static string GetVCSharpProjectsTemplatesPath(string vsVersion){
			try{
				using(OBDELIXRegistry main = OBDELIXRegistry.LocalMachine.OpenKey(@"Software\Microsoft\VisualStudio\" + vsVersion + @"\Projects\{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}", false)){
					if(main.CurrentKey != null){
						return (string)main.CurrentKey.GetValue("ProjectTemplatesDir", "");
					}
				}
			}
			catch{}
			return string.Empty;
		}

		internal static string GetVBProjectsTemplatesPath(string vsVersion){
			try{
				using(OBDELIXRegistry main = OBDELIXRegistry.LocalMachine.OpenKey(@"Software\Microsoft\VisualStudio\" + vsVersion + @"\Projects\{F184B08F-C81C-45F6-A57F-5ABD9991F28F}", false)){
					if(main.CurrentKey != null){
						return (string)main.CurrentKey.GetValue("ProjectTemplatesDir", "");
					}
				}
			}
			catch{}
			return string.Empty;
		}

		internal static bool CheckInstalledVSVersion(string version, ref string installDir){
			try{
				using(OBDELIXRegistry main = OBDELIXRegistry.LocalMachine.OpenKey(@"Software\Microsoft\VisualStudio\" + version, false)){
					if(main.CurrentKey != null){
						installDir = (string)main.CurrentKey.GetValue("InstallDir", "");
						if(installDir != string.Empty)
							return true;
					}
				}
			}
			catch{}
			return false;
		}		

		internal static void DeleteFile(string fileName){

			if(File.Exists(fileName)){
				try{
					File.Delete(fileName);
				}
				catch{}
			}
		}

		internal static byte[] LoadFile(string filename){
			FileStream fs = null;
			byte[] buffer = null;
			try{
				fs = new FileStream(filename, FileMode.Open);
				// The whole file is read into one buffer, so the file must be under 2 GB; a single
				// Read is assumed to fill it.
				buffer = new byte[(int)fs.Length];
				fs.Read(buffer, 0, buffer.Length);
			}
			finally{
				if(fs != null)
					fs.Close();
			}
			return buffer;
		}

		/// <summary>
		/// The assembly is loaded from bytes, so the file on disk is not kept locked, and the
		/// loaded assembly has no CodeBase location.
		/// </summary>
		internal static Assembly LoadFrom(string assemblyfile){
			byte[] assemblyBytes = LoadFile(assemblyfile);
			return Assembly.Load(assemblyBytes);
		}

		internal static string GetOBDELIXProductBinDirectory(){
			
			using(OBDELIXRegistry regKey = OBDELIXRegistry.LocalMachine.OpenKey(@"SOFTWARE\Microsoft\.NETFramework\v2.0.50727\AssemblyFoldersEx\Add-in Express 2010 for Internet Explorer", false)){
				if(regKey.CurrentKey != null)
					return (string)regKey.CurrentKey.GetValue(string.Empty, "");
			}
			return string.Empty;
		}
		
		internal static ArrayList GetReferenceList(object project){
			
			ArrayList references = new ArrayList();
			XmlDocument doc = null;
			try{
				
				doc = new XmlDocument();
				doc.XmlResolver = null;
				// The project file path is read through late binding on the FileName property of
				// the project object.
				doc.Load((string)project.GetType().InvokeMember("FileName", BindingFlags.GetProperty, null, project, null));

				// MSBuild-style projects use Reference and ComReference with an Include attribute;
				// only when no Reference exists is the older AssemblyReference/RelativePath form
				// tried.
				XmlNodeList nodes = doc.GetElementsByTagName("Reference");
				if(nodes != null && nodes.Count > 0){
					XmlAttribute attr = null;
					for(int i = 0; i < nodes.Count; i++){
						attr = nodes[i].Attributes["Include"];
						if(attr != null){
							// An Include without a ".dll" suffix, such as "System.Xml", gets
							// ".dll" appended so all entries compare as file names.
							if(attr.Value.ToLower(CultureInfo.InstalledUICulture).EndsWith(".dll"))
								references.Add(Path.GetFileName(attr.Value));
							else
								references.Add(attr.Value + ".dll");
						}
					}

					nodes = doc.GetElementsByTagName("ComReference");
					if(nodes != null && nodes.Count > 0){
						for(int i = 0; i < nodes.Count; i++){
							attr = nodes[i].Attributes["Include"];
							if(attr != null){
								if(attr.Value.ToLower(CultureInfo.InstalledUICulture).EndsWith(".dll"))
									references.Add(Path.GetFileName(attr.Value));
								else
									references.Add(attr.Value + ".dll");
							}
						}
					}
				}
				else{
					nodes = doc.GetElementsByTagName("AssemblyReference");
					if(nodes != null && nodes.Count > 0){
						XmlAttribute attr = null;
						for(int i = 0; i < nodes.Count; i++){
							attr = nodes[i].Attributes["RelativePath"];
							if(attr != null)
								references.Add(Path.GetFileName(attr.Value));
						}
					}				
				}
			}
			catch{}
			finally{
				doc = null;
			}
			return references;
		}

		public static byte[] GetEmbeddedStream(string resourceName){

			Stream stm = typeof (Utilities).Assembly.GetManifestResourceStream(resourceName);
			// The stream is null when the resource name does not match exactly, which makes this
			// line throw NullReferenceException.
			byte[] result = new byte[stm.Length];

			stm.Read(result, 0, (int)stm.Length);
			stm.Close();
			return result;
		}

		public static string GetEmbeddedStream_s(string resourceName){

			Stream stm = typeof(Utilities).Assembly.GetManifestResourceStream(resourceName);
			byte[] result = new byte[stm.Length];

			stm.Read(result, 0, (int)stm.Length);
			stm.Close();
			return System.Text.Encoding.UTF8.GetString(result);
		}

		public static Bitmap GetEmbeddedBitmap(string resourceName){
			
			Stream stm = typeof (Utilities).Assembly.GetManifestResourceStream(resourceName);
			return new Bitmap(stm);
		}
		public static bool IsNullOrEmpty(string text){
			return string.IsNullOrEmpty(text);
		}

		public static ArrayList GetInstalledExcelVersions(){
			
			string typeLibName;
			string wrapperDisplayName;

			ArrayList versions = new ArrayList();
			try{
				string excelTypeLibIID = "{00020813-0000-0000-C000-000000000046}";

				using(OBDELIXRegistry libKey = OBDELIXRegistry.ClassesRoot.OpenKey("TypeLib\\" + excelTypeLibIID, false)){
					if(libKey.CurrentKey != null){
              
						string[] versionNums = libKey.CurrentKey.GetSubKeyNames();
						for(int i = 0; i < versionNums.Length; i++){

							// Only type library versions with a win32 entry whose file exists are
							// considered.
							using(OBDELIXRegistry versKey = OBDELIXRegistry.OpenSubKey(libKey, versionNums[i] + "\\0\\win32", false)){
								if(versKey.CurrentKey != null){

									typeLibName = (string)versKey.CurrentKey.GetValue(string.Empty, string.Empty);
									if(typeLibName != string.Empty){
										if(File.Exists(typeLibName)){

											using(OBDELIXRegistry dispKey = OBDELIXRegistry.OpenSubKey(libKey, versionNums[i], false)){
												if(dispKey.CurrentKey != null){

													// We read the typelib dispay name.
													wrapperDisplayName = (string)dispKey.CurrentKey.GetValue(string.Empty, string.Empty);
													wrapperDisplayName = wrapperDisplayName.Replace("Microsoft Excel", string.Empty);
													wrapperDisplayName = wrapperDisplayName.Replace("Object Library", string.Empty);
													wrapperDisplayName = wrapperDisplayName.Trim();
													if(wrapperDisplayName != string.Empty){
														
														int nVerNum = 0;
														// A display name with no decimal point gets ".0"
														// appended so the split below always yields a major
														// part.
														if(IndexOfOBDELIXString(wrapperDisplayName, NumberFormatInfo.InvariantInfo.NumberDecimalSeparator) == -1)
															wrapperDisplayName = wrapperDisplayName + NumberFormatInfo.InvariantInfo.NumberDecimalSeparator + "0";

														string[] verparts = wrapperDisplayName.Split(new Char[] {NumberFormatInfo.InvariantInfo.NumberDecimalSeparator[0]});
														try{nVerNum = Convert.ToInt32(verparts[0]);}
														catch{}
														
														// Add Excel versions starting from version 9
														if(nVerNum >= 9){
															versions.Add(nVerNum);
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			// Nothing must be done
			catch{}
			return versions;
		}

		public static int IndexOfApp(Object host){
			// The index of the public static field whose name equals host.ToString() selects the
			// matching entry in obdelixOfficeProgIDs, so the two must stay in the same order.
			FieldInfo[] fields = host.GetType().GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.GetField);
			FieldInfo field = host.GetType().GetField(host.ToString(), BindingFlags.Static | BindingFlags.Public | BindingFlags.GetField);
			return Array.IndexOf<FieldInfo>(fields, field);
		}

		public static bool IsHostAppInstalled(Object host){

			Type prgIdType = Type.GetTypeFromProgID(OBDELIXConstants.obdelixOfficeProgIDs[IndexOfApp(host)], false);

			// Perhaps we are processing a previous version wizard.
			if(prgIdType == null){
				try{

					using(OBDELIXRegistry regKey = OBDELIXRegistry.CurrentUser.OpenKey(@"Software\Microsoft\Office", false)){
						if(regKey.CurrentKey != null){
							double maxVersion = 0.0, realVersion;
							string[] versionKeys = regKey.CurrentKey.GetSubKeyNames();
							for(int i = 0; i < versionKeys.Length; i++){
								realVersion = 0.0;
								// Non-numeric subkeys parse to 0.0 and are ignored.
								try{realVersion = Convert.ToDouble(versionKeys[i], CultureInfo.InvariantCulture.NumberFormat);}
								catch{}
								if(realVersion > maxVersion){
									maxVersion = realVersion;
								}
							}

						if(maxVersion != 0.0)
							prgIdType = Type.GetTypeFromProgID(OBDELIXConstants.obdelixOfficeProgIDs[IndexOfApp(host)] + "." + maxVersion.ToString().Replace(",", "."), false);
						}
					}
				}
				catch{}
			}
			return (prgIdType != null) ? true : false;
		}

		public static ArrayList GetFrameworkVersions(){
			
			ArrayList versions = new ArrayList();
			try{

				using(OBDELIXRegistry regKey = OBDELIXRegistry.LocalMachine.OpenKey(@"SOFTWARE\Microsoft\.NETFramework", false)){
					if(regKey.CurrentKey != null){
						string installRoot = (string)regKey.CurrentKey.GetValue("InstallRoot", string.Empty);
						if(installRoot != string.Empty){

							// Matches framework folders such as "v2.0.50727"; a folder counts only
							// when it holds CONFIG\machine.config.
							string[] verdirs = Directory.GetDirectories(installRoot, "v?.*");
							for(int i = 0; i < verdirs.Length; i++){
								if(File.Exists(Path.Combine(verdirs[i], @"CONFIG\machine.config")))
									versions.Add(Path.GetFileName(verdirs[i]));
							}
						}
					}
				}
			}
			catch{}
			
			return versions;
		}

		public static int GetMajorHostVersion(string hostVersion){
			// Takes the digits before the first dot, e.g. "14.0" gives 14; a version string
			// without a dot makes Substring throw.
			return Convert.ToInt32(hostVersion.Substring(0, hostVersion.IndexOf('.')));
		}
	}
}
