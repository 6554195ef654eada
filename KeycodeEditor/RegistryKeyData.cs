using System;
using System.Collections.Generic;

namespace KeycodeEditor
{
    class RegistryKeyData
    {
        public string m_productKeycodeName { get; set; }
        
        public string m_type { get; set; }
        
        public DateTime m_expiryDate { get; set; }
        
        public string m_keycodeString { get; set; }
        
        // In no special order (define all possible errors)
        public enum KeycodeStatus
        {
            VALID,                                      // Keycode has valid format AND is not expired
            INVALID_FORMAT,     
            EXPIRED,
        }
        
        public KeycodeStatus m_status { get; set; }

        public RegistryKeyData()
        {
            // A new object counts as INVALID_FORMAT until calculateValuesFromKeycodeString has
            // accepted its keycode.
            m_status = KeycodeStatus.INVALID_FORMAT;
        }

        public void calculateValuesFromKeycodeString(List<RegistryKeyInfo> registryKeyInfoList)
        {
            // Check format integrity          
            bool typeIsClient = false;
            if (!checkKeycodeFormat(registryKeyInfoList, out typeIsClient))
            {
                m_status = KeycodeStatus.INVALID_FORMAT;
                return;
            }
            else
            {
                m_status = KeycodeStatus.VALID;
            }
            
            // keycode format seems valid. Calculate data...

            // Calculate product type
            m_type = "Eval";
            if (typeIsClient)
            {
                m_type = "Client";
            }
            
            // Remove quotes at end of keycode for easier parsing
            string keycodeString = m_keycodeString;
            chompKeycodeQuotes(ref keycodeString);
            // Later offsets and the '.' split assume "0x" is at index 0, so the chomped form
            // replaces the stored keycode.
            this.m_keycodeString = keycodeString; // Store keycode modification for the rest of the calculations below...
            
            // Calculate expiry date
            DateTime expDate = DateTime.Now;
            // The stored keycode now starts at "0x", so the date sits at a fixed offset. In the
            // eval format, "0x" plus 8 hex digits fills 0-9, ':' is at 10 and the date starts at
            // 11. In the client format, the second hex token ends at 20, ':' is at 21 and the date
            // starts at 22.
            int expiryDateStart = typeIsClient ? 22 : 11;
            extractExpiryDate(m_keycodeString.Substring(expiryDateStart, 10), out expDate);
            m_expiryDate = expDate;
            
            // Calculate expiry status
            if (expDate.CompareTo(DateTime.Now) < 0)     // expDate < currentDate
            {
                // EXPIRED overrides the VALID set above. The expiry time is 23:59:59, so a key
                // stays valid through its whole expiry day.
                m_status = KeycodeStatus.EXPIRED; 
            }

            // Calculate product keycode name
            string[] keycodeStrArray = m_keycodeString.Split('.');
            // Element 1 is the text between the first and second '.'. This is the same product
            // name that checkKeycodeFormat looked up in the list.
            m_productKeycodeName = keycodeStrArray[1];
        }

        /// <summary>
        /// Find the RegistryKeyInfo with the specified Product ID among the available keys in the registryKeyInfoList parameter
        /// </summary>
        public static RegistryKeyInfo getProductKeycodeInfo(List<RegistryKeyInfo> registryKeyInfoList, string productId)
        {
            foreach (RegistryKeyInfo keyInfo in registryKeyInfoList)
            {
                // Exact, case-sensitive match. If IDs repeat, the first one in list order is
                // returned. If none matches, null is returned.
                if (productId == keyInfo.m_productId)
                {
                    return keyInfo;
                }
            }

            return null;
        }

        /// <summary>
        /// Check the keycode string saved in this object (m_keycodeString), and determine if the string is valid or not
        /// </summary>
        private bool checkKeycodeFormat(List<RegistryKeyInfo> registryKeyInfoList, out bool isClient)
        {
            isClient = false;

            // Remove quotes at end of keycode for easier parsing
            string keycodeString = m_keycodeString;
            chompKeycodeQuotes(ref keycodeString);

            // Check general format
            bool formatValid = false;
            int zeroxTokenIndex = 0;
            // Minimum length check
            if ( keycodeString.Length >= s_minValidKeycodeLength )
            {
                // Hex number check (only if hex token has valid format)
                zeroxTokenIndex = keycodeString.IndexOf("0x");
                if ( -1 != zeroxTokenIndex && checkHexValues(keycodeString.Substring(zeroxTokenIndex + 2, 8)) )
                {
                    // The character right after the first 8 hex digits decides the type: '-' means
                    // a client key, which has a second hex token, and ':' means an eval key. Any
                    // other character fails the check.
                    string tokenAfterFirstHex = keycodeString.Substring(zeroxTokenIndex + 10, 1);
                    if ("-" == tokenAfterFirstHex)
                    {
                        isClient = true;
                        formatValid = true;
                    }
                    else if (":" == tokenAfterFirstHex)
                    {
                        isClient = false;
                        formatValid = true;
                    }
                }
            }
            
            if ( !formatValid)
            {
                return false;
            }
            // General keycode format seems valid
            // Now check client-specific part (2nd hex token)
           
            formatValid = false;
            if (isClient)
            {
                // The second token must start with "0x" right after the '-' and have 8 hex digits,
                // which fill indexes 13-20.
                if ( "0x"==keycodeString.Substring(zeroxTokenIndex+11, 2) && checkHexValues(keycodeString.Substring(zeroxTokenIndex + 13, 8)) )
                {
                    formatValid = true;
                }
                
                if (!formatValid)
                {
                    return false;
                }
            }

            // Check expiry and product-specific tokens
            int expTokenIndex;

            // The keycode format after the last hex value can be the following two:
            // (1)           0x53c9055f2c2aaaaaa96c295205726b736f7b7c4a:2014-01-10.KEY_VDBPC_2013:2013-01-01.KEY_VDP_ADVANCED
            // or
            // (2)           0x53c9055f2c2aaaaaa96c295205726b736f7b7c4a-0x53c9055f2c2aaaaaa96c295205726b736f7b7c4a:2014-01-10.KEY_VDBPC_2013:2013-01-01.KEY_VDP_ADVANCED
            if (isClient)
            {
                expTokenIndex = zeroxTokenIndex + 21;   // Client case (2)
            }
            else
            {
                expTokenIndex = zeroxTokenIndex + 10;   // Eval case (1) (see comment above)
            }

            formatValid = false;
            // The date must be exactly 10 characters long: ':' comes before it and '.' comes right
            // after it, at expTokenIndex + 11.
            if ( ":" == keycodeString.Substring(expTokenIndex, 1) && "." == keycodeString.Substring(expTokenIndex + 11, 1) )    // Check expiry date format
            {
                DateTime d = DateTime.Now;  // ignore DateTime-object in this method
                if (extractExpiryDate(keycodeString.Substring(expTokenIndex+1, 10), out d))
                {
                    int productKeycodeEndTokenIndex = keycodeString.IndexOf(".", expTokenIndex + 12);
                    if ( -1 != productKeycodeEndTokenIndex )
                    {
                        string keycodeName = keycodeString.Substring(expTokenIndex + 12, productKeycodeEndTokenIndex - (expTokenIndex + 12));
                        // The name must equal a product ID in the list, or the format is rejected.
                        if (null != getProductKeycodeInfo(registryKeyInfoList, keycodeName))
                        {
                            // Last format check: there must be at least one product keycode entry after the product keycode name
                            if (keycodeString.Length > (productKeycodeEndTokenIndex + 1))
                            {
                                formatValid = true;
                            }
                        }
                    }
                }
            }

            if ( !formatValid )
            {
                return false;
            } 
            // else long format check succeeded

            return true;
        }

        /// <summary>
        /// Extract the expiry date contained in the dateString parameter, which must have
        /// YYYY-MM-DD format
        /// </summary>
        private bool extractExpiryDate(string dateString, out System.DateTime date)
        {
            date = DateTime.Now;                // out parameter is mandatory - initialization not strictly necessary though

            // Split year/month/date
            string[] fields = dateString.Split('-');
            int year;
            int month;
            int day;
            // For example, "2014-01-10" splits into "2014", "01" and "10", which parse as 2014, 1
            // and 10.
            if (int.TryParse(fields[0], out year) && int.TryParse(fields[1], out month) && int.TryParse(fields[2], out day))
            {
                // Set time to be 23:59:59 (end of day)
                DateTime expiryDate = new DateTime(year, month, day, 23, 59, 59);
                date = expiryDate;
                return true;
            }
            
            return false;
        }

        /// <summary>
        /// Return true if hexString.Length characters are all valid hex digits
        /// </summary>
        private bool checkHexValues(string hexString)
        {
            foreach (char c in hexString)
            {
                // Both upper- and lower-case hex digits are accepted.
                if ((c < '0' || c > '9') && (c < 'A' || c > 'F') && (c < 'a' || c > 'f'))
                {
                    return false;
                }
            }
            return true;
        }

        private void chompKeycodeQuotes(ref string keycodeString)
        {
            // Everything before the first "0x" is dropped, such as a leading quote. If there is no
            // "0x", the start is kept.
            int zeroxTokenIndex = keycodeString.IndexOf("0x");
            if (-1 != zeroxTokenIndex)
            {
                keycodeString = keycodeString.Remove(0, zeroxTokenIndex);
            }

            // Only one trailing quote is removed.
            if (keycodeString.EndsWith("\""))
            {
                keycodeString = keycodeString.Remove(keycodeString.Length - 1, 1);
            }
        }

        /// <summary>
        /// This covers the client hex part. An eval keycode needs only 11 characters up to its ':'.
        /// </summary>
        private static int s_minValidKeycodeLength = 22;        // "0x12345678-0x12345678:" is 22 characters
    }
}
