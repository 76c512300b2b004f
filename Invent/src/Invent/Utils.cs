/*
 * Small shared helpers: an enum-indexed bit set stored in a ulong, version-string to integer
 * conversion, number parsing with a fallback, clamping, rounding to positive or negative decimal
 * places, and a polling wait.
 */
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Invent
{
    public static class Utils
    {
        public struct Bitfield<TEnum> where TEnum : System.Enum
        {
            public ulong Value;

            /// <summary>
            /// The enum's integer value is the bit number. A ulong shift uses only the low six bits
            /// of its count, so values 0 to 63 each get their own bit, while 64 lands on bit 0
            /// again.
            /// </summary>
            ulong GetMask(TEnum bitName) { return (1UL << Convert.ToInt32(bitName)); }

            public bool this[TEnum bitName]
            {
                get
                {
                    if ((GetMask(bitName) & Value) == 0)
                        return false;
                    return true;
                }
                set
                {
                    var mask = GetMask(bitName);
                    if (value)
                        Value |= mask;
                    else
                        Value &= ~mask;
                }
            }

            public Bitfield(ulong val = 0)
            {
                Value = val;
            }
        }

        public static int VerToInt(string versionString)
        {
            // The parts are weighted 10000, 100 and 1, so "1.2.3" gives 10203. Results keep
            // version order only while the second and third parts stay below 100. Any parts after
            // the third are ignored.
            int res = 0;
            var arr = versionString.Split('.');
            if(arr.Length >= 1)
                res += 10000 * int.Parse(arr[0]);
            if(arr.Length >= 2)
                res += 100 * int.Parse(arr[1]);
            if(arr.Length >= 3)
                res += int.Parse(arr[2]);
            return res;
        }
        
        public static void DeleteFilesInFolder(string path)
        {
            DirectoryInfo dir = new DirectoryInfo(path);
            foreach (FileInfo file in dir.GetFiles()) file.Delete();
        }

        public static void Repeat(int repeatCount, Action<int> action)
        {
            for(int i = 0; i < repeatCount; i++)
                action(i);
        }
        public static void Repeat(int repeatCount, Action action)
        {
            for (int i = 0; i < repeatCount; i++)
                action();
        }

        public static double ParseDef(string s, double defval)
        {
            // Parses with the current culture, so the decimal separator depends on the device
            // settings.
            if (double.TryParse(s, out var res))
                return res;
            return defval;
        }
        
        public static void Swap<T>(ref T a, ref T b)
        {
            var c = a;
            a = b;
            b = c;
        }
        
        public static T Clamp<T>(T value, T min, T max) where T : System.IComparable<T> {
		    if (value.CompareTo(min) < 0)
            {
                return min;
            }
            else if (value.CompareTo(max) > 0)
            {
                return max;
            }
            else
            {
                return value;
            }
        }

        public static double RoundTo(double x, int precision)
        {
            // Math.Round rounds halves to even, so 2.5 gives 2. A negative precision rounds to
            // tens, hundreds and so on: with -2, 1250 becomes 12.5, then 12, then 1200.
            if (precision >= 0)
            {
                return Math.Round(x, precision);
            }
            else
            {
                double p = Math.Pow(10, -precision);
                return Math.Round(x / p) * p;
            }
        }

        public static bool GetBit(ulong val, int bitNo)
        {
            return ((val >> bitNo) & 1) == 1;
        }

        public static async Task<bool> WaitForResult(int timeoutMs, Func<bool> Success)
        {
            do
            {
                // The check always runs at least once, after each 10 ms wait. With a timeoutMs of
                // 25, checks happen at about 10, 20 and 30 ms before false is returned.
                timeoutMs -= 10;
                await Task.Delay(10);
                if (Success())
                    return true;
            } while (timeoutMs > 0);
            return false;
        }
    }
}
