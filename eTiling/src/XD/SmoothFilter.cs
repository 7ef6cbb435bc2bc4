/*
 * Replaces each value in place with the integer mean of its neighbours. Reads come from a copy, so
 * values already smoothed never feed later ones, and the window is clipped at both ends.
 */
namespace eTiling.XD
{
    static class SmoothFilter
    {
        public static void Do(int[] _value, int _range)
        {
            int[] temp = (int[])_value.Clone();

            // An even range acts like the next odd one: range 4 gives offset 2, a window of 5.
            int offset = _range / 2;

            for(int i = 0 ; i < _value.Length ; i++)
            {
                int n = 0;
                int sum = 0;
                for(int j = -offset ; j <= offset ; j++)
                {
                    int p = i + j;
                    if(0 <= p && p < temp.Length)
                    {
                        sum += temp[p];
                        n++;
                    }
                }
                // The mean is truncated. For example, with [0, 3, 6] and range 3, index 0 averages
                // 0 and 3 to get 1.
                if(n > 0)
                    _value[i] = sum / n;
                else
                    _value[i] = 0;
            }
        }
    }
}
