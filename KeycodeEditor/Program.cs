using System;
using System.Collections.Generic;
using System.IO;

namespace KeycodeEditor
{
    /// <summary>
    /// Console start of the keycode editor: checks each keycode given on the command line against
    /// the known product IDs and prints what it finds.
    /// </summary>
    class Program
    {
        /// <summary>
        /// The known product IDs, one per line, in a file shipped beside the program.
        /// </summary>
        public const string s_productsFileName = "products.txt";

        static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.WriteLine("Usage: KeycodeEditor <keycode> [<keycode> ...]");
                return 1;
            }

            List<RegistryKeyInfo> registryKeyInfoList = loadProducts(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, s_productsFileName));
            foreach (string keycode in args)
            {
                Console.WriteLine(describeKeycode(keycode, registryKeyInfoList));
            }
            return 0;
        }

        public static List<RegistryKeyInfo> loadProducts(string path)
        {
            List<RegistryKeyInfo> registryKeyInfoList = new List<RegistryKeyInfo>();
            foreach (string line in File.ReadAllLines(path))
            {
                if (line.Trim().Length > 0)
                {
                    registryKeyInfoList.Add(new RegistryKeyInfo(line.Trim()));
                }
            }
            return registryKeyInfoList;
        }

        public static string describeKeycode(string keycode, List<RegistryKeyInfo> registryKeyInfoList)
        {
            RegistryKeyData keyData = new RegistryKeyData();
            keyData.m_keycodeString = keycode;
            keyData.calculateValuesFromKeycodeString(registryKeyInfoList);

            if (keyData.m_status == RegistryKeyData.KeycodeStatus.INVALID_FORMAT)
            {
                return keycode + ": " + keyData.m_status;
            }
            return keycode + ": " + keyData.m_status + ", " + keyData.m_type + ", expires " + keyData.m_expiryDate.ToString("yyyy-MM-dd") + ", product " + keyData.m_productKeycodeName;
        }
    }
}
