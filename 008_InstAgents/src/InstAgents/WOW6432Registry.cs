/*
 * Mirrors a registry subtree under HKLM SOFTWARE into the Wow6432Node view on install, and removes
 * that mirror on uninstall. InstallWOWReg copies values and subkeys recursively through CopyKey
 * and RecurseCopyKey. UnInstallWOWReg deletes the mirrored tree, then removes its parent only if
 * the parent is left empty. Registry errors are swallowed throughout.
 */
using System;
using Microsoft.Win32;

namespace InstAgents
{
    static class WOW6432Registry
    {
        /// <summary>
        /// Creates or opens the target first, then copies only if the source exists. Errors are
        /// swallowed, and the method returns true in every case.
        /// </summary>
        private static bool CopyKey(RegistryKey parentKey, string sSourceKey, string sTargetKey)
        {
            RegistryKey destinationKey = null;
            RegistryKey sourceKey = null;

            try
            {
                destinationKey = parentKey.CreateSubKey(sTargetKey);
                sourceKey = parentKey.OpenSubKey(sSourceKey);

                if (sourceKey != null && destinationKey != null)
                {
                    RecurseCopyKey(sourceKey, destinationKey);
                }
            }
            catch
            {
            }
            finally
            {
                if (sourceKey != null)
                {
                    sourceKey.Close();
                }
                if (destinationKey != null)
                {
                    destinationKey.Close();
                }
            }

            return true;
        }

        /// <summary>
        /// Depth-first copy: the values of a key first, then each subkey, closing both subkey
        /// handles before moving to the next. Target values with the same name are overwritten, and
        /// nothing is removed from the target.
        /// </summary>
        private static void RecurseCopyKey(RegistryKey sourceKey, RegistryKey destinationKey)
        {
            // Copy all values
            if (sourceKey.ValueCount > 0)
            {
                String[] valueNames = sourceKey.GetValueNames();
                foreach (String valueName in valueNames)
                {
                    Object objValue = sourceKey.GetValue(valueName);
                    // The value kind is read and passed on, so DWORD, multi-string and the other
                    // kinds keep their type in the copy.
                    RegistryValueKind valKind = sourceKey.GetValueKind(valueName);
                    destinationKey.SetValue(valueName, objValue, valKind);
                }
            }

            // Go recursive
            if (sourceKey.SubKeyCount > 0)
            {
                String[] sourceSubKeyNames = sourceKey.GetSubKeyNames();
                foreach (String sourceSubKeyName in sourceSubKeyNames)
                {
                    // OpenSubKey without a writable flag opens read-only, which is all the source
                    // needs.
                    RegistryKey sourceSubKey = sourceKey.OpenSubKey(sourceSubKeyName);
                    RegistryKey destSubKey = destinationKey.CreateSubKey(sourceSubKeyName);

                    if (sourceSubKey != null && destSubKey != null)
                    {
                        RecurseCopyKey(sourceSubKey, destSubKey);
                    }

                    if (sourceSubKey != null)
                    {
                        sourceSubKey.Close();
                    }
                    if (destSubKey != null)
                    {
                        destSubKey.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Deletes sKey only when it has no values and no subkeys. A missing key leaves key null,
        /// and the exception that follows is absorbed by the empty catch.
        /// </summary>
        private static void DeleteEmptyKey(RegistryKey parentKey, string sKey)
        {
            RegistryKey key = null;

            try
            {
                key = parentKey.OpenSubKey(sKey);

                if (key.ValueCount == 0 && key.SubKeyCount == 0)
                {
                    // The handle is closed and nulled before the delete, so finally does not close
                    // it a second time.
                    key.Close();
                    key = null;
                    parentKey.DeleteSubKey(sKey, false);
                }
            }
            catch
            {
            }
            finally
            {
                if (key != null)
                {
                    key.Close();
                }
            }
        }

        public static void InstallWOWReg()
        {
            CopyKey(Registry.LocalMachine,
                "SOFTWARE\\ZaldeRia Software\\ZaldeRia IMF Tune",
                "SOFTWARE\\Wow6432Node\\ZaldeRia Software\\ZaldeRia IMF Tune");
        }

        public static void UnInstallWOWReg()
        {
            try
            {
                // DeleteSubKeyTree throws when the tree is absent, and the catch then skips the
                // parent cleanup.
                Registry.LocalMachine.DeleteSubKeyTree("SOFTWARE\\Wow6432Node\\ZaldeRia Software\\ZaldeRia IMF Tune");
                DeleteEmptyKey(Registry.LocalMachine, "SOFTWARE\\Wow6432Node\\ZaldeRia Software");
            }
            catch
            {
            }
        }
    }
}
