/*
 * Produces random integers in an inclusive range from one shared static Random, so repeated calls
 * draw from a single sequence instead of reseeding each time.
 */
using System;

namespace EVTAVAN.ARC.Engine
{
    public class Hasard
    {
        #region 成员

        /// <summary>
        /// Random 对象，约定全局使用此对象，而不是重新创建新的。
        /// </summary>
        static Random m_Random = new Random();

        #endregion

        #region 静态方法

        /// <summary>
        /// 生成[范围]内的任意整数。
        /// </summary>
        /// <param name="min">该范围可以是负数到0，也可以是正数到正数。</param>
        /// <param name="max">该范围可以是负数到0，也可以是正数到正数。</param>
        /// <returns>[range]范围内的任意整数。当最大值和最小值相同时返回 切实该数值。</returns>
        public static int RandomMinMax(int min, int max)
        {
            // Swapped bounds are accepted: min 5, max 2 becomes 2..5.
            if (min > max)
            {
                int t = min;
                min = max;
                max = t;
            }
            else if (min == max)
            {
                return min;
            }

            // Next's bound is exclusive, hence +1: min 2, max 5 gives 2 + Next(4), so 2 to 5.
            return min + m_Random.Next(max - min + 1);
        }

        #endregion
    }
}
