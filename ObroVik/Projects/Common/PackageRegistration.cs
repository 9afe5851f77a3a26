using System;
using System.IO;

namespace ObroVik.Projects.Common
{
	/// <summary>
	/// How the package's assembly is found: by its code base or by its name.
	/// </summary>
	internal enum RegistrationMethod
	{
		Default,
		Assembly,
		CodeBase
	}

	/// <summary>
	/// A registration attribute writes (and removes) the Visual Studio keys its name and arguments
	/// give, under the registry root of the context it is handed.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
	internal abstract class ADXVSPackageRegistrationAttribute : Attribute
	{
		public abstract class Key : IDisposable
		{
			public abstract void Close();
			public abstract Key CreateSubkey(string name);
			public abstract void SetValue(string valueName, object value);

			public void Dispose()
			{
				this.Close();
			}
		}

		public abstract class OBDELIXRegistrationContext
		{
			public abstract string ComponentPath { get; }
			public abstract Type ComponentType { get; }
			public abstract string InprocServerPath { get; }
			public abstract string CodeBase { get; }
			public abstract RegistrationMethod RegistrationMethod { get; }
			public abstract TextWriter Log { get; }
			public abstract string ComponentShortName { get; }
			public abstract Key CreateKey(string name);
			public abstract void RemoveKey(string name);
			public abstract void RemoveValue(string keyname, string valuename);
			public abstract string EscapePath(string path);
		}

		public virtual void Register(OBDELIXRegistrationContext context)
		{
		}

		public virtual void Unregister(OBDELIXRegistrationContext context)
		{
		}

		protected static string PackageKey(OBDELIXRegistrationContext context)
		{
			return @"Packages\" + context.ComponentType.GUID.ToString("B");
		}
	}

	/// <summary>
	/// Packages\{guid}: the class, the in-process server and the code base (or assembly name).
	/// </summary>
	internal sealed class OBDELIXPackageRegistrationAttribute : ADXVSPackageRegistrationAttribute
	{
		public override void Register(OBDELIXRegistrationContext context)
		{
			using (Key packageKey = context.CreateKey(PackageKey(context)))
			{
				packageKey.SetValue(string.Empty, context.ComponentType.FullName);
				packageKey.SetValue("InprocServer32", context.InprocServerPath);
				packageKey.SetValue("Class", context.ComponentType.FullName);
				if (context.RegistrationMethod == RegistrationMethod.CodeBase)
					packageKey.SetValue("CodeBase", context.CodeBase);
				else
					packageKey.SetValue("Assembly", context.ComponentType.Assembly.FullName);
			}
		}

		public override void Unregister(OBDELIXRegistrationContext context)
		{
			context.RemoveKey(PackageKey(context));
		}
	}

	/// <summary>
	/// InstalledProducts\&lt;product&gt;: the product shows in Visual Studio's About box, its
	/// names asked of the package through IVsInstalledProduct when UseInterface is set.
	/// </summary>
	internal sealed class OBDELIXInstalledProductRegistrationAttribute : ADXVSPackageRegistrationAttribute
	{
		private bool useInterface = false;

		public bool UseInterface
		{
			get {return this.useInterface;}
			set {this.useInterface = value;}
		}

		private static string ProductKey(OBDELIXRegistrationContext context)
		{
			return @"InstalledProducts\" + context.ComponentShortName;
		}

		public override void Register(OBDELIXRegistrationContext context)
		{
			using (Key productKey = context.CreateKey(ProductKey(context)))
			{
				productKey.SetValue("Package", context.ComponentType.GUID.ToString("B"));
				if (this.useInterface)
					productKey.SetValue("UseInterface", 1);
			}
		}

		public override void Unregister(OBDELIXRegistrationContext context)
		{
			context.RemoveKey(ProductKey(context));
		}
	}

	/// <summary>
	/// The load key values of Packages\{guid}: edition, version, product, company and the
	/// resource id of the key.
	/// </summary>
	internal sealed class OBDELIXRegisterLoadKeyAttribute : ADXVSPackageRegistrationAttribute
	{
		private string minimumEdition;
		private string productVersion;
		private string productName;
		private string companyName;
		private int resourceId;

		public OBDELIXRegisterLoadKeyAttribute(string minimumEdition, string productVersion, string productName, string companyName, int resourceId)
		{
			this.minimumEdition = minimumEdition;
			this.productVersion = productVersion;
			this.productName = productName;
			this.companyName = companyName;
			this.resourceId = resourceId;
		}

		public override void Register(OBDELIXRegistrationContext context)
		{
			using (Key packageKey = context.CreateKey(PackageKey(context)))
			{
				packageKey.SetValue("MinEdition", this.minimumEdition);
				packageKey.SetValue("ProductVersion", this.productVersion);
				packageKey.SetValue("ProductName", this.productName);
				packageKey.SetValue("CompanyName", this.companyName);
				packageKey.SetValue("ID", this.resourceId);
			}
		}

		public override void Unregister(OBDELIXRegistrationContext context)
		{
			string packageKey = PackageKey(context);
			context.RemoveValue(packageKey, "MinEdition");
			context.RemoveValue(packageKey, "ProductVersion");
			context.RemoveValue(packageKey, "ProductName");
			context.RemoveValue(packageKey, "CompanyName");
			context.RemoveValue(packageKey, "ID");
		}
	}

	/// <summary>
	/// Menus: the package's menu resource (id and version) in its satellite library.
	/// </summary>
	internal sealed class OBDELIXProvideMenuResourceAttribute : ADXVSPackageRegistrationAttribute
	{
		private int resourceId;
		private int version;

		public OBDELIXProvideMenuResourceAttribute(int resourceId, int version)
		{
			this.resourceId = resourceId;
			this.version = version;
		}

		public override void Register(OBDELIXRegistrationContext context)
		{
			using (Key menusKey = context.CreateKey("Menus"))
				menusKey.SetValue(context.ComponentType.GUID.ToString("B"), ", " + this.resourceId + ", " + this.version);
		}

		public override void Unregister(OBDELIXRegistrationContext context)
		{
			context.RemoveValue("Menus", context.ComponentType.GUID.ToString("B"));
		}
	}

	/// <summary>
	/// AutoLoadPackages\{context}: the package loads when that UI context becomes active.
	/// </summary>
	internal sealed class OBDELIXRegisterAutoLoadAttribute : ADXVSPackageRegistrationAttribute
	{
		private Guid loadGuid;

		public OBDELIXRegisterAutoLoadAttribute(string guid)
		{
			this.loadGuid = new Guid(guid);
		}

		private string AutoLoadKey
		{
			get {return @"AutoLoadPackages\" + this.loadGuid.ToString("B");}
		}

		public override void Register(OBDELIXRegistrationContext context)
		{
			using (Key autoLoadKey = context.CreateKey(this.AutoLoadKey))
				autoLoadKey.SetValue(context.ComponentType.GUID.ToString("B"), 0);
		}

		public override void Unregister(OBDELIXRegistrationContext context)
		{
			context.RemoveValue(this.AutoLoadKey, context.ComponentType.GUID.ToString("B"));
		}
	}

	/// <summary>
	/// The registry root that the package registers under, one key per Visual Studio version.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
	internal sealed class OBDELIXDefaultRegistryRootAttribute : Attribute
	{
		private string root;

		public OBDELIXDefaultRegistryRootAttribute(string root)
		{
			this.root = root;
		}

		public string Root
		{
			get {return this.root;}
		}
	}
}
