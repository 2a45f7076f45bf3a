/*
 * Reads Office installation details from the registry and from file version resources.
 * IsOutlook64Bit picks the highest numeric version subkey under a machine-hive key and compares
 * one value there with bl.bo.m(), throwing when a key, subkey or match is missing.
 * GetComponentPath reads the default value for the chosen application from the user hive and falls
 * back to the machine hive. GetMajorVersion reads a file's major version, and GetOutlookBitness
 * reads a value under a version-specific key. The methods share no state.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Diagnostics;

using Microsoft.Win32;
using System.IO;

namespace Zaltenor.Toys{
    public class OfficeComponentsVersion{
        public bool IsOutlook64Bit() {
            using (var keyBase = Registry.LocalMachine.OpenSubKey(bl.bo.k())) {
                if (keyBase != null) {
                    var rx = new Regex(bl.bo.L());

                    // Matching names are sorted as decimals rather than as text, so 10.0 comes
                    // before 9.0; FirstOrDefault gives null when nothing matches.
                    string versionNumber = keyBase.GetSubKeyNames().Where(e => rx.IsMatch(e)).OrderByDescending(s => decimal.Parse(s)).FirstOrDefault();
                    if (!string.IsNullOrEmpty(versionNumber))
                    {
                        using (var key = keyBase.OpenSubKey(versionNumber+bl.bo.l()))
                          {
                            if (key != null)
                              return Convert.ToString(key.GetValue(bl.bo.M(), null)).Equals(bl.bo.m(), StringComparison.OrdinalIgnoreCase);
                          }
                    }
                }
            }
            // Reached when the base key, any matching version subkey, or the inner key is missing.
            throw new InvalidOperationException(bl.bo.N());
        }

        public string GetComponentPath(OfficeComponent _component){
            string label = string.Empty;
            // Stays empty for a value outside the four members, leaving bl.bo.p() alone as the
            // subkey path.
            string component = string.Empty;
            switch (_component){
                case OfficeComponent.Word:
                    component = bl.bo.n();
                    break;
                case OfficeComponent.Excel:
                    component = bl.bo.O();
                    break;
                case OfficeComponent.PowerPoint:
                    component = bl.bo.o();
                    break;
                case OfficeComponent.Outlook:
                    component = bl.bo.P();
                    break;
            }

            RegistryKey key = Registry.CurrentUser;
            try{
                key = key.OpenSubKey(bl.bo.p() + component, false);
                if (key != null){
                    // Reads the key's default value; if it is absent, ToString throws, the empty
                    // catch swallows the exception, and label stays empty so the machine hive is
                    // tried.
                    label = key.GetValue(string.Empty).ToString();
                }
            }
            catch{
            }
            if (key != null)
                key.Close();
            key = Registry.LocalMachine;
            // The machine hive is read only when the user hive gave nothing.
            if (string.IsNullOrEmpty(label)){
                try{
                    key = key.OpenSubKey(bl.bo.p() + component, false);
                    if (key != null){
                        // Here a missing default value leaves label null instead of throwing, so
                        // the method can return null.
                        label = key.GetValue(string.Empty)?.ToString();
                    }
                }
                catch{
                }
            }
            // Closes the machine-hive key; the user-hive key was closed above.
            if (key != null)
                key.Close();
            return label;
        }

        public int GetMajorVersion(string _path){
            int mainVersion = 0;
            // Returns 0 when the file is missing or its version info cannot be read.
            if (File.Exists(_path)){
                try{
                    string ver = FileVersionInfo.GetVersionInfo(_path).FileMajorPart.ToString();
                    System.Int32.TryParse(ver, out mainVersion);
                }
                catch{}
            }
            return mainVersion;
        }

        public string GetOutlookBitness(int version){
            RegistryKey keyBase = Registry.LocalMachine;
            // The version number sits between two fixed parts; for 16 the subkey is bl.bo.Q() +
            // "16" + bl.bo.q().
            keyBase = keyBase.OpenSubKey(bl.bo.Q() + version.ToString() + bl.bo.q(), false);

            if (keyBase == null){
                // A missing key returns the same string that IsOutlook64Bit compares against.
                return bl.bo.m();
            }
            else{
                // The using block closes the opened key, and a missing value falls back to
                // bl.bo.R().
                using (keyBase)
                    return keyBase.GetValue(bl.bo.M(),bl.bo.R()).ToString();
            }
        }
    }
}
