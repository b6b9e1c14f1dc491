/*
 * Formats MAC addresses and converts strings to numbers within this assembly; the class has no
 * access modifier, so it is internal. The parsing methods catch format and overflow errors, write
 * them to the console and return 0. A caller therefore cannot tell a failed parse from a real 0.
 * The methods keep no state between calls.
 */
using System;
using System.Linq;
using System.Text;

namespace WisdomLib
{
    class StringUtil
    {
        private String MAC_DELIMITER = ":";

        /// <summary>
        /// Reformats a MAC address by taking two-character pairs. With 17 characters it skips the
        /// separator at every third position, so aa-bb-cc-dd-ee-ff gives AA:BB:CC:DD:EE:FF. With 12
        /// characters it takes consecutive pairs, so aabbccddeeff gives the same result. Any other
        /// length is only upper-cased, and a null input throws at Length.
        /// </summary>
        public String makeMacAddressForm(String beforeMac)
        {
            StringBuilder strBuilder = new StringBuilder();

            int macLen = beforeMac.Length;

            if (macLen == 17)
            {
                strBuilder.Append(beforeMac.Substring(0, 2));
                strBuilder.Append(MAC_DELIMITER);
                strBuilder.Append(beforeMac.Substring(3, 2));
                strBuilder.Append(MAC_DELIMITER);
                strBuilder.Append(beforeMac.Substring(6, 2));
                strBuilder.Append(MAC_DELIMITER);
                strBuilder.Append(beforeMac.Substring(9, 2));
                strBuilder.Append(MAC_DELIMITER);
                strBuilder.Append(beforeMac.Substring(12, 2));
                strBuilder.Append(MAC_DELIMITER);
                strBuilder.Append(beforeMac.Substring(15, 2));
            }
            else if (macLen == 12)
            {
                strBuilder.Append(beforeMac.Substring(0, 2));
                strBuilder.Append(MAC_DELIMITER);
                strBuilder.Append(beforeMac.Substring(2, 2));
                strBuilder.Append(MAC_DELIMITER);
                strBuilder.Append(beforeMac.Substring(4, 2));
                strBuilder.Append(MAC_DELIMITER);
                strBuilder.Append(beforeMac.Substring(6, 2));
                strBuilder.Append(MAC_DELIMITER);
                strBuilder.Append(beforeMac.Substring(8, 2));
                strBuilder.Append(MAC_DELIMITER);
                strBuilder.Append(beforeMac.Substring(10, 2));
            }
            else {
                strBuilder.Append(beforeMac);
            }

            Console.WriteLine("-----------------------return mac"+strBuilder.ToString().ToUpper());
            return strBuilder.ToString().ToUpper();
        }

        /// <summary>
        /// Convert.ToInt32 returns 0 for a null string without throwing. An empty or non-numeric
        /// string, or one beyond Int32 range, is caught and also yields 0.
        /// </summary>
        public Int32 stringToInt32(String inputValue)
        {
            Int32 result = 0;

            try
            {
                result = Convert.ToInt32(inputValue);
            }
            catch (FormatException e)
            {
                Console.WriteLine("Input string ("+inputValue+")is not a sequence of digits."+e);
            }
            catch (OverflowException e)
            {
                Console.WriteLine("The number (" + inputValue + ") cannot fit in an Int32."+ e);
            }

            return result;
        }

        public long stringToLong(String inputValue)
        {
            long result = 0;

            try
            {
                result = Convert.ToInt64(inputValue);
            }
            catch (FormatException e)
            {
                Console.WriteLine("Input string (" + inputValue + ")is not a sequence of digits." + e);
            }
            catch (OverflowException e)
            {
                Console.WriteLine("The number (" + inputValue + ") cannot fit in an Int32."+ e);
            }

            return result;
        }

        /// <summary>
        /// Parses the input as base 16, so 1A gives 26. Convert reads a 16-digit value with the top
        /// bit set as two's complement, so FFFFFFFFFFFFFFFF gives -1 rather than an overflow.
        /// </summary>
        public long stringToHexInt(String inputValue)
        {
            long result = 0;

            try
            {
                result = Convert.ToInt64(inputValue, 16);
            }
            catch (FormatException e)
            {
                Console.WriteLine("Input string (" + inputValue + ")is not a sequence of digits." + e);
            }
            catch (OverflowException e)
            {
                Console.WriteLine("The number (" + inputValue + ") cannot fit in an Int32."+ e);
            }

            return result;
        }

        public String intToString(int inputValue)
        {
            return inputValue + "";
        }

        /// <summary>
        /// Returns the text from the last dot onward, dot included, so 1.3.6.1.2.1.25 gives .25.
        /// With no dot, LastIndexOf returns -1 and Substring throws.
        /// </summary>
        public String getLastOid(String inputValue)
        {
            return inputValue.Substring(inputValue.LastIndexOf('.'));
        }
    }
}
