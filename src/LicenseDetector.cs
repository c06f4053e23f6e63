/*
 * Gathers facts about the local machine and its installed software: OS display name and edition,
 * hardware serial number, device identity, and an eight-character product key taken from WMI or
 * registry uninstall data. Most of these are cached in static fields. Because each cache is tested
 * with IsNullOrEmpty, an empty result is looked up again on the next call. Downloaded XML
 * catalogues in the shared data folder are then checked against the product key or serial number,
 * which lets GetDeviceType pick one of three device labels. Most lookups swallow exceptions and
 * return empty or false, so callers must treat those values as unknown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Win32;

internal static partial class LicenseDetector {
	/// <summary>
	/// Starts as null rather than empty; GetUiCulture tests it with IsNullOrWhiteSpace, so both
	/// states mean not yet read.
	/// </summary>
	private static string cachedUiCulture;
	/// <summary>
	/// Public and overwritten by every ReadInstalledVersion call; it holds the last value read, or
	/// empty before the first call.
	/// </summary>
	public static string StoredVersion = string.Empty;
	private static string cachedAppTitle = string.Empty;
	private static string cachedDataFolder = string.Empty;
	private static string cachedStartupPath = string.Empty;
	private static string cachedCultureCode = string.Empty;
	private static string cachedOsName = string.Empty;
	private static string cachedBaseUrl = string.Empty;
	/// <summary>
	/// These file names are decoded once during type initialization. The same values build both the
	/// download URLs below and the local paths that the catalogue checks open.
	/// </summary>
	public static string LGUpdateInstallerXml = StringDecoder.dt(-1626255810);
	public static string DriverXml = StringDecoder.dt(-1626255853);
	public static string VersionFileName = StringDecoder.dt(-1626255773);
	public static string FileSuffix = StringDecoder.dt(-1626255759);
	/// <summary>
	/// Static initializers run top to bottom, so these GetBaseUrl calls happen during type
	/// initialization. They run after the cache fields above have been set to empty. GetBaseUrl
	/// also reaches GetStartupPath, so both caches are already filled before any public method
	/// runs.
	/// </summary>
	public static string BasePathOne = string.Concat(LicenseDetector.GetBaseUrl(), StringDecoder.dt(-1626255799));
	public static string BasePathTwo = string.Concat(LicenseDetector.GetBaseUrl(), StringDecoder.dt(-1626255799));
	public static string ProgramPathA = string.Concat(LicenseDetector.GetBaseUrl(), StringDecoder.dt(-1626256961));
	public static string ProgramPathB = string.Concat(LicenseDetector.GetBaseUrl(), StringDecoder.dt(-1626256923));
	public static string ProgramPathC = string.Concat(LicenseDetector.GetBaseUrl(), StringDecoder.dt(-1626256942));
	public static string ProgramPathRoot = string.Concat(LicenseDetector.GetBaseUrl(), StringDecoder.dt(-1626257092));
	/// <summary>
	/// Joins the base address, a shared path segment and the catalogue file name. It must stay
	/// below the file-name fields it concatenates, or those would still be null here.
	/// </summary>
	public static string LGUpdateInstallerXmlUrl = string.Concat(LicenseDetector.GetBaseUrl(), StringDecoder.dt(-1626257125), LicenseDetector.LGUpdateInstallerXml);
	public static string DriverXmlUrl = string.Concat(LicenseDetector.GetBaseUrl(), StringDecoder.dt(-1626257125), LicenseDetector.DriverXml);
	/// <summary>
	/// Depends on ProgramPathRoot and FileSuffix, so it must stay below both of them.
	/// </summary>
	public static string ProgramRootFile = string.Concat(LicenseDetector.ProgramPathRoot, LicenseDetector.FileSuffix);
	/// <summary>
	/// This key and the next are decoded from the same identifier, so they always hold equal
	/// strings.
	/// </summary>
	public static string LGUpdateRecoveryKey = StringDecoder.dt(-1626257047);
	public static string LGUpdateKey = StringDecoder.dt(-1626257047);
	public static string LGUpdateCenterKey = StringDecoder.dt(-1626257230);
	public static string LGDnACenterPlusKey = StringDecoder.dt(-1626257161);
	private static string cachedSerialNumber = string.Empty;
	private static string cachedDeviceId = string.Empty;
	private static string cachedModelFileName = string.Empty;
	private static string cachedDeviceType = string.Empty;
	private static string cachedOfficeProductKey = string.Empty;
	/// <summary>
	/// Stays null until the first GetUpdateProducts call builds the list, then holds that one
	/// shared instance.
	/// </summary>
	private static List<LicenseDetector.UpdateProduct> updateProducts = null;
	public const string csNETWORK_LIST_MANAGER_CSID = "DCB00C01-570F-4A9B-8D69-199FDBA5723B";
	public const string Replace_MTM = "[MTM]";

	/// <summary>
	/// Reads only the first line of the version file in the startup folder. An empty file gives a
	/// zero-length array, so indexing it throws to the caller.
	/// </summary>
	public static string ReadInstalledVersion() {
		if (System.IO.File.Exists(LicenseDetector.GetStartupPath() + StringDecoder.dt(-1626257353) + LicenseDetector.VersionFileName))
		{
			LicenseDetector.StoredVersion = System.IO.File.ReadAllLines(LicenseDetector.GetStartupPath() + StringDecoder.dt(-1626257353) + LicenseDetector.VersionFileName)[0];
		}
		else
		{
			// A fixed default is stored and returned whenever the version file is absent.
			LicenseDetector.StoredVersion = StringDecoder.dt(-1626257345);
		}
		return LicenseDetector.StoredVersion;
	}

	public static string GetAppTitle() {
		return LicenseDetector.cachedAppTitle;
	}

	/// <summary>
	/// Plain setter with no caching logic; GetAppTitle returns empty until this has been called.
	/// </summary>
	public static void SetAppTitle(string text) {
		LicenseDetector.cachedAppTitle = text;
	}

	/// <summary>
	/// On the first call, builds a folder path under CommonApplicationData, creates each missing
	/// level, and widens its permissions. The path is cached even if creation failed, because
	/// CreateDirectoryPath swallows its own errors.
	/// </summary>
	public static string EnsureDataFolder() {
		if (string.IsNullOrEmpty(LicenseDetector.cachedDataFolder))
		{
			LicenseDetector.cachedDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + StringDecoder.dt(-1626257399);
			LicenseDetector.CreateDirectoryPath(LicenseDetector.cachedDataFolder);
			try
			{
				System.Security.AccessControl.DirectorySecurity accessControl = System.IO.Directory.GetAccessControl(LicenseDetector.cachedDataFolder);
				// WorldSid is the Everyone group, so every local account gets the rights listed
				// below.
				System.Security.Principal.SecurityIdentifier identity = new System.Security.Principal.SecurityIdentifier(System.Security.Principal.WellKnownSidType.WorldSid, null);
				// ContainerInherit and ObjectInherit make the rule apply to subfolders and files
				// created later, such as the downloaded catalogues. Permission changes are not
				// included, but Delete and WriteData are.
				accessControl.AddAccessRule(new System.Security.AccessControl.FileSystemAccessRule(identity, System.Security.AccessControl.FileSystemRights.ReadData | System.Security.AccessControl.FileSystemRights.WriteData | System.Security.AccessControl.FileSystemRights.AppendData | System.Security.AccessControl.FileSystemRights.ReadExtendedAttributes | System.Security.AccessControl.FileSystemRights.WriteExtendedAttributes | System.Security.AccessControl.FileSystemRights.ExecuteFile | System.Security.AccessControl.FileSystemRights.ReadAttributes | System.Security.AccessControl.FileSystemRights.WriteAttributes | System.Security.AccessControl.FileSystemRights.Delete | System.Security.AccessControl.FileSystemRights.ReadPermissions | System.Security.AccessControl.FileSystemRights.Synchronize, System.Security.AccessControl.InheritanceFlags.ContainerInherit | System.Security.AccessControl.InheritanceFlags.ObjectInherit, System.Security.AccessControl.PropagationFlags.None, System.Security.AccessControl.AccessControlType.Allow));
				// Any failure to read or write the ACL is ignored, and the folder path is still
				// returned with its existing permissions.
				System.IO.Directory.SetAccessControl(LicenseDetector.cachedDataFolder, accessControl);
			}
			catch (Exception)
			{
			}
		}
		return LicenseDetector.cachedDataFolder;
	}

	/// <summary>
	/// Application.StartupPath is read once and reused. The static URL fields already call this
	/// during type initialization.
	/// </summary>
	public static string GetStartupPath() {
		if (string.IsNullOrEmpty(LicenseDetector.cachedStartupPath))
		{
			LicenseDetector.cachedStartupPath = System.Windows.Forms.Application.StartupPath;
		}
		return LicenseDetector.cachedStartupPath;
	}

	public static string GetCultureCode() {
		if (string.IsNullOrEmpty(LicenseDetector.cachedCultureCode))
		{
			// The culture code comes from LocaleHelper on the first call; an empty result is
			// requested again each time.
			LicenseDetector.cachedCultureCode = LocaleHelper.GetCurrentLanguageInfo().CultureCode;
		}
		return LicenseDetector.cachedCultureCode;
	}

	public static string GetOsName() {
		if (string.IsNullOrEmpty(LicenseDetector.cachedOsName))
		{
			// ComposeOsName runs several WMI queries, so the composed name is cached after its
			// first non-empty result.
			LicenseDetector.cachedOsName = LicenseDetector.ComposeOsName();
		}
		return LicenseDetector.cachedOsName;
	}

	/// <summary>
	/// Maps the edition label from GetOsEditionName to a display name. It then adds a product-type
	/// suffix, a bitness suffix and a service-pack suffix. A label that matches no branch leaves
	/// the initial default name in place.
	/// </summary>
	private static string ComposeOsName() {
		string result = StringDecoder.dt(-1626257294);
		string bitness = string.Empty;
		// The service pack is read once up front and passed to AppendServicePack by every branch
		// that uses it.
		string servicePack = Environment.OSVersion.ServicePack;
		if (Environment.Is64BitOperatingSystem)
		{
			// In the earlier branches, 32-bit systems get an empty bitness suffix. The last two
			// branches replace this value with their own 64-bit and 32-bit suffixes.
			bitness = StringDecoder.dt(-1626257287);
		}
		string edition = LicenseDetector.GetOsEditionName(true);
		if (edition == null)
		{
			return result;
		}
		if (edition == StringDecoder.dt(-1626257344))
		{
			result = StringDecoder.dt(-1626256640);
		}
		else if (edition == StringDecoder.dt(-1626257321) || edition == StringDecoder.dt(-1626256485))
		{
			result = StringDecoder.dt(-1626256625);
		}
		else if (edition == StringDecoder.dt(-1626256408))
		{
			result = StringDecoder.dt(-1626256618);
		}
		else if (edition == StringDecoder.dt(-1626256474) || edition == StringDecoder.dt(-1626256387))
		{
			// Uses the Visual Basic Computer.Info full OS name to tell two variants apart by
			// substring. The bitness suffix follows whichever base name is picked.
			string fullName = new Microsoft.VisualBasic.Devices.Computer().Info.OSFullName;
			if (fullName.IndexOf(StringDecoder.dt(-1626256611)) >= 0 || fullName.IndexOf(StringDecoder.dt(-1626256513)) >= 0)
			{
				result = StringDecoder.dt(-1626256546) + bitness;
			}
			else
			{
				result = StringDecoder.dt(-1626256728) + bitness;
			}
			result = LicenseDetector.AppendServicePack(result, servicePack);
		}
		else if (edition == StringDecoder.dt(-1626256459))
		{
			result = StringDecoder.dt(-1626256754);
			// GetProductType parses a WMI property as an integer. A value not listed in this
			// switch leaves only the base name, with no suffix and no bitness.
			int productType = LicenseDetector.GetProductType();
			switch (productType)
			{
			case 6:
			case 16:
				result = result + StringDecoder.dt(-1626256747) + bitness;
				break;
			case 4:
				result = result + StringDecoder.dt(-1626256670) + bitness;
				break;
			case 3:
				result = result + StringDecoder.dt(-1626256657) + bitness;
				break;
			case 1:
				result = result + StringDecoder.dt(-1626256645) + bitness;
				break;
			case 2:
			case 5:
				result = result + StringDecoder.dt(-1626256704) + bitness;
				break;
			case 11:
				result = result + StringDecoder.dt(-1626256692) + bitness;
				break;
			}
			result = LicenseDetector.AppendServicePack(result, servicePack);
		}
		else if (edition == StringDecoder.dt(-1626256430))
		{
			result = StringDecoder.dt(-1626256679);
			// Passing false turns off the extra product codes and the default suffix, so an
			// unmatched code returns the base name unchanged.
			result = LicenseDetector.AppendEdition(result, bitness, LicenseDetector.GetProductType(), false);
			result = LicenseDetector.AppendServicePack(result, servicePack);
		}
		else if (edition == StringDecoder.dt(-1626256606) || edition == StringDecoder.dt(-1626256590))
		{
			if (edition == StringDecoder.dt(-1626256590))
			{
				result = StringDecoder.dt(-1626258047);
			}
			else
			{
				result = StringDecoder.dt(-1626258033);
			}
			// This branch replaces the bitness chosen at the top with its own pair of suffixes.
			// Here, unlike the earlier branches, 32-bit systems also get a suffix.
			if (Environment.Is64BitOperatingSystem)
			{
				bitness = StringDecoder.dt(-1626258026);
			}
			else
			{
				bitness = StringDecoder.dt(-1626258020);
			}
			// With extended set to true, AppendEdition also accepts codes 101 and 74. It always
			// adds some suffix, ending with a fallback.
			result = LicenseDetector.AppendEdition(result, bitness, LicenseDetector.GetProductType(), true);
			result = LicenseDetector.AppendServicePack(result, servicePack);
		}
		else if (edition == StringDecoder.dt(-1626256508))
		{
			result = StringDecoder.dt(-1626257968);
			if (Environment.Is64BitOperatingSystem)
			{
				bitness = StringDecoder.dt(-1626258026);
			}
			else
			{
				bitness = StringDecoder.dt(-1626258020);
			}
			result = LicenseDetector.AppendEdition(result, bitness, LicenseDetector.GetProductType(), true);
			result = LicenseDetector.AppendServicePack(result, servicePack);
		}
		return result;
	}

	/// <summary>
	/// Appends a separator and the service pack unless the pack is empty or equals one specific
	/// placeholder value. Otherwise it appends a different fixed suffix, so the text is always
	/// extended.
	/// </summary>
	private static string AppendServicePack(string text, string servicePack) {
		if (!string.IsNullOrEmpty(servicePack) && servicePack != StringDecoder.dt(-1626255731))
		{
			return text + StringDecoder.dt(-1626256709) + servicePack;
		}
		return text + StringDecoder.dt(-1626256767);
	}

	/// <summary>
	/// First maps known product-type codes to suffixes: 6 and 16 share one, and so do 2 and 5. Code
	/// 48 is handled only here, not in ComposeOsName's inline switch. Unknown codes fall through to
	/// keyword checks on the lowercased OS caption, and the first keyword found wins.
	/// </summary>
	private static string AppendEdition(string text, string bitness, int productType, bool extended) {
		switch (productType)
		{
		case 6:
		case 16:
			return text + StringDecoder.dt(-1626256747) + bitness;
		case 4:
			return text + StringDecoder.dt(-1626256670) + bitness;
		case 3:
			return text + StringDecoder.dt(-1626256657) + bitness;
		case 1:
			return text + StringDecoder.dt(-1626256645) + bitness;
		case 2:
		case 5:
			return text + StringDecoder.dt(-1626256704) + bitness;
		case 11:
			return text + StringDecoder.dt(-1626256692) + bitness;
		case 48:
			return text + StringDecoder.dt(-1626256864) + bitness;
		}
		// In extended mode, code 101 gets the same suffix as code 3. With extended false, code 101
		// falls through to the caption checks.
		if (extended && productType == 101)
		{
			return text + StringDecoder.dt(-1626256657) + bitness;
		}
		if (extended && productType == 74)
		{
			return text + StringDecoder.dt(-1626257942) + bitness;
		}
		// The caption is lowercased before matching, so the keyword strings only match if they are
		// written in lowercase. The order of the checks below decides ties when a caption contains
		// several keywords.
		string caption = LicenseDetector.ReadOsCaption().ToLowerInvariant();
		if (caption.Contains(StringDecoder.dt(-1626256795)))
		{
			return text + StringDecoder.dt(-1626256747) + bitness;
		}
		if (caption.Contains(StringDecoder.dt(-1626256778)))
		{
			return text + StringDecoder.dt(-1626256670) + bitness;
		}
		if (caption.Contains(StringDecoder.dt(-1626256830)))
		{
			return text + StringDecoder.dt(-1626256657) + bitness;
		}
		if (caption.Contains(StringDecoder.dt(-1626256809)))
		{
			return text + StringDecoder.dt(-1626256645) + bitness;
		}
		if (caption.Contains(StringDecoder.dt(-1626258016)))
		{
			return text + StringDecoder.dt(-1626256704) + bitness;
		}
		if (extended && caption.Contains(StringDecoder.dt(-1626257929)))
		{
			return text + StringDecoder.dt(-1626256864) + bitness;
		}
		if (extended && caption.Contains(StringDecoder.dt(-1626257923)))
		{
			return text + StringDecoder.dt(-1626257973) + bitness;
		}
		if (caption.Contains(StringDecoder.dt(-1626257993)))
		{
			return text + StringDecoder.dt(-1626256692) + bitness;
		}
		// Extended mode never returns the bare text: an unmatched caption gets the same suffix as
		// code 3.
		if (extended)
		{
			return text + StringDecoder.dt(-1626256657) + bitness;
		}
		return text;
	}

	/// <summary>
	/// Runs the same WMI query as GetProductType and keeps the chosen property from the last object
	/// returned. With no objects it returns empty. There is no try block here, so a query failure
	/// or a null property reaches the caller.
	/// </summary>
	private static string ReadOsCaption() {
		System.Management.ManagementObjectSearcher managementObjectSearcher = new System.Management.ManagementObjectSearcher(StringDecoder.dt(-1626256851));
		string text = string.Empty;
		foreach (System.Management.ManagementBaseObject managementBaseObject in managementObjectSearcher.Get())
		{
			System.Management.ManagementObject managementObject = managementBaseObject as System.Management.ManagementObject;
			if (managementObject != null)
			{
				text = managementObject[StringDecoder.dt(-1626256869)].ToString();
			}
		}
		return text;
	}

	/// <summary>
	/// Reads a different property of the same WMI query and parses it as an integer. If no object
	/// is returned, the text stays empty and int.Parse throws FormatException to the caller.
	/// </summary>
	public static int GetProductType() {
		System.Management.ManagementObjectSearcher managementObjectSearcher = new System.Management.ManagementObjectSearcher(StringDecoder.dt(-1626256851));
		string text = string.Empty;
		foreach (System.Management.ManagementBaseObject managementBaseObject in managementObjectSearcher.Get())
		{
			System.Management.ManagementObject managementObject = managementBaseObject as System.Management.ManagementObject;
			if (managementObject != null)
			{
				text = managementObject[StringDecoder.dt(-1626257954)].ToString();
			}
		}
		return int.Parse(text);
	}

	/// <summary>
	/// Chooses between two base addresses depending on whether a marker file exists in the startup
	/// folder. Any exception selects the second one. The choice is cached, and the static URL
	/// fields are built from it during type initialization, so it is fixed for the life of the
	/// process.
	/// </summary>
	public static string GetBaseUrl() {
		if (string.IsNullOrEmpty(LicenseDetector.cachedBaseUrl))
		{
			try
			{
				if (System.IO.File.Exists(LicenseDetector.GetStartupPath() + StringDecoder.dt(-1626258123)))
				{
					LicenseDetector.cachedBaseUrl = StringDecoder.dt(-1626258171);
				}
				else
				{
					LicenseDetector.cachedBaseUrl = StringDecoder.dt(-1626258053);
				}
			}
			catch (Exception)
			{
				LicenseDetector.cachedBaseUrl = StringDecoder.dt(-1626258053);
			}
		}
		return LicenseDetector.cachedBaseUrl;
	}

	public static string GetSerialNumber() {
		if (string.IsNullOrEmpty(LicenseDetector.cachedSerialNumber))
		{
			// ReadSerialNumber returns empty on failure. Empty is not cached, so the WMI query is
			// retried on each call until it returns a value, which is then upper-cased.
			LicenseDetector.cachedSerialNumber = LicenseDetector.ReadSerialNumber().ToUpperInvariant();
		}
		return LicenseDetector.cachedSerialNumber;
	}

	public static string GetDeviceId() {
		if (string.IsNullOrEmpty(LicenseDetector.cachedDeviceId))
		{
			try
			{
				// Uses the same WMI query as ReadSerialNumber and GetDeviceType and keeps the
				// value from the last object returned. A null property throws inside the try,
				// leaving the cache empty.
				System.Management.ManagementObjectSearcher managementObjectSearcher = new System.Management.ManagementObjectSearcher(StringDecoder.dt(-1626258272));
				foreach (System.Management.ManagementBaseObject managementBaseObject in managementObjectSearcher.Get())
				{
					System.Management.ManagementObject managementObject = managementBaseObject as System.Management.ManagementObject;
					if (managementObject != null)
					{
						LicenseDetector.cachedDeviceId = managementObject[StringDecoder.dt(-1626258289)].ToString();
					}
				}
			}
			catch (Exception)
			{
			}
		}
		return LicenseDetector.cachedDeviceId;
	}

	public static string GetModelFileName() {
		return LicenseDetector.cachedModelFileName;
	}

	public static void SetModelFileName(string text) {
		LicenseDetector.cachedModelFileName = text;
	}

	/// <summary>
	/// Chooses one of three labels: a default label, a second label used when nothing confirms the
	/// default, and a tablet label when IsTabletPC is set. The first pass is driven by WMI. If it
	/// leaves nothing, a fallback pass uses the registry and the catalogues.
	/// </summary>
	public static string GetDeviceType() {
		if (string.IsNullOrEmpty(LicenseDetector.cachedDeviceType))
		{
			try
			{
				System.Management.ManagementObjectSearcher managementObjectSearcher = new System.Management.ManagementObjectSearcher(StringDecoder.dt(-1626258272));
				foreach (System.Management.ManagementBaseObject managementBaseObject in managementObjectSearcher.Get())
				{
					System.Management.ManagementObject managementObject = managementBaseObject as System.Management.ManagementObject;
					if (managementObject != null)
					{
						// The same comparison value marks a special entry type in
						// MatchesCatalogue. When it matches, the catalogues decide the label and
						// the tablet check is skipped.
						if (managementObject[StringDecoder.dt(-1626258276)].ToString() == StringDecoder.dt(-1626258191))
						{
							if (LicenseDetector.MatchesCatalogues())
							{
								LicenseDetector.cachedDeviceType = StringDecoder.dt(-1626258183);
							}
							else
							{
								LicenseDetector.cachedDeviceType = StringDecoder.dt(-1626258239);
								// Any enabled entry in either catalogue upgrades the second label
								// back to the default label, even when the serial number or key
								// matched nothing.
								if (LicenseDetector.HasEnabledEntry())
								{
									LicenseDetector.cachedDeviceType = StringDecoder.dt(-1626258183);
								}
							}
						}
						else if (System.Windows.SystemParameters.IsTabletPC)
						{
							LicenseDetector.cachedDeviceType = StringDecoder.dt(-1626258231);
						}
						else
						{
							LicenseDetector.cachedDeviceType = StringDecoder.dt(-1626258183);
						}
					}
				}
			}
			catch (Exception)
			{
			}
			if (string.IsNullOrWhiteSpace(LicenseDetector.cachedDeviceType))
			{
				// An installed product found through the registry settles the label without any
				// catalogue. Otherwise HasProductMatch checks only the first catalogue, and the
				// last resort mirrors the enabled-entry upgrade above.
				if (LicenseDetector.HasInstalledProduct())
				{
					if (System.Windows.SystemParameters.IsTabletPC)
					{
						LicenseDetector.cachedDeviceType = StringDecoder.dt(-1626258231);
					}
					else
					{
						LicenseDetector.cachedDeviceType = StringDecoder.dt(-1626258183);
					}
				}
				else if (LicenseDetector.HasProductMatch())
				{
					LicenseDetector.cachedDeviceType = StringDecoder.dt(-1626258183);
				}
				else
				{
					LicenseDetector.cachedDeviceType = StringDecoder.dt(-1626258239);
					if (LicenseDetector.HasEnabledEntry())
					{
						LicenseDetector.cachedDeviceType = StringDecoder.dt(-1626258183);
					}
				}
			}
		}
		return LicenseDetector.cachedDeviceType;
	}

	/// <summary>
	/// Tries FindProductKey through WMI first, then falls back to four registry passes of
	/// decreasing strictness. Each pass accepts only subkey names longer than 33 characters whose
	/// characters 29 to 32 equal a fixed four-character code. The key returned is the eight
	/// characters from index 25, which end with that code.
	/// </summary>
	public static string GetOfficeProductKey() {
		if (string.IsNullOrEmpty(LicenseDetector.cachedOfficeProductKey))
		{
			try
			{
				LicenseDetector.cachedOfficeProductKey = LicenseDetector.FindProductKey();
				if (!string.IsNullOrWhiteSpace(LicenseDetector.cachedOfficeProductKey))
				{
					// A WMI result returns straight away and is already cached, so the registry is
					// never scanned.
					return LicenseDetector.cachedOfficeProductKey;
				}
				RegistryKey baseKey = null;
				// The registry view follows the OS bitness, so 64-bit systems read the native view
				// rather than the redirected 32-bit one.
				if (Environment.Is64BitOperatingSystem)
				{
					baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
				}
				else
				{
					baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
				}
				RegistryKey registryKey = baseKey.OpenSubKey(StringDecoder.dt(-1626258223), false);
				string[] subKeyNames = registryKey.GetSubKeyNames();
				// IsLongKeyName keeps only names longer than 33 characters. This guarantees
				// Substring(29, 4) and Substring(25, 8), which both need at least 33 characters,
				// cannot run past the end.
				foreach (string keyName in subKeyNames.Where(LicenseDetector.DelegateCache.Instance.IsLongKeyName))
				{
					RegistryKey entryKey = registryKey.OpenSubKey(keyName);
					foreach (string name in entryKey.GetSubKeyNames())
					{
						if (entryKey.OpenSubKey(name).GetValue(StringDecoder.dt(-1626258375)) != null)
						{
							string value = entryKey.OpenSubKey(name).GetValue(StringDecoder.dt(-1626258375)).ToString().ToUpperInvariant();
							if (value.Contains(StringDecoder.dt(-1626258424)) || value.Contains(StringDecoder.dt(-1626258410)))
							{
								if (keyName.Length > 33 && keyName.Substring(29, 4) == StringDecoder.dt(-1626255650))
								{
									// Example: a 38-character name gives Substring(25, 8) covering
									// indexes 25 to 32, and Substring(29, 4) checks the last four
									// of those. The break ends only the inner loop, so a later
									// matching key name can overwrite this result.
									LicenseDetector.cachedOfficeProductKey = keyName.Substring(25, 8);
									break;
								}
							}
						}
					}
				}
				// The second pass checks a different value name for a single marker. The third
				// pass uses the markers that FindProductKey tries first.
				if (string.IsNullOrEmpty(LicenseDetector.cachedOfficeProductKey))
				{
					foreach (string keyName in subKeyNames.Where(LicenseDetector.DelegateCache.Instance.IsLongKeyName))
					{
						RegistryKey entryKey = registryKey.OpenSubKey(keyName);
						foreach (string name in entryKey.GetSubKeyNames())
						{
							if (entryKey.OpenSubKey(name).GetValue(StringDecoder.dt(-1626258330)) != null)
							{
								string value = entryKey.OpenSubKey(name).GetValue(StringDecoder.dt(-1626258330)).ToString().ToUpperInvariant();
								if (value.Contains(StringDecoder.dt(-1626258318)) && keyName.Length > 33 && keyName.Substring(29, 4) == StringDecoder.dt(-1626255650))
								{
									LicenseDetector.cachedOfficeProductKey = keyName.Substring(25, 8);
									break;
								}
							}
						}
					}
				}
				if (string.IsNullOrEmpty(LicenseDetector.cachedOfficeProductKey))
				{
					foreach (string keyName in subKeyNames.Where(LicenseDetector.DelegateCache.Instance.IsLongKeyName))
					{
						RegistryKey entryKey = registryKey.OpenSubKey(keyName);
						foreach (string name in entryKey.GetSubKeyNames())
						{
							if (entryKey.OpenSubKey(name).GetValue(StringDecoder.dt(-1626258375)) != null)
							{
								string value = entryKey.OpenSubKey(name).GetValue(StringDecoder.dt(-1626258375)).ToString().ToUpperInvariant();
								if (value.Contains(StringDecoder.dt(-1626258307)) || value.Contains(StringDecoder.dt(-1626258353)))
								{
									if (keyName.Length > 33 && keyName.Substring(29, 4) == StringDecoder.dt(-1626255650))
									{
										LicenseDetector.cachedOfficeProductKey = keyName.Substring(25, 8);
										break;
									}
								}
							}
						}
					}
				}
				// The last pass ignores values entirely and takes the first long key name carrying
				// the code. Its break leaves its only loop, so here the first match wins.
				if (string.IsNullOrEmpty(LicenseDetector.cachedOfficeProductKey))
				{
					foreach (string keyName in subKeyNames.Where(LicenseDetector.DelegateCache.Instance.IsLongKeyName))
					{
						if (keyName.Length > 33 && keyName.Substring(29, 4) == StringDecoder.dt(-1626255650))
						{
							LicenseDetector.cachedOfficeProductKey = keyName.Substring(25, 8);
							break;
						}
					}
				}
			}
			catch (Exception)
			{
			}
		}
		return LicenseDetector.cachedOfficeProductKey;
	}

	/// <summary>
	/// Lazily builds the four update components and caches the same list instance. Callers that
	/// modify the returned list change what later calls see.
	/// </summary>
	public static List<LicenseDetector.UpdateProduct> GetUpdateProducts() {
		if (LicenseDetector.updateProducts == null)
		{
			LicenseDetector.updateProducts = new List<LicenseDetector.UpdateProduct>();
			LicenseDetector.UpdateProduct item = new LicenseDetector.UpdateProduct { Product = UpdateSettings.UpdateComponent.LGUpdateRecovery, UninstallKey = StringDecoder.dt(-1626258344), DisplayName = StringDecoder.dt(-1626257525) };
			// UpdateProduct is a struct, so Add stores a copy. Reassigning item's fields
			// afterwards does not change the entries already added.
			LicenseDetector.updateProducts.Add(item);
			item.Product = UpdateSettings.UpdateComponent.LGUpdate;
			// The first two components use the same uninstall key value.
			item.UninstallKey = StringDecoder.dt(-1626258344);
			item.DisplayName = StringDecoder.dt(-1626257440);
			LicenseDetector.updateProducts.Add(item);
			item.Product = UpdateSettings.UpdateComponent.LGUpdateCenter;
			item.UninstallKey = StringDecoder.dt(-1626257424);
			item.DisplayName = StringDecoder.dt(-1626257629);
			LicenseDetector.updateProducts.Add(item);
			item.Product = UpdateSettings.UpdateComponent.LGDnACenterPlus;
			item.UninstallKey = StringDecoder.dt(-1626257612);
			item.DisplayName = StringDecoder.dt(-1626257561);
			LicenseDetector.updateProducts.Add(item);
		}
		return LicenseDetector.updateProducts;
	}

	/// <summary>
	/// Collects WMI objects whose name property starts with a fixed prefix and whose status-like
	/// property equals a fixed value. It then searches them in three passes by product-name marker
	/// and returns the first hit in list order. These key names sit four characters further in than
	/// the registry names in GetOfficeProductKey, so the offsets here are 33 and 29.
	/// </summary>
	public static string FindProductKey() {
		string text = string.Empty;
		try
		{
			List<LicenseDetector.RegistryEntry> list = new List<LicenseDetector.RegistryEntry>();
			System.Management.ManagementObjectSearcher managementObjectSearcher = new System.Management.ManagementObjectSearcher(StringDecoder.dt(-1626257538));
			foreach (System.Management.ManagementObject managementObject in managementObjectSearcher.Get())
			{
				if (managementObject[StringDecoder.dt(-1626257758)] != null && managementObject[StringDecoder.dt(-1626257741)] != null && managementObject[StringDecoder.dt(-1626257741)].ToString().ToUpperInvariant() == StringDecoder.dt(-1626257730) && managementObject[StringDecoder.dt(-1626257758)].ToString().ToUpperInvariant().StartsWith(StringDecoder.dt(-1626257787)))
				{
					LicenseDetector.RegistryEntry item = new LicenseDetector.RegistryEntry
					{
						KeyName = managementObject[StringDecoder.dt(-1626257758)].ToString().ToUpperInvariant()
					};
					if (managementObject[StringDecoder.dt(-1626257773)] != null)
					{
						item.ProductName = managementObject[StringDecoder.dt(-1626257773)].ToString().ToUpperInvariant();
					}
					// The product name falls back to a second property when the first is absent or
					// blank. If both are missing, ProductName stays null.
					if (string.IsNullOrWhiteSpace(item.ProductName) && managementObject[StringDecoder.dt(-1626257763)] != null)
					{
						item.ProductName = managementObject[StringDecoder.dt(-1626257763)].ToString().ToUpperInvariant();
					}
					list.Add(item);
				}
			}
			foreach (LicenseDetector.RegistryEntry temp in list)
			{
				if (temp.KeyName.ToUpperInvariant().StartsWith(StringDecoder.dt(-1626257787)))
				{
					// A null ProductName makes Contains throw. The catch then ends the whole
					// search and returns empty, even if later entries would have matched.
					if (temp.ProductName.Contains(StringDecoder.dt(-1626258307)) || temp.ProductName.Contains(StringDecoder.dt(-1626258353)))
					{
						// A length of at least 38 keeps Substring(33, 4) and Substring(29, 8) in
						// range; 29 + 8 = 37.
						if (temp.KeyName.ToUpperInvariant().Length >= 38 && temp.KeyName.ToUpperInvariant().Substring(33, 4) == StringDecoder.dt(-1626255650))
						{
							text = temp.KeyName.ToUpperInvariant().Substring(29, 8);
							return text;
						}
					}
				}
			}
			// The marker pairs are tried in the opposite priority to GetOfficeProductKey's
			// registry passes: the markers of its third pass come first here.
			foreach (LicenseDetector.RegistryEntry temp2 in list)
			{
				if (temp2.KeyName.ToUpperInvariant().StartsWith(StringDecoder.dt(-1626257787)))
				{
					if (temp2.ProductName.ToUpperInvariant().Contains(StringDecoder.dt(-1626258424)) || temp2.ProductName.ToUpperInvariant().Contains(StringDecoder.dt(-1626258410)))
					{
						if (temp2.KeyName.ToUpperInvariant().Length >= 38 && temp2.KeyName.ToUpperInvariant().Substring(33, 4) == StringDecoder.dt(-1626255650))
						{
							text = temp2.KeyName.ToUpperInvariant().Substring(29, 8);
							return text;
						}
					}
				}
			}
			foreach (LicenseDetector.RegistryEntry temp3 in list)
			{
				if (temp3.KeyName.ToUpperInvariant().StartsWith(StringDecoder.dt(-1626257787)) && temp3.ProductName.ToUpperInvariant().Contains(StringDecoder.dt(-1626258318)) && temp3.KeyName.ToUpperInvariant().Length >= 38 && temp3.KeyName.ToUpperInvariant().Substring(33, 4) == StringDecoder.dt(-1626255650))
				{
					text = temp3.KeyName.ToUpperInvariant().Substring(29, 8);
					return text;
				}
			}
		}
		catch (Exception)
		{
		}
		return text;
	}

	/// <summary>
	/// Keeps the property from the last WMI object returned. Any failure, including a null
	/// property, gives empty, which GetSerialNumber will retry.
	/// </summary>
	public static string ReadSerialNumber() {
		string result = string.Empty;
		try
		{
			System.Management.ManagementObjectSearcher managementObjectSearcher = new System.Management.ManagementObjectSearcher(StringDecoder.dt(-1626258272));
			foreach (System.Management.ManagementBaseObject managementBaseObject in managementObjectSearcher.Get())
			{
				System.Management.ManagementObject managementObject = managementBaseObject as System.Management.ManagementObject;
				if (managementObject != null)
				{
					result = managementObject[StringDecoder.dt(-1626257677)].ToString();
				}
			}
		}
		catch (Exception)
		{
		}
		return result;
	}

	/// <summary>
	/// Returns one of two labels for major version 10, split at build 22000, with
	/// includeArchitecture picking which form. Any other major version, or an error, returns empty.
	/// The version comes from WMI and falls back to Environment.OSVersion.
	/// </summary>
	public static string GetOsEditionName(bool includeArchitecture) {
		string result;
		Version version;
		string value = string.Empty;
		OperatingSystem operatingSystem = Environment.OSVersion;
		try
		{
			System.Management.ManagementObjectSearcher managementObjectSearcher = new System.Management.ManagementObjectSearcher(StringDecoder.dt(-1626257665));
			foreach (System.Management.ManagementBaseObject managementBaseObject in managementObjectSearcher.Get())
			{
				System.Management.ManagementObject managementObject = managementBaseObject as System.Management.ManagementObject;
				if (managementObject != null)
				{
					value = managementObject[StringDecoder.dt(-1626257883)].ToString();
					// Only the first object is used, unlike the other WMI readers here, which keep
					// the last one.
					break;
				}
			}
			if (!string.IsNullOrEmpty(value.Trim()))
			{
				// The Version constructor needs at least major.minor. A value such as "10" throws,
				// and the catch below falls back to Environment.OSVersion.
				version = new Version(value);
			}
			else
			{
				version = operatingSystem.Version;
			}
		}
		catch
		{
			version = operatingSystem.Version;
		}
		try
		{
			if (version.Major == 10)
			{
				// Example: "10.0.19045" parses to Major 10 and Build 19045, which is below 22000,
				// so the lower pair of labels applies. A two-part version has Build -1 and lands
				// there too.
				if (version.Build >= 22000)
				{
					if (includeArchitecture)
					{
						result = StringDecoder.dt(-1626257865);
					}
					else
					{
						result = StringDecoder.dt(-1626257914);
					}
				}
				else if (includeArchitecture)
				{
					result = StringDecoder.dt(-1626256508);
				}
				else
				{
					result = StringDecoder.dt(-1626257968);
				}
			}
			else
			{
				result = string.Empty;
			}
		}
		catch
		{
			result = string.Empty;
		}
		return result;
	}

	/// <summary>
	/// Scans two levels of subkeys below one registry path. It returns true as soon as a grandchild
	/// key meets any one of three value tests. Errors on a single key are skipped, so one
	/// unreadable entry does not stop the scan. A missing root path ends in the outer catch, which
	/// returns false.
	/// </summary>
	public static bool HasInstalledProduct() {
		try
		{
			RegistryKey baseKey = null;
			if (Environment.Is64BitOperatingSystem)
			{
				baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
			}
			else
			{
				baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
			}
			RegistryKey registryKey = baseKey.OpenSubKey(StringDecoder.dt(-1626257908), false);
			foreach (string deviceName in registryKey.GetSubKeyNames())
			{
				RegistryKey deviceKey = registryKey.OpenSubKey(deviceName);
				foreach (string name in deviceKey.GetSubKeyNames())
				{
					try
					{
						if (deviceKey.OpenSubKey(name).GetValueNames().Contains(StringDecoder.dt(-1626258330)) && deviceKey.OpenSubKey(name, false).GetValue(StringDecoder.dt(-1626258330)).ToString().ToUpperInvariant() == StringDecoder.dt(-1626257797))
						{
							return true;
						}
						// Both sides are upper-cased, so this test ignores case. The first test
						// instead needs the whole value to equal the marker.
						if (deviceKey.OpenSubKey(name).GetValueNames().Contains(StringDecoder.dt(-1626257851)) && deviceKey.OpenSubKey(name).GetValue(StringDecoder.dt(-1626257851)).ToString().ToUpperInvariant().Contains(StringDecoder.dt(-1626257833).ToUpperInvariant()))
						{
							return true;
						}
						if (deviceKey.OpenSubKey(name).GetValueNames().Contains(StringDecoder.dt(-1626258375)) && deviceKey.OpenSubKey(name).GetValue(StringDecoder.dt(-1626258375)).ToString().ToUpperInvariant().Contains(StringDecoder.dt(-1626257797)))
						{
							return true;
						}
					}
					catch (Exception)
					{
					}
				}
			}
		}
		catch (Exception)
		{
		}
		return false;
	}

	// Loads a downloaded catalogue and closes the file again, so that it can be deleted later.
	public static XElement LoadXmlFile(string fileName) {
		using (System.IO.FileStream stream = System.IO.File.OpenRead(fileName))
		{
			return XElement.Load(stream);
		}
	}

	/// <summary>
	/// The second catalogue is loaded only when the first finds no match. LoadXmlFile throws for a
	/// missing file, and that exception passes through to the caller.
	/// </summary>
	public static bool MatchesCatalogues() {
		bool flag = LicenseDetector.MatchesCatalogue(LicenseDetector.EnsureDataFolder() + StringDecoder.dt(-1626257353) + LicenseDetector.LGUpdateInstallerXml);
		if (flag)
		{
			return flag;
		}
		flag = LicenseDetector.MatchesCatalogue(LicenseDetector.EnsureDataFolder() + StringDecoder.dt(-1626257353) + LicenseDetector.DriverXml);
		return flag;
	}

	/// <summary>
	/// A non-empty product key takes precedence: when one exists, the serial number is never
	/// checked. GetOfficeProductKey may run the WMI and registry scans the first time it is called.
	/// </summary>
	private static bool MatchesCatalogue(string fileName) {
		LicenseDetector.XmlLicenseQuery query = new LicenseDetector.XmlLicenseQuery();
		query.SerialNumber = LicenseDetector.GetSerialNumber();
		query.ProductKey = LicenseDetector.GetOfficeProductKey();
		XElement root = LicenseDetector.LoadXmlFile(fileName);
		if (!string.IsNullOrEmpty(query.ProductKey))
		{
			// Finds entries two levels down whose comma-separated key attribute lists the product
			// key exactly. Nothing is trimmed and case must match.
			IEnumerable<XElement> entries = root.Descendants(StringDecoder.dt(-1626259038)).Descendants(StringDecoder.dt(-1626259031)).Where(query.HasProductKey);
			if (entries.Any())
			{
				foreach (XElement entry in entries)
				{
					// Reading .Value requires every matched entry to carry this type attribute. A
					// missing attribute throws to the caller.
					if (entry.Attribute(StringDecoder.dt(-1626259018)).Value == StringDecoder.dt(-1626258191))
					{
						// This searches the children of all matched entries, not only the current
						// one. Children must list the key and be enabled themselves.
						IEnumerable<XElement> children = entries.Descendants(StringDecoder.dt(-1626259065));
						foreach (XElement child in children.Where(query.HasProductKey))
						{
							if (LicenseDetector.HasEnabledAttribute(child))
							{
								return true;
							}
						}
					}
					if (LicenseDetector.HasEnabledAttribute(entry))
					{
						return true;
					}
				}
			}
			else
			{
				// When no entry lists the key, individual children under every entry are checked
				// instead.
				IEnumerable<XElement> children = root.Descendants(StringDecoder.dt(-1626259038)).Descendants(StringDecoder.dt(-1626259031)).Descendants(StringDecoder.dt(-1626259065));
				foreach (XElement child in children.Where(query.HasProductKey))
				{
					if (LicenseDetector.HasEnabledAttribute(child))
					{
						return true;
					}
				}
			}
		}
		else if (!string.IsNullOrEmpty(query.SerialNumber))
		{
			IEnumerable<XElement> children = root.Descendants(StringDecoder.dt(-1626259038)).Descendants(StringDecoder.dt(-1626259031)).Descendants(StringDecoder.dt(-1626259065));
			// Each child's text is treated as a comma-separated pattern list and matched against
			// the serial number by MatchesPattern.
			foreach (XElement child in children.Where(query.MatchesSerialNumber))
			{
				if (LicenseDetector.HasEnabledAttribute(child))
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// A missing attribute counts as not enabled. The value is upper-cased and trimmed before
	/// comparing, so letter case and surrounding whitespace are ignored.
	/// </summary>
	private static bool HasEnabledAttribute(XElement element) {
		XAttribute attribute = element.Attribute(StringDecoder.dt(-1626259050));
		return attribute != null && attribute.Value.ToUpperInvariant().Trim() == StringDecoder.dt(-1626258976);
	}

	/// <summary>
	/// Ignores the serial number and key entirely and only asks whether any entry is enabled. The
	/// second catalogue is loaded only when the first has none.
	/// </summary>
	public static bool HasEnabledEntry() {
		IEnumerable<XElement> entries = LicenseDetector.LoadXmlFile(LicenseDetector.EnsureDataFolder() + StringDecoder.dt(-1626257353) + LicenseDetector.LGUpdateInstallerXml).Descendants(StringDecoder.dt(-1626259038)).Descendants(StringDecoder.dt(-1626259031)).Where(LicenseDetector.HasEnabledAttribute);
		if (!entries.Any())
		{
			entries = LicenseDetector.LoadXmlFile(LicenseDetector.EnsureDataFolder() + StringDecoder.dt(-1626257353) + LicenseDetector.DriverXml).Descendants(StringDecoder.dt(-1626259038)).Descendants(StringDecoder.dt(-1626259031)).Where(LicenseDetector.HasEnabledAttribute);
		}
		return entries.Any();
	}

	/// <summary>
	/// Checks only the first catalogue and, unlike MatchesCatalogue, never looks at the enabled
	/// attribute. Listing the key or matching the serial pattern is enough.
	/// </summary>
	public static bool HasProductMatch() {
		LicenseDetector.ProductMatchQuery query = new LicenseDetector.ProductMatchQuery();
		query.SerialNumber = LicenseDetector.GetSerialNumber();
		query.ProductKey = LicenseDetector.GetOfficeProductKey();
		XElement root = LicenseDetector.LoadXmlFile(LicenseDetector.EnsureDataFolder() + StringDecoder.dt(-1626257353) + LicenseDetector.LGUpdateInstallerXml);
		if (!string.IsNullOrEmpty(query.ProductKey))
		{
			IEnumerable<XElement> entries = root.Descendants(StringDecoder.dt(-1626259038)).Descendants(StringDecoder.dt(-1626259031)).Where(query.HasProductKey);
			if (entries.Any())
			{
				foreach (XElement entry in entries)
				{
					if (!string.IsNullOrEmpty(entry.Attribute(StringDecoder.dt(-1626255829)).Value))
					{
						// Repeats the exact split comparison that HasProductKey applied when
						// filtering, so the first matched entry with a non-empty list returns
						// true.
						foreach (string key in entry.Attribute(StringDecoder.dt(-1626255829)).Value.Split(new char[] { ',' }))
						{
							if (key == query.ProductKey)
							{
								return true;
							}
						}
					}
				}
			}
			else if (root.Descendants(StringDecoder.dt(-1626259038)).Descendants(StringDecoder.dt(-1626259031)).Descendants(StringDecoder.dt(-1626259065)).Any(query.HasProductKey))
			{
				return true;
			}
		}
		else if (!string.IsNullOrEmpty(query.SerialNumber))
		{
			if (root.Descendants(StringDecoder.dt(-1626259038)).Descendants(StringDecoder.dt(-1626259031)).Descendants(StringDecoder.dt(-1626259065)).Any(query.MatchesSerialNumber))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Tries each comma-separated pattern in turn. Each one is rebuilt into a candidate string from
	/// the value and compared with the value case-insensitively. Ordinary characters are copied.
	/// One marker copies the value's character at the current candidate length, and another copies
	/// the rest of the value. A span marker copies the value's text up to the next run of ordinary
	/// characters.
	/// </summary>
	private static bool MatchesPattern(string patterns, string value) {
		// An empty patterns string splits into one empty pattern, which builds an empty candidate
		// and so matches only an empty value.
		string[] patternList = patterns.Split(new char[] { ',' });
		for (int index = 0; index < patternList.Length; index++)
		{
			try
			{
				string pattern = patternList[index];
				string built = string.Empty;
				for (int position = 0; position < pattern.Length; position++)
				{
					string symbol = pattern.Substring(position, 1);
					if (symbol == StringDecoder.dt(-1626258962))
					{
						string literal = string.Empty;
						// Gathers the ordinary characters that follow the span marker, stopping at
						// the next marker. The outer loop still visits and copies those characters
						// itself afterwards.
						for (int next = position + 1; next < pattern.Length; next++)
						{
							string nextSymbol = pattern.Substring(next, 1);
							if (nextSymbol == StringDecoder.dt(-1626258954) || nextSymbol == StringDecoder.dt(-1626258946) || nextSymbol == StringDecoder.dt(-1626258962))
							{
								break;
							}
							literal = string.Format(StringDecoder.dt(-1626259002), literal, nextSymbol);
						}
						if (!string.IsNullOrEmpty(literal))
						{
							int start = value.IndexOf(built);
							if (start == -1)
							{
								// Inside the character loop, continue moves on to the next pattern
								// character and leaves the candidate unchanged. It does not skip
								// to the next pattern.
								continue;
							}
							int end = value.IndexOf(literal, start + built.Length);
							if (end == -1)
							{
								continue;
							}
							// Example: with a 2-character candidate found at index 0 and the
							// literal found at index 5, this takes Substring(2, 3), the three
							// value characters between them.
							literal = value.Substring(start + built.Length, end - (start + built.Length));
							built = string.Format(StringDecoder.dt(-1626259002), built, literal);
							continue;
						}
						// A span marker with no ordinary characters after it only takes the rest
						// of the value when the pattern ends with the span marker.
						if (!pattern.EndsWith(StringDecoder.dt(-1626258962)) || value.Length < built.Length)
						{
							continue;
						}
						built = string.Format(StringDecoder.dt(-1626259002), built, value.Substring(built.Length));
					}
					else if (symbol == StringDecoder.dt(-1626258954))
					{
						if (value.Length < built.Length)
						{
							continue;
						}
						// When the value has no character left at the candidate's length,
						// Substring throws and the catch abandons this pattern for the next one.
						built = string.Format(StringDecoder.dt(-1626259002), built, value.Substring(built.Length, 1));
					}
					else if (symbol == StringDecoder.dt(-1626258946))
					{
						if (value.Length < built.Length)
						{
							continue;
						}
						built = string.Format(StringDecoder.dt(-1626259002), built, value.Substring(built.Length));
					}
					else
					{
						built = string.Format(StringDecoder.dt(-1626259002), built, pattern.Substring(position, 1));
					}
				}
				if (value.ToUpperInvariant() == built.ToUpperInvariant())
				{
					return true;
				}
			}
			catch (Exception)
			{
			}
		}
		return false;
	}

	/// <summary>
	/// Applies only when the serial number's second dash-separated segment starts with a fixed
	/// prefix. In that case it reads a registry value and returns true only for an integer value of
	/// 1. A serial with no dash, a missing key, or a value of another type all give false.
	/// </summary>
	public static bool IsFlagEnabled() {
		bool flag = false;
		try
		{
			string[] array = LicenseDetector.GetSerialNumber().Split(new char[] { '-' });
			if (array.Length > 1 && array[1].ToUpperInvariant().StartsWith(StringDecoder.dt(-1626258991)))
			{
				RegistryKey baseKey;
				string path = StringDecoder.dt(-1626258983);
				if (Environment.Is64BitOperatingSystem)
				{
					baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
				}
				else
				{
					baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
				}
				RegistryKey registryKey = baseKey.OpenSubKey(path, false);
				if (registryKey != null)
				{
					object value = registryKey.GetValue(StringDecoder.dt(-1626259194), null);
					// Unboxing with (int) throws for a non-integer value, and the catch turns that
					// into false.
					if (value != null && (int)value == 1)
					{
						flag = true;
					}
				}
			}
		}
		catch (Exception)
		{
		}
		return flag;
	}

	/// <summary>
	/// Splits on backslashes and rebuilds the path one segment at a time, creating each missing
	/// prefix. The first segment only starts the path and is never created. Errors are swallowed,
	/// so callers cannot tell whether the folder now exists.
	/// </summary>
	public static void CreateDirectoryPath(string path) {
		try
		{
			if (!System.IO.Directory.Exists(path))
			{
				string[] array = path.Split(new char[] { '\\' });
				System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
				foreach (string text in array)
				{
					if (string.IsNullOrEmpty(stringBuilder.ToString()))
					{
						stringBuilder.Append(text);
					}
					else
					{
						// Example: "C:\A\B" has three segments, so only the second and third
						// prefixes lead to an existence check and a create.
						stringBuilder.Append(string.Format(StringDecoder.dt(-1626259178), text));
						if (!System.IO.Directory.Exists(stringBuilder.ToString()))
						{
							System.IO.Directory.CreateDirectory(stringBuilder.ToString());
						}
					}
				}
			}
		}
		catch (Exception)
		{
		}
	}

	/// <summary>
	/// Builds a culture-specific file path from the startup folder and falls back to a
	/// culture-neutral file when it is missing. Application.StartupPath is read here directly
	/// rather than through the cache.
	/// </summary>
	public static Uri GetSplashUri() {
		string startupPath = System.Windows.Forms.Application.StartupPath;
		Uri uri = new Uri(startupPath + StringDecoder.dt(-1626259101) + LicenseDetector.GetUiCulture() + StringDecoder.dt(-1626259077), UriKind.Absolute);
		// OriginalString keeps the text exactly as it was passed in, so the existence check uses
		// the path as built.
		if (!System.IO.File.Exists(uri.OriginalString))
		{
			uri = new Uri(startupPath + StringDecoder.dt(-1626259129), UriKind.Absolute);
		}
		return uri;
	}

	/// <summary>
	/// Caches the UI culture of whichever thread calls first; later callers on other threads get
	/// that same value.
	/// </summary>
	public static string GetUiCulture() {
		if (string.IsNullOrWhiteSpace(LicenseDetector.cachedUiCulture))
		{
			LicenseDetector.cachedUiCulture = System.Threading.Thread.CurrentThread.CurrentUICulture.ToString();
		}
		return LicenseDetector.cachedUiCulture;
	}

	[Serializable]
	private sealed partial class DelegateCache {
		public static readonly LicenseDetector.DelegateCache Instance = new LicenseDetector.DelegateCache();

		public bool IsLongKeyName(string keyName) {
			return keyName.Length > 33;
		}
	}

	private sealed partial class XmlLicenseQuery {
		public string ProductKey;
		public string SerialNumber;

		public bool HasProductKey(XElement element) {
			// A missing attribute counts as an empty list. Matching is exact and case-sensitive,
			// so "A, B" does not list "B" because of the space.
			return ((string)element.Attribute(StringDecoder.dt(-1626255829)) ?? string.Empty).Split(new char[] { ',' }).Contains(this.ProductKey);
		}

		public bool MatchesSerialNumber(XElement element) {
			return LicenseDetector.MatchesPattern(element.Value, this.SerialNumber);
		}
	}

	private sealed partial class ProductMatchQuery {
		public string ProductKey;
		public string SerialNumber;

		public bool HasProductKey(XElement element) {
			return ((string)element.Attribute(StringDecoder.dt(-1626255829)) ?? string.Empty).Split(new char[] { ',' }).Contains(this.ProductKey);
		}

		public bool MatchesSerialNumber(XElement element) {
			return LicenseDetector.MatchesPattern(element.Value, this.SerialNumber);
		}
	}

	/// <summary>
	/// Holds one WMI object collected by FindProductKey. KeyName is always upper-cased, and
	/// ProductName may remain null.
	/// </summary>
	private struct RegistryEntry {
		public string ProductName;
		public string KeyName;
	}

	/// <summary>
	/// One update component with its uninstall key and display name, as filled in by
	/// GetUpdateProducts.
	/// </summary>
	public struct UpdateProduct {
		public UpdateSettings.UpdateComponent Product;
		public string UninstallKey;
		public string DisplayName;
		public string supported_mcc;
	}
}
