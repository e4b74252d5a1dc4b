/*
 * Static Vector2 helpers built on Unity's Vector2 and Mathf: lerping paired arrays element by
 * element, taking a component-wise absolute value, and choosing between two vectors by comparing
 * their x+y sums.
 */
using UnityEngine;

namespace Gray.Functions
{
    public class Functions
    {
        /// <summary>
        /// 線型補完
        /// </summary>
        public static Vector2[] Vector2ArrayLerp(Vector2[] values_min, Vector2[] values_max, float time)
        {
            // Arrays of different lengths give an empty array, not an exception.
            if (values_min.Length != values_max.Length)
            {
                return new Vector2[] { };
            }

            Vector2[] result = new Vector2[values_min.Length];

            for (int i = 0; i < values_min.Length; i++)
            {
                // Vector2.Lerp clamps time to the 0 to 1 range.
                result[i] = Vector2.Lerp(values_min[i], values_max[i], time);
            }

            return result;
        }

        //2Dベクトルの絶対値
        public static Vector2 Vector2Abs(Vector2 value)
        {
            return new Vector2(Mathf.Abs(value.x), Mathf.Abs(value.y));
        }

        //比較した各成分の和が大きいほうのベクトル
        public static Vector2 MaxVector2(Vector2 a, Vector2 b)
        {
            // Only the sum x+y is compared, so ties return b; (1,2) against (2,1) returns b.
            if((a.x + a.y) > (b.x + b.y))
            {
                return a;
            }

            return b;
        }

        //比較した各成分の和が小さいほうのベクトル
        public static Vector2 MinVector2(Vector2 a, Vector2 b)
        {
            // Equal sums also return b here.
            if ((a.x + a.y) < (b.x + b.y))
            {
                return a;
            }

            return b;
        }
    }

}
