/*
 * Opens a registry subkey for writing or for reading only. It returns null instead of throwing
 * when the parent is null, the path is blank, the key is absent, or opening fails with a disposed,
 * security or access error. The caller owns any key returned and must dispose it.
 */
namespace Tekla
{
	using System;
	using System.Security;
	using System.Security.AccessControl;

	public static class RegistryExtensions
	{
		public static Microsoft.Win32.RegistryKey OpenWritableRegistryKey(this Microsoft.Win32.RegistryKey parentKey, string path)
		{
			Microsoft.Win32.RegistryKey registryKey = null;
			if (parentKey == null || string.IsNullOrWhiteSpace(path))
			{
				return null;
			}

			try
			{
				// These rights allow reading, setting values, creating and enumerating subkeys,
				// change notification and reading permissions, but not deletion.
				registryKey = parentKey.OpenSubKey(path,
					Microsoft.Win32.RegistryKeyPermissionCheck.ReadWriteSubTree,
					RegistryRights.QueryValues | RegistryRights.SetValue | RegistryRights.CreateSubKey | RegistryRights.EnumerateSubKeys | RegistryRights.Notify | RegistryRights.ReadPermissions);
				if (registryKey != null)
				{
					DebugOutput.WriteLine(null, "Found registry key with {0} sub keys and {1} values.", registryKey.SubKeyCount, registryKey.ValueCount);
				}
			}
			catch (ObjectDisposedException)
			{
				// A disposed parent key gives null, the same result as a missing key.
				registryKey = null;
			}
			catch (SecurityException)
			{
				registryKey = null;
			}
			catch (System.UnauthorizedAccessException)
			{
				registryKey = null;
			}

			return registryKey;
		}

		public static Microsoft.Win32.RegistryKey OpenReadOnlyRegistryKey(this Microsoft.Win32.RegistryKey parentKey, string path)
		{
			Microsoft.Win32.RegistryKey registryKey = null;
			if (parentKey == null || string.IsNullOrWhiteSpace(path))
			{
				return null;
			}

			try
			{
				// ExecuteKey grants read access only, so the returned key cannot be modified.
				registryKey = parentKey.OpenSubKey(path,
					Microsoft.Win32.RegistryKeyPermissionCheck.ReadSubTree,
					RegistryRights.ExecuteKey);
				if (registryKey != null)
				{
					DebugOutput.WriteLine(null, "Found registry key with {0} sub keys and {1} values.", registryKey.SubKeyCount, registryKey.ValueCount);
				}
			}
			catch (ObjectDisposedException)
			{
				registryKey = null;
			}
			catch (SecurityException)
			{
				registryKey = null;
			}
			catch (System.UnauthorizedAccessException)
			{
				registryKey = null;
			}

			return registryKey;
		}
	}
}
