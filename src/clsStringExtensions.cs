/*
 * Lenient number parsing: text that does not parse, including null, gives 0 instead of an
 * exception.
 */
using System;
 
namespace Solmenix
{
    public static class clsStringExtensions
    {
        public static int toInt(this String s)
        {
            int rst = 0;
            // TryParse sets rst to 0 on failure, so '12abc' returns 0.
            int.TryParse(s, out rst);
            return rst;
        }
        public static double toDouble(this String s)
        {
            double rst = 0;
            double.TryParse(s, out rst);
            return rst;
        }

        public static float toFloat(this String s)
        {
            float rst = 0;
            float.TryParse(s, out rst);
            return rst;
        }
    }

}
